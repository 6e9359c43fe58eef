/*
 * Wraps one canvas object as a node in the layer tree view. Name, visibility, lock and selection
 * read from and write through to the wrapped object, while a LayerModel built from it supplies
 * default names and thumbnail data. The visibility and lock commands change the canvas object
 * inside a HistoryProhibitManager scope, then raise the image properties that are derived from it.
 * Drag-and-drop is gated by CanDrop, which combines an injected predicate with structural rules:
 * the lock state, special groups, the parent and descendant relation, and a nesting limit of
 * MAX_LAYER_DEPTH. Equality is decided by the wrapped object's Id, so a clone equals its source.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using TORMENEX.Core.Interface;
using TORMENEX.Core.Model;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using MvvmCross.ViewModels;
using ScanCanvas;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using ScanCanvas.Tool;
using Strings = RenveLor.Resources.Strings.Resources;
using LineProperty = ScanCanvas.Figure.LineProperty;

namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// レイヤウィンドウ表示オブジェクト
    /// </summary>
    public class LayerDisplayObject : MvxNotifyPropertyChanged,ITreeViewItemContext, IEquatable<LayerDisplayObject>, IScanCanvasObjectOwner
    {
        #region メンバ変数

        /// <summary>
        /// Created from ScanCanvasObject in both constructors, so each instance, clones included,
        /// has its own thumbnail data.
        /// </summary>
        private LayerModel layerModel;

        /// <summary>
        /// Resolved once per constructor and used by the image getters CutDrawImage,
        /// VisibilityImage and LockImage.
        /// </summary>
        private IImagePathService imagePathServicce;

        /// <summary>
        /// グループのモード最大数
        /// </summary>
        public const int MAX_LAYER_DEPTH = 4;

        #endregion
        #region プロパティ

        /// <summary>
        /// 紐づくスキャンキャンバスオブジェクト
        /// </summary>
        public IScanCanvasObject ScanCanvasObject { get; private set; }

        /// <summary>
        /// アートボードID
        /// </summary>
        public int ArtBoardID { get; set; }


        /// <summary>
        /// 階層
        /// </summary>
        public int Hierarchy
        {
            // Counts levels by walking Parent up to the root, starting at 1. For example, a
            // top-level item gives 1, and a child of a top-level group gives 2.
            get
            {
                var depth = 1;
                var parent = Parent;

                while(parent != null)
                {
                    depth++;
                    parent = parent.Parent;
                }

                return depth;
            }
            // Assigned values are discarded, because depth is always derived from the Parent
            // chain.
            set
            {

            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return ScanCanvasObject.Name;
            }
            // Writes through to the canvas object and raises PropertyChanged only when the text
            // actually differs.
            set
            {
                if (ScanCanvasObject.Name != value)
                {
                    ScanCanvasObject.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        private bool isExpanded;
        /// <summary>
        /// 子を展開するか否かのフラグ
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }

            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                }
            }
        }


        /// <summary>
        /// 親
        /// </summary>
        public ITreeViewItemContext Parent { get; set; }

        /// <summary>
        /// While ShouldUpdateThumbnail is true, every read regenerates the thumbnail before
        /// returning it. The image and XAML getters below behave the same way.
        /// </summary>
        public DrawingPath ThumbnailPath
        {
            get
            {
                if (ShouldUpdateThumbnail)
                {
                    layerModel.ThumbnailData.UpdateThumbnail();
                }
                return layerModel.ThumbnailData.Path;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string ThumbnailImage
        {
            get
            {
                if (ShouldUpdateThumbnail)
                {
                    layerModel.ThumbnailData.UpdateThumbnail();
                }
                return layerModel.ThumbnailData.ImageBase64;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string ThumbnailImageXaml
        {
            get
            {
                if (ShouldUpdateThumbnail)
                {
                    layerModel.ThumbnailData.UpdateThumbnail();
                }
                return layerModel.ThumbnailData.ImageXaml;
            }
        }

        /// <summary>
        /// Defaults to true. Setting it to false makes the thumbnail getters return the data
        /// generated last instead of rebuilding it on each read.
        /// </summary>
        public bool ShouldUpdateThumbnail { get; set; } = true;

        /// <summary>
        /// 子要素
        /// </summary>
        private ObservableCollectionEx<ITreeViewItemContext> children;
        /// <summary>
        /// Created on first read and hooked to Children_CollectionChanged, so adding or removing a
        /// child raises PropertyChanged for Children. A collection assigned through the setter is
        /// stored as is, and this class does not hook it.
        /// </summary>
        public ObservableCollectionEx<ITreeViewItemContext> Children
        {
            get
            {
                if (children == null)
                {
                    children = new ObservableCollectionEx<ITreeViewItemContext>();
                    children.CollectionChanged += Children_CollectionChanged;
                }

                return children;
            }

            set
            {
                children = value;
            }
        }

        /// <summary>
        /// ドロップ時の挙動変数
        /// </summary>
        public Action<ITreeViewItemContext, ITreeViewItemContext> DropAction { get; set; }

        /// <summary>
        /// ドロップが許可されるか否か
        /// </summary>
        private Func<LayerDisplayObject, bool> canDrop;

        /// <summary>
        /// 一般コンテキストメニューアイテム
        /// </summary>
        public ObservableCollection<IContextMenuItemContext> ContextMenuItemCollection { get; set; }

        /// <summary>
        /// 属性コンテキストのためのコンテキストメニューアイテムコレクション
        /// </summary>
        private ObservableCollection<IContextMenuItemContext> attributeContextMenuItemCollection;
        public ObservableCollection<IContextMenuItemContext> AttributeContextMenuItemCollection
        {
            get
            {
                return attributeContextMenuItemCollection;
            }
            // Points every AttributeContextMenuItem in the new collection at this layer, so the
            // menu acts on it. Other item types are left untouched. The value must be non-null,
            // because OfType enumerates it.
            set
            {
                attributeContextMenuItemCollection = value;
                foreach (var item in attributeContextMenuItemCollection.OfType<AttributeContextMenuItem>())
                {
                    item.TargetObject = this;
                }
                RaisePropertyChanged(() => AttributeContextMenuItemCollection);
            }
        }

        /// <summary>
        /// グループのコンテキストメニューアイテムコレクション
        /// </summary>
        private ObservableCollection<IContextMenuItemContext> groupContextMenuItemCollection;
        public ObservableCollection<IContextMenuItemContext> GroupContextMenuItemCollection
        {
            get
            {
                return groupContextMenuItemCollection;
            }
            set
            {
                groupContextMenuItemCollection = value;
                RaisePropertyChanged(() => GroupContextMenuItemCollection);
            }
        }

        /// <summary>
        /// レイヤー状態のフラグ
        /// </summary>
        public LayerTypes LayerType { get; set; }

        /// <summary>
        /// Only Object layers get an icon, and ScanCanvasObject must then convert with AsFreeForm.
        /// Image figures, pierced rhinestone forms and guide lines return null. Emboss, Foil and
        /// unlisted types reuse the Cut icon.
        /// </summary>
        public string CutDrawImage
        {
            get
            {
                if (LayerType == LayerTypes.Object)
                {
                    var formObject = ScanCanvasObject.AsFreeForm();
                    if (formObject.Figure.IsImage)
                    {
                        return null;
                    }

                    if (formObject is RhinestoneFreeForm && formObject.IsPierce)
                    {
                        return null;
                    }

                    if (formObject.IsGuideLine)
                    {
                        return null;
                    }

                    var img = imagePathServicce;

                    return formObject.LineProp.CutDraw switch
                    {
                        LineProperty.CutDrawType.Cut => img.GetImagePath(ImageResourceTypes.CutDraw_Cut),
                        LineProperty.CutDrawType.Draw => img.GetImagePath(ImageResourceTypes.CutDraw_Draw),
                        LineProperty.CutDrawType.Perforating => img.GetImagePath(ImageResourceTypes.CutDraw_Pierce),
                        _ => img.GetImagePath(ImageResourceTypes.CutDraw_Cut),
                    };
                }
                return null;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Unlike CutDrawImage, this getter does not exclude image, pierced or guide-line objects.
        /// Any type other than Cut, Draw or Perforating gets the operation title text.
        /// </summary>
        public string CutDrawTooltip
        {
            get
            {
                if (LayerType == LayerTypes.Object)
                {
                    return ScanCanvasObject.AsFreeForm().LineProp.CutDraw switch
                    {
                        LineProperty.CutDrawType.Cut => Strings.LINE_ATTRIBUTE_CUT,
                        LineProperty.CutDrawType.Draw => Strings.LINE_ATTRIBUTE_DRAW,
                        LineProperty.CutDrawType.Perforating => Strings.LINE_ATTRIBUTE_PIERCE,
                        _ => Strings.TITLE_OPERATION,
                    };
                }
                return null;
            }
        }



        private PropertyBindableCommand? visibilityButtonCommand;
        /// <summary>
        /// 表示・非表示ボタンのコマンド
        /// </summary>
        public PropertyBindableCommand VisibilityButtonCommand
        {
            get
            {
                // The command is created once and cached. The toggle runs inside the
                // HistoryProhibitManager scope, and that scope is disposed before the
                // notifications fire. VisibilityImage and VisibilityImageChecked are computed from
                // the canvas object and do not notify on their own, so both are raised here by
                // hand. CanExecute is always true.
                return visibilityButtonCommand ?? (visibilityButtonCommand = new PropertyBindableCommand(() =>
                                                                  {

                                                                      using (new HistoryProhibitManager(ScanCanvasObject.Manager.HistoryManager))
                                                                      {
                                                                          ScanCanvasObject.Visible = !ScanCanvasObject.Visible;
                                                                      }

                                                                      RaisePropertyChanged(() => VisibilityImage);
                                                                      RaisePropertyChanged(() => VisibilityImageChecked);

                                                                  }, () =>
                                                                  {
                                                                      return true;
                                                                  }));
            }
        }

        /// <summary>
        /// 表示・非表示ボタンのボタン
        /// </summary>
        public string VisibilityImage
        {
            get
            {
                switch (LayerType)
                {
                    case LayerTypes.Object:
                    case LayerTypes.Group:
                    case LayerTypes.Attach:
                        // Shows the eye icon only while the object is visible. A hidden object,
                        // like any other layer type, gives null.
                        return ScanCanvasObject.Visible ? imagePathServicce.GetImagePath(ImageResourceTypes.Layer_Eye) : null;
                }
                return null;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        private PropertyBindableCommand? lockButtonCommand;
        /// <summary>
        /// ロック・アンロックボタンのコマンド
        /// </summary>
        public PropertyBindableCommand LockButtonCommand
        {
            get
            {
                // Same pattern as the visibility command. Locking goes through
                // SCObjectImpl.SetLock with a one-element array instead of setting Locked
                // directly.
                return lockButtonCommand ?? (lockButtonCommand = new PropertyBindableCommand(() =>
                                                             {
                                                                 using (new HistoryProhibitManager(ScanCanvasObject.Manager.HistoryManager))
                                                                 {
                                                                     ScanCanvasObject.Manager.SCObjectImpl.SetLock(new[] { ScanCanvasObject }, !ScanCanvasObject.Locked);
                                                                 }
                                                                 RaisePropertyChanged(() => LockImage);
                                                                 RaisePropertyChanged(() => LockImageChecked);
                                                             }, () =>
                                                             {
                                                                 return true;
                                                             }));
            }
        }

        /// <summary>
        /// ロック・アンロックボタンのボタン
        /// </summary>
        public string LockImage
        {
            get
            {
                switch (LayerType)
                {
                    case LayerTypes.Object:
                    case LayerTypes.Group:
                    case LayerTypes.Attach:
                        // Shows the lock icon only while the object is locked, and null when it is
                        // unlocked.
                        return ScanCanvasObject.Locked ? imagePathServicce.GetImagePath(ImageResourceTypes.Layer_Lock) : null;
                }
                return null;
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// レイヤーID
        /// </summary>
        public int layerId { get; set; }

        #endregion
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scanCanvasObject">スキャンキャンバスオブジェクト</param>
        /// <param name="dropAction">ドロップ挙動</param>
        /// <param name="contextMenuItemCollection">一般コンテキストメニューアイテムコレクション</param>
        /// <param name="layerType">レイヤー種別</param>
        public LayerDisplayObject(IScanCanvasObject scanCanvasObject, LayerTypes layerType,
                                  Action<ITreeViewItemContext, ITreeViewItemContext> dropAction,
                                  ObservableCollection<IContextMenuItemContext> contextMenuItemCollection,
                                  ObservableCollection<IContextMenuItemContext> attributeContextMenuItemCollection,
                                  ObservableCollection<IContextMenuItemContext> groupContextMenuItemCollection,
                                  Func<LayerDisplayObject, bool> canDrop = null,
                                  ITreeViewItemContext parent = null)
        {
            // ScanCanvasObject must be set first, because both LayerModel and the Name assignment
            // below read it.
            ScanCanvasObject = scanCanvasObject;
            layerModel = new LayerModel(ScanCanvasObject);
            imagePathServicce = CDI.Resolve<IImagePathService>();
            LayerType = layerType;
            IsExpanded = true;
            IsEditing = false;
            this.canDrop = canDrop;

            DropAction = dropAction;
            ContextMenuItemCollection = contextMenuItemCollection;
            // This goes through the property setter rather than the field, so the attribute menu
            // items get this layer as their TargetObject.
            AttributeContextMenuItemCollection = attributeContextMenuItemCollection;
            GroupContextMenuItemCollection = groupContextMenuItemCollection;
            Parent = parent;

            // When the canvas object has a null or empty name, the default from LayerModel is
            // written back to the canvas object through the Name setter.
            Name = string.IsNullOrEmpty(scanCanvasObject.Name) ? layerModel.GetDefaultName() : scanCanvasObject.Name;
            InsertionPosition = InsertionPosition.None;
        }

        /// <summary>
        /// Detaches the handler that the Children getter attached to the lazily created collection.
        /// </summary>
        ~LayerDisplayObject()
        {
            if (children != null)
            {
                children.CollectionChanged -= Children_CollectionChanged;
            }
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="layerDisplayObject">コピー元</param>
        public LayerDisplayObject(LayerDisplayObject layerDisplayObject)
        {
            // Shares the same Children collection and canvas object with the source rather than
            // copying them; expansion is not carried over.
            ArtBoardID = layerDisplayObject.ArtBoardID;
            // Reading the source's Children creates and hooks the source's collection if it had
            // none. This instance stores it through the setter, so its own handler is not
            // attached.
            Children = layerDisplayObject.Children;
            canDrop = layerDisplayObject.canDrop;

            DropAction = layerDisplayObject.DropAction;
            ScanCanvasObject = layerDisplayObject.ScanCanvasObject;
            layerModel = new LayerModel(ScanCanvasObject);
            imagePathServicce = CDI.Resolve<IImagePathService>();
            LayerType = layerDisplayObject.LayerType;
            ContextMenuItemCollection = layerDisplayObject.ContextMenuItemCollection;
            // The fields are copied directly, bypassing the setters, so the attribute items keep
            // the TargetObject the source gave them and no notifications are raised.
            attributeContextMenuItemCollection = layerDisplayObject.attributeContextMenuItemCollection;
            groupContextMenuItemCollection = layerDisplayObject.groupContextMenuItemCollection;
            Parent = layerDisplayObject.Parent;
            // Writes the source's name to the same shared canvas object, so the Name setter sees
            // no change.
            Name = layerDisplayObject.Name;

            // IsEditing and layerId are not copied either; they keep their defaults.
            InsertionPosition = InsertionPosition.None;
        }
        #endregion

        #region メソッド
        /// <summary>
        /// Re-raises any change in the child collection as a Children property change, so bindings
        /// that depend on the collection refresh.
        /// </summary>
        private void Children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => Children);
        }

        /// <summary>
        /// 選択状態を設定する
        /// </summary>
        /// <param name="condition">true:本クラスが集約するスキャンキャンバスオブジェクトを選択ツールで選択状態に設定する。false:非選択状態に設定する。</param>
        private void SetSelectionCondition(bool condition)
        {
            var manager = ScanCanvasObject.Manager;
            var scanCanvasObject = ScanCanvasObject;

            // Returns without selecting when the layer type does not match the object. An Object
            // layer needs a free-form object, and a Group or Attach layer needs a group. Other
            // layer types pass through.
            if (LayerType == LayerTypes.Object && !scanCanvasObject.IsFreeForm())
            {
                return;
            }

            // && binds tighter than ||, so this reads as (Group and not a group) or (Attach and
            // not a group).
            if (LayerType == LayerTypes.Group && !scanCanvasObject.IsGroup() ||
                LayerType == LayerTypes.Attach && !scanCanvasObject.IsGroup())
            {
                return;
            }

            if (condition)
            {
                manager.SelectionImpl.SelectAndEdit(scanCanvasObject);
            }
            else
            {
                manager.SelectionImpl.Deselect(new[] { scanCanvasObject });
            }
        }
        #endregion

        /// <summary>
        /// 選択状態
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // The wrapped object must implement ISelectable, or this cast throws.
                return ((ISelectable)ScanCanvasObject).Selected;
            }
            set
            {
                if (((ISelectable)ScanCanvasObject).Selected != value)
                {
                    // When the rhinestone input tool is active, it is swapped for the select tool
                    // before the selection changes. The ?. chain skips this when there is no
                    // manager or tool manager.
                    if (ScanCanvasObject.Manager?.ToolManager?.Current is ToolInputRhinestone)
                    {
                        ScanCanvasObject.Manager.ToolManager.ChangeTool<ToolSelect>();
                    }

                    SetSelectionCondition(value);
                    // Raised even when SetSelectionCondition returned early. Because the getter
                    // reads the canvas object, bindings then see the canvas's actual state.
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// オブジェクトクローン
        /// </summary>
        /// <returns>オブジェクトのクローン</returns>
        public ITreeViewItemContext Clone()
        {
            // Returns a copy through the copy constructor. It shares the canvas object, children
            // and menus, but has its own LayerModel.
            return new LayerDisplayObject(this);
        }

        /// <summary>
        /// ハッシュ値を返却する
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from the wrapped canvas object, so the source and its clone hash
            // alike.
            return ScanCanvasObject.GetHashCode();
        }

        /// <summary>
        /// オブジェクトからの比較判定
        /// </summary>
        /// <param name="other">対象のオブジェクト</param>
        /// <returns>比較の結果</returns>
        public bool Equals(LayerDisplayObject other)
        {
            return Equals(other.ScanCanvasObject);
        }

        /// <summary>
        /// The insertion guide appears exactly when a drop would be accepted.
        /// </summary>
        public bool ShouldShowInsertionGuide(IInsertableItemContext orgContext)
        {
            return CanDrop(orgContext);
        }

        public bool CanDrop(IInsertableItemContext orgContext)
        {
            // A null injected predicate counts as allowed. The predicate is evaluated with this
            // item as the drop target, and only if it passes do the structural checks run, with
            // this as dstItem. orgContext must be a LayerDisplayObject, or the cast throws.
            return (canDrop?.Invoke(this) ?? true) && CanDrop(this, (LayerDisplayObject)orgContext);
        }
        /// <summary>
        /// Returns true only when orgItem is a direct child of dstItem and the position on that
        /// parent is neither Inside nor Middle. In that case CanDrop refuses the drop. Dropping
        /// Inside or Middle on the item's own parent is not blocked by this check.
        /// </summary>
        private bool checkParent(LayerDisplayObject dstItem, LayerDisplayObject orgItem)
        {
            var parent = orgItem.Parent;

            //orgItemのparentがいない場合
            if (parent == null)
            {
                return false;
            }

            //orgItemのparentがdstItemと違う場合
            if (parent.Equals(dstItem) == false)
            {
                return false;
            }

            //orgItemのparentからの挿入位置が同じ場所に対してだと、移動が発生しないのでNGの場合
            if (parent.InsertionPosition == InsertionPosition.Inside ||
                parent.InsertionPosition == InsertionPosition.Middle)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ツリービューで要素が移動できるか判定する
        /// </summary>
        /// <param name="dstItem">移動先のアイテム</param>
        /// <param name="orgItem">移動したいアイテム</param>
        /// <returns>移動できればtrue</returns>
        public bool CanDrop(LayerDisplayObject dstItem, LayerDisplayObject orgItem)
        {
            //レイヤがロックされていたら移動できないはず
            var locked = orgItem.ScanCanvasObject.Locked;

            //挿入したい位置がorgItemの親と同じだったらfalse
            var sameParent = checkParent(dstItem, orgItem);

            //移動元の親がSpecialGroupだったら
            var sourceInSpecialGroup = ((LayerDisplayObject)orgItem.Parent)?.ScanCanvasObject is SpecialGroup;

            //ドロップ先の親がSpecialGroupだったら
            var targetInSpecialGroup = ((LayerDisplayObject)dstItem.Parent)?.ScanCanvasObject is SpecialGroup;

            //Dst SpecialGroup Child to edit child
            var dropBesideSpecialGroup = dstItem.ScanCanvasObject is SpecialGroup &&
                !(dstItem.InsertionPosition == InsertionPosition.Inside || dstItem.InsertionPosition == InsertionPosition.Middle);

            //同じ要素に上に移動できるか
            var sameItem = orgItem.Equals(dstItem);

            //orgItemの子孫にdstItemがないかを判定する
            var descendant = TreeCollection<ITreeViewItemContext>.IsParentDescendant(orgItem, dstItem);

            //グループ同士を結合しようとする時、移動先にグループ全体を入れる場合空き階層が足りていなかったら
            var canDrop = canMergeGroups(orgItem);

            // Refused when dstItem lies inside orgItem's own subtree, or when the combined depth
            // would exceed MAX_LAYER_DEPTH.
            var result =
                locked == false &&
                sourceInSpecialGroup == false &&
                sameParent == false &&
                targetInSpecialGroup == false &&
                dropBesideSpecialGroup == false &&
                sameItem == false &&
                descendant == false &&
                canDrop == true;

            return result;

        }

        /// <summary>
        /// グループ同士をグループにドロップした際に、空き階層が足りないかどうかをチェックする関数
        /// </summary>
        /// <param name="orgItem">移動したいオブジェクト</param>
        /// <returns>結合が問題なければtrue、はみ出る場合はfalse</returns>
        private bool canMergeGroups(LayerDisplayObject orgItem)
        {
            //dstのアイテムは同じ階層のグループorグループに挿入出来ない認識
            //選択しているものがレイヤー/自由シェイプ・自由シェイプグループだったら当たり判定無し
            if (orgItem.LayerType != LayerTypes.Group && orgItem.LayerType != LayerTypes.Attach)
            {
                // Only Group and Attach items carry nested levels, so any other item skips the
                // depth check.
                return true;
            }

            // The value starts at 0, so an item with no children ends with its own Hierarchy,
            // which makes maxDepth 0.
            var depth = 0;

            //orgItemの一番深く見えている部分を取得する
            getDeepestItemHierarchy(orgItem, ref depth);


            //orgItemの一番深い部分とorgItemとの差はどれだけあるか
            var maxDepth = depth - orgItem.Hierarchy;

            // For example, take a group at level 2 whose deepest leaf is at level 4, so maxDepth
            // is 2. Dropping it on an Object layer at level 2 gives 2 + 2 = 4, which is allowed.
            // Dropping it beside a group at level 2 with a position other than Inside or Middle
            // gives 2 + 2 + 1 = 5, which is refused.
            if (LayerType == LayerTypes.Object || InsertionPosition == InsertionPosition.Inside || InsertionPosition == InsertionPosition.Middle)
            {
                //先頭に追加だから最大深度とこれからドロップするオブジェクトの階層が合わせて4以下だったらOKなので
                return (Hierarchy + maxDepth <= MAX_LAYER_DEPTH);
            }
            else
            {
                //先頭以外にドロップするから間が一つ空くので間に挿入する分も足すと最大深度とこれからドロップするオブジェクトの階層が合わせて5以下だったら4以下だからOK
                return (Hierarchy + maxDepth + 1 <= MAX_LAYER_DEPTH);
            }
        }

        /// <summary>
        /// 引数のアイテムから一番深く見えているものを取得する
        /// </summary>
        /// <param name="parent">検索対象のアイテム</param>
        /// <param name="depth">引数のアイテムから一番深く見えているアイテムの現在の階層</param>
        public static void getDeepestItemHierarchy(LayerDisplayObject parent, ref int depth)
        {
            // Recurses through every child regardless of IsExpanded, and only leaves raise depth
            // to their Hierarchy. Reading Children creates an empty collection on leaves. Every
            // child must be a LayerDisplayObject.
            if (parent.Children.Count == 0)
            {
                if (depth < parent.Hierarchy)
                {
                    depth = parent.Hierarchy;
                }
                return;
            }
            foreach (var child in parent.Children)
            {
                getDeepestItemHierarchy((LayerDisplayObject)child, ref depth);
            }
        }

        /// <summary>
        /// モデルからの比較判定
        /// </summary>
        /// <param name="other">対象のモデル</param>
        /// <returns>比較の結果</returns>
        public bool Equals(ITreeViewItemContext other)
        {
            // other must be a LayerDisplayObject. Anything else makes otherObj null, and the
            // member access throws.
            var otherObj = other as LayerDisplayObject;

            return Equals(otherObj.ScanCanvasObject);
        }

        /// <summary>
        /// モデルからの比較判定
        /// </summary>
        /// <param name="other">対象のモデル</param>
        /// <returns>比較の結果</returns>
        public bool Equals(IScanCanvasObject other)
        {
            // Two wrappers, or a wrapper and a raw canvas object, count as equal when their Ids
            // match.
            return ScanCanvasObject.Id.Equals(other.Id);
        }

        public override bool Equals(object other)
        {
            // Tree items are checked first, so an object implementing both interfaces is compared
            // as a tree item. Values of any other type fall back to base.Equals.
            if (other is ITreeViewItemContext)
            {
                return Equals(other as ITreeViewItemContext);
            }

            if(other is IScanCanvasObject)
            {
                return Equals(other as IScanCanvasObject);
            }

            return base.Equals(other);
        }

        /// <summary>
        /// 子要素としてアイテムが挿入されるかどうかのフラグ
        /// </summary>
        public InsertionPosition InsertionPosition { get; set; }

        /// <summary>
        /// 表示・非表示ボタンのチェック状態
        /// </summary>
        public bool VisibilityImageChecked
        {
            get
            {
                switch (LayerType)
                {
                    case LayerTypes.Object:
                    case LayerTypes.Group:
                    case LayerTypes.Attach:
                        // Mirrors the visibility state for the three layer types that have the
                        // button. The visibility command raises this together with
                        // VisibilityImage.
                        return ScanCanvasObject.Visible ? true : false;
                }
                return false;
            }
        }

        /// <summary>
        /// ロック・アンロックボタンのチェック状態
        /// </summary>
        public bool LockImageChecked
        {
            get
            {
                switch (LayerType)
                {
                    case LayerTypes.Object:
                    case LayerTypes.Group:
                    case LayerTypes.Attach:
                        // Mirrors the lock state in the same way, and is raised by the lock
                        // command.
                        return ScanCanvasObject.Locked ? true : false;
                }
                return false;
            }
        }

        private bool isEditing;

        /// <summary>
        /// The constructor sets this to false. Setting it raises PropertyChanged only on a real
        /// change, and the copy constructor does not carry it over.
        /// </summary>
        public bool IsEditing
        {
            get { return isEditing; }
            set { if (isEditing != value) { isEditing = value; RaisePropertyChanged(() => IsEditing); } }
        }
    }
}
