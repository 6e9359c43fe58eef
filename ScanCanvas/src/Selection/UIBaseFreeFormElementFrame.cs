/*
 * Builds the editing handles of a free form's figures (vertices, Bezier control points, control
 * lines, outline and add-point mark), keeps which handles and segments are selected, and applies
 * structural edits to the figures. Selection is driven by points: selecting vertices derives the
 * selected segments in RefreshSelectedSegments, and each of those segments gets a drawn line of
 * its own on the canvas. Every structural edit ends in Changed, which updates the form and calls
 * Rebuild, so all handles are made again and the selection is lost. Canvas positions are turned
 * into figure positions by rotating them around the form's center by the negative of its angle.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using static ScanCanvas.Figure.FreeFormPointRelation;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の要素(頂点・制御点・線分)を編集する枠の基底クラスです。It builds one handle per
    /// vertex (shared by the two segments that meet there) and per Bezier control point, keeps the
    /// selection of handles and segments, and edits the figures: insert, delete, close, open and
    /// segment type. The platform subclass supplies the drawn handles.
    /// </summary>
    public abstract class UIBaseFreeFormElementFrame : IUIFreeFormElementFrame
    {
        /// <summary>
        /// Selected handles, vertices and control points together; a false result from Add or
        /// Remove is treated as nothing to do.
        /// </summary>
        private readonly UIFreeFormElementPointList mSelectedPoints = new UIFreeFormElementPointList();
        /// <summary>
        /// Maps each selected segment to its drawn line; its keys are the selected segments.
        /// </summary>
        private readonly UIFreeFormSelectedLineList mSelectedLines = new UIFreeFormSelectedLineList();
        /// <summary>
        /// On by default, so every control handle is shown until it is switched off.
        /// </summary>
        private bool mControlPointVisibility = true;

        /// <summary>
        /// 編集中の自由形状を取得します。
        /// </summary>
        public IFreeForm FreeForm { get; }

        /// <summary>
        /// 枠を描く選択キャンバスを取得します。
        /// </summary>
        public ISelectionCanvasContainer Canvas { get; }

        /// <summary>
        /// 頂点と制御点の一覧を取得します。
        /// </summary>
        public IList<IUIFreeFormElementPoint> Points { get; } = new List<IUIFreeFormElementPoint>();

        /// <summary>
        /// 制御線の一覧を取得します。
        /// </summary>
        public IList<IUIFreeFormBezierControlLine> ControlLines { get; } = new List<IUIFreeFormBezierControlLine>();

        /// <summary>
        /// 選択中の線分の表示の一覧を取得します。
        /// </summary>
        public UIFreeFormSelectedLineList SelectedLines => mSelectedLines;

        /// <summary>
        /// 輪郭線を取得します。
        /// </summary>
        public UIBaseFreeFormElementLines Line { get; private set; }

        /// <summary>
        /// 点の追加位置のマークを取得します。
        /// </summary>
        public UIBaseFreeFormElementAddPoint AddPoint { get; private set; }

        /// <summary>
        /// 制御点を動かすとき、頂点の反対側の制御点を対称に動かすかを取得または設定します。
        /// </summary>
        public bool IsControlPointLink { get; set; }

        /// <summary>
        /// 頂点の管理用点を生成します。
        /// </summary>
        protected abstract IUIFreeFormElementStartEndPoint InitStartEndPoint(PathSegmentCollection figure);

        /// <summary>
        /// 制御点の管理用点を生成します。
        /// </summary>
        protected abstract IUIFreeFormElementControlPoint InitControlPoint(PathSegmentCollection figure);

        /// <summary>
        /// 頂点と制御点を結ぶ制御線を生成します。
        /// </summary>
        protected abstract IUIFreeFormBezierControlLine InitControlLine(IUIFreeFormElementStartEndPoint end, IUIFreeFormElementControlPoint ctrl);

        /// <summary>
        /// 選択中の線分の表示を生成します。
        /// </summary>
        protected abstract IUIFreeFormSelectedLine InitSelectedLine(PathSegmentCollection figure, IFreeFormSegment segment);

        /// <summary>
        /// 輪郭線を生成します。
        /// </summary>
        protected abstract UIBaseFreeFormElementLines InitElementLine();

        /// <summary>
        /// 点の追加位置のマークを生成します。
        /// </summary>
        protected abstract UIBaseFreeFormElementAddPoint InitElementAddPoint();

        /// <summary>
        /// The handles are built before the canvas takes the frame, so the canvas sees them all.
        /// </summary>
        protected UIBaseFreeFormElementFrame(IFreeForm freeForm, ISelectionCanvasContainer canvas)
        {
            // Canvas may be null; every canvas call below uses a null-conditional.
            FreeForm = freeForm;
            Canvas = canvas;
            Build();
            Canvas?.Add(this);
            // Run after the frame is on the canvas, so the new handles are placed at the form's
            // current shape.
            Update();
        }

        /// <summary>
        /// Read fresh on each use, so after an edit it yields the current figures, not the old
        /// ones.
        /// </summary>
        IEnumerable<PathSegmentCollection> Figures => FreeForm.Figure.Figures.Figures;

        void Build()
        {
            // Emptied so that a Rebuild does not keep handles of the old shape; Line and AddPoint
            // are also made anew each time.
            Points.Clear();
            ControlLines.Clear();
            Line = InitElementLine();
            AddPoint = InitElementAddPoint();
            foreach (var figure in Figures)
            {
                BuildFigure(figure);
            }
            // The selection is empty at this point, so only the visibility flag decides which
            // control handles show.
            SetControlPointVisible();
        }

        /// <summary>
        /// Vertex k joins the end of segment k-1 and the start of segment k; a closed figure's
        /// last vertex is its first.
        /// </summary>
        void BuildFigure(PathSegmentCollection figure)
        {
            var segments = figure.Items;
            int n = segments.Count;
            if (n == 0)
            {
                // An empty figure gets no handles.
                return;
            }
            // One slot more than there are segments. Example: an open figure of 3 segments gets 4
            // vertex handles; a closed one gets 3, and slot 3 refers to slot 0.
            var anchors = new IUIFreeFormElementStartEndPoint[n + 1];
            for (int k = 0; k <= n; k++)
            {
                if (k == n && figure.Closed)
                {
                    anchors[n] = anchors[0];
                    break;
                }
                anchors[k] = InitStartEndPoint(figure);
                Points.Add(anchors[k]);
            }
            // incoming[k] holds the second control point of segment k-1, which sits at vertex k;
            // outgoing[k] holds the first control point of segment k.
            var incoming = new IUIFreeFormElementControlPoint[n + 1];
            var outgoing = new IUIFreeFormElementControlPoint[n + 1];
            for (int i = 0; i < n; i++)
            {
                var seg = segments[i];
                bool bezier = seg is Bezier;
                // A vertex records that it starts segment i and ends segment i-1; the kinds tell
                // line ends from Bezier ends.
                anchors[i].Segments.Add(new FreeFormPointRelation(figure, seg, bezier ? PointKind.BezierStart : PointKind.LineStart));
                anchors[i + 1].Segments.Add(new FreeFormPointRelation(figure, seg, bezier ? PointKind.BezierEnd : PointKind.LineEnd));
                if (!bezier)
                {
                    // Line segments have no control handles, so their slots stay null.
                    continue;
                }
                outgoing[i] = AddControlPoint(figure, seg, PointKind.BezierControl1, anchors[i]);
                incoming[i + 1] = AddControlPoint(figure, seg, PointKind.BezierControl2, anchors[i + 1]);
            }
            if (figure.Closed)
            {
                // In a closed figure, vertex 0 and vertex n are the same handle, so their control
                // slots are joined as well.
                incoming[0] = incoming[n];
                outgoing[n] = outgoing[0];
            }
            for (int k = 0; k <= n; k++)
            {
                var a = incoming[k];
                var b = outgoing[k];
                // Links are made only where both segments meeting at a vertex are Bezier; each
                // side records the other's relation, which MoveSymmetricalPoint later moves.
                if (a != null && b != null && a != b)
                {
                    a.OppositePoints.Add(b.Segments.Points[0]);
                    b.OppositePoints.Add(a.Segments.Points[0]);
                }
            }
        }

        /// <summary>
        /// The same relation object goes into the control handle's Segments and into its vertex's
        /// RelationPoints, and a control line joining the two is made.
        /// </summary>
        IUIFreeFormElementControlPoint AddControlPoint(PathSegmentCollection figure, IFreeFormSegment seg, PointKind kind, IUIFreeFormElementStartEndPoint anchor)
        {
            var ctrl = InitControlPoint(figure);
            var rel = new FreeFormPointRelation(figure, seg, kind);
            ctrl.Segments.Add(rel);
            ctrl.StartEndPoint = anchor;
            anchor.RelationPoints.Add(rel);
            Points.Add(ctrl);
            ControlLines.Add(InitControlLine(anchor, ctrl));
            return ctrl;
        }

        /// <summary>
        /// 枠を選択キャンバスから取り除きます。
        /// </summary>
        public void Remove()
        {
            // Clearing the selection also takes the selected-segment lines off the canvas before
            // the frame leaves it.
            ClearSelectionPoint();
            HideAddPoint();
            Canvas?.Remove(this);
        }

        /// <summary>
        /// After the figures change shape the handles are built again; the selection is dropped.
        /// </summary>
        public void Rebuild()
        {
            // The selection is dropped because the selected handles belong to the shape being
            // replaced.
            ClearSelectionPoint();
            Canvas?.Remove(this);
            Build();
            Canvas?.Add(this);
            Update();
        }

        /// <inheritdoc/>
        public IList<IUIFreeFormElementPoint> GetElementPointList()
        {
            return Points;
        }

        /// <summary>
        /// 輪郭線、すべての点と線を自由形状の現在の形に合わせます。
        /// </summary>
        public void Update()
        {
            Line?.Update();
            Update(Points);
            UpdateSelectedLines();
        }

        /// <summary>
        /// 指定の点とその制御線を現在の形に合わせます。
        /// </summary>
        public void Update(IEnumerable<IUIFreeFormElementPoint> points)
        {
            // A set, so a line reached from two points is updated only once; lines are updated
            // after all points so they read the new positions.
            var lines = new HashSet<IUIFreeFormBezierControlLine>();
            foreach (var p in points.ToList())
            {
                p.Update();
                foreach (var l in p.Lines)
                {
                    lines.Add(l);
                }
            }
            foreach (var l in lines)
            {
                l.Update();
            }
        }

        void UpdateSelectedLines()
        {
            // Selected-segment lines are placed with the form's center and angle, the same values
            // ToFigure uses to undo the rotation.
            var center = FreeForm.ObjFrame.GetCenterPoint();
            foreach (var line in mSelectedLines.Values)
            {
                line.Update(center, FreeForm.Angle);
            }
        }

        /// <inheritdoc/>
        public void ClearSelectionPoint()
        {
            // A copy is walked, and each point's control lines are unhighlighted as well.
            foreach (var p in mSelectedPoints.ToList())
            {
                p.SetSelected(false);
                foreach (var l in p.Lines)
                {
                    l.SetSelected(false);
                }
            }
            mSelectedPoints.Clear();
            // Keys are copied because DeselectSegment removes entries from the map.
            foreach (var seg in mSelectedLines.Keys.ToList())
            {
                DeselectSegment(seg);
            }
            // With nothing selected, control handles show again only if ControlPointVisibility is
            // on.
            SetControlPointVisible();
        }

        /// <inheritdoc/>
        public void SelectPoint(IUIFreeFormElementPoint point)
        {
            // A null point or one already selected changes nothing and skips the segment refresh.
            if (point == null || !mSelectedPoints.Add(point))
            {
                return;
            }
            point.SetSelected(true);
            SelectControlLine(point);
            // Segments are recomputed after each point, so selecting the second end of a segment
            // selects that segment.
            RefreshSelectedSegments();
        }

        /// <inheritdoc/>
        public void SelectPoint(IEnumerable<IUIFreeFormElementPoint> points)
        {
            foreach (var p in points.ToList())
            {
                SelectPoint(p);
            }
        }

        /// <inheritdoc/>
        public void DeselectPointOnly(IUIFreeFormElementPoint point)
        {
            if (point == null || !mSelectedPoints.Remove(point))
            {
                return;
            }
            point.SetSelected(false);
            foreach (var l in point.Lines)
            {
                l.SetSelected(false);
            }
            RefreshSelectedSegments();
        }

        /// <inheritdoc/>
        public void DeselectPoint(IUIFreeFormElementPoint point, IFreeFormSegment segment, HashSet<IUIFreeFormElementPoint> selectedPoints)
        {
            // The caller's set, if any, loses the point too.
            selectedPoints?.Remove(point);
            DeselectPointOnly(point);
            if (segment != null)
            {
                DeselectSegment(segment);
            }
        }

        /// <summary>
        /// A selected vertex shows its control lines highlighted; a selected control point its
        /// own line.
        /// </summary>
        public void SelectControlLine(IUIFreeFormElementPoint point)
        {
            foreach (var l in point.Lines)
            {
                l.SetSelected(true);
                // Made visible even when ControlPointVisibility is off.
                l.IsVisible = true;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IUIFreeFormElementPoint> GetSelectedPoints()
        {
            return mSelectedPoints.ToList();
        }

        /// <summary>
        /// A segment counts as selected when both of its vertices are selected.
        /// </summary>
        void RefreshSelectedSegments()
        {
            // Control handles are ignored; only vertices decide the segments.
            var anchors = mSelectedPoints.Where(p => !p.IsControlPoint).ToList();
            var wanted = new HashSet<IFreeFormSegment>();
            foreach (var figure in Figures)
            {
                foreach (var seg in figure.Items)
                {
                    // Example: a segment from vertex A to vertex B is selected only once both A
                    // and B are. In a closed figure of one segment, one vertex is both ends, so
                    // selecting it selects the segment.
                    bool start = anchors.Any(p => p.Segments.Points.Any(r => r.Segment == seg && r.IsStartPoint()));
                    bool end = anchors.Any(p => p.Segments.Points.Any(r => r.Segment == seg && !r.IsStartPoint()));
                    if (start && end)
                    {
                        wanted.Add(seg);
                    }
                }
            }
            // Segments that no longer qualify lose their line; the list is copied because
            // DeselectSegment changes the map.
            foreach (var seg in mSelectedLines.Keys.Where(s => !wanted.Contains(s)).ToList())
            {
                DeselectSegment(seg);
            }
            var center = FreeForm.ObjFrame.GetCenterPoint();
            foreach (var seg in wanted)
            {
                // Segments already shown keep their existing line.
                if (!mSelectedLines.ContainsKey(seg))
                {
                    SelectSegment(seg, center, FreeForm.Angle);
                }
            }
        }

        PathSegmentCollection FigureOf(IFreeFormSegment segment)
        {
            // Null when the segment belongs to none of the current figures.
            return Figures.FirstOrDefault(f => f.Items.Contains(segment));
        }

        IEnumerable<IUIFreeFormElementPoint> AnchorsOf(IFreeFormSegment segment)
        {
            // The vertex handles at both ends of the segment.
            return Points.Where(p => !p.IsControlPoint && p.Segments.Points.Any(r => r.Segment == segment));
        }

        /// <inheritdoc/>
        public void SelectSegments(IFreeFormSegment[] segments)
        {
            // Replaces the selection. Segments are selected through their end vertices, so
            // choosing segments 0 and 2 of an open 3-segment figure also selects segment 1, since
            // both of its vertices are then selected.
            ClearSelectionPoint();
            foreach (var seg in segments)
            {
                SelectPoint(AnchorsOf(seg));
            }
        }

        /// <inheritdoc/>
        public void SelectSegment(IFreeFormSegment segment, DoublePoint centerPoint, double angle)
        {
            var figure = FigureOf(segment);
            // An unknown segment, or one that already has a line, gets no second line.
            if (figure == null || mSelectedLines.ContainsKey(segment))
            {
                return;
            }
            var line = InitSelectedLine(figure, segment);
            mSelectedLines[segment] = line;
            Canvas?.Add(line);
            line.Update(centerPoint, angle);
        }

        /// <inheritdoc/>
        public void DeselectSegment(IFreeFormSegment segment)
        {
            if (mSelectedLines.TryGetValue(segment, out var line))
            {
                mSelectedLines.Remove(segment);
                Canvas?.Remove(line);
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IFreeFormSegment> GetSelectedSegments()
        {
            return mSelectedLines.Keys.ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<IUIFreeFormElementPoint> GetPointsOnSelectedLines()
        {
            // Distinct, because adjoining segments share a vertex.
            return mSelectedLines.Keys.SelectMany(AnchorsOf).Distinct().ToList();
        }

        /// <summary>
        /// The dragged point and every handle of the same figure can move, so all of them are
        /// redrawn.
        /// </summary>
        public IEnumerable<IUIFreeFormElementPoint> GetRepaintPoint(IUIFreeFormElementPoint dragingPoint)
        {
            // The handles whose Figure is the same collection as the dragged one's.
            return Points.Where(p => p.Figure == dragingPoint.Figure).ToList();
        }

        /// <inheritdoc/>
        public bool ControlPointVisibility
        {
            get { return mControlPointVisibility; }
            set
            {
                // The visibility is applied again even when the value does not change.
                mControlPointVisibility = value;
                SetControlPointVisible();
            }
        }

        /// <summary>
        /// Control handles show while visibility is on, or for a selected vertex.
        /// </summary>
        void SetControlPointVisible()
        {
            foreach (var p in Points.OfType<IUIFreeFormElementControlPoint>())
            {
                // Example: with visibility off, a control handle still shows if it is selected
                // itself or if its vertex is selected.
                bool visible = mControlPointVisibility || mSelectedPoints.Contains(p) || mSelectedPoints.Contains(p.StartEndPoint);
                p.IsVisible = visible;
                foreach (var l in p.Lines)
                {
                    l.IsVisible = visible;
                }
            }
        }

        /// <summary>
        /// Every selected segment is split in two at its middle.
        /// </summary>
        public void InsertSegment()
        {
            var segments = GetSelectedSegments().ToList();
            if (segments.Count == 0)
            {
                return;
            }
            foreach (var figure in Figures)
            {
                // Each figure gets one InsertSegment call with only its own selected segments.
                var set = new HashSet<IFreeFormSegment>(segments.Where(s => figure.Items.Contains(s)));
                if (set.Count > 0)
                {
                    figure.InsertSegment(set);
                }
            }
            // Changed rebuilds the handles, so the selection is gone afterwards.
            Changed();
        }

        /// <summary>
        /// The selected points are removed from their figures; figures left without segments
        /// are dropped.
        /// </summary>
        public void DeleteSegment(UIFreeFormElementPointList items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }
            foreach (var pair in items.ExcludeStartPoint())
            {
                // Each pair's Key is a figure, and its Value is the points removed from that
                // figure.
                pair.Key.RemovePoints(pair.Value);
            }
            // Figures with a Count of zero are dropped from the form.
            FreeForm.Figure.Figures.Figures.RemoveAll(f => f.Count == 0);
            Changed();
        }

        IEnumerable<PathSegmentCollection> SelectedFigures =>
            mSelectedPoints.Select(p => p.Figure).Where(f => f != null).Distinct();

        /// <inheritdoc/>
        public bool CanClosePath()
        {
            // Empty figures do not count.
            return SelectedFigures.Any(f => !f.Closed && f.Count > 0);
        }

        /// <inheritdoc/>
        public void ClosePath()
        {
            // Made into a list before closing, because SelectedFigures is lazy and the Closed test
            // would change while it is being walked.
            var figures = SelectedFigures.Where(f => !f.Closed && f.Count > 0).ToList();
            if (figures.Count == 0)
            {
                return;
            }
            foreach (var f in figures)
            {
                f.Close();
            }
            Changed();
        }

        /// <summary>
        /// Opening cuts a closed figure at its one selected segment.
        /// </summary>
        public bool CanOpenPath()
        {
            var segments = GetSelectedSegments().ToList();
            // False with no selected segment, with more than one, or when the segment's figure is
            // open or not found.
            return segments.Count == 1 && (FigureOf(segments[0])?.Closed ?? false);
        }

        /// <inheritdoc/>
        public void OpenPath()
        {
            if (!CanOpenPath())
            {
                return;
            }
            var segment = GetSelectedSegments().First();
            FigureOf(segment).Open(segment);
            Changed();
        }

        /// <summary>
        /// The opposite control point of the same vertex is put at the mirror position of this
        /// one.
        /// </summary>
        public void MoveSymmetricalPoint(IUIFreeFormElementPoint point)
        {
            // Vertices, and control handles with no vertex or no linked opposite handle, are left
            // alone.
            var ctrl = point as IUIFreeFormElementControlPoint;
            if (ctrl?.StartEndPoint == null || ctrl.OppositePoints.Count == 0)
            {
                return;
            }
            var anchor = ctrl.StartEndPoint.Segments.Points[0].GetPoint();
            var p = ctrl.Segments.Points[0].GetPoint();
            foreach (var o in ctrl.OppositePoints)
            {
                // Mirrored through the vertex. Example: vertex (10,10) and this handle at (14,7)
                // put the opposite handle at (6,13).
                o.MoveTo(new DoublePoint(anchor.X * 2 - p.X, anchor.Y * 2 - p.Y));
            }
            FreeForm.UpdateFigurePoint();
            // The form is updated first; then only the handles of the dragged point's figure are
            // redrawn.
            Update(GetRepaintPoint(point));
        }

        /// <inheritdoc/>
        public void SetSegmentType(FreeFormSegmentType freeFormSegmentType)
        {
            var segments = GetSelectedSegments().ToList();
            if (segments.Count == 0)
            {
                return;
            }
            foreach (var seg in segments)
            {
                // A segment whose figure is not found is skipped.
                FigureOf(seg)?.SetSegmentType(seg, freeFormSegmentType);
            }
            Changed();
        }

        /// <summary>
        /// Canvas coordinates to the figure's own (unrotated) coordinates.
        /// </summary>
        DoublePoint ToFigure(DoublePoint canvasPoint)
        {
            // Rotating by the negative angle undoes the form's rotation; the center is the pivot.
            return canvasPoint.RotateAround(-FreeForm.Angle, FreeForm.ObjFrame.GetCenterPoint());
        }

        PathSegmentCollection NearestFigure(DoublePoint local)
        {
            // Empty figures are skipped; the rest are ordered by the second item of GetPosition
            // for the point, smallest first.
            return Figures.Where(f => f.Count > 0).OrderBy(f => f.GetPosition(local).Item2).FirstOrDefault();
        }

        /// <summary>
        /// 輪郭線上の、指定位置にもっとも近い点に追加位置のマークを表示します。
        /// </summary>
        public void ShowAddPoint(DoublePoint canvasPoint)
        {
            var local = ToFigure(canvasPoint);
            var figure = NearestFigure(local);
            if (figure == null || AddPoint == null)
            {
                return;
            }
            // The first item of GetPosition picks the point on the outline, which is then rotated
            // back into canvas coordinates.
            var onLine = figure.GetPointAndAngle(figure.GetPosition(local).Item1).Item1;
            var shown = onLine.RotateAround(FreeForm.Angle, FreeForm.ObjFrame.GetCenterPoint());
            // Converted from canvas coordinates to selection-canvas coordinates before the mark is
            // placed.
            AddPoint.Center = FreeForm.Manager.CanvasManager.ConvertPointToSelect(shown);
            AddPoint.IsVisible = true;
        }

        /// <summary>
        /// 追加位置のマークを隠します。
        /// </summary>
        public void HideAddPoint()
        {
            if (AddPoint != null)
            {
                AddPoint.IsVisible = false;
            }
        }

        /// <summary>
        /// 指定位置にもっとも近い輪郭線上に頂点を追加します。
        /// </summary>
        /// <returns>追加した場合はtrue。</returns>
        public bool InsertPoint(DoublePoint canvasPoint)
        {
            var local = ToFigure(canvasPoint);
            // The same lookup as ShowAddPoint, so for the same position the vertex goes where the
            // mark was shown.
            var figure = NearestFigure(local);
            if (figure == null)
            {
                return false;
            }
            var onLine = figure.GetPointAndAngle(figure.GetPosition(local).Item1).Item1;
            figure.InsertPoint(onLine);
            // Changed rebuilds the handles, so the new vertex gets a handle and the selection is
            // cleared.
            Changed();
            return true;
        }

        /// <summary>
        /// After an edit of the figures the form is redrawn and the handles built again.
        /// </summary>
        void Changed()
        {
            FreeForm.UpdateFigurePoint();
            // The form is updated before Rebuild, so the handles are made from the edited figures.
            Rebuild();
        }
    }
}
