/*
 * Code-behind for a plain WPF window; its constructor only loads the content and bindings defined
 * in its XAML markup.
 */
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views.CustomControl;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// ExportFcmDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class ExportFcmDialogView
        : Window
    {
        public ExportFcmDialogView()
        {
            InitializeComponent();
        }
    }
}
