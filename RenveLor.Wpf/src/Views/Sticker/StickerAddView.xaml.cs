using RenveLor.Core.ViewModels.Sticker;
using RenveLor.Wpf.Views.CustomControl;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TORMENEX.Utils;

namespace RenveLor.Wpf.Views.Sticker
{
    /// <summary>
    /// Adds a sticker in two steps, a template and then its text; shown by BaseDialogService for a
    /// StickerAddViewModel. While the text step is shown, the preview is kept rendered into the
    /// view model's OutputData, the image the sheet receives when the step is confirmed.
    /// </summary>
    public partial class StickerAddView : BaseDialogWindow
    {
        /// <summary>
        /// Pixels of the sticker image per millimetre of the template.
        /// </summary>
        private const double PixelsPerMillimetre = 10;

        public StickerAddView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is INotifyPropertyChanged oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }
                if (e.NewValue is INotifyPropertyChanged newViewModel)
                {
                    newViewModel.PropertyChanged += ViewModel_PropertyChanged;
                }
            };
        }

        /// <summary>
        /// Renders after the bindings have laid the preview out anew.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, RenderOutputData);
        }

        private void RenderOutputData()
        {
            if (DataContext is not StickerAddViewModel viewModel || !viewModel.IsStep2 || stickerCanvas.ActualWidth <= 0 || stickerCanvas.ActualHeight <= 0)
            {
                return;
            }
            var bitmap = new RenderTargetBitmap((int)(stickerCanvas.ActualWidth * PixelsPerMillimetre), (int)(stickerCanvas.ActualHeight * PixelsPerMillimetre), 96, 96, PixelFormats.Pbgra32);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(stickerCanvas), null, new Rect(0, 0, bitmap.Width, bitmap.Height));
            }
            bitmap.Render(visual);
            viewModel.OutputData = ImageUtil.BitmapSourceToBase64(bitmap);
        }
    }
}
