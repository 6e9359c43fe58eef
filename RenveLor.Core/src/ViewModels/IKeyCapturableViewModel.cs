using ScanCanvas.Structures;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// KeyDown / KeyUp을 캡쳐 할 수 있는 ViewModel.
    /// </summary>
    public interface IKeyCapturableViewModel
    {
        /// <summary>
        /// Receive key down and key up events from the view before normal handling.
        /// </summary>
        void ViewPreviewKeyDownHandler(object sender, SCKeyEventArgs e);
        void ViewPreviewKeyUpHandler(object sender, SCKeyEventArgs e);
    }
}
