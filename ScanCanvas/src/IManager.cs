using System.Collections.Generic;
using ScanCanvas.DragDrop;
using ScanCanvas.EditMode;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.UIOperationImplementer;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas
{
    /// <summary>
    /// スキャンキャンバス制御用の各種クラスの基本セットを表すインターフェースです。
    /// </summary>
    public interface IManager
    {
        /// <summary>
        /// データの優先順を取得します。
        /// </summary>
        CollectionOrder Order { get; }

        /// <summary>
        /// コレクションの0番目がもっとも上にあるかを確認します。
        /// </summary>
        bool TopIsFirst { get; }

        /// <summary>
        /// コレクションの0番目がもっとも底にあるかを確認します。
        /// </summary>
        bool TopIsLast { get; }

        /// <summary>
        /// 任意のタグを取得または設定します。
        /// </summary>
        string Tag { get; set; }

        /// <summary>
        /// オブジェクトのキャンバス操作を実装したクラスを取得します。
        /// </summary>
        ICanvasManager CanvasManager { get; }

        /// <summary>
        /// オブジェクトの分類管理を実装したクラスを取得します。
        /// </summary>
        ILayerManager LayerManager { get; }

        /// <summary>
        /// 選択操作を実装したクラスを取得します。
        /// </summary>
        ISelectionManager SelectionManager { get; }

        /// <summary>
        /// ドラッグドロップ操作を実装したクラスを取得します。
        /// </summary>
        IDragDropManager DragDropManager { get; }

        /// <summary>
        /// オブジェクトの要素に関する操作を実装したクラスを取得します。
        /// </summary>
        IElementManager ElementManager { get; }

        /// <summary>
        /// グループ操作を実装したクラスを取得します。
        /// </summary>
        IGroupManager GroupManager { get; }

        /// <summary>
        /// テキストオブジェクトに関する操作を実装したクラスを取得します。
        /// </summary>
        ITextObjectCanvasManager TextObjectCanvasManager { get; }

        /// <summary>
        /// Undo/Redoを実装したクラスを取得します。
        /// </summary>
        IHistoryManager HistoryManager { get; }

        /// <summary>
        /// Toolの動作を実装したクラスを取得します。
        /// </summary>
        IToolManager ToolManager { get; }

        /// <summary>
        /// スキャンキャンバス内部で利用するオブジェクトを構築するビルダーを取得します。
        /// </summary>
        IFigureBuilder FigureBuilder { get; }

        /// <summary>
        /// スキャンキャンバス内部で利用するFreeFormを構築するビルダーを取得します。
        /// </summary>
        IFreeFormFactory FreeFormFactory { get; }

        /// <summary>
        /// デバイスに依存するパラメータを取得します。
        /// </summary>
        IDeviceDependentParameters DDParameters { get; }

        /// <summary>
        /// 入力デバイスを取得します。
        /// </summary>
        IInputDevices InputDevices { get; }

        /// <summary>
        /// テキストジオメトリ作成クラスを取得します。
        /// </summary>
        ITextGeometryCreator TextGeometryCreator { get; }

        /// <summary>
        /// SVGインポートの設定を取得します。
        /// </summary>
        ISvgImportConfig SvgImportConfig { get; }

        /// <summary>
        /// サムネイル画像作成クラスを取得します。
        /// </summary>
        IThumbnailCreator ThumbnailCreator { get; }

        /// <summary>
        /// クリップボードを取得します。
        /// </summary>
        Clipboard Clipboard { get; }

        /// <summary>
        /// メッセージ送受信クラスを取得します。
        /// </summary>
        MessageCenter MessageCenter { get; }

        /// <summary>
        /// 自身がMatManagerかを確認します。
        /// </summary>
        bool IsMatManager { get; }

        /// <summary>
        /// 自身がMatManagerではないかを確認します。
        /// </summary>
        bool IsNotMatManager { get; }

        /// <summary>
        /// Z位置を操作する機能を実装したクラスを取得します。
        /// </summary>
        ObjectZIndexImplementer ObjectZIndexImpl { get; }

        /// <summary>
        /// グループ操作機能を実装したクラスを取得します。
        /// </summary>
        GroupImplementer GroupImpl { get; }

        /// <summary>
        /// オブジェクト操作機能を実装したクラスを取得します。
        /// </summary>
        SCObjectImplementer SCObjectImpl { get; }

        /// <summary>
        /// 選択操作機能を実装したクラスを取得します。
        /// </summary>
        SelectionImplementer SelectionImpl { get; }

        /// <summary>
        /// エディターとしての動作を操作するクラスを取得します。
        /// </summary>
        IEditModeManager EditModeManager { get; }

        /// <summary>
        /// テキストオブジェクト操作機能を実装したクラスを取得します。
        /// </summary>
        TextObjectImplementer TextObjectImpl { get; }

        /// <summary>
        /// キャンバスが操作可能かを取得します。
        /// </summary>
        bool Ready { get; }

        /// <summary>
        /// 一部のUI要素の状態を取得します。
        /// </summary>
        IUIContext UIContext { get; }

        /// <summary>
        /// マウスホイールによるズーム機能の定義を取得します。
        /// </summary>
        MouseWheelZoomConfig MouseWheelZoomConfig { get; }

        /// <summary>
        /// 修飾キーを使った移動機能の定義を取得します。
        /// </summary>
        ModifierKeyDragConfig ModifierKeyDragConfig { get; }

        /// <summary>
        /// キャンバスのタイプを設定します。
        /// </summary>
        void SetCanvasType(CanvasMatType type, double width = 0, double height = 0, Unit unit = Unit.sc);

        /// <summary>
        /// すべてのオブジェクトの選択状態を解除します。
        /// </summary>
        void ClearSelection();

        /// <summary>
        /// すべてのシーンオブジェクト内のオブジェクトに対して処理を実行します。
        /// </summary>
        void GetAllObjects(GetAllObjectsCallback callback);

        /// <summary>
        /// すべてのシーンオブジェクト内のオブジェクトを列挙します。
        /// </summary>
        IEnumerable<T> GetAllObjects<T>() where T : class, IScanCanvasObject;

        /// <summary>
        /// 選択中のレイヤー内のオブジェクトを列挙します。
        /// </summary>
        IEnumerable<T> GetAllObjectsOnLayer<T>() where T : class, IScanCanvasObject;

        /// <summary>
        /// 指定のIDを持つオブジェクトを検索します。
        /// </summary>
        IScanCanvasObject Find(int Id);

        /// <summary>
        /// 指定のフリーフォームをオブジェクトシーンに登録します。
        /// </summary>
        void AddFreeForm(IFreeForm freeForm, double x, double y, Unit unit, IGroup group);

        /// <summary>
        /// 指定されたオブジェクトが含まれているコンテナを検索します。
        /// </summary>
        IBaseSCObjectContainer FindContainer(IScanCanvasObject obj);

        /// <summary>
        /// 指定のIdを持つオブジェクトを格納しているコンテナーを検索します。
        /// </summary>
        IBaseSCObjectContainer FindContainer(int id);

        /// <summary>
        /// オブジェクトがシーンを構成する内部オブジェクトに含まれているかを確認します。
        /// </summary>
        bool ExistInTree(IScanCanvasObject obj);

        /// <summary>
        /// オブジェクトを指定されたマネージャーに移動します。
        /// </summary>
        bool MoveTo(IList<IScanCanvasObject> objects, IManager target, IBaseSCObjectContainer targetContainer = null);

        /// <summary>
        /// オブジェクトを指定されたコンテナーに移動します。
        /// </summary>
        void MoveTo(IList<IScanCanvasObject> objects, IBaseSCObjectContainer targetContainer, int index);

        /// <summary>
        /// 新規オブジェクトシーンを作成します。
        /// </summary>
        void CreateNew(string newLayerName);

        /// <summary>
        /// キャンバスのズーム機能の割り当て状態を判定します。
        /// </summary>
        MouseWheelZoomActionParam CalcWheelZoomByCallback(int delta);

        /// <summary>
        /// フリーフォームが切抜き範囲内にあるかを確認します。
        /// </summary>
        bool CheckCutArea(IFreeForm freeForm);

        /// <summary>
        /// フリーフォームが配置禁止領域内にあるかを確認します。
        /// </summary>
        bool CheckAlignMark(IFreeForm freeForm);

        /// <summary>
        /// オプジェクトを取り除きます。
        /// </summary>
        void Dispose();
    }
}
