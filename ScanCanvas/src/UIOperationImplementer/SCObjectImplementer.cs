/*
 * Adds free forms and groups to the canvas and edits the current selection, all through the
 * Manager held by the base class, which must be set before any call. Each add shows the forms,
 * routes clicks on their figures to the select tool, and puts them into the given group or
 * container, or else into the selected layer. Most adds also replace the selection. Selection
 * edits run through EditSelection, which does nothing on an empty selection, calls PushDo once
 * before the change and refreshes the selection frame after it. Element-editing members pass
 * straight to the element manager without a history step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Tool;
using static ScanCanvas.Geometry.UnitConverter;

namespace ScanCanvas.UIOperationImplementer
{
    /// <summary>
    /// オブジェクト操作機能を実装したクラスです。Edits of the selection act on the selection
    /// group and are recorded as one undo step; with nothing selected they do nothing.
    /// </summary>
    public class SCObjectImplementer : UIOperationImplementerBase
    {
        #region 追加

        /// <summary>
        /// Shows the form, lets the tools react to clicks on it and puts it on top of the group,
        /// or of the selected layer when no group is given.
        /// </summary>
        void AddToScene(IFreeForm freeForm, IGroup group)
        {
            freeForm.Show();
            SetFreeFormFigureMouseEvent(freeForm);
            // With no group and no selected layer, the form is still shown and hooked but is added
            // to nothing.
            if (group != null)
            {
                group.Add(freeForm);
            }
            else
            {
                Manager.LayerManager.Selected?.Add(freeForm);
            }
        }

        /// <summary>
        /// フリーフォームを現在の位置のままキャンバスに追加します。
        /// </summary>
        /// <param name="freeForm">追加するフリーフォーム</param>
        /// <param name="group">追加先のグループ。nullの場合は選択中のレイヤー。</param>
        /// <param name="fireSelectionManagerEvent">trueの場合は選択を追加したフリーフォームに替えます。</param>
        public void AddFreeFormToCanvas(IFreeForm freeForm, IGroup group = null, bool fireSelectionManagerEvent = false)
        {
            // A null form is ignored and the selection is left alone.
            if (freeForm == null)
            {
                return;
            }
            AddToScene(freeForm, group);
            if (fireSelectionManagerEvent)
            {
                // Clearing first makes the new form the only selected object; when the flag is
                // false the selection is not touched at all.
                Manager.SelectionManager.Clear();
                Manager.SelectionManager.Select(freeForm);
            }
        }

        /// <summary>
        /// フリーフォームを指定の中心位置に追加します。
        /// </summary>
        public void AddFreeFormToCanvas(IFreeForm freeForm, double x, double y, Unit unit, IGroup group, bool select = true)
        {
            if (freeForm == null)
            {
                return;
            }
            // The move comes before adding, so the form enters its container already centred on
            // (x, y) in the given unit.
            freeForm.MoveByCentralCoordinate(x, y, unit);
            AddToScene(freeForm, group);
            // Unlike the other add overloads, no Clear is called here, so the current selection is
            // not emptied first.
            if (select)
            {
                Manager.SelectionManager.Select(freeForm);
            }
        }

        /// <summary>
        /// フリーフォームをまとめて現在の位置のまま追加し、それらを選択します。
        /// </summary>
        public void AddFreeFormToCanvas(IEnumerable<IFreeForm> freeForms, IGroup group)
        {
            // ToArray fixes the filtered list once, so the forms added are the same forms
            // selected; an empty or all-null input still clears the selection.
            var forms = freeForms.Where(f => f != null).ToArray();
            foreach (var f in forms)
            {
                AddToScene(f, group);
            }
            Manager.SelectionManager.Clear();
            Manager.SelectionManager.Select(forms);
        }

        /// <summary>
        /// Bounds of a set of objects by their rotated frames.
        /// </summary>
        static Rect BoundsOf(IEnumerable<IScanCanvasObject> objects)
        {
            // Starts as null so the first frame is taken as it is and each later frame is merged
            // with Rect.Union; an empty sequence returns null, which callers check for.
            Rect r = null;
            foreach (var o in objects)
            {
                var b = o.ObjFrame.RotatedBounds.Rect;
                r = r == null ? b : Rect.Union(r, b);
            }
            return r;
        }

        /// <summary>
        /// フリーフォームを、並びを保ったまま切り抜き範囲の左上から(x, y)ずらした位置に追加し、それらを選択します。
        /// </summary>
        public void AddFreeFormToCanvasWorkArea(IFreeForm[] freeForms, IGroup group = null, double x = 0, double y = 0)
        {
            var forms = freeForms.Where(f => f != null).ToArray();
            // Returning here on an empty list also keeps BoundsOf from handing back null below.
            if (forms.Length == 0)
            {
                return;
            }
            // One offset moves all forms, so their layout is kept. Example: work area origin (100,
            // 50), x = 10, y = 0, bounds left 30 and top 40 give an offset of (80, 10), putting
            // the set's top-left at (110, 50).
            var bounds = BoundsOf(forms);
            var origin = Manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft;
            foreach (var f in forms)
            {
                // The offset is applied in Unit.sc, so x, y, the work area origin and the frame
                // bounds are all taken in that unit.
                f.MoveBy(origin.X + x - bounds.Left, origin.Y + y - bounds.Top, Unit.sc);
            }
            AddFreeFormToCanvas(forms, group);
        }

        /// <summary>
        /// グループを現在の位置のまま指定のコンテナに追加します。
        /// </summary>
        public void AddGroupToCanvas(IBaseSCObjectContainer container, IGroup group)
        {
            if (group == null)
            {
                return;
            }
            // SelfAndDescendants reaches forms at any depth, and each one is shown and hooked,
            // while the group itself is added below as one item.
            foreach (var form in ManagerExtensions.SelfAndDescendants(group).OfType<IFreeForm>())
            {
                form.Show();
                SetFreeFormFigureMouseEvent(form);
            }
            (container ?? Manager.LayerManager.Selected)?.Add(group);
            Manager.SelectionManager.Clear();
            Manager.SelectionManager.Select(group);
        }

        /// <summary>
        /// グループを、切り抜き範囲の左上から(x, y)ずらした位置に追加します。
        /// </summary>
        public void AddGroupToCanvas(IBaseSCObjectContainer container, IGroup group, double x, double y)
        {
            if (group == null)
            {
                return;
            }
            // The group moves as a whole by the same offset rule as AddFreeFormToCanvasWorkArea,
            // using its own rotated bounds, and is then added by the other overload.
            var bounds = group.ObjFrame.RotatedBounds.Rect;
            var origin = Manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft;
            group.MoveBy(origin.X + x - bounds.Left, origin.Y + y - bounds.Top, Unit.sc);
            AddGroupToCanvas(container, group);
        }

        /// <summary>
        /// Clicks on the form's figure go to the select tool; calling this again does not add the
        /// handlers twice.
        /// </summary>
        public void SetFreeFormFigureMouseEvent(IFreeForm freeForm)
        {
            var figure = freeForm?.Figure;
            if (figure == null)
            {
                return;
            }
            // The handlers are shared by all figures and find the form through this back reference
            // from the sender.
            figure.OwnerForm = freeForm;
            // Removing each handler before adding it leaves exactly one subscription for a plain
            // event when a form is hooked again.
            figure.MouseLeftButtonDown -= OnFigureMouseLeftButtonDown;
            figure.MouseLeftButtonDown += OnFigureMouseLeftButtonDown;
            figure.MouseRightButtonDown -= OnFigureMouseRightButtonDown;
            figure.MouseRightButtonDown += OnFigureMouseRightButtonDown;
            figure.MouseDoubleClick -= OnFigureMouseDoubleClick;
            figure.MouseDoubleClick += OnFigureMouseDoubleClick;
        }

        /// <summary>
        /// Null unless the current tool is ToolSelect, so figure clicks do nothing while another
        /// tool, such as zoom, is active.
        /// </summary>
        ToolSelect SelectTool => Manager.ToolManager.Current as ToolSelect;

        void OnFigureMouseLeftButtonDown(object sender, SCMouseEventArgs e)
        {
            var form = (sender as IFigure)?.OwnerForm;
            if (form != null)
            {
                SelectTool?.ObjectMouseLeftButtonDown(form, e);
            }
        }

        void OnFigureMouseRightButtonDown(object sender, SCMouseEventArgs e)
        {
            var form = (sender as IFigure)?.OwnerForm;
            if (form != null)
            {
                SelectTool?.ObjectMouseRightButtonDown(form, e);
            }
        }

        void OnFigureMouseDoubleClick(object sender, SCMouseEventArgs e)
        {
            var form = (sender as IFigure)?.OwnerForm;
            if (form != null)
            {
                SelectTool?.ObjectMouseDoubleClick(form, e);
            }
        }

        #endregion

        #region 選択中のオブジェクトの編集

        ISelectionGroup Selection => Manager.SelectionManager.SelectionGroup;

        /// <summary>
        /// Runs the edit on a non-empty selection, then redraws the frame and records one undo
        /// step.
        /// </summary>
        bool EditSelection(Action<ISelectionGroup> edit)
        {
            // An empty selection returns false with no history step, so callers can tell that
            // nothing changed.
            if (Manager.SelectionManager.Count == 0)
            {
                return false;
            }
            Manager.HistoryManager.PushDo();
            edit(Selection);
            Manager.SelectionManager.Update();
            return true;
        }

        /// <summary>
        /// 選択中のオブジェクトを指定量移動します。
        /// </summary>
        public bool MoveBy(double dx, double dy, Unit unit)
        {
            return EditSelection(g => g.MoveBy(dx, dy, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの中心を指定の位置に移動します。
        /// </summary>
        public bool MoveByCentralCoordinate(double x, double y, Unit unit = Unit.sc)
        {
            return EditSelection(g => g.MoveByCentralCoordinate(x, y, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの左端を指定の位置に移動します。
        /// </summary>
        public bool MoveXForGroup(double x, Unit unit)
        {
            return EditSelection(g => g.MoveX(x, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの上端を指定の位置に移動します。
        /// </summary>
        public bool MoveYForGroup(double y, Unit unit)
        {
            return EditSelection(g => g.MoveY(y, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの大きさを変えます。
        /// </summary>
        public bool StretchBySizeForGroup(double width, double height, PointPosition pos, Unit unit)
        {
            return EditSelection(g => g.StretchBySize(width, height, pos, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの幅を変えます。
        /// </summary>
        public bool StretchBySizeXForGroup(double width, PointPosition pos, Unit unit)
        {
            return EditSelection(g => g.StretchBySizeX(width, pos, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの高さを変えます。
        /// </summary>
        public bool StretchBySizeYForGroup(double height, PointPosition pos, Unit unit)
        {
            return EditSelection(g => g.StretchBySizeY(height, pos, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの角度を設定します。
        /// </summary>
        public bool RotateForGroup(double angle)
        {
            return EditSelection(g => g.Rotate(angle));
        }

        /// <summary>
        /// 選択中のオブジェクトを左右反転します。
        /// </summary>
        public bool FlipHorizontal()
        {
            return EditSelection(g => g.FlipHorizontalAll());
        }

        /// <summary>
        /// 選択中のオブジェクトを上下反転します。
        /// </summary>
        public bool FlipVertical()
        {
            return EditSelection(g => g.FlipVerticalAll());
        }

        /// <summary>
        /// 選択中のオブジェクトを揃えます。2つ以上の選択が必要です。
        /// </summary>
        public bool AlignFreeForm(FreeFormAlignment.Position pos)
        {
            // Checked before EditSelection, so a single selected object returns false without a
            // history step.
            if (Manager.SelectionManager.Count < 2)
            {
                return false;
            }
            return EditSelection(g => g.AlignFreeForm(pos));
        }

        /// <summary>
        /// 選択中のオブジェクトを等間隔に並べます。3つ以上の選択、または間隔の指定が必要です。
        /// </summary>
        public bool DistributeFreeForm(FreeFormAlignment.Position pos, double? spacing = null)
        {
            // With a spacing, two objects are enough; otherwise three are needed. Example: two
            // selected and no spacing gives 2 < 3, so false is returned and nothing moves.
            if (Manager.SelectionManager.Count < (spacing.HasValue ? 2 : 3))
            {
                return false;
            }
            return EditSelection(g => g.DistributeFreeForm(pos, spacing));
        }

        /// <summary>
        /// 選択中のオブジェクトの左上を、指定の方向の次のグリッドまで移動します。
        /// </summary>
        public bool MoveToNearestGrid(MovingDir dir)
        {
            var grid = Manager.CanvasManager.GridSize;
            // A grid size of zero or less, or an empty selection, returns false without moving.
            if (grid <= 0 || Manager.SelectionManager.Count == 0)
            {
                return false;
            }
            // Only the top-left of the move bounds is snapped; the whole selection shifts rigidly
            // along one axis while the other offset stays zero.
            var topLeft = Selection.BoundsForMove().TopLeft;
            double dx = 0, dy = 0;
            switch (dir)
            {
                case MovingDir.left: dx = NextGrid(topLeft.X, grid, -1) - topLeft.X; break;
                case MovingDir.right: dx = NextGrid(topLeft.X, grid, 1) - topLeft.X; break;
                case MovingDir.up: dy = NextGrid(topLeft.Y, grid, -1) - topLeft.Y; break;
                case MovingDir.down: dy = NextGrid(topLeft.Y, grid, 1) - topLeft.Y; break;
            }
            return MoveBy(dx, dy, Unit.sc);
        }

        /// <summary>
        /// The grid line strictly beyond value towards smaller (direction -1) or larger values.
        /// </summary>
        static double NextGrid(double value, double grid, int direction)
        {
            // The epsilon lets a value that lies on a grid line up to rounding error count as on
            // it, so the result is always the next line beyond. Example with grid 10: 30 to the
            // right gives Floor(3 + eps) * 10 + 10 = 40, 30 to the left gives Ceiling(3 - eps) *
            // 10 - 10 = 20, and 35 to the left gives 40 - 10 = 30.
            const double eps = 1e-6;
            return direction < 0
                ? Math.Ceiling(value / grid - eps) * grid - grid
                : Math.Floor(value / grid + eps) * grid + grid;
        }

        /// <summary>
        /// 選択中のオブジェクトの線種を変えます。
        /// </summary>
        public bool SetLineType(LineProperty.LineType line)
        {
            return EditSelection(g => g.SetLineType(line));
        }

        /// <summary>
        /// 選択中のオブジェクトをカットにするか描画にするかを変えます。
        /// </summary>
        public bool SetLineProp(LineProperty.CutDrawType cutDraw)
        {
            return EditSelection(g => g.SetLineCutDraw(cutDraw));
        }

        /// <summary>
        /// 選択中のオブジェクトの線の太さを変えます。
        /// </summary>
        public bool SetStrokeThickness(double thickness, Unit unit)
        {
            return EditSelection(g => g.SetStrokeThickness(thickness, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトのミシン目の間隔を変えます。
        /// </summary>
        public bool SetPierceSpacing(double spacing, Unit unit)
        {
            return EditSelection(g => g.SetPierceSpacing(spacing, unit));
        }

        /// <summary>
        /// 選択中のオブジェクトの線の色を変えます。
        /// </summary>
        public bool SetStrokeColor(long color)
        {
            return EditSelection(g => g.SetStrokeColor(color));
        }

        /// <summary>
        /// 選択中のオブジェクトの塗りの色を変えます。
        /// </summary>
        public bool SetBrushColor(long color)
        {
            return EditSelection(g => g.SetFillColor(color));
        }

        /// <summary>
        /// 選択中のオブジェクトを削除します。
        /// </summary>
        /// <returns>削除した場合はtrue。何も選択していない場合はfalse。</returns>
        public bool Remove()
        {
            // Removal bypasses EditSelection: it pushes a history step on a non-empty selection
            // and lets the selection manager remove, with no Update call afterwards.
            if (Manager.SelectionManager.Count == 0)
            {
                return false;
            }
            Manager.HistoryManager.PushDo();
            Manager.SelectionManager.Remove();
            return true;
        }

        /// <summary>
        /// 指定のオブジェクトをロックまたはロック解除します。ロックしたオブジェクトの選択は解除します。
        /// </summary>
        public void SetLock(IEnumerable<IScanCanvasObject> objects, bool locked)
        {
            // Only non-null objects whose lock state actually changes are taken, so a call that
            // changes nothing pushes no history step.
            var targets = objects.Where(o => o != null && o.Locked != locked).ToArray();
            if (targets.Length == 0)
            {
                return;
            }
            Manager.HistoryManager.PushDo();
            foreach (var o in targets)
            {
                o.Locked = locked;
            }
            // Locked objects are dropped from the selection; unlocking leaves the selection as it
            // is.
            if (locked)
            {
                Manager.SelectionManager.DeselectLockedObject();
            }
        }

        /// <summary>
        /// Forms that together do not fit in width by height are scaled down as one, keeping
        /// their proportions and their top-left corner.
        /// </summary>
        /// <returns>縮小した場合はtrue。</returns>
        public bool ShrinkToFitWithinRange(IEnumerable<IFreeForm> freeForms, double width, double height)
        {
            var forms = freeForms.Where(f => f != null).ToList();
            var bounds = BoundsOf(forms);
            // Returns false with nothing changed when there are no forms, the target size is not
            // positive, or the forms already fit in both directions.
            if (bounds == null || width <= 0 || height <= 0 || (bounds.Width <= width && bounds.Height <= height))
            {
                return false;
            }
            // The smaller ratio keeps proportions while fitting both sides. Example: bounds of 200
            // by 100 into 100 by 100 give Min(0.5, 1) = 0.5, so the result is 100 by 50.
            double rate = Math.Min(width / bounds.Width, height / bounds.Height);
            foreach (var f in forms)
            {
                // Each form's bounds are read before its stretch, because its offset from the
                // shared corner must shrink by the same rate.
                var b = f.ObjFrame.RotatedBounds.Rect;
                f.StretchByRate(rate, rate, PointPosition.TopLeft);
                var now = f.ObjFrame.RotatedBounds.Rect;
                // The move puts the form's left at bounds.Left + (b.Left - bounds.Left) * rate,
                // measured from where the stretch left it. Example: shared left 0, form left 100,
                // rate 0.5 give a target of 50, so a form still at 100 after stretching moves by
                // -50.
                f.MoveBy(bounds.Left + (b.Left - bounds.Left) * rate - now.Left, bounds.Top + (b.Top - bounds.Top) * rate - now.Top, Unit.sc);
            }
            return true;
        }

        #endregion

        #region 要素編集

        /// <summary>
        /// 要素編集中の制御点の表示状態を設定します。
        /// </summary>
        public void SetControlPointVisibility(bool visible)
        {
            // Element-editing calls pass straight to the element manager and push no history step
            // here.
            Manager.ElementManager.SetControlPointVisibility(visible);
        }

        /// <summary>
        /// 要素編集中の選択された点を削除します。
        /// </summary>
        public void DeleteFreeFormPoint()
        {
            Manager.ElementManager.DeleteFreeFormPoint();
        }

        /// <summary>
        /// 制御点を動かすとき、反対側の制御点を対称に動かすかを取得または設定します。
        /// </summary>
        public bool IsControlPointLink
        {
            get { return Manager.ElementManager.IsControlPointLink; }
            set { Manager.ElementManager.IsControlPointLink = value; }
        }

        /// <summary>
        /// 要素編集中の選択された線分の種類を変えます。
        /// </summary>
        public void SetSegmentType(FreeFormSegmentType type)
        {
            Manager.ElementManager.SetSegmentType(type);
        }

        #endregion
    }
}
