/*
 * Wraps an NSBezierPath outline that draws, measures and hit-tests a figure. A second, stroked
 * outline is kept so hits on the stroke can be tested. Each transform is applied to the outline
 * and also appended to an accumulated transform. When the stroke thickness changes and source
 * geometry is kept, the outline is rebuilt from that geometry and the accumulated transform is
 * reapplied. An optional drawing path can replace the outline when painting, while bounds and hit
 * tests still use the outline.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.SCUIElements {
    public class Shape : IShape {
        protected NSBezierPath mShape = new NSBezierPath();
        /// <summary>
        /// The stroke outline used by ContainsPoint. It is rebuilt by UpdateStrokingPath after
        /// every change to the outline or its thickness.
        /// </summary>
        protected NSBezierPath strokingPath = new NSBezierPath();
        long strokeThickness = 1;
        public long StrokeThickness {
            get {
                return strokeThickness;
            }
            set {
                strokeThickness = value;
                // The outline is only rebuilt when source geometry was kept, which only the
                // two-argument SetGeometryData does. The fill rule is taken from the current path.
                if (geometryData != null) {
                    mShape = Util.ToNativePathGeometry(geometryData, Util.ToFillRule(mShape.WindingRule), strokeThickness);
                    // Reapplying the accumulated transform keeps earlier rotations and moves on
                    // the rebuilt outline.
                    mShape.TransformUsingAffineTransform(geometryTransform);
                }
                UpdateStrokingPath();
            }
        }
        /// <summary>
        /// Extra width added only to the hit-test stroke. Changing it has no effect until the
        /// stroke outline is next rebuilt.
        /// </summary>
        public long StrokeThicknessExpand {
            get; set;
        }
        public NSBezierPath BezierPath {
            get { return this.mShape; }
        }
        public double StrokeMiterLimit {
            get;
            set;
        } = NSBezierPath.DefaultMiterLimit;
        public long StrokeColor {
            get;
            set;
        } = 0xffffffff;
        public long FillColor {
            get;
            set;
        } = 0xffffffff;
        public bool Visible {
            get;
            set;
        } = true;
        public object Tag {
            get;
            set;
        }
        private PathGeometry geometryData;
        private NSAffineTransform geometryTransform = new NSAffineTransform();
        /// <summary>
        /// When set, this path is drawn in place of the outline. Later transforms and thickness
        /// changes are not applied to it.
        /// </summary>
        private NSBezierPath drawingPath;
        public Rect Bounds {
            get {
                if (mShape.IsEmpty) {
                    return new Rect(0, 0, 0, 0);
                }
                return Util.ToRect(mShape.Bounds);
            }
        }
        public double Flatness {
            get { return (double)mShape.Flatness; }
            set { mShape.Flatness = (nfloat)value; }
        }
        public bool IsEmpty {
            get {
                return mShape.IsEmpty;
            }
        }
        public bool HitStrokeOnly;
        public Shape() {
        }
        public Shape(PathGeometry data) {
            SetGeometryData(data);
        }
        ~Shape() {
            mShape = null;
        }
        void Draw(NSBezierPath path) {
            // A zero line width still strokes the thinnest possible line in AppKit, so the stroke
            // colour is set to clear to hide it.
            if (StrokeThickness == 0) {
                NSColor.Clear.SetStroke();
            } else {
                Util.ToNSColor(StrokeColor).SetStroke();
            }

            if (FillColor != 0) {
                // 有填充属性的时候，才需要填充，直接过度填充会影响显示，现在改为不填充颜色和null时一样
                Util.ToNSColor(FillColor).SetFill();
                path.Fill();
            }
            // Width and miter limit are set on the path itself just before stroking.
            path.LineWidth = strokeThickness;
            path.MiterLimit = (nfloat)StrokeMiterLimit;
            path.Stroke();
        }

        public virtual void Draw() {
            if (!Visible) {
                return;
            }
            Draw(mShape);
        }
        public virtual void Draw(DoublePoint origin) {
            if (!Visible) {
                return;
            }
            // The path is copied so the translation only affects this drawing pass and not the
            // stored path.
            NSBezierPath path = (drawingPath ?? mShape).Copy() as NSBezierPath;
            NSAffineTransform affineTransform = new NSAffineTransform();
            affineTransform.Translate((nfloat)origin.X, (nfloat)origin.Y);
            path.TransformUsingAffineTransform(affineTransform);
            Draw(path);
        }

        public void DrawOrigin() {
            if (mShape.ElementCount == 0) {
                return;
            }
            var affineTransform = new NSAffineTransform();
            var r = mShape.Bounds;
            nfloat haf = (nfloat)StrokeThickness * (nfloat)StrokeMiterLimit;
            // The path is moved so its bounds' left and top sit at a margin of thickness times
            // miter limit. This matches the frame UpdateFigureView builds. For example, bounds at
            // left 40 and top 30 with thickness 2 and miter limit 10 give a margin of 20 and a
            // shift of (-20, -10).
            affineTransform.Translate(-r.Left + haf, -r.Top + haf);
            NSBezierPath path = (drawingPath ?? mShape).Copy() as NSBezierPath;
            path.TransformUsingAffineTransform(affineTransform);
            // Dash lengths are given in millimetres and are converted to canvas units. They are
            // applied to the copy only, with a phase of 0.
            if(LineDash != null) {
                var dash = LineDash.Select(d => (nfloat)UnitConverter.MMToSC(d)).ToArray();
                path.SetLineDash(dash, 0);
            }
            Draw(path);
        }
        /// <summary>
        /// Clears the kept source geometry and the accumulated transform. Later thickness changes
        /// then keep this outline as it is rather than rebuilding it.
        /// </summary>
        internal void SetGeometryData(PathGeometry data) {
            geometryData = null;
            geometryTransform = new NSAffineTransform();
            mShape = Util.ToNativePathGeometry(data, FillRule.NonZero, strokeThickness);
            UpdateStrokingPath();
        }
        /// <summary>
        /// Keeps the source geometry and fill rule so a later thickness change can rebuild the
        /// outline.
        /// </summary>
        internal void SetGeometryData(PathGeometry data, FillRule fillRule) {
            geometryData = data;
            geometryTransform = new NSAffineTransform();
            mShape = Util.ToNativePathGeometry(data, fillRule, strokeThickness);
            UpdateStrokingPath();
        }
        internal void SetDrawingGeometry(PathGeometry geo) {
            if (geo == null) {
                drawingPath = null;
                return;
            }
            drawingPath = Util.ToNativePathGeometry(geo, FillRule.NonZero, strokeThickness);
        }
        public double[] LineDash {
            get;
            internal set;
        }
        public NSBezierPath GetStrokePath() {
            NSBezierPath bezierPath = new NSBezierPath();
            bezierPath.AppendPath(mShape);
            // The hit-test stroke is widened by StrokeThicknessExpand, so hits land slightly
            // outside the drawn stroke.
            bezierPath.LineWidth = StrokeThickness + StrokeThicknessExpand;
            bezierPath.LineCapStyle = mShape.LineCapStyle;
            bezierPath.LineJoinStyle = mShape.LineJoinStyle;
            bezierPath.MiterLimit = (nfloat)StrokeMiterLimit;
            bezierPath.WindingRule = NSWindingRule.NonZero;
            return Util.BezierPathByStrokingPath(bezierPath);
        }
        protected void UpdateStrokingPath() {
            strokingPath = GetStrokePath();
        }
        /// <summary>
        /// With HitStrokeOnly set, the point must lie on the stroke outline; otherwise the filled
        /// interior also counts.
        /// </summary>
        public bool ContainsPoint(DoublePoint pt) {
            bool inShape = (!HitStrokeOnly) ? Util.Contains(mShape, pt) : false;
            return inShape || Util.Contains(strokingPath, pt);
        }

        public void RotateByDegrees(double angle) {
            NSAffineTransform form = new NSAffineTransform();
            form.RotateByDegrees((nfloat)angle);
            // Each transform changes the outline in place and is also appended to
            // geometryTransform, so a thickness rebuild can reproduce it.
            mShape.TransformUsingAffineTransform(form);
            geometryTransform.AppendTransform(form);
            UpdateStrokingPath();
        }
        public void Transform(Geometry.Transform transform) {
            NSAffineTransform form = transform.Matrix.ToAffineTransform();
            mShape.TransformUsingAffineTransform(form);
            geometryTransform.AppendTransform(form);
            UpdateStrokingPath();
        }
        public void MoveBy(double x, double y) {
            // A zero move returns early, so neither the transform nor the stroke outline changes.
            if (Util.IsEqual(x, 0) && Util.IsEqual(y, 0)) {
                return;
            }
            NSAffineTransform form = new NSAffineTransform();
            form.Translate((nfloat)x, (nfloat)y);
            mShape.TransformUsingAffineTransform(form);
            geometryTransform.AppendTransform(form);
            UpdateStrokingPath();
        }
        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        public int ZIndex {
            get; set;
        }
    }
}
