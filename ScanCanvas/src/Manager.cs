/*
 * Builds and wires the canvas subsystems, then offers scene-wide queries and moves over their
 * objects. Init creates CanvasManager first, because the selection, element, drag-drop and text
 * managers take its canvases. It then adds the layer, group, history and tool managers, the
 * builders and contexts taken from the DI service, the registered tools and the implementers, and
 * sets Ready last. Lookups walk every layer and recurse into nested groups. Moves and scene resets
 * wrap their changes in ZIndexSolver.BeginUpdate/EndUpdate followed by Sort, and CreateNew also
 * suspends history while it rebuilds the scene.
 */
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Canvas;
using ScanCanvas.DragDrop;
using ScanCanvas.Figure;
using ScanCanvas.Fcmx;
using ScanCanvas.Geometry;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.Group;
using ScanCanvas.History;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Rhinestone;
using ScanCanvas.Selection;
using ScanCanvas.Text;
using ScanCanvas.Tool;
using ScanCanvas.UIOperationImplementer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas
{
    /// <summary>
    /// スキャンキャンバス制御用の各種クラスの基本セットを管理するクラスです。
    /// </summary>
    public class Manager : IManager
    {
        /// <summary>
        /// Default for the historyCount parameter of the initializing constructor.
        /// </summary>
        public const int HISTORY_COUNT_DEFAULT = 15;
        /// <summary>
        /// Replaced with an empty dictionary on every Init call.
        /// </summary>
        private Dictionary<int, ZoomCallback> mZoomCallbacks;
        /// <summary>
        /// Stored by Init and applied by SetCanvasType only while the canvas view margin is still
        /// uninitialized; null means no margin is applied.
        /// </summary>
        private UnitVec2 mViewPortMargin;

        /// <summary>
        /// 最後のインスタンスを取得します。
        /// </summary>
        public static Manager LastManager { get; private set; }

        /// <summary>
        /// データの優先順を取得または設定します。
        /// </summary>
        public CollectionOrder Order { get; private set; }

        /// <summary>
        /// コレクションの0番目がもっとも上にあるかを確認します。
        /// </summary>
        public bool TopIsFirst { get { return Order == CollectionOrder.TopIsFirst; } }

        /// <summary>
        /// コレクションの0番目がもっとも底にあるかを確認します。
        /// </summary>
        public bool TopIsLast { get { return Order == CollectionOrder.TopIsLast; } }

        /// <summary>
        /// 任意のタグを取得または設定します。
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// オブジェクトのキャンバス操作を実装したクラスを取得します。
        /// </summary>
        public ICanvasManager CanvasManager { get; private set; }

        /// <summary>
        /// オブジェクトの分類管理を実装したクラスを取得します。
        /// </summary>
        public ILayerManager LayerManager { get; private set; }

        /// <summary>
        /// 選択操作を実装したクラスを取得します。
        /// </summary>
        public ISelectionManager SelectionManager { get; private set; }

        /// <summary>
        /// ドラッグドロップ操作を実装したクラスを取得します。
        /// </summary>
        public IDragDropManager DragDropManager { get; private set; }

        /// <summary>
        /// オブジェクトの要素に関する操作を実装したクラスを取得します。
        /// </summary>
        public IElementManager ElementManager { get; private set; }

        /// <summary>
        /// グループ操作を実装したクラスを取得します。
        /// </summary>
        public IGroupManager GroupManager { get; private set; }

        /// <summary>
        /// テキストオブジェクトに関する操作を実装したクラスを取得します。
        /// </summary>
        public ITextObjectCanvasManager TextObjectCanvasManager { get; private set; }

        /// <summary>
        /// Undo/Redoを実装したクラスを取得します。
        /// </summary>
        public IHistoryManager HistoryManager { get; private set; }

        /// <summary>
        /// Toolの動作を実装したクラスを取得します。
        /// </summary>
        public IToolManager ToolManager { get; private set; }

        /// <summary>
        /// スキャンキャンバス内部で利用するオブジェクトを構築するビルダーを取得します。
        /// </summary>
        public IFigureBuilder FigureBuilder { get; private set; }

        /// <summary>
        /// スキャンキャンバス内部で利用するFreeFormを構築するビルダーを取得します。
        /// </summary>
        public IFreeFormFactory FreeFormFactory { get; private set; }

        /// <summary>
        /// デバイスに依存するパラメータを管理します。
        /// </summary>
        public IDeviceDependentParameters DDParameters { get; private set; }

        /// <summary>
        /// 入力デバイスを管理します。
        /// </summary>
        public IInputDevices InputDevices { get; private set; }

        /// <summary>
        /// テキストFreeFormや並べ替え時のテキスト描画等に用いる、テキストジオメトリ作成クラスを取得します。
        /// </summary>
        public ITextGeometryCreator TextGeometryCreator { get; private set; }

        /// <summary>
        /// SVGインポートの設定を取得します。
        /// </summary>
        public ISvgImportConfig SvgImportConfig { get; private set; }

        /// <summary>
        /// サムネイル画像作成クラスを取得します。
        /// </summary>
        public IThumbnailCreator ThumbnailCreator { get; private set; }

        /// <summary>
        /// Created by Init with this manager; MoveTo(IManager, …) uses it to clone objects into
        /// another manager.
        /// </summary>
        public Clipboard Clipboard { get; internal set; }

        /// <summary>
        /// メッセージ送受信クラスを取得します。
        /// </summary>
        public MessageCenter MessageCenter { get; internal set; }

        /// <summary>
        /// 自身がMatManagerかを確認します。
        /// </summary>
        public bool IsMatManager { get { return this is MatManager; } }

        /// <summary>
        /// 自身がMatManagerではないかを確認します。
        /// </summary>
        public bool IsNotMatManager { get { return !IsMatManager; } }

        /// <summary>
        /// Z位置を操作する機能を実装したクラスを取得します。
        /// </summary>
        public ObjectZIndexImplementer ObjectZIndexImpl { get; private set; }

        /// <summary>
        /// グループ操作機能を実装したクラスを取得します。
        /// </summary>
        public GroupImplementer GroupImpl { get; private set; }

        /// <summary>
        /// オブジェクト操作機能を実装したクラスを取得します。
        /// </summary>
        public SCObjectImplementer SCObjectImpl { get; private set; }

        /// <summary>
        /// 選択操作機能を実装したクラスを取得します。
        /// </summary>
        public SelectionImplementer SelectionImpl { get; private set; }

        /// <summary>
        /// エディターとしての動作を操作するクラスを取得します。
        /// </summary>
        public EditMode.IEditModeManager EditModeManager { get; private set; }

        /// <summary>
        /// テキストオブジェクト操作機能を実装したクラスを取得します。
        /// </summary>
        public TextObjectImplementer TextObjectImpl { get; private set; }

        /// <summary>
        /// キャンバスが操作可能かを取得します。
        /// </summary>
        public bool Ready { get; private set; }

        /// <summary>
        /// 一部のUI要素の状態を取得します。
        /// </summary>
        public IUIContext UIContext { get; private set; }

        /// <summary>
        /// マウスホイールによるズーム機能を定義するクラスです。
        /// </summary>
        public MouseWheelZoomConfig MouseWheelZoomConfig { get; }

        /// <summary>
        /// 修飾キーを使った移動機能を実装するクラスです。
        /// </summary>
        public ModifierKeyDragConfig ModifierKeyDragConfig { get; }

        /// <summary>
        /// Only ManagerBase instances are wired; any other IManagerBase implementation is left
        /// untouched. Owner is assigned before Init so that the sub-manager's Init can already
        /// reach this manager.
        /// </summary>
        void SetMe(IManagerBase man)
        {
            if (man is ManagerBase)
            {
                ((ManagerBase)man).Owner = this;
                ((ManagerBase)man).Init();
            }
        }

        /// <summary>
        /// 空のインスタンスを生成します。
        /// </summary>
        public Manager()
        {
            // Does not call Init or set LastManager, so every subsystem property stays null and
            // Ready stays false until Init is called.
            MouseWheelZoomConfig = new MouseWheelZoomConfig(this);
            ModifierKeyDragConfig = new ModifierKeyDragConfig();
        }

        /// <summary>
        /// 必要なパラメータで初期化したインスタンスを生成します。
        /// </summary>
        /// <param name="order">データの優先順</param>
        /// <param name="creator">キャンバスの生成インターフェース実装クラス</param>
        /// <param name="diService">Dependency Injection用インターフェース実装クラス</param>
        /// <param name="vec">プレビュー画面のマージン</param>
        /// <param name="historyCount">保持する履歴数</param>
        /// <param name="scaleBase">リサイズ時のスケールの底</param>
        public Manager(CollectionOrder order, ICanvasCreator creator, IDependencyInjectionService diService, UnitVec2 vec,
            int historyCount = HISTORY_COUNT_DEFAULT, double scaleBase = 0.036)
        {
            // Set before Init, so code running during initialization that reads LastManager
            // already sees this instance; the most recently constructed manager wins.
            LastManager = this;
            MouseWheelZoomConfig = new MouseWheelZoomConfig(this);
            ModifierKeyDragConfig = new ModifierKeyDragConfig();
            Init(order, creator, diService, vec, historyCount, scaleBase);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="order">データの優先順</param>
        /// <param name="creator">キャンバスの生成インターフェース実装クラス</param>
        /// <param name="diService">Dependency Injection用インターフェース実装クラス</param>
        /// <param name="vec">プレビュー画面のマージン</param>
        /// <param name="historyCount">保持する履歴数</param>
        /// <param name="scaleBase">リサイズ時のスケールの底</param>
        public void Init(CollectionOrder order, ICanvasCreator creator, IDependencyInjectionService diService, UnitVec2 vec,
            int historyCount, double scaleBase)
        {
            // The order of steps matters: later subsystems take canvases or managers created
            // earlier, and Ready becomes true only if every step completed without throwing.
            Order = order;
            mViewPortMargin = vec;
            mZoomCallbacks = new Dictionary<int, ZoomCallback>();

            // The canvas manager comes first because SelectionManager, ElementManager,
            // DragDropManager and TextObjectCanvasManager are built from its CanvasSelect,
            // CanvasTop and CanvasText.
            CanvasManager = new CanvasManager(creator, scaleBase);
            SetMe(CanvasManager);

            // The injected builder is bound to this manager before any other subsystem exists.
            FigureBuilder = diService.FigureBuilder;
            FigureBuilder.SetManager(this);

            TextGeometryCreator = diService.TextGeometryCreator;

            LayerManager = new LayerManager();
            SetMe(LayerManager);
            // EditModeManager receives this manager through its constructor instead of going
            // through SetMe.
            EditModeManager = new EditMode.EditModeManager(this);
            SelectionManager = new SelectionManager(CanvasManager.CanvasSelect);
            SetMe(SelectionManager);
            ElementManager = new ElementManager(CanvasManager.CanvasSelect);
            SetMe(ElementManager);
            GroupManager = new GroupManager();
            SetMe(GroupManager);
            // The text canvas is given its owner before TextObjectCanvasManager is built on top of
            // it.
            CanvasManager.CanvasText.Owner = CanvasManager;
            DragDropManager = new DragDropManager(CanvasManager.CanvasTop, this);
            TextObjectCanvasManager = new TextObjectCanvasManager(CanvasManager.CanvasText, this);
            HistoryManager = new HistoryManager(historyCount);
            SetMe(HistoryManager);

            ToolManager = new ToolManager();
            SetMe(ToolManager);
            FreeFormFactory = diService.FreeFormFactory;

            // UnitConverter is reinitialized on every Init call.
            UnitConverter.Init();
            // Events from the DI service are routed through this MessageCenter; Dispose stops it.
            MessageCenter = new MessageCenter(this, diService.Events);
            Clipboard = new Clipboard(this);
            // Seven tools are registered; ToolSelect must be registered before GetTool<ToolSelect>
            // can make it the current tool.
            ToolManager.RegistTool(new ToolSelect(ToolManager));
            ToolManager.RegistTool(new ToolMove(ToolManager));
            ToolManager.RegistTool(new ToolZoom(ToolManager));
            ToolManager.RegistTool(new ToolInputText(ToolManager));
            ToolManager.RegistTool(new ToolInputPath(ToolManager));
            ToolManager.RegistTool(new ToolInputFreeHand(ToolManager));
            ToolManager.RegistTool(new ToolInputRhinestone(ToolManager));
            ToolManager.Current = ToolManager.GetTool<ToolSelect>();

            // These implementers get their Manager through a property after construction, while
            // TextObjectImpl takes it in its constructor.
            ObjectZIndexImpl = new ObjectZIndexImplementer();
            ObjectZIndexImpl.Manager = this;
            GroupImpl = new GroupImplementer();
            GroupImpl.Manager = this;
            SCObjectImpl = new SCObjectImplementer();
            SCObjectImpl.Manager = this;
            SelectionImpl = new SelectionImplementer();
            SelectionImpl.Manager = this;
            TextObjectImpl = new TextObjectImplementer(this);

            UIContext = diService.UIContext;
            // Runs only after both GroupManager and SelectionManager exist.
            GroupManager.InitSelectionGroup();
            CanvasManager.SetToolModeChangedReceiver();
            // The canvas ends initialization hidden.
            CanvasManager.Hide();
            ThumbnailCreator = diService.ThumbnailCreator;
            ThumbnailCreator.Manager = this;
            // Device-specific configuration runs after every subsystem is in place, so it can
            // adjust any of them.
            diService.DeviceDependentConfig(this);
            Ready = true;
        }

        /// <summary>
        /// キャンバスのタイプを設定します。
        /// </summary>
        /// <param name="type">キャンバスのタイプ</param>
        /// <param name="width">フリーサイズ設定時の幅</param>
        /// <param name="height">フリーサイズ設定時の高さ</param>
        /// <param name="unit">フリーサイズの単位</param>
        public void SetCanvasType(CanvasMatType type, double width = 0, double height = 0, Unit unit = Unit.sc)
        {
            // The four ratio types and Tiling go to the free-size setup, which uses width, height
            // and unit; every other type ignores those arguments, so their defaults of 0 only
            // matter for the free-size types.
            switch (type)
            {
                case CanvasMatType.TopToBottomSizeRatio:
                case CanvasMatType.LeftToRightSizeRatio:
                case CanvasMatType.BottomToTopSizeRatio:
                case CanvasMatType.RightToLeftSizeRatio:
                case CanvasMatType.Tiling:
                    CanvasManager.SetCanvasTypeFreeSize(type, width, height, unit); break;
                default: CanvasManager.SetCanvasType(type); break;
            }

            // The stored margin is applied only the first time, while no view margin has been set
            // yet.
            if (CanvasManager.IsInitalizedViewMargin == false
                && mViewPortMargin != null)
            {
                CanvasManager.SetViewMargin(mViewPortMargin.X, mViewPortMargin.Y, mViewPortMargin.Unit);
            }
        }
        /// <summary>
        /// すべてのオブジェクトの選択状態を解除します。
        /// </summary>
        public void ClearSelection()
        {
            // ImageTraceManager instances keep their selection; for them this call does nothing.
            if (this is ImageTraceManager)
            {
                return;
            }
            SelectionManager.Clear();
            // Element editing mode is ended after the selection is cleared.
            ElementManager.EndMode();
        }

        /// <summary>
        /// すべてのシーンオブジェクト内のオブジェクトに対して処理を実行します。
        /// </summary>
        /// <param name="callback">処理を行うコールバック</param>
        public void GetAllObjects(GetAllObjectsCallback callback)
        {
            // Each layer's items are copied into a new list before iterating, so changes the
            // callback makes to the layer's collection do not disturb the loop. Every top-level
            // object is passed to the callback before the objects nested inside it.
            foreach (var l in LayerManager.Layers.Items)
            {
                var objs = new List<IScanCanvasObject>();
                objs.AddRange(l.Items.Items);
                foreach (var o in objs)
                {
                    callback(o);
                    // The nested walk gets a lambda that always returns true, so it is never asked
                    // to stop early.
                    Group.GroupManager.CheckNestedObject(o.AsGroup(), (IScanCanvasObject scobj) =>
                    {
                        callback(scobj);
                        return true;
                    });
                }
            }
        }

        /// <summary>
        /// すべてのシーンオブジェクト内のオブジェクトを列挙します。
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <returns>ネストされているすべてのオブジェクト</returns>
        public IEnumerable<T> GetAllObjects<T>() where T : class, IScanCanvasObject
        {
            // Lazily yields the matches of every layer in layer order, each layer searched
            // depth-first.
            foreach (var l in LayerManager.Layers.Items)
            {
                foreach (var o in GetAllObjects<T>(l))
                {
                    yield return o;
                }
            }
        }

        /// <summary>
        /// Searches only the currently selected layer.
        /// </summary>
        public IEnumerable<T> GetAllObjectsOnLayer<T>() where T : class, IScanCanvasObject
        {
            return GetAllObjects<T>(LayerManager.Selected);
        }

        public static IEnumerable<T> GetAllObjects<T>(ILayer layer) where T : class, IScanCanvasObject
        {
            return GetAllObjects<T>(layer.Items.Items);
        }

        /// <summary>
        /// Depth-first and lazy: an object is yielded if it is a T, and then, if it is a group, its
        /// children are searched too. With T = IScanCanvasObject and items [G(A, B), C], the order
        /// is G, A, B, C.
        /// </summary>
        public static IEnumerable<T> GetAllObjects<T>(IList<IScanCanvasObject> items) where T : class, IScanCanvasObject
        {
            foreach (var o in items)
            {
                if (o is T t)
                {
                    yield return t;
                }

                if (o.IsGroup())
                {
                    foreach (T child in GetAllObjects<T>(o.AsGroup().Items.Items))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// 指定のIDを持つオブジェクトを検索します。
        /// </summary>
        /// <param name="Id">検索するオブジェクトのId</param>
        /// <returns>検査の結果見つかったオブジェクト。見つからない場合はnull。</returns>
        public IScanCanvasObject Find(int Id)
        {
            // Stops at the first match. A top-level object is checked before the objects nested
            // inside it; the result is null if nothing matches.
            IScanCanvasObject found = null;

            foreach (var l in LayerManager.Layers.Items)
            {
                var objects = new List<IScanCanvasObject>();
                objects.AddRange(l.Items.Items);
                foreach (var o in objects)
                {
                    if (o.Id == Id)
                    {
                        found = o;
                        break;
                    }

                    // The lambda returns false after recording a match and true to keep the walk
                    // going.
                    Group.GroupManager.CheckNestedObject(o.AsGroup(), (IScanCanvasObject scobj) =>
                    {
                        if (scobj.Id == Id)
                        {
                            found = scobj;
                            return false;
                        }
                        return true;
                    });

                    // A match found inside a group ends this layer's loop; the check below ends
                    // the layer loop as well.
                    if (found != null)
                    {
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// 指定のフリーフォームをオブジェクトシーンに登録します。
        /// </summary>
        /// <param name="freeForm">追加するフリーフォーム</param>
        /// <param name="x">座標のx値</param>
        /// <param name="y">座標のy値</param>
        /// <param name="unit">座標の単位</param>
        /// <param name="group">指定がある場合はフリーフォーム追加先のグループ</param>
        public void AddFreeForm(IFreeForm freeForm, double x, double y, Unit unit, IGroup group)
        {
            // A null free-form is ignored.
            if (freeForm == null)
            {
                return;
            }

            // The free-form is centred on (x, y) in the given unit and shown before it joins a
            // container.
            freeForm.MoveByCentralCoordinate(x, y, unit);
            freeForm.Show();

            if (group == null)
            {
                //選択中のレイヤーに追加する
                LayerManager.Selected?.Add(freeForm);
            }
            else
            {
                //指定のグループに追加する
                group.Add(freeForm);
            }

            // The free-form is passed to SelectionManager.Select even when no layer was selected
            // and it was therefore not added anywhere.
            SelectionManager.Select(freeForm);
        }

        /// <summary>
        /// 指定されたオブジェクトが含まれているコンテナを検索します。
        /// </summary>
        /// <param name="obj">検索するオブジェクト</param>
        /// <returns>検査の結果見つかったコンテナ。見つからない場合はnull。</returns>
        public IBaseSCObjectContainer FindContainer(IScanCanvasObject obj)
        {
            // Returns null for null. ParentLayer is used as a shortcut; when it is null, the
            // container is searched by Id across layers and then groups.
            if (obj == null)
            {
                return null;
            }

            IBaseSCObjectContainer container = obj.ParentLayer;
            return container ?? FindContainer(obj.Id);
        }

        /// <summary>
        /// Only direct children are compared, with no recursion; the result is the container itself
        /// or null.
        /// </summary>
        IBaseSCObjectContainer FindContainerSub(IBaseSCObjectContainer container, int id)
        {
            IBaseSCObjectContainer found = null;
            foreach (var o in container.Items.Items)
            {
                if (o.Id == id)
                {
                    found = container;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// 指定のIdを持つオブジェクトを格納しているコンテナーを検索します。
        /// </summary>
        /// <param name="id">検索するId。</param>
        /// <returns>検査の結果見つかったコンテナ。見つからない場合はnull。</returns>
        public IBaseSCObjectContainer FindContainer(int id)
        {
            // Layers are searched first; the groups known to GroupManager are searched only if no
            // layer holds the Id directly. The first container found is returned.
            IBaseSCObjectContainer found = null;

            foreach (var l in LayerManager.Layers.Items)
            {
                found = FindContainerSub(l, id);
                if (found != null)
                {
                    break;
                }
            }

            if (found == null)
            {
                foreach (var g in GroupManager.Items.Items)
                {
                    found = FindContainerSub(g, id);
                    if (found != null)
                    {
                        break;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// オブジェクトがシーンを構成する内部オブジェクトに含まれているかを確認します。
        /// </summary>
        /// <param name="obj">検査するオブジェクト</param>
        /// <returns>シーンを構成する内部オブジェクトに含まれている場合はtrue。それ以外はfalse。</returns>
        public bool ExistInTree(IScanCanvasObject obj)
        {
            // Walks up the containers: the container of obj, then the container of that container
            // treated as a group, and so on. It returns true on reaching a layer and false when no
            // container is found. For an object in group G1, inside G2, inside layer L, the walk
            // visits G1, G2 and then L, giving true. A container that is neither a layer nor a
            // group becomes null through the IGroup cast, and FindContainer(null) returns null,
            // which ends the loop.
            var exist = false;
            for (var container = FindContainer(obj);
                container != null;
                container = FindContainer(container as IGroup))
            {
                if (container is ILayer)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        /// <summary>
        /// オブジェクトを指定されたマネージャーに移動します。
        /// </summary>
        /// <param name="objects">移動するオブジェクト群</param>
        /// <param name="target">移動先マネージャー</param>
        /// <param name="targetContainer">指定がある場合は移動先のコンテナー</param>
        /// <returns>処理の成功失敗</returns>
        public bool MoveTo(IList<IScanCanvasObject> objects, IManager target, IBaseSCObjectContainer targetContainer = null)
        {
            // Returns false when there is no target, no objects, or neither a given container nor
            // any layer in the target manager.
            if (target == null || objects.Count < 1)
            {
                return false;
            }

            var currentContainer = targetContainer;
            if (currentContainer == null && target.LayerManager.Layers.Items.Count > 0)
            {
                currentContainer = target.LayerManager.Layers[0];
            }
            if (currentContainer == null)
            {
                return false;
            }

            // The target's selection is cleared so that only the copied objects that were selected
            // here end up selected there.
            target.SelectionManager.Clear();

            // Finds the smallest left and top of the rotated bounds over all objects that have a
            // frame. Each clone is then placed at its offset from that corner, which keeps the
            // layout: bounds at (30, 50) and (10, 80) give a corner of (10, 50) and offsets of
            // (20, 0) and (0, 30). Objects without a frame are neither measured nor moved.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            foreach (var o in objects)
            {
                var f = o.ObjFrame;
                if (f != null)
                {
                    var bounds = f.RotatedBounds.Rect;
                    if (bounds.Left < minX)
                    {
                        minX = bounds.Left;
                    }
                    if (bounds.Top < minY)
                    {
                        minY = bounds.Top;
                    }
                }
            }

            foreach (var o in objects)
            {
                var f = o.ObjFrame;
                if (f != null)
                {
                    var bounds = f.RotatedBounds.Rect;
                    var newObj = Clipboard.AbsCloneTo(target, bounds.Left - minX, bounds.Top - minY, o);
                    // Selection state carries over from the original to its clone in the target.
                    if (SelectionManager.IsSelected(o) == true)
                    {
                        target.SelectionManager.Select(newObj);
                    }
                    // The original is detached from its container here: a layer uses Remove, while
                    // a group uses RemoveForce and then removes itself if it has become empty.
                    var container = FindContainer(o);
                    var group = container as IGroup;
                    if (group == null)
                    {
                        container.Remove(o);
                    }
                    else
                    {
                        group.RemoveForce(o);
                        group.RemoveIfEmpty();
                    }

                    // The original's figure is also taken off this canvas.
                    CanvasManager.Remove(o.GetFigure());
                }
            }

            // Collects every group still in this manager. GetAllObjects visits a group before the
            // groups nested in it, so reversing the list puts inner groups before their parents
            // and they are checked for emptiness first.
            var newGroups = new List<IGroup>();
            GetAllObjects((IScanCanvasObject obj) =>
            {
                var newGroup = obj.AsGroup();
                if (newGroup != null)
                {
                    newGroups.Add(newGroup);
                }
            });
            newGroups.Reverse();
            foreach (var group in newGroups)
            {
                group.RemoveIfEmpty();
            }
            // This manager's selection is refreshed after the removals, then the target's
            // selection status is updated to match the new selection.
            SelectionManager.Update();
            target.SelectionImpl.SetSelectionStatus();
            return true;
        }

        /// <summary>
        /// Detaches each object from its current container, choosing the removal call by container
        /// type: RemoveForMoveTo for layers, RemoveWithout1Check when the container is the target
        /// group itself, and RemoveForAdd otherwise. Objects without a container are skipped.
        /// </summary>
        void RemoveFromParent(IList<IScanCanvasObject> objects, IBaseSCObjectContainer targetContainer, ref int index)
        {
            foreach (var o in objects)
            {
                var container = FindContainer(o);
                if (container != null)
                {
                    // The position is read before removal so that the insertion index can be
                    // corrected afterwards.
                    int idx = container.Items.IndexOf(o);
                    if (container is ILayer)
                    {
                        ((ILayer)container).RemoveForMoveTo(o);
                    }
                    else if (container == targetContainer && container is IGroup)
                    {
                        ((IGroup)container).RemoveWithout1Check(o);
                    }
                    else
                    {
                        container.RemoveForAdd(o);
                    }

                    // Removing an item that sits before the insertion point in the same container
                    // shifts that point down by one. With target items [a, b, c, d], index 3 and b
                    // (at 1) being moved, index becomes 2.
                    if (container == targetContainer && index > idx)
                    {
                        index = index - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Each object is moved to the same index in turn. ParentLayer is set to the target when it
        /// is a layer and to null when it is a group. An add message is sent for each object, and a
        /// target group rechecks its status after each one.
        /// </summary>
        void AddToContainer(IList<IScanCanvasObject> objects, IBaseSCObjectContainer targetContainer, int index)
        {
            if (targetContainer == null)
            {
                return;
            }

            var folder = targetContainer as ILayer;
            foreach (var o in objects)
            {
                targetContainer.Items.Move(index, o);
                o.ParentLayer = folder;
                SCObjectContainerUtils.SendAddMessage(this, targetContainer, o);
                (targetContainer as IGroup)?.CheckGroupStatus();
            }
        }

        /// <summary>
        /// Only groups at the top level of the list are changed; groups nested inside them are not
        /// visited.
        /// </summary>
        private void SetGroupChildLock(IList<IScanCanvasObject> objects, bool childLock)
        {
            foreach (var o in objects)
            {
                var g = o.AsGroup();
                if (g != null)
                {
                    g.ChildLock = childLock;
                }
            }
        }

        /// <summary>
        /// オブジェクトを指定されたコンテナーに移動します。
        /// </summary>
        /// <param name="objects">移動するオブジェクト群</param>
        /// <param name="targetContainer">移動先のコンテナー</param>
        /// <param name="index">移動先のコンテナー内でのZ位置</param>
        public void MoveTo(IList<IScanCanvasObject> objects, IBaseSCObjectContainer targetContainer, int index)
        {
            // Every occurrence of the target group is removed from the list, so a group is never
            // moved into itself. When the target is a layer, targetGroup is null.
            var targetGroup = targetContainer as IGroup;
            while (objects.IndexOf(targetGroup) > -1)
            {
                objects.Remove(targetGroup);
            }

            // The selection is copied before anything moves and is restored once the objects are
            // in place.
            ZIndexSolver.BeginUpdate();
            var selection = SelectionManager.Items.ToArray();
            try
            {
                // Top-level groups are child-locked only while they are being removed and
                // re-added.
                SetGroupChildLock(objects, true);
                RemoveFromParent(objects, targetContainer, ref index);
                AddToContainer(objects, targetContainer, index);
                SetGroupChildLock(objects, false);
                // Moving into a group opens the group editor on it; moving into a layer closes any
                // open group editor.
                if (targetGroup != null)
                {
                    EditModeManager.StartGroupEditor(targetGroup, true);
                }
                else
                {
                    EditModeManager.EndGroupEditor();
                }
                SelectionManager.Clear();
                SelectionManager.Select(selection);
                SelectionManager.Update(selection);
            }
            finally
            {
                // EndUpdate runs even if the move throws, but Sort is reached only when the move
                // succeeds.
                ZIndexSolver.EndUpdate();
            }
            ZIndexSolver.Sort(this);
        }

        /// <summary>
        /// Switches to the select tool and ends group and text editing before clearing layers,
        /// groups, element mode and the canvas. CreateNew and Dispose both use it.
        /// </summary>
        void ClearAllObjects()
        {
            ToolManager.ChangeTool<ToolSelect>();
            EditModeManager.EndGroupEditor();
            TextObjectCanvasManager.EndTextEdit();
            LayerManager.Clear();
            GroupManager.Clear();
            ElementManager.EndMode();
            CanvasManager.Clear();
        }

        /// <summary>
        /// 新規オブジェクトシーンを作成します。
        /// </summary>
        /// <param name="newLayerName">作成するオブジェクトシーンの名称</param>
        public void CreateNew(string newLayerName)
        {
            // History is suspended so that clearing the scene and creating the first layer are not
            // recorded as undoable steps; the finally block lifts the suspension and re-sorts Z
            // order even when a step throws.
            HistoryManager.Prohibit(true);
            ZIndexSolver.BeginUpdate();
            try
            {
                ClearAllObjects();

                // The new layer becomes the selected layer, so AddFreeForm without a group adds to
                // it.
                var l = LayerManager.Create(newLayerName);
                LayerManager.Selected = l;
            }
            finally
            {
                HistoryManager.Unprohibit(true);
                ZIndexSolver.EndUpdate();
                ZIndexSolver.Sort(this);
            }
            SelectionManager.Clear();
        }

        /// <summary>
        /// キャンバスのズーム機能の割り当て状態を判定します。
        /// </summary>
        /// <param name="delta">マウスホイールの回転量</param>
        /// <returns>キャンバスのズーム機能の割り当て状態</returns>
        public MouseWheelZoomActionParam CalcWheelZoomByCallback(int delta)
        {
            // The result starts at the current ScalePercent. A zoom is computed only when the
            // pressed modifier keys are registered in MouseWheelZoomConfig and neither of the two
            // lowest bits of the current tool's InputDeviceStatus is set. Otherwise the result is
            // (false, current scale).
            double value = CanvasManager.ScalePercent;
            ModifierKeyCombination keys = ModifierKeyCombination.Create(Global.InputDevices.Keyboard);
            var isOtherTool = (ToolManager.Current.InputDeviceStatus & 3) != 0;
            var result = MouseWheelZoomConfig.Contains(keys) && !isOtherTool;
            if (result)
            {
                value = MouseWheelZoomConfig.Invoke(keys, delta, CanvasManager.ScalePercent);
            }
            return new MouseWheelZoomActionParam(result, value);
        }

        /// <summary>
        /// フリーフォームが切抜き範囲内にあるかを確認します。
        /// </summary>
        /// <param name="freeForm">検査するフリーフォーム</param>
        /// <returns>切り抜き範囲内にあるフリーフォームはtrue。それ以外はfalse。</returns>
        public bool CheckCutArea(IFreeForm freeForm)
        {
            // A Tiling canvas always passes. Otherwise every flattened figure's bounds must lie
            // inside the work area; a free-form with no figures passes because All is true for an
            // empty set.
            if (this.CanvasManager.Type == CanvasMatType.Tiling)
            {
                return true;
            }
            var workArea = CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin;
            return (freeForm as BaseFreeForm).GetFlatten(false).Figures.All(f => workArea.Contains(f.GetBounds()));
        }

        /// <summary>
        /// フリーフォームが配置禁止領域内にあるかを確認します。
        /// </summary>
        /// <param name="freeForm">検査するフリーフォーム</param>
        /// <returns>配置禁止領域内ではないフリーフォームはtrue。それ以外はfalse。</returns>
        public bool CheckAlignMark(IFreeForm freeForm)
        {
            // Returns true when no align mark is actually visible. A figure whose bounds touch no
            // mark is dropped from further checks. Any figure whose bounds a mark contains fails
            // at once.
            if (!CanvasManager.AlignMarkActuallyVisible)
            {
                return true;
            }
            var alignMarks = CanvasManager.AlignMarkAreas;
            var figures = (freeForm as BaseFreeForm).GetFlatten(false).Figures.ToDictionary(f => f, f => f.GetBounds());
            // A copy of the entries is iterated so that entries can be removed from the dictionary
            // during the loop.
            foreach (var figure in figures.ToList())
            {
                if (alignMarks.All(a => !a.IntersectsWith(figure.Value)))
                {
                    figures.Remove(figure.Key);
                }
                if (alignMarks.Any(a => a.Contains(figure.Value, -1)))
                {
                    return false;
                }
            }
            if (figures.Count == 0) return true;
            // The remaining figures touch a mark: each fails if a mark contains any of its segment
            // bounds or if the figure intersects the work area geometry.
            foreach (var figure in figures.Keys)
            {
                if (figure.Items.Any(seg => alignMarks.Any(a => a.Contains(seg.Bounds, -1))))
                {
                    return false;
                }
                if (figure.IntersectsWith(CanvasManager.WorkAreaGeometry))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// オプジェクトを取り除きます。
        /// </summary>
        public virtual void Dispose()
        {
            // The message center is stopped before the scene is cleared.
            MessageCenter.Stop();
            ClearAllObjects();
        }
    }
}
