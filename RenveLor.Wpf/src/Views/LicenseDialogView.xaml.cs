/*
 * Code-behind for a dialog derived from BaseDialogWindow; its constructor only loads the content
 * defined in its XAML.
 */
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views.CustomControl;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// LicenseDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseDialogView
        : BaseDialogWindow
    {
        public LicenseDialogView()
        {
            InitializeComponent();
        }
    }
}
