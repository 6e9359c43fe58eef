using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Messages;

namespace ScanCanvas
{
    /// <summary>
    /// プラットフォームに依存するサービスを Manager に注入するインターフェースです。
    /// </summary>
    public interface IDependencyInjectionService
    {
        /// <summary>
        /// 図形のビルダーを取得します。
        /// </summary>
        IFigureBuilder FigureBuilder { get; }

        /// <summary>
        /// フリーフォームの周辺要素のファクトリーを取得します。
        /// </summary>
        IFreeFormFactory FreeFormFactory { get; }

        /// <summary>
        /// UIスレッドへの呼び出しを取得します。
        /// </summary>
        IUIContext UIContext { get; }

        /// <summary>
        /// テキストのジオメトリを作成するオブジェクトを取得します。
        /// </summary>
        ITextGeometryCreator TextGeometryCreator { get; }

        /// <summary>
        /// プラットフォームのイベント処理を取得します。
        /// </summary>
        IEvents Events { get; }

        /// <summary>
        /// サムネイルを作成するオブジェクトを取得します。
        /// </summary>
        IThumbnailCreator ThumbnailCreator { get; }

        /// <summary>
        /// Manager の初期化の最後に、デバイスに依存する設定を行います。
        /// </summary>
        void DeviceDependentConfig(IManager manager);
    }
}
