using RenveLor.Core.ViewModels;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The image trace canvas, bound to an ImageTraceCanvasViewModel; it builds an image trace
    /// Manager.
    /// </summary>
    public class ImageTraceCanvasView : DrawableCanvasView
    {
        protected override DrawableViewModel.ManagerType ManagerType => DrawableViewModel.ManagerType.ImageTrace;

        /// <summary>
        /// Drops the engine's canvases from the view when the dialog closes; the dialog's view
        /// model disposes the Managers.
        /// </summary>
        public void Dispose()
        {
            mRoot.Children.Clear();
        }
    }
}
