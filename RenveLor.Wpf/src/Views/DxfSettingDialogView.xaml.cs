/*
 * Code-behind for a dialog built on BaseDialogWindow rather than an MvvmCross view; it only loads
 * its XAML-defined content.
 */
using RenveLor.Core.Models;
using TORMENEX;
using RenveLor.Wpf.Views.CustomControl;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
    public partial class DxfSettingDialogView : BaseDialogWindow
    {
        public DxfSettingDialogView()
        {
            InitializeComponent();
        }
    }
}
