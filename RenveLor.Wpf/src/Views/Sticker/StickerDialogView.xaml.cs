using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views.Sticker
{
    /// <summary>
    /// The sticker sheet: its canvas, page size and the selected sticker's size, shown by
    /// BaseDialogService for a StickerDialogViewModel.
    /// </summary>
    public partial class StickerDialogView : BaseDialogWindow
    {
        public StickerDialogView()
        {
            InitializeComponent();
        }
    }
}
