/*
 * Implements an eraser that, while the left button is held, cuts away the parts of free-form
 * shapes swept by a circle at the cursor and by the band between successive cursor positions.
 * Targets is rebuilt on Begin and after every history change. Mouse-down disables messages and
 * history and opens a canvas update, and mouse-move erases. Mouse-up deletes emptied shapes, posts
 * change messages and closes the update and history block that mouse-down opened.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using Point2D = ScanCanvas.Geometry.Point2D;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// 消しゴムです。
    /// </summary>
    public class ToolEraser : ToolBase
    {
        /// <summary>
        /// 消しゴムの経路とする、経路要素の最小サイズ
        /// </summary>
        public const double MinSegmentLength = 200;

        #region プロパティ
        /// <summary>
        /// 消しゴムのサイズを取得設定します。
        /// </summary>
        public static int EraserSize { get; set; } = 400;

        /// <summary>
        /// Normal free-form objects on the layer, refreshed on Begin and on each history change so
        /// that undo and redo are reflected.
        /// </summary>
        private List<IFreeForm> Targets;
        /// <summary>
        /// Set when any shape's fill or outline changed during the current drag; it decides whether
        /// mouse-up deletes, posts messages and what is passed to Unprohibit.
        /// </summary>
        private bool Erased;

        private DoublePoint prevPos;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Toolオブジェクトを初期化し、親の編集マネージャーを設定します。
        /// </summary>
        /// <param name="owner">親の編集マネージャー</param>
        public ToolEraser(IToolManager owner)
            : base(owner, true)
        {
            owner.Owner.HistoryManager.Changed += HistoryManager_Changed;
        }

        private void HistoryManager_Changed(object sender, HistoryChangedEventArgs e)
        {
            Targets = Owner.Owner.GetAllObjectsOnLayer<IFreeForm>().Where(f => f.IsNormalObject).ToList();
        }
        #endregion

        protected override string GetName() => "Eraser";

        public override void Begin()
        {
            base.Begin();
            Targets = Owner.Owner.GetAllObjectsOnLayer<IFreeForm>().Where(f => f.IsNormalObject).ToList();
        }

        protected override void DoMouseLDown()
        {
            // Flushes pending messages, then disables messages, prohibits history and begins a
            // canvas update; DoMouseLUp re-enables messages, unprohibits history and ends the
            // update.
            Manager.MessageCenter.Flush();
            Manager.MessageCenter.Enabled = false;
            Manager.HistoryManager.Prohibit(true);
            Manager.CanvasManager.BeginUpdate();

            Erased = false;

            // Setting prevPos to the current point means the first DoMouseMove erases only the
            // circle, with no band.
            prevPos = MouseEventArgs.CanvasPosition;
            DoMouseMove();
        }

        protected override void DoMouseMove()
        {
            if(!Capturing) return;

            var ptc = MouseEventArgs.CanvasPosition;
            var er = new PathSegmentCollections(new PathSegmentCollection[]
            {
                new PathSegmentCollection(
                    ScanCanvas.Figure.FreeFormShapes.FreeFormCircle.Create(ptc.X, ptc.Y, EraserSize / 2)
                    , true)
            });
            // The band is added only when the cursor moved; a stationary cursor erases with the
            // circle alone.
            if(ptc != prevPos)
            {
                er.Figures.Add(PathSegmentCollection.FromPoints(CreateEraserLine(prevPos, ptc), true));
            }

            foreach(var f in Targets)
            {
                if(!f.ObjFrame.RotatedBounds.Rect.IntersectsWith(er.Bounds, 0)) continue;

                // The eraser and the cursor are mapped with the inverse rotation, so they are
                // tested against the figure in the frame its rotation transform starts from.
                var eraserInShapeFrame = er.Clone().TransformBy(f.GetRotationTransform().Inverse);

                // マウスカーソルが図形内にある場合は塗りつぶしを解除する
                if(f.Figure.ContainsPoint(ptc.TransformBy(f.GetRotationTransform().Inverse)))
                {
                    Erased = true;
                    f.FillColor = 0;
                }

                // 交差している場合は切り出す
                if(f.Figure.Figures.IntersectsWith(eraserInShapeFrame, true)
                    && f.Figure.Figures.EraseWith(eraserInShapeFrame, MinSegmentLength))
                {
                    Erased = true; 
                    f.UpdateFigurePoint();
                }
            }

            prevPos = MouseEventArgs.CanvasPosition;
        }

        protected override void DoMouseLUp()
        {
            Manager.MessageCenter.Enabled = true;

            if(Erased)
            {
                var removeTargets = new List<IFreeForm>();
                foreach(var f in Targets)
                {
                    // Shapes that IsBlank reports as emptied are deleted; one inside a group is
                    // removed within a group edit that is opened and closed around the removal.
                    if(f.IsBlank())
                    {
                        // 消しゴムで消し尽くされた図形は削除する
                        removeTargets.Add(f);
                        if(f.Parent is IGroup pg)
                        {
                            Manager.EditModeManager.StartGroupEditor(pg, false);
                            f.Remove();
                            Manager.EditModeManager.EndGroupEditor();
                            continue;
                        }
                        f.Remove();
                    }
                }
                // The deleted shapes are handed to Targets.Remove before change messages are
                // posted for the shapes in Targets.
                Targets.Remove(removeTargets);

                foreach(var f in Targets)
                {
                    Manager.MessageCenter.Post(new SCObjectMessage_ChangeProperty(f, ChangePropOperation.Other));
                }
            }

            Manager.CanvasManager.EndUpdate();
            Manager.HistoryManager.Unprohibit(Erased);
        }

        /// <summary>
        /// 始点 <paramref name="s"/> から 終点 <paramref name="e"/> に消しゴム線を作成する。
        /// </summary>
        /// <param name="s">始点</param>
        /// <param name="e">終点</param>
        /// <returns>消しゴム線を構成する点の列挙</returns>
        private IEnumerable<DoublePoint> CreateEraserLine(DoublePoint s, DoublePoint e)
        {
            var angle = (e.ToPoint2D() - s.ToPoint2D()).Angle;
            var ang90 = Angle.FromDegrees(90);
            // Offsets s and e by half the eraser size on either side, perpendicular to the stroke,
            // so the four points outline a band of that full width. EraserSize is an int, so
            // halving it uses integer division: 400 gives 200 and 401 also gives 200.
            var p00 = new DoublePoint(s.ToPoint2D() + new Vector2D(EraserSize / 2, angle - ang90));
            var p01 = new DoublePoint(s.ToPoint2D() + new Vector2D(EraserSize / 2, angle + ang90));
            var p11 = new DoublePoint(e.ToPoint2D() + new Vector2D(EraserSize / 2, angle + ang90));
            var p10 = new DoublePoint(e.ToPoint2D() + new Vector2D(EraserSize / 2, angle - ang90));
            return new[] { p00, p01, p11, p10 };
        }
    }
}
