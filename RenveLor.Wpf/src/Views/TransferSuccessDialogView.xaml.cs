/*
 * Code-behind for a dialog built on BaseDialogWindow; it only loads its XAML layout.
 */
using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views
{
    /// <summary>TransferSuccessDialogView.xaml の相互作用ロジック</summary>
    public partial class TransferSuccessDialogView : BaseDialogWindow
    {
        public TransferSuccessDialogView()
        {
            this.InitializeComponent();
        }
    }
}
