/*
 * Holds one layer's top-level canvas objects together with its name, visibility, lock and batch
 * flags, and posts a message on each property change. Adding and moving go through Move, which
 * claims the object via ParentLayer and re-sorts Z order unless BeginUpdate has suspended sorting.
 * The Remove variants differ in whether figures leave the canvas and whether selection is cleared.
 * FreeFormFinder hit-tests a point against a layer, walking items front to back and carrying group
 * rotations down into nested groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Collections;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Misc;
using ScanCanvas.Structures;

namespace ScanCanvas.Group
{
    /// <summary>
    /// 個々のレイヤー
    /// </summary>
    public class Layer : CollectableBase, ILayer
    {
        /// <summary>
        /// レイヤー管理クラスのローカル変数
        /// </summary>
        private ILayerManager mLayerManager;

        /// <summary>
        /// レイヤーの名前を格納するローカル変数
        /// </summary>
        private string mName;

        /// <summary>
        /// レイヤーの可視化状態を保存するローカル変数
        /// </summary>
        private bool mVisible = false;

        /// <summary>
        /// Visibility each object had when the layer was hidden, restored when the layer is shown
        /// again.
        /// </summary>
        private Dictionary<IScanCanvasObject, bool> mVisibles = new Dictionary<IScanCanvasObject, bool>();

        /// <summary>
        /// レイヤーに格納されているアイテム
        /// </summary>
        public ICollection2<IScanCanvasObject> Items { get; private set; }

        /// <summary>
        /// レイヤー名を取得または設定する
        /// </summary>
        public string Name
        {
            get { return this.mName; }
            set
            {
                mName = value;
                PostChangeMessage();
            }
        } //public string Name

        /// <summary>
        /// アイテムが選択されているかを表す値を取得もしくは設定する
        /// </summary>
        public bool Selected
        {
            get { return (mLayerManager.Selected == this); }
            // Setting false does not clear the manager's selection; it only posts a change
            // message.
            set
            {
                if (value)
                {
                    mLayerManager.Selected = this;
                }
                PostChangeMessage();
            }
        } //public bool Selected

        /// <summary>
        /// アイテムが表示されているかを表す値を取得もしくは設定する
        /// </summary>
        public bool Visible
        {
            get { return this.mVisible; }
            set
            {
                // wasVisible keeps a second hide from overwriting the saved states. Example: A is
                // hidden on its own, then the layer is hidden, so A is saved as false; when the
                // layer is shown, A stays hidden while the rest reappear. Objects without a saved
                // entry, such as ones added while hidden, are shown.
                var wasVisible = this.mVisible;
                this.mVisible = value;
                if (this.mVisible)
                {
                    // 現在、表示状態になっている場合は、
                    // レイヤーに格納されているアイテムの状態を
                    // 保存して表示にする。
                    foreach (IScanCanvasObject obj in Items.Items)
                    {
                        bool b = true;
                        if (!mVisibles.TryGetValue(obj, out b))
                        {
                            b = true;
                        }
                        obj.Visible = b;
                    } //foreach (IScanCanvasObject obj in Items.Items)
                    mVisibles.Clear();
                } //if(this.mVisible)
                else if (wasVisible)
                {
                    // 現在、隠れた状態になっている場合は、
                    // レイヤーに格納されているアイテムの状態を
                    // 保存して全て非表示にする。
                    mVisibles.Clear();
                    foreach (IScanCanvasObject obj in Items.Items)
                    {
                        mVisibles.Add(obj, obj.Visible);
                        obj.Visible = false;
                    } //foreach (IScanCanvasObject obj in Items.Items)
                } //else
                PostChangeMessage();
            }
        } //public bool Visible

        // この関数は遅いかも知れない
        public int GetAllIndexOf(IScanCanvasObject obj)
        {
            // For a non-group, the result is the number of entries visited before it in a
            // pre-order walk, counting groups and freeforms alike: items [G [A, B], C] give 3 for
            // C. An object that is never met gets the total count. A group gets only its direct
            // index.
            var found = false;
            var r = 0;
            if (obj.AsGroup() == null)
            {
                GroupManager.CheckNestedObject(Items.Items, (g, f) =>
                {
                    if (obj == g || obj == f)
                    {
                        found = true;
                    }
                    if (!found)
                    {
                        r++;
                    }
                    return true;
                });
            }
            else
            {
                r = Items.Items.IndexOf(obj);
            }
            return r;
        }

        public int GetAllFigureCount()
        {
            var r = 0;
            // Counts freeforms at every nesting depth; group entries add nothing.
            GroupManager.CheckNestedObject(Items.Items, (g, f) =>
            {
                r += f == null ? 0 : 1;
                return true;
            });
            return r;
        }

        public bool Locked { get; set; }

        /// <summary>
        /// コレクションが更新中かどうかを表します
        /// </summary>
        public bool Updating { get; private set; }

        /// <summary>
        /// レイヤーに要素を追加する
        /// </summary>
        /// <param name="obj">追加する要素</param>
        /// <returns>追加した要素がレイヤーで何番目の要素かを返す(通常適切な値が返ってくるので、使うことは推奨しない)</returns>
        public int Add(IScanCanvasObject obj)
        {
            // An object whose Id is already here is rejected with -1 and no message. Move(-1, ...)
            // puts the object at the top end.
            if (Items.Find(obj.Id) != null)
            {
                return -1;
            }
            // Itemsに直接、図形グループを追加しても表示に反映されないことがあるため、MoveAddでInsertしている。
            var r = Move(-1, obj);
            // The add message is sent only after Move has placed the object and re-sorted Z order.
            SCObjectContainerUtils.SendAddMessage(mLayerManager.Owner, this, obj);
            return r;
        }

        /// <summary>
        /// Removes then re-adds so the object appears once. This path skips ParentLayer, Z sorting
        /// and messages.
        /// </summary>
        public int AddSimple(IScanCanvasObject obj)
        {
            RemoveSimple(obj);
            return Items.Add(obj);
        }

        public void RemoveSimple(IScanCanvasObject obj)
        {
            if (Items.IndexOf(obj) > -1)
            {
                Items.Remove(obj);
            }
        }

        /// <summary>
        /// Only an object with no ParentLayer, or one already owned by this layer, is taken. For
        /// any other object this returns -1 without change, which is why MoveToThis releases the
        /// object first.
        /// </summary>
        public int Move(int index, IScanCanvasObject obj)
        {
            var r = -1;
            var pl = obj.ParentLayer;
            if (pl == null || pl == this)
            {
                obj.ParentLayer = this;
                // -1 means the top: the object is appended when TopIsLast and inserted at 0
                // otherwise.
                if (index == -1)
                {
                    if (Items.IndexOf(obj) > -1)
                    {
                        Items.Remove(obj);
                    }
                    if (mLayerManager.Owner.TopIsLast)
                    {
                        r = Items.Add(obj);
                    }
                    else
                    {
                        r = Items.Move(0, obj);
                    }
                }
                else
                {
                    // Other indexes are clamped to 0 through the nested figure count minus 1. With
                    // 5 figures in total, 10 becomes 4 and -3 becomes 0.
                    index = Utils.InRange(0, GetAllFigureCount() - 1, index);
                    r = Items.Move(index, obj);
                }
                CallZIndexSolverSort();
            }
            return r;
        }

        /// <summary>
        /// isNeedRemoveFromCanvas removes from the canvas the object's figure, or the figure of
        /// every freeform nested in it, and calls BeforeRemoveByContainer. isNeedDeselect drops the
        /// object from selection. In every case the object then leaves Items and loses its
        /// ParentLayer, Z order is re-sorted and a remove message is sent.
        /// </summary>
        private void InnerRemove(IScanCanvasObject obj, bool isNeedRemoveFromCanvas, bool isNeedDeselect)
        {
            if (isNeedRemoveFromCanvas)
            {
                var grp = obj.AsGroup();
                if (grp != null)
                {
                    GroupManager.CheckNestedObject(grp, (g, frm) =>
                    {
                        var f = frm?.GetFigure();
                        mLayerManager.Owner.CanvasManager.Remove(f);
                        return true;
                    });
                }
                else
                {
                    var f = obj.GetFigure();
                    mLayerManager.Owner.CanvasManager.Remove(f);
                }
                obj.BeforeRemoveByContainer();
            }

            Items.Remove(obj);
            obj.ParentLayer = null;
            if (isNeedDeselect)
            {
                mLayerManager.Owner.SelectionManager.Deselect(obj);
            }

            CallZIndexSolverSort();
            SCObjectContainerUtils.SendRemoveMessage(mLayerManager.Owner, this, obj);
        }

        /// <summary>
        /// レイヤーから要素を削除する
        /// </summary>
        /// <param name="obj">レイヤーから削除する要素</param>
        public void Remove(IScanCanvasObject obj)
        {
            // Full removal: figures leave the canvas and the object is deselected.
            InnerRemove(obj, true, true);
        } //public void Remove(IScanCanvasObject obj)

        public void RemoveForAdd(IScanCanvasObject obj)
        {
            Remove(obj);
        }

        /// <summary>
        /// レイヤーから要素を削除する
        /// </summary>
        /// <param name="index">削除する要素のインデックス</param>
        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored.
            if (!Items.IsValid(index))
            {
                return;
            }
            Remove(Items[index]);
        } //public void RemoveAt(int index)

        public void RemoveForGroup(IScanCanvasObject obj)
        {
            // Keeps the figures on the canvas but still deselects the object.
            InnerRemove(obj, false, true);
        }

        public void RemoveForMoveTo(IScanCanvasObject obj)
        {
            // Neither deletes figures nor touches selection, so a selected object stays selected
            // while it changes layer.
            InnerRemove(obj, false, false);
        }

        /// <summary>
        /// レイヤーから全ての要素を削除する
        /// </summary>
        public void Clear()
        {
            // The loop ends only because SelectionManager.RemoveObject takes Items[0] out of this
            // layer each time.
            while (Items.Count > 0)
            {
                mLayerManager.Owner.SelectionManager.RemoveObject(Items[0]);
            }
        }

        /// <summary>
        /// レイヤーが指定した要素を保持しているか判定する
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool Exists(IScanCanvasObject obj)
        {
            // Checks direct items only; objects inside groups are not found.
            return Items.Items.Contains(obj);
        }


        /// <summary>
        /// 指定したインデックス位置の下に要素を移動させる
        /// </summary>
        /// <param name="index">挿入位置</param>
        /// <param name="obj">挿入する要素</param>
        /// <returns>挿入した位置のインデックス</returns>
        public int MoveToThis(int index, IScanCanvasObject obj)
        {
            // Leaving the old layer first clears ParentLayer, which Move requires. The object
            // leaves without being deleted: its figures stay on the canvas.
            obj.ParentLayer?.RemoveForMoveTo(obj);
            return Move(index, obj);
        }

        /// <summary>
        /// レイヤークラスのコンストラクタ
        /// </summary>
        /// <param name="layerManager">レイヤー管理クラス</param>
        /// <param name="name">レイヤー名</param>
        public Layer(ILayerManager layerManager, string name, int id)
        {
            this.Items = new Collections<IScanCanvasObject>(layerManager.ItemOrder);
            this.mLayerManager = layerManager;
            this.mName = name;
            this.mId = id;
            // A new layer starts visible with no saved per-object states.
            this.mVisible = true;
        } //public Layer(ILayerManager layerManager, string name, int id)

        /// <summary>
        /// このレイヤーが変更されたことをメッセージハンドラにポストする
        /// </summary>
        private void PostChangeMessage()
        {
            mLayerManager.Owner.MessageCenter.Post(new LayerMessage_ChangeProperty(this));
        } //private void PostChangeMessage()

        /// <summary>
        /// チェーン更新バッチモードを開始する
        /// </summary>
        public void BeginUpdate()
        {
            // Calls are not counted: one EndUpdate ends the batch however many BeginUpdate calls
            // came before, and it always sorts once.
            Updating = true;
        }

        /// <summary>
        /// チェーン更新バッチモードを終了する
        /// </summary>
        public void EndUpdate()
        {
            Updating = false;
            CallZIndexSolverSort();
        }

        public void CallZIndexSolverSort()
        {
            // Sorting is skipped while batching, and EndUpdate makes up for it.
            if (!Updating)
            {
                ZIndexSolver.Sort(mLayerManager.Owner);
            }
        }

        public void SortByZ()
        {
        }

        public IScanCanvasObject FindScanCanvasObjectByName(string name)
        {
            // Returns the first match in item order; each item searches its own contents.
            foreach (var o in Items.Items)
            {
                var r = o.FindScanCanvasObjectByName(name);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }

        public IFreeForm FindTextObject(DoublePoint p, IScanCanvasObject obj)
        {
            // Text lookup accepts only bounds-tested freeforms that lie in front of obj.
            return new FreeFormFinder(mLayerManager.Owner) { LastObject = obj, FindTextObject = true }.Find(this, p);
        }

        public Rect GetBoundsOfAllShapes()
        {
            // Unions the actual path bounds of every nested freeform, starting from Rect.Empty(),
            // which is also the result for a layer without freeforms. Each freeform must be a
            // BaseFreeForm for the cast to succeed.
            Rect r = Rect.Empty();
            GroupManager.CheckNestedObject(Items.Items, (grp, frm) =>
            {
                if (r != null && frm != null)
                {
                    r = Rect.Union(r, (frm as Figure.BaseFreeForm).GetActualPathGeometry().GetBounds());
                }
                return true;
            });
            return r;
        }

        public IFreeForm FindFreeFormByPosition(DoublePoint pos)
        {
            var ffFinder = new FreeFormFinder(mLayerManager.Owner);
            return ffFinder.Find(this, pos);
        }
    }

    /// <summary>
    /// LastObject limits hits to objects in front of it, and FindTextObject limits them to
    /// bounds-tested forms.
    /// </summary>
    public class FreeFormFinder
    {
        internal bool FindTextObject { get; set; }
        internal IScanCanvasObject LastObject { get; set; }

        protected IManager Manager { get; }

        public FreeFormFinder(IManager manager)
        {
            Manager = manager;
        }

        public IFreeForm Find(ILayer layer, DoublePoint pos)
        {
            var m = Geometry.Matrix.Create();
            IEnumerable<IScanCanvasObject> q;
            // Items are walked front to back: in stored order when TopIsFirst and reversed
            // otherwise, so the first hit is the topmost one.
            if (!Manager.TopIsFirst)
            {
                q = Enumerable.Reverse(layer.Items.Items);
            }
            else
            {
                q = layer.Items.Items;
            }
            if (!Contains(q, m, pos, out IFreeForm result))
            {
                return null;
            }
            // A hit that fails any filter returns null instead of searching further down.
            if (FindTextObject && !result.HitTestByBounds)
            {
                return null;
            }
            if (!result.IsSelectable || result.Locked)
            {
                return null;
            }
            // 最後に指定したオブジェクトより表示順序が後の場合
            if (LastObject != null && !IsFrontObject(LastObject, result))
            {
                return null;
            }
            return result;
        }

        protected static Matrix<double> GetGroupRotationMatrix(IMultipleObjects group)
        {
            // Rotation by the group's Angle, in degrees, about the centre of its bounds.
            var angle = group.Angle;
            var p = group.GetBounds().CenterPoint;
            return Geometry.Matrix.Rotate(MathNet.Spatial.Units.Angle.FromDegrees(angle), p.X, p.Y);
        }

        private bool Contains(IEnumerable<IScanCanvasObject> items, Matrix<double> m, DoublePoint pos,
            out IFreeForm result)
        {
            result = null;
            foreach (var o in items)
            {
                // At the top level, reaching LastObject ends the search with no hit, so only
                // objects in front of it are tested. Inside a group it ends only that group's
                // scan.
                if (LastObject != null && o == LastObject)
                {
                    return false;
                }
                var frm = o as IFreeForm;
                if (frm != null && Contains(frm, m, pos))
                {
                    result = frm;
                    return true;
                }
                var grp = o as IGroup;
                if (grp != null)
                {
                    // A group's children are tested with its own rotation, the selection group's
                    // rotation when the group is selected, and the matrix inherited from enclosing
                    // groups.
                    var mg = new MatrixGroup();
                    mg.Add(GetGroupRotationMatrix(grp));
                    if (Manager.SelectionManager.IsSelected(grp))
                    {
                        mg.Add(GetGroupRotationMatrix(Manager.SelectionManager.SelectionGroup));
                    }
                    mg.Add(m);
                    if (Contains(grp.Items.Items, mg.Value, pos, out frm))
                    {
                        result = frm;
                        return true;
                    }
                }
            }
            return false;
        }

        private bool Contains(IFreeForm freeForm, Matrix<double> m, DoublePoint pos)
        {
            // Hidden freeforms are never hit.
            if (!freeForm.Visible)
            {
                return false;
            }
            if (freeForm.HitTestByBounds)
            {
                return ContainsInBounds(pos, freeForm, m);
            }
            else
            {
                // 厳密に引数で受け取っている点だけで判定する
                return freeForm.Figure.ContainsPoint(pos);
            }
        }

        private static bool IsFrontObject(IScanCanvasObject obj, IFreeForm freeform)
        {
            // Objects that are neither groups nor freeforms get -1, so any figure with ZIndex 0 or
            // more counts as in front.
            var u = GetZIndex(obj);
            return freeform.Figure.ZIndex > u;
        }

        private static int GetZIndex(IScanCanvasObject obj)
        {
            if (obj is IGroup)
            {
                return (obj as IGroup).ZIndex;
            }
            else if (obj is IFreeForm)
            {
                return (obj as IFreeForm).Figure.ZIndex;
            }
            return -1;
        }

        private bool ContainsInBounds(DoublePoint pos, IFreeForm freeForm, Matrix<double> m)
        {
            // The rotated frame bounds are transformed by the selection rotation when the form is
            // selected, and by the inherited group matrix, then tested against the point.
            var b = freeForm.ObjFrame.RotatedBounds;
            var mg = new MatrixGroup();
            if (Manager.SelectionManager.IsSelected(freeForm))
            {
                mg.Add(GetGroupRotationMatrix(Manager.SelectionManager.SelectionGroup));
            }
            mg.Add(m);
            return b.TransformBy(mg.Value).Contains(pos.X, pos.Y);
        }
    }
}
