using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// Tiling settings with a preview of the tiles, shown by BaseDialogService for a
    /// TilingSettingDialogViewModel.
    /// </summary>
    public partial class TilingSettingDialogView : BaseDialogWindow
    {
        public TilingSettingDialogView()
        {
            InitializeComponent();
        }
    }
}
