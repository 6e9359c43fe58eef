/*
 * Turns a left-button drag into a free form. The press starts a point list, each move far enough
 * from the last point adds to it and redraws a temporary open path, and the release builds an open
 * or closed path from the list and adds it to the canvas. The point list and the preview figure
 * are shared by all the mouse handlers, and both are dropped on release and when the tool ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// フリーハンド入力ツールです。A drag draws a polyline through the pointer positions (points
    /// closer than a few screen pixels are skipped); releasing the button turns it into a free
    /// form. A line ending on its start is closed.
    /// </summary>
    public class ToolInputFreeHand : ToolBase
    {
        /// <summary>
        /// カーソルを選ぶツールの状態です。
        /// </summary>
        public static class ToolMode
        {
            /// <summary>
            /// 入力中です。
            /// </summary>
            public const int Input = 0;
        }

        /// <summary>
        /// 点を加える最小の間隔(画面上のピクセル)です。
        /// </summary>
        public const double MIN_STEP_PIXELS = 2;

        /// <summary>
        /// 始点に戻ったとみなす距離(画面上のピクセル)です。
        /// </summary>
        public const double CLOSE_PIXELS = 6;

        /// <summary>
        /// Canvas positions of the stroke in progress; empty between strokes, which is what the
        /// move and release handlers test.
        /// </summary>
        private readonly List<DoublePoint> mPoints = new List<DoublePoint>();
        private IFigure mPreview;

        /// <param name="owner">親のツールマネージャー</param>
        public ToolInputFreeHand(IToolManager owner) : base(owner, true)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "InputFreeHand";

        /// <inheritdoc/>
        public override bool CanClearSelection => false;

        /// <inheritdoc/>
        public override void Begin()
        {
            base.Begin();
            Manager.ElementManager.EndMode();
            Mode = ToolMode.Input;
        }

        /// <inheritdoc/>
        public override void End()
        {
            ClearPreview();
            mPoints.Clear();
            base.End();
        }

        /// <inheritdoc/>
        protected override void DoMouseLDown()
        {
            mPoints.Clear();
            mPoints.Add(MouseEventArgs.CanvasPosition);
            Manager.MessageCenter.Send(new InputFreeHandMessage_BeginInput());
        }

        /// <inheritdoc/>
        protected override void DoMouseMove()
        {
            if (!Capturing || mPoints.Count == 0)
            {
                return;
            }
            var p = MouseEventArgs.CanvasPosition;
            var last = mPoints[mPoints.Count - 1];
            // Scaling by OnePixel keeps the step at MIN_STEP_PIXELS on screen at any zoom. A point
            // is skipped only when it is within the step on both axes: with OnePixel 0.5 the step
            // is 1, so from (10,10) a move to (10.8,10.5) is ignored and one to (11.2,10) is
            // added.
            var step = MIN_STEP_PIXELS * Manager.CanvasManager.OnePixel;
            if (Math.Abs(p.X - last.X) < step && Math.Abs(p.Y - last.Y) < step)
            {
                return;
            }
            mPoints.Add(p);
            ShowPreview();
        }

        /// <inheritdoc/>
        protected override void DoMouseLUp()
        {
            if (mPoints.Count == 0)
            {
                return;
            }
            var p = MouseEventArgs.CanvasPosition;
            var last = mPoints[mPoints.Count - 1];
            // The release point is added unless it equals the last kept point exactly, so the
            // stroke ends where the button came up even when the last move was skipped.
            if (p.X != last.X || p.Y != last.Y)
            {
                mPoints.Add(p);
            }
            var points = mPoints.ToList();
            mPoints.Clear();
            ClearPreview();
            if (points.Count >= 2)
            {
                var first = points[0];
                var end = points[points.Count - 1];
                var limit = CLOSE_PIXELS * Manager.CanvasManager.OnePixel;
                // Closing needs more than two points and an end within the limit of the start on
                // both axes. The end point is then dropped because the closed path joins back to
                // the start. Example: limit 6, start (0,0), end (4,3), five points gives a closed
                // path of four points.
                bool closed = points.Count > 2 && Math.Abs(first.X - end.X) <= limit && Math.Abs(first.Y - end.Y) <= limit;
                if (closed)
                {
                    points.RemoveAt(points.Count - 1);
                }
                var figure = PathSegmentCollection.FromPoints(points, closed);
                var form = new FreeForm(Manager, true, new PathSegmentCollections(new[] { figure }));
                Manager.HistoryManager.PushDo();
                Manager.SCObjectImpl.AddFreeFormToCanvas(form, Manager.EditModeManager.EditMode.Group, true);
            }
            Manager.MessageCenter.Send(new InputFreeHandMessage_EndInput());
        }

        void ShowPreview()
        {
            if (mPreview == null)
            {
                // The preview is built and added to the canvas once; when the builder returns null
                // nothing is shown, and the next move tries again.
                mPreview = Manager.FigureBuilder.Build(FigureType.Path);
                if (mPreview == null)
                {
                    return;
                }
                Manager.CanvasManager.Add(mPreview);
            }
            mPreview.SetGeometryData(new PathGeometry(new[] { PathSegmentCollection.FromPoints(mPoints, false) }));
        }

        void ClearPreview()
        {
            if (mPreview != null)
            {
                // Nulling the field lets the next stroke build a new preview.
                Manager.CanvasManager.Remove(mPreview);
                mPreview.Destroy();
                mPreview = null;
            }
        }
    }
}
