using ScanCanvas.Canvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// WPFのサービスを Manager に注入します。
    /// </summary>
    public class DependencyInjectionService : IDependencyInjectionService
    {
        /// <summary>
        /// Every service is built here, once. The engine-wide entries of Global (input devices,
        /// native operator, device parameters) are filled only while empty, so every manager
        /// shares one mouse and its registered cursors.
        /// </summary>
        public DependencyInjectionService()
        {
            FigureBuilder = new FigureBuilder();
            FreeFormFactory = new FreeFormFactory();
            UIContext = new UIContext();
            Events = new Events();
            TextGeometryCreator = new TextGeometryCreator();
            ThumbnailCreator = new ThumbnailCreator();

            Global.InputDevices = Global.InputDevices ?? new InputDevices.InputDevices();
            Global.NativeOperator = Global.NativeOperator ?? new NativeOperator();
            Global.DDParameters = Global.DDParameters ?? new DeviceDependentParameter();
            ZIndexSolver.FigureZIndexSetter = new FigureZIndexSetter();
        }

        /// <summary>
        /// 図形のビルダー
        /// </summary>
        public IFigureBuilder FigureBuilder { get; }

        /// <summary>
        /// <see cref="IFreeForm"/> の周辺要素のファクトリー
        /// </summary>
        public IFreeFormFactory FreeFormFactory { get; }

        /// <summary>
        /// UIスレッドへの呼び出し
        /// </summary>
        public IUIContext UIContext { get; }

        /// <summary>
        /// テキストのジオメトリを作成するオブジェクト
        /// </summary>
        public ITextGeometryCreator TextGeometryCreator { get; }

        /// <summary>
        /// イベント処理
        /// </summary>
        public IEvents Events { get; }

        /// <summary>
        /// サムネイルを作成するオブジェクト
        /// </summary>
        public IThumbnailCreator ThumbnailCreator { get; }

        /// <summary>
        /// デバイス依存の設定。Runs at the end of the manager's start, once its canvases exist;
        /// the selection canvas starts following selection changes.
        /// </summary>
        public void DeviceDependentConfig(IManager manager)
        {
            (manager.CanvasManager.CanvasSelect as SelectionCanvasContainer)?.RegisterMessageReception();
        }
    }
}
