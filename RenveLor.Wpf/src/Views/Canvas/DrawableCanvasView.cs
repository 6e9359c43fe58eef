using RenveLor.Core.ViewModels;
using ScanCanvas;
using ScanCanvas.Canvas;
using System.Windows;
using System.Windows.Controls;
using static ScanCanvas.Geometry.UnitConverter;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// Hosts the canvas engine of a DrawableViewModel: on Loaded it gives the view model the way to
    /// build its Manager in this view (the WPF CanvasCreator and DependencyInjectionService) and
    /// runs its ViewLoadedCommand, which builds the Manager once.
    /// </summary>
    public abstract class DrawableCanvasView : UserControl
    {
        /// <summary>
        /// The panel the engine's canvases are built in.
        /// </summary>
        protected readonly Grid mRoot = new Grid();

        protected DrawableCanvasView()
        {
            Content = mRoot;
            Loaded += DrawableCanvasView_Loaded;
        }

        /// <summary>
        /// The kind of Manager this view builds.
        /// </summary>
        protected virtual DrawableViewModel.ManagerType ManagerType => DrawableViewModel.ManagerType.Canvas;

        private void DrawableCanvasView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is not DrawableViewModel viewModel)
            {
                return;
            }
            viewModel.CreateManager ??= () => viewModel.AddNewManager(new CanvasCreator(mRoot), new DependencyInjectionService(),
                new UnitVec2(6, 12, Unit.Millimeter), ManagerType);
            viewModel.ViewLoadedCommand.Execute();
        }
    }

    /// <summary>
    /// The main design canvas, bound to a CanvasViewModel.
    /// </summary>
    public class CanvasView : DrawableCanvasView
    {
    }

    /// <summary>
    /// The sticker page canvas, bound to a StickerCanvasViewModel.
    /// </summary>
    public class StickerCanvasView : DrawableCanvasView
    {
    }
}
