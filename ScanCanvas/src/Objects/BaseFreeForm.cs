/*
 * A canvas shape that wraps an IFigure, which draws it, and keeps the figure in step with its own
 * state. Each property setter stores its value, calls UpdateFigurePoint to push colours, dash
 * pattern and the drawn geometry to the figure, then posts a change message. Moves, stretches,
 * scales and mirrors go through the private Translate and ScaleOwn helpers. After them the frame
 * and perforation caches are dropped, the figure is refreshed and, for most of them, a message is
 * posted. A path's stored geometry never includes its rotation: GetFlatten adds the shape's angle
 * and the angles of its enclosing groups to a clone. The perforation outline is built on demand
 * and cached in mPerforating until pierce settings or the geometry change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// A shape on the canvas. A path's geometry lives in its figure without the shape's rotation;
    /// <see cref="Angle"/> turns it about the centre of its bounds and the groups around it turn
    /// it further when it is drawn. An image keeps its placement in its figure.
    /// </summary>
    public abstract class BaseFreeForm : BaseScanCanvasObject, IFreeForm
    {
        /// <summary>
        /// Reads bounds and angle straight from this shape; its cache is cleared after every change
        /// to the geometry.
        /// </summary>
        private readonly FreeFormFrame mFrame;
        /// <summary>
        /// Kept by the % 360 in the setters, which keeps the sign: 370 becomes 10 and -370 becomes
        /// -10.
        /// </summary>
        private double mAngle;
        /// <summary>
        /// ARGB value; when its alpha byte is zero, UpdateFigurePoint gives the figure no fill.
        /// </summary>
        private long mFillColor;
        private long mStrokeColor;
        private int mStrokeThickness;
        private bool mIsPierce;
        private double mPierceSpacing;
        private bool mIsGuideLine;
        private IPaint mFill;
        /// <summary>
        /// Cached perforation outline; null means PerforatingGeometry builds it on its next read.
        /// </summary>
        private PathSegmentCollections mPerforating;

        /// <summary>
        /// The figure's OwnerForm is set before the frame is made; the colours and thickness start
        /// from the default pen. The create message is sent only when needMessage is true, and
        /// Clone passes its own flag through.
        /// </summary>
        protected BaseFreeForm(IManager manager, bool needMessage, IFigure figure)
            : base(manager, string.Empty)
        {
            Figure = figure;
            Figure.OwnerForm = this;
            mFrame = new FreeFormFrame(this);
            LineProp = new LineProperty();
            // A change to the line properties pushes the new dash array to the figure.
            LineProp.LineChanged += (sender, e) => UpdateFigurePoint();
            var pen = Pen.CreateByDefaultSetting();
            mFillColor = pen.FillColor;
            mStrokeColor = pen.StrokeColor;
            mStrokeThickness = pen.StrokeThickness;
            if (needMessage)
            {
                Manager.MessageCenter.Send(new SCObjectMessage_Create(this));
            }
        }

        public IFigure Figure { get; }

        /// <summary>
        /// The geometry without the shape's rotation.
        /// </summary>
        public PathSegmentCollections Figures => Figure.Figures;

        public LineProperty LineProp { get; }

        public TextPath TextPath { get; set; }

        public FreeFormElement Element { get; } = new FreeFormElement();

        public IPaint Fill
        {
            get => mFill;
            // The setters do not compare with the old value, so assigning the same value still
            // refreshes the figure and posts a message.
            set
            {
                mFill = value;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public long FillColor
        {
            get => mFillColor;
            set
            {
                mFillColor = value;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public long StrokeColor
        {
            get => mStrokeColor;
            set
            {
                mStrokeColor = value;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        /// <summary>
        /// Returns the stored colour as set, even when the figure was given no fill for it.
        /// </summary>
        public long OriginalFillColor => mFillColor;

        public long OriginalStrokeColor => mStrokeColor;

        public int StrokeThickness
        {
            get => mStrokeThickness;
            set
            {
                mStrokeThickness = value;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public bool IsPierce
        {
            get => mIsPierce;
            // Clearing the cache makes the perforation be built again for the new setting; this
            // setter posts its own operation code, unlike the others.
            set
            {
                mIsPierce = value;
                mPerforating = null;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.SCOP_ST_SetIsPierce);
            }
        }

        public double PierceSpacing
        {
            get => mPierceSpacing;
            set
            {
                mPierceSpacing = value;
                mPerforating = null;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        /// <summary>
        /// A guide line is drawn but neither cut nor filled.
        /// </summary>
        public bool IsGuideLine
        {
            get => mIsGuideLine;
            set
            {
                mIsGuideLine = value;
                UpdateFigurePoint();
                PostChangeMessage(ChangePropOperation.Other);
            }
        }

        public bool IsTextObject => TextPath != null;

        public bool IsImage => Figure.IsImage;

        public virtual bool IsRhinestone => false;

        public bool IsScanNCutObject => LineProp.IsScanNCutObject;

        public bool IsNormalObject => !IsImage && !IsTextObject && !IsRhinestone && !mIsGuideLine && !IsPathFitting;

        public bool HitTestByBounds => IsTextObject;

        public bool IsSelectable => Visible;

        public double Width => Bounds.Width;

        public double Height => Bounds.Height;

        public double TextScaleX => TextPath?.ScaleX ?? 1;

        public double TextScaleY => TextPath?.ScaleY ?? 1;

        public override double Angle
        {
            get => mAngle;
            set
            {
                // The setter refreshes the figure but posts no message; Rotate posts one after
                // calling it.
                mAngle = value % 360;
                UpdateFigurePoint();
            }
        }

        public override SCObjectFrame ObjFrame => mFrame;

        /// <summary>
        /// Bounds without the shape's rotation.
        /// </summary>
        public Rect Bounds => IsImage ? Figure.GetBounds() : Figures.GetBounds();

        /// <summary>
        /// The outline of the perforation along the shape, as the shape engine makes it.
        /// </summary>
        public PathSegmentCollections PerforatingGeometry
        {
            // A failed build sends an error message and still caches Result, or an empty
            // collection when that is null. The failure is therefore not retried until the cache
            // is cleared again.
            get
            {
                if (mPerforating == null)
                {
                    var result = FreeFormRhinestoneBuilder.BuildPerforating(this);
                    if (!result.Success)
                    {
                        Manager.MessageCenter.Send(new ErrorMessage_Perforating(result.Error));
                    }
                    mPerforating = result.Result ?? new PathSegmentCollections();
                }
                return mPerforating;
            }
        }

        public override IFigure GetFigure() => Figure;

        /// <summary>
        /// The bounds a group takes from the shape: its bounds turned by its angle.
        /// </summary>
        public Rect BoundsForGrouping() => ObjFrame.RotatedBounds.Rect;

        /// <summary>
        /// The geometry as drawn: turned by the shape's angle and, unless
        /// <paramref name="ownAngleOnly"/>, by the groups around it.
        /// </summary>
        public PathSegmentCollections GetFlatten(bool ownAngleOnly = false)
        {
            // An image keeps its placement in its figure, so its actual figures are returned as
            // they are.
            if (IsImage)
            {
                return Figure.ActualFigures;
            }
            // Works on a clone so that the rotations below never reach the stored, unrotated
            // geometry.
            var figures = Figures.Clone();
            if (mAngle != 0)
            {
                figures.Rotate(mAngle, Bounds.CenterPoint);
            }
            if (!ownAngleOnly)
            {
                // Walks outward from the innermost group until FindMultipleObjects returns null.
                // For example, a shape at 30 inside a group at 15 is turned 30 about its own
                // centre, then 15 about the group's centre.
                for (var m = Manager.GroupManager.FindMultipleObjects(this); m != null; m = Manager.GroupManager.FindMultipleObjects(m))
                {
                    if (m.Angle != 0)
                    {
                        figures.Rotate(m.Angle, m.CenterPoint);
                    }
                }
            }
            return figures;
        }

        public PathGeometry GetActualPathGeometry()
        {
            return new PathGeometry(GetFlatten().Figures);
        }

        public PathGeometry GetPathData()
        {
            return GetActualPathGeometry();
        }

        public Transform GetRotationTransform()
        {
            var center = Bounds.CenterPoint;
            return new RotateTransform(mAngle, center.X, center.Y);
        }

        /// <summary>
        /// An image is never blank. A path is blank when every figure has no segments, which also
        /// holds when there are no figures at all.
        /// </summary>
        public bool IsBlank()
        {
            return !IsImage && Figures.Figures.All(f => f.Count == 0);
        }

        /// <summary>
        /// Drops the cached frame and perforation, so both are made anew.
        /// </summary>
        public void ForceClearCache()
        {
            mFrame.ClearCache();
            mPerforating = null;
        }

        /// <summary>
        /// The figure is added only when the canvas does not already hold it, so calling Show twice
        /// does not add it twice.
        /// </summary>
        public void Show()
        {
            if (!Manager.CanvasManager.Items.Contains(Figure))
            {
                Manager.CanvasManager.Add(Figure);
            }
            SetVisibleOnly(true);
            UpdateFigurePoint();
        }

        public void Remove()
        {
            // Inside a group the shape is removed by force and then a group left empty removes
            // itself. Any other container may be null, hence the null check.
            var container = Manager.FindContainer(this);
            if (container is IGroup group)
            {
                group.RemoveForce(this);
                group.RemoveIfEmpty();
            }
            else
            {
                container?.Remove(this);
            }
            Manager.CanvasManager.Remove(Figure);
            Manager.SelectionManager.Deselect(this);
        }

        /// <summary>
        /// Hands the figure the geometry as drawn and the drawing properties.
        /// </summary>
        public void UpdateFigurePoint()
        {
            // Cleared first so that the frame reads the bounds of the geometry being pushed.
            mFrame.ClearCache();
            Figure.Angle = mAngle;
            Figure.StrokeColor = mStrokeColor;
            Figure.StrokeThickness = mStrokeThickness;
            // For example, 0x00FF0000 has alpha 0 and gives no fill, while 0xFFFF0000 fills red; a
            // guide line never fills.
            Figure.FillColor = mIsGuideLine || (mFillColor & 0xFF000000) == 0 ? (long?)null : mFillColor;
            Figure.StrokeDashArray = LineProp.DashArray;
            if (IsImage)
            {
                // An image turns its own placement and returns here, so the geometry and
                // perforation steps below apply to paths only.
                Figure.UpdateToActualFigure(mAngle, Bounds.CenterPoint, this);
                return;
            }
            Figure.SetGeometryData(GetActualPathGeometry());
            // Perforation is drawn only when piercing is on and the spacing is not zero. The cache
            // is dropped so the outline is built from the geometry just set.
            if (mIsPierce && mPierceSpacing != 0)
            {
                mPerforating = null;
                Figure.UpdatePerforating(PerforatingGeometry);
            }
        }

        /// <summary>
        /// Lays a text object's glyphs out again from its text, at the top left of its bounds.
        /// </summary>
        public void UpdateTextObject(bool excludeOverlap)
        {
            if (TextPath == null)
            {
                return;
            }
            // When no glyph geometry comes back, the object is left untouched and nothing is
            // posted.
            var glyphs = Manager.TextObjectCanvasManager.GetGeometryString(TextPath, excludeOverlap);
            if (glyphs == null)
            {
                return;
            }
            var topLeft = Bounds.TopLeft;
            // The glyphs are placed from the old top-left and then scaled by the text's
            // accumulated scale about that same point.
            Figures.Assign(glyphs.AdjustGeometryPosition(topLeft.X, topLeft.Y, excludeOverlap).Figures);
            ScaleOwn(TextPath.ScaleX, TextPath.ScaleY, topLeft);
            UpdateFigurePoint();
            PostChangeMessage(ChangePropOperation.Other);
        }

        /// <summary>
        /// Restores a saved state: the angle and figures are assigned directly, bypassing the
        /// setters, and a single message is posted at the end.
        /// </summary>
        public void ChangeAngleAndFigures(double angle, IRestoreData restoreData)
        {
            mAngle = angle % 360;
            if (IsImage)
            {
                Figure.ChangeAngleAndFigures(angle, restoreData);
            }
            else
            {
                Figures.Assign(restoreData.Figures.Figures);
            }
            ForceClearCache();
            UpdateFigurePoint();
            PostChangeMessage(ChangePropOperation.Other);
        }

        /// <summary>
        /// The distance is converted from the given unit to SC before moving.
        /// </summary>
        public override void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            Translate(UnitConverter.ToSC(dx, unit), UnitConverter.ToSC(dy, unit));
            UpdateFigurePoint();
            PostChangeMessage(ChangePropOperation.Move);
        }

        public void MoveToTopLeft(DoublePoint point)
        {
            // Uses the rotated bounds, so the drawn top-left corner lands on the point.
            var topLeft = ObjFrame.RotatedBounds.TopLeft;
            MoveBy(point.X - topLeft.X, point.Y - topLeft.Y);
        }

        public void MoveToTopRight(DoublePoint point)
        {
            var topRight = ObjFrame.RotatedBounds.TopRight;
            MoveBy(point.X - topRight.X, point.Y - topRight.Y);
        }

        /// <summary>
        /// The distance is given as drawn, so it is turned back into the shape's own axes.
        /// </summary>
        public void MovePointBy(double dx, double dy, IList<FreeFormPointRelation> points, ISet<FreeFormPointRelation> controlPoints)
        {
            // The offset is turned by minus the shape's angle plus its groups' angles. Points move
            // by it and control points by its opposite.
            var d = new DoublePoint(dx, dy).RotateAround(-GetAngleWithGroup(), new DoublePoint(0, 0));
            foreach (var p in points)
            {
                p.MoveTo(p.GetPoint() + d);
            }
            foreach (var p in controlPoints)
            {
                p.MoveTo(p.GetPoint() - d);
            }
            ForceClearCache();
            UpdateFigurePoint();
            PostChangeMessage(ChangePropOperation.Other);
        }

        /// <summary>
        /// Sets the angle absolutely; it does not add to the current one.
        /// </summary>
        public override void Rotate(double angle)
        {
            Angle = angle;
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            var bounds = Bounds;
            // Target sizes become rates against the unrotated bounds: a width of 50 stretched to
            // 100 gives 2, and a zero width gives 1.
            StretchByRate(Rate(UnitConverter.ToSC(width, unit), bounds.Width), Rate(UnitConverter.ToSC(height, unit), bounds.Height), pos);
        }

        /// <summary>
        /// Scales in the shape's own axes; the point at <paramref name="pos"/> stays where it is
        /// drawn.
        /// </summary>
        public override void StretchByRate(double scaleX, double scaleY, PointPosition pos)
        {
            var before = Bounds;
            var fix = before.GetPoint(pos);
            // The fixed point's drawn place is taken before and after scaling. Scaling moves the
            // bounds' centre, which the rotation turns about, so Translate shifts the geometry
            // back by the difference. At angle 0 both places match and nothing moves.
            var drawnBefore = fix.RotateAround(mAngle, before.CenterPoint);
            ScaleOwn(scaleX, scaleY, fix);
            var drawnAfter = fix.RotateAround(mAngle, Bounds.CenterPoint);
            Translate(drawnBefore.X - drawnAfter.X, drawnBefore.Y - drawnAfter.Y);
            if (TextPath != null)
            {
                // The text scale accumulates so that UpdateTextObject can apply it again after
                // re-laying the glyphs.
                TextPath.ScaleX *= scaleX;
                TextPath.ScaleY *= scaleY;
            }
            ForceClearCache();
            UpdateFigurePoint();
            PostChangeMessage(ChangePropOperation.Stretch);
        }

        /// <summary>
        /// Scales in the axes of the container. A turned path takes its turn into its geometry
        /// first, so the scale does not skew it.
        /// </summary>
        public override void ScaleAt(double scaleX, double scaleY, DoublePoint origin)
        {
            // A path turned and scaled unevenly gets its turn built into its geometry and its
            // angle reset to 0. Images and even scales keep their angle.
            if (mAngle != 0 && !IsImage && scaleX != scaleY)
            {
                Figures.Rotate(mAngle, Bounds.CenterPoint);
                mAngle = 0;
            }
            // With the angle kept, the shape scales about its own centre and then moves so the
            // centre lands where scaling about origin puts it. For example, origin (0,0), centre
            // (10,10) and scale 2 give (20,20), a move of (10,10).
            if (mAngle != 0)
            {
                var center = Bounds.CenterPoint;
                var moved = new DoublePoint(origin.X + (center.X - origin.X) * scaleX, origin.Y + (center.Y - origin.Y) * scaleY);
                ScaleOwn(scaleX, scaleY, center);
                Translate(moved.X - center.X, moved.Y - center.Y);
            }
            else
            {
                ScaleOwn(scaleX, scaleY, origin);
            }
            // ScaleAt refreshes the figure but posts no change message.
            ForceClearCache();
            UpdateFigurePoint();
        }

        public override void FlipHorizontal()
        {
            // Mirrors about the centre of the unrotated bounds and posts the Rotate operation.
            MirrorAt(true, Bounds.CenterX);
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void FlipVertical()
        {
            MirrorAt(false, Bounds.CenterY);
            PostChangeMessage(ChangePropOperation.Rotate);
        }

        public override void MirrorAt(bool horizontal, double axis)
        {
            var origin = horizontal ? new DoublePoint(axis, 0) : new DoublePoint(0, axis);
            // A scale of -1 on one axis mirrors the shape, and mirroring reverses the direction of
            // turn, so the angle is negated.
            ScaleOwn(horizontal ? -1 : 1, horizontal ? 1 : -1, origin);
            mAngle = -mAngle;
            if (horizontal)
            {
                TextPath?.ChangeFlipHorizontal();
            }
            else
            {
                TextPath?.ChangeFlipVertical();
            }
            ForceClearCache();
            UpdateFigurePoint();
        }

        public override void SetFillColor(long color)
        {
            FillColor = color;
        }

        public override void SetStrokeColor(long color)
        {
            StrokeColor = color;
        }

        public override void SetStrokeThickness(double thickness, UnitConverter.Unit unit = UnitConverter.Unit.sc)
        {
            // Math.Round rounds halves to even here, so 2.5 SC gives 2 and 3.5 gives 4.
            StrokeThickness = (int)Math.Round(UnitConverter.ToSC(thickness, unit));
        }

        public override void SetPierceSpacing(double spacing, UnitConverter.Unit unit)
        {
            PierceSpacing = UnitConverter.ToSC(spacing, unit);
        }

        public override void SetLineCutDraw(LineProperty.CutDrawType cutDraw)
        {
            LineProp.CutDraw = cutDraw;
            PostChangeMessage(ChangePropOperation.SCOP_ST_SetCutDrawType);
        }

        public override void SetLineType(LineProperty.LineType line)
        {
            LineProp.Line = line;
            PostChangeMessage(ChangePropOperation.Other);
        }

        public override IScanCanvasObject Clone(IManager manager, bool needMessage)
        {
            // Fields are copied directly, bypassing the setters, so the clone posts no change
            // messages. The figure is cloned without a message, and UpdateFigurePoint pushes
            // everything to the clone's figure once at the end. The perforation cache is not
            // copied; the clone builds its own on demand.
            var clone = CreateClone(manager, needMessage, Figure.Clone(manager, false));
            clone.Name = Name;
            clone.mAngle = mAngle;
            clone.mFillColor = mFillColor;
            clone.mStrokeColor = mStrokeColor;
            clone.mStrokeThickness = mStrokeThickness;
            clone.mIsPierce = mIsPierce;
            clone.mPierceSpacing = mPierceSpacing;
            clone.mIsGuideLine = mIsGuideLine;
            clone.mFill = mFill;
            clone.LineProp.CutDraw = LineProp.CutDraw;
            clone.LineProp.Line = LineProp.Line;
            // The text path is cloned against the new shape so that it belongs to the clone.
            clone.TextPath = TextPath?.Clone(clone);
            clone.SetVisibleOnly(Visible);
            clone.SetLockedOnly(Locked);
            clone.UpdateFigurePoint();
            return clone;
        }

        /// <summary>
        /// A shape of the same kind drawn by the figure.
        /// </summary>
        protected abstract BaseFreeForm CreateClone(IManager manager, bool needMessage, IFigure figure);

        public override void BeforeRemoveByContainer()
        {
            // Ends element editing or text editing when either is working on this shape, before
            // its container drops it.
            if (Manager.ElementManager.FreeForm == this)
            {
                Manager.ElementManager.EndMode();
            }
            if (Manager.TextObjectCanvasManager.FreeForm == this)
            {
                Manager.TextObjectCanvasManager.EndTextEdit();
            }
        }

        public override void FastRemove()
        {
            // Takes only the figure off the canvas; unlike Remove, it leaves the container and the
            // selection alone.
            Manager.CanvasManager.Remove(Figure);
        }

        protected override void SetVisibleOnly(bool visible)
        {
            base.SetVisibleOnly(visible);
            Figure.Visible = visible;
        }

        protected override void PostChangeMessage(ChangePropOperation op)
        {
            // Posts this shape's own property message before the base class does its part.
            Manager.MessageCenter.Post(new SCObjectMessage_ChangeProperty(this, op));
            base.PostChangeMessage(op);
        }

        /// <summary>
        /// Moves the geometry, or the image's placement, by a distance in SC units.
        /// </summary>
        private void Translate(double dx, double dy)
        {
            // A zero move is skipped, which also leaves the frame cache in place.
            if (dx == 0 && dy == 0)
            {
                return;
            }
            if (IsImage)
            {
                Figure.InnerMoveBy(dx, dy, UnitConverter.Unit.sc, false, false);
            }
            else
            {
                Figures.TransformBy(Matrix.Translate(dx, dy));
            }
            mFrame.ClearCache();
        }

        /// <summary>
        /// Scales the geometry, or the image's placement, about a point, in canvas axes.
        /// </summary>
        private void ScaleOwn(double scaleX, double scaleY, DoublePoint origin)
        {
            if (IsImage)
            {
                // The image is stretched and then moved by origin minus origin times scale; for
                // example, origin x 10 and scale 2 give a move of -10.
                Figure.StretchByRate(scaleX, scaleY, false, PointPosition.TopLeft, origin);
                Figure.InnerMoveBy(origin.X - origin.X * scaleX, origin.Y - origin.Y * scaleY, UnitConverter.Unit.sc, false, false);
            }
            else
            {
                // A path is scaled by a matrix centred on the origin point, so that point stays
                // where it is.
                Figures.TransformBy(new ScaleTransform(scaleX, scaleY, origin.X, origin.Y).Matrix);
            }
            mFrame.ClearCache();
        }

        /// <summary>
        /// Guards against dividing by a zero or negative size, giving rate 1 instead.
        /// </summary>
        private static double Rate(double size, double current)
        {
            return current > 0 ? size / current : 1;
        }

        /// <summary>
        /// The frame of a shape: its bounds, which follow the geometry, and its angle.
        /// </summary>
        private class FreeFormFrame : SCObjectFrame
        {
            /// <summary>
            /// The shape whose bounds and angle this frame reports.
            /// </summary>
            private readonly BaseFreeForm mForm;

            public FreeFormFrame(BaseFreeForm form)
            {
                mForm = form;
            }

            /// <summary>
            /// The unrotated bounds; the base frame turns them by GetAngle.
            /// </summary>
            public override Rect Bounds => mForm.Bounds;

            /// <summary>
            /// The bounds are read from the geometry each time, so they count as changed.
            /// </summary>
            public override bool IsBoundsChanged => true;

            /// <summary>
            /// Reported as changed every time for the same reason as the bounds.
            /// </summary>
            public override bool IsBoundsForGroupingChanged => true;

            /// <summary>
            /// Reads the field itself, so the frame follows the angle without copying it.
            /// </summary>
            protected override double GetAngle() => mForm.mAngle;
        }
    }
}
