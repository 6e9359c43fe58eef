/*
 * Code-behind for a dialog derived from BaseDialogWindow; its constructor only loads the
 * XAML-defined content.
 */
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views.CustomControl;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// LanguageSettingDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class LanguageSettingDialogView
        : BaseDialogWindow
    {
        public LanguageSettingDialogView()
        {
            InitializeComponent();
        }
    }
}
