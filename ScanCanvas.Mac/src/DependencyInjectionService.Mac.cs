/*
 * Builds the Mac implementations of the services that the shared canvas code asks for through
 * IDependencyInjectionService. Each service is created once in the constructor and exposed through
 * a get-only property, so one instance hands out the same objects for its whole life. Construction
 * also sets a static z-order setter. DeviceDependentConfig is a separate, later step and needs a
 * manager whose canvas selection layer already exists.
 */
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// 依存性注入
    /// </summary>
    public class DependencyInjectionService : IDependencyInjectionService
    {
        /// <summary>
        /// Mac依存性注入
        /// </summary>
        public DependencyInjectionService()
        {
            FigureBuilder = new FigureBuilder();
            FreeFormFactory = new FreeFormFactory();
            UIContext = new UIContext();
            Events = new Events();

            TextGeometryCreator = new TextGeometryCreator();
            ThumbnailCreator = new ThumbnailCreator();
            
            // to injection
            ZIndexSolver.FigureZIndexSetter = new FigureZIndexSetter();
        }

        /// <summary>
        /// 各図形
        /// </summary>
        public IFigureBuilder FigureBuilder { get; }

        /// <summary>
        /// <see cref="IFreeForm"/> のビルダー
        /// </summary>
        public IFreeFormFactory FreeFormFactory { get; }

        /// <summary>
        /// 各UI
        /// </summary>
        public IUIContext UIContext { get; }

        /// <summary>
        /// テキストのジオメトリを作成するオブジェクト
        /// </summary>
        public ITextGeometryCreator TextGeometryCreator { get; }

        /// <summary>
        /// 各イベント
        /// </summary>
        public IEvents Events { get; }

        /// <summary>
        /// サムネイルを作成するオブジェクト
        /// </summary>
        public IThumbnailCreator ThumbnailCreator { get; }

        /// <summary>
        /// デバイス依存のDI
        /// </summary>
        /// <param name="manager"></param>
        public void DeviceDependentConfig(IManager manager)
        {
            // Expects CanvasSelect to be a SelectionCanvasContainer; registering makes that
            // selection layer start receiving messages.
            var canvasContainer = manager.CanvasManager.CanvasSelect as SelectionCanvasContainer;
            canvasContainer.RegisterMessageReception();
        }


    }
}
