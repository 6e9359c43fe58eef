using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// パス入力ツールです。Each click adds a vertex joined to the previous one by a line;
    /// dragging while the button is down pulls Bezier handles out of the vertex (the segment into
    /// it gets the mirrored handle). A click on the first vertex closes the path; a double click
    /// or choosing another tool ends an open one. The path becomes a free form on the canvas.
    /// </summary>
    public class ToolInputPath : ToolBase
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
        /// 最初の頂点に吸着する距離(画面上のピクセル)です。
        /// </summary>
        public const double SNAP_PIXELS = 6;

        private readonly List<DoublePoint> mAnchors = new List<DoublePoint>();
        private readonly List<IFreeFormSegment> mSegments = new List<IFreeFormSegment>();
        private DoublePoint? mOutControl;
        private IPathFigureMark mMark;
        private IFigure mPreview;

        /// <param name="owner">親のツールマネージャー</param>
        public ToolInputPath(IToolManager owner) : base(owner, true)
        {
        }

        /// <inheritdoc/>
        protected override string GetName() => "InputPath";

        /// <inheritdoc/>
        public override bool CanClearSelection => false;

        /// <summary>
        /// 入力中の頂点の数を取得します。
        /// </summary>
        public int PointCount => mAnchors.Count;

        /// <inheritdoc/>
        public override void Begin()
        {
            base.Begin();
            Manager.ElementManager.EndMode();
            Reset();
            Mode = ToolMode.Input;
        }

        /// <summary>
        /// An open path of at least one segment is kept when the tool is left.
        /// </summary>
        public override void End()
        {
            Finish(false);
            base.End();
        }

        DoublePoint Snap(DoublePoint p)
        {
            var cm = Manager.CanvasManager;
            if (cm.IsGridSnap && cm.GridSize > 0)
            {
                return new DoublePoint(Math.Round(p.X / cm.GridSize) * cm.GridSize, Math.Round(p.Y / cm.GridSize) * cm.GridSize);
            }
            return p;
        }

        bool NearFirst(DoublePoint p)
        {
            if (mAnchors.Count < 2)
            {
                return false;
            }
            var first = mAnchors[0];
            var limit = SNAP_PIXELS * Manager.CanvasManager.OnePixel;
            return Math.Abs(p.X - first.X) <= limit && Math.Abs(p.Y - first.Y) <= limit;
        }

        /// <summary>
        /// The segment from the last vertex, curved when that vertex has a handle out.
        /// </summary>
        IFreeFormSegment SegmentTo(DoublePoint end, DoublePoint? inControl)
        {
            var start = mAnchors[mAnchors.Count - 1];
            if (mOutControl.HasValue || inControl.HasValue)
            {
                return new Bezier(start, mOutControl ?? start, inControl ?? end, end);
            }
            return new Line(start, end);
        }

        /// <inheritdoc/>
        protected override void DoMouseLDown()
        {
            var p = Snap(MouseEventArgs.CanvasPosition);
            if (mAnchors.Count == 0)
            {
                mAnchors.Add(p);
                Manager.MessageCenter.Send(new InputPathMessage_BeginInput());
            }
            else if (NearFirst(p))
            {
                mSegments.Add(SegmentTo(mAnchors[0], null));
                Finish(true);
                return;
            }
            else
            {
                mSegments.Add(SegmentTo(p, null));
                mAnchors.Add(p);
                mOutControl = null;
            }
            ShowState(p);
        }

        /// <summary>
        /// Dragging with the button down pulls the handles of the last vertex; otherwise the
        /// preview shows the segment the next click would add.
        /// </summary>
        protected override void DoMouseMove()
        {
            if (mAnchors.Count == 0)
            {
                return;
            }
            var p = Snap(MouseEventArgs.CanvasPosition);
            if (Capturing && Dragging)
            {
                var anchor = mAnchors[mAnchors.Count - 1];
                mOutControl = p;
                if (mSegments.Count > 0)
                {
                    var mirror = new DoublePoint(anchor.X * 2 - p.X, anchor.Y * 2 - p.Y);
                    var last = mSegments[mSegments.Count - 1];
                    var before = mAnchors[mAnchors.Count - 2];
                    var c1 = last is Bezier b ? b.ControlPoint1 : before;
                    mSegments[mSegments.Count - 1] = new Bezier(before, c1, mirror, anchor);
                }
                mMark?.SetControl(anchor, p);
                ShowPreview(null);
                return;
            }
            mMark?.SetSnapped(NearFirst(p) ? mAnchors[0] : (DoublePoint?)null);
            ShowPreview(p);
        }

        /// <inheritdoc/>
        protected override void DoMouseDoubleClick()
        {
            // The second click of the double click added a vertex on top of the last one.
            if (mAnchors.Count >= 2 && mSegments.Count > 0)
            {
                var last = mSegments[mSegments.Count - 1];
                if (last.StartPoint.X == last.EndPoint.X && last.StartPoint.Y == last.EndPoint.Y)
                {
                    mSegments.RemoveAt(mSegments.Count - 1);
                    mAnchors.RemoveAt(mAnchors.Count - 1);
                }
            }
            Finish(false);
        }

        void ShowState(DoublePoint p)
        {
            mMark = mMark ?? Global.NativeOperator?.CreatePathFigureMark(Manager);
            mMark?.SetPoints(mAnchors);
            mMark?.SetControl(p, null);
            ShowPreview(null);
        }

        /// <summary>
        /// The input so far, and the rubber segment to the pointer, drawn as a temporary figure.
        /// </summary>
        void ShowPreview(DoublePoint? pointer)
        {
            var segments = mSegments.Select(s => s.Clone()).ToList();
            if (pointer.HasValue && mAnchors.Count > 0)
            {
                segments.Add(SegmentTo(pointer.Value, null));
            }
            if (segments.Count == 0)
            {
                return;
            }
            if (mPreview == null)
            {
                mPreview = Manager.FigureBuilder.Build(FigureType.Path);
                if (mPreview == null)
                {
                    return;
                }
                mPreview.StrokeColor = Manager.CanvasManager.PathPointCreatorFillColor;
                Manager.CanvasManager.Add(mPreview);
            }
            mPreview.SetGeometryData(new PathGeometry(new[] { new PathSegmentCollection(segments, false) }));
        }

        void Reset()
        {
            mAnchors.Clear();
            mSegments.Clear();
            mOutControl = null;
            mMark?.Clear();
            if (mPreview != null)
            {
                Manager.CanvasManager.Remove(mPreview);
                mPreview.Destroy();
                mPreview = null;
            }
        }

        /// <summary>
        /// The entered segments become a free form in the group being edited (or the selected
        /// layer), selected and recorded for undo.
        /// </summary>
        void Finish(bool closed)
        {
            var segments = mSegments.ToList();
            bool started = mAnchors.Count > 0;
            Reset();
            if (segments.Count > 0)
            {
                var figure = new PathSegmentCollection(segments, closed);
                var form = new FreeForm(Manager, true, new PathSegmentCollections(new[] { figure }));
                Manager.HistoryManager.PushDo();
                Manager.SCObjectImpl.AddFreeFormToCanvas(form, Manager.EditModeManager.EditMode.Group, true);
            }
            if (started)
            {
                Manager.MessageCenter.Send(new InputPathMessage_EndInput());
            }
        }
    }
}
