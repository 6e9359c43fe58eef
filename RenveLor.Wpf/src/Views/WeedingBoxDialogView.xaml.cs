/*
 * Code-behind for the WeedingBoxDialogView XAML; the constructor only loads its layout.
 */
using RenveLor.Core.ViewModels;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>WeedingBoxDialogView.xaml の相互作用ロジック</summary>
    public partial class WeedingBoxDialogView
    {
        /// <summary>コンストラクタ</summary>
        public WeedingBoxDialogView()
        {
            this.InitializeComponent();
        }
    }
}
