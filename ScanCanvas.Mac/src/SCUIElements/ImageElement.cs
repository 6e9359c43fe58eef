/*
 * Places one bitmap on the canvas. It keeps a base placement matrix (TransformGroupBeforeRotate)
 * and, on demand, composes the owner form's rotation and the rotations of every enclosing group
 * onto it in GetActualTransform. During a stretch drag, TempTransform holds the full in-progress
 * transform: BeginStretch seeds it, StretchByRate reshapes it and EndStretch commits it back to
 * the base matrix. UpdateImage pushes a transform and its outline path into the ImageShape for
 * drawing. Pixel data is held by index in ImageCacheManager; ClipImage and CropImage build a new
 * NSImage, register it there and refresh the 256x256 thumbnail.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using System.IO;
using ScanCanvas.Figure;
using ScanCanvas.Misc;
using ScanCanvas.Canvas;

namespace ScanCanvas.SCUIElements
{
    using CGPoint = CoreGraphics.CGPoint;
    using CGRect = CoreGraphics.CGRect;
    using Matrix = ScanCanvas.Geometry.Matrix;
    using NSAffineTransform = Foundation.NSAffineTransform;
    using NSData = Foundation.NSData;
    using NSBezierPath = AppKit.NSBezierPath;
    using NSCompositingOperation = AppKit.NSCompositingOperation;
    using NSGraphicsContext = AppKit.NSGraphicsContext;
    using NSImage = AppKit.NSImage;
    using PathGeometry = Geometry.PathGeometry;

    public class ImageElement : SCUIElement
    {
        /// <summary>
        /// Index into ImageCacheManager for the current pixel data; set from the constructor's
        /// base64 and replaced by ReplaceImage after clipping or cropping, and read back by
        /// Base64Image.
        /// </summary>
        int imageIdx;
        /// <summary>
        /// Base64 of the shape's 256x256 resize data, rebuilt by UpdateThumbnail after
        /// construction, ClipImage and CropImage, so it lags if the image changes any other way.
        /// </summary>
        string base64ThumbnailImage;

        /// <summary>
        /// Uses an "as" cast, so it is null when the base shape is not an ImageShape;
        /// UpdateFigureView guards against that.
        /// </summary>
        ImageShape mShape
        {
            get { return ag as ImageShape; }
        }

        /// <summary>
        /// Placement without the owner form's angle or any enclosing group's rotation;
        /// GetActualTransform appends those, and GetBounds uses this matrix alone.
        /// </summary>
        Matrix<double> transformGroupBeforeRotate = Matrix.Create();
        /// <summary>
        /// Null whenever no stretch drag is in progress; UpdateToActualFigure draws with it in
        /// preference to the computed transform while it is set.
        /// </summary>
        Matrix<double> tempTransform = null;
        public override bool IsImage { get { return true; } }

        public override string Base64Image
        {
            get
            {
                return ImageCacheManager.GetBase64Image(imageIdx);
            }
        }
        /// <summary>
        /// Looks up or creates the cache index for the image's base64 and stores the NSImage object
        /// only if that index has none yet, so identical pixel data keeps the object already
        /// cached.
        /// </summary>
        void ReplaceImage(NSImage image)
        {
            var base64 = Util.NSImageToBase64(image, false);
            imageIdx = ImageCacheManager.GetImage(base64);
            if (ImageCacheManager.GetImageObject(imageIdx) == null)
                ImageCacheManager.SetImageObject(imageIdx, image);
        }

        public override string Base64ThumbnailImage
        {
            get
            {
                return base64ThumbnailImage;
            }
        }

        /// <summary>
        /// Renders the image through its current affine transform followed by a scale of 1 /
        /// PixelToSC(1, 72), taking SC units back to 72-dpi pixels; any exception on the way
        /// returns the untransformed Base64Image instead.
        /// </summary>
        public override string Base64ImageTransformed
        {
            get
            {
                try
                {
                    Matrix<double> transform = mShape.AffineTransform;
                    double scale = 1 / UnitConverter.PixelToSC(1, 72);
                    MatrixGroup scaleGroup = new MatrixGroup();
                    scaleGroup.Add(transform);
                    scaleGroup.Add(Matrix.Scale(scale, scale));
                    transform = scaleGroup.Value;
                    NSImage image = mShape.Image;
                    CGRect rect = Util.ToCGRect(image.Size);
                    return Util.NSImageToBase64(GetTransformedImage(image, Util.ToAffineTransform(transform), rect), true);
                }
                catch
                {
                    return Base64Image;
                }
            }
        }

        /// <summary>
        /// Finds the bounding box of rect under transform and appends a shift that moves its corner
        /// to the origin, so the whole result fits an image sized to that box. For example, a
        /// 100x50 rect rotated 90 degrees gives a box at (-50, 0) of size 50x100, shifted by +50 in
        /// x. The passed transform object is modified by AppendTransform.
        /// </summary>
        NSImage GetTransformedImage(NSImage image, NSAffineTransform transform, CGRect rect)
        {
            CGRect corner = CoreGraphics.CGAffineTransform.CGRectApplyAffineTransform(rect, transform.TransformStruct);
            CGPoint topLeft = corner.Location;
            NSAffineTransform transform2 = new NSAffineTransform();
            transform2.Translate(-topLeft.X, -topLeft.Y);
            transform.AppendTransform(transform2);
            NSImage outImage = new NSImage(corner.Size.ToRoundedCGSize());
            outImage.LockFocusFlipped(true);
            transform.Concat();
            // The focus is locked flipped, so the image's Flipped flag is toggled for the draw and
            // toggled back afterwards, leaving the cached image unchanged.
            image.Flipped = !image.Flipped;
            image.DrawInRect(rect, rect, NSCompositingOperation.Copy, 1);
            image.Flipped = !image.Flipped;
            outImage.UnlockFocus();
            return outImage;
        }

        /// <summary>
        /// The setter redraws; SetTransform, SetMatrixTransform, EndStretch and CropImage all
        /// change the base matrix through here, while Clone writes the field directly.
        /// </summary>
        public Matrix<double> TransformGroupBeforeRotate
        {
            get
            {
                return transformGroupBeforeRotate;
            }
            set
            {
                transformGroupBeforeRotate = value;
                UpdateFigureView();
            }
        }

        /// <summary>
        /// The setter redraws; the drag overload of StretchByRate clears the field directly and so
        /// skips this redraw.
        /// </summary>
        private Matrix<double> TempTransform
        {
            get { return tempTransform; }
            set { tempTransform = value; UpdateFigureView(); }
        }

        public override PathSegmentCollections Figures
        {
            get
            {
                // Built from the unrotated bounds and the angle of mFreeForm through RotatedRect,
                // not from the full transform that ActualFigures uses.
                return new PathSegmentCollections(new PathSegmentCollection[] { PathSegmentCollection.FromRect(new RotatedRect(GetBounds(), ((IScanCanvasObject)mFreeForm).Angle).Rect, false) });
            }
        }

        /// <summary>
        /// The image's pixel rectangle at the origin, carried through the full transform, so the
        /// outline follows the own and group rotations.
        /// </summary>
        public override PathSegmentCollections ActualFigures
        {
            get
            {
                var r = Util.ToRect(Util.ToCGRect(mShape.ImageSize));
                var transform = GetActualTransform();
                return new PathSegmentCollections(new PathSegmentCollection[] { PathSegmentCollection.FromRect(r, false) }).TransformBy(transform);
            }
        }

        /// <summary>
        /// The shape and the cache index both come from the same base64 string, and the thumbnail
        /// is made at once so Base64ThumbnailImage is never empty after construction.
        /// </summary>
        public ImageElement(IManager manager, string base64Image) : base(manager, ImageShape.FromBase64(base64Image))
        {
            imageIdx = ImageCacheManager.GetImage(base64Image);
            UpdateThumbnail();
        }

        public override Structures.Rect GetBounds()
        {
            // Base matrix only; GetActualBounds below includes the rotations.
            return GetBounds(TransformGroupBeforeRotate);
        }
        public override Structures.Rect GetActualBounds()
        {
            var transform = GetActualTransform();
            return GetBounds(transform);
        }

        Rect GetBounds(Matrix<double> transform)
        {
            return Util.ToRect(mShape.ImageRect).TransformBy(transform);
        }

        /// <summary>
        /// 角度の更新
        /// </summary>
        public override void RotateBy(bool isRotating, double rotatedAngle, DoublePoint centerPoint)
        {
        }
        // ドラッグ開始時に呼ばれる
        public override void BeginRotate(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }
        // ドラッグ終了時、またはフォーカスが外れる場合に呼ばれる
        public override void EndRotate()
        {
        }

        // ドラッグ開始時に呼ばれる
        public override void BeginMoving(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {

        }
        // ドラッグ終了時、またはフォーカスが外れる場合に呼ばれる
        public override void EndMoving()
        {
        }

        // ドラッグ開始時に呼ばれる
        public override void BeginStretch(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            // Seeds the drag transform with the full rotated placement, using the owner form's
            // angle and the given center, so StretchByRate works on what is on screen.
            TempTransform = GetActualTransform(((IScanCanvasObject)OwnerForm).Angle, centerPoint, scanCanvasObject);
        }
        // ドラッグ終了時、またはフォーカスが外れる場合に呼ばれる
        public override void EndStretch(double rotationAngle, DoublePoint center)
        {
            // Appends a rotation by rotationAngle around center to the drag transform, commits the
            // result as the base matrix, then clears the drag transform; both property writes
            // redraw.
            MatrixGroup mg = new MatrixGroup();
            mg.Add(TempTransform);
            mg.Add(Matrix.Rotate(Angle.FromDegrees(rotationAngle), center.X, center.Y));
            TransformGroupBeforeRotate = mg.Value;
            TempTransform = null;
        }
        /// <summary>
        /// Ends a drag without committing: the base matrix is left as it was before BeginStretch.
        /// </summary>
        public override void EndStretch()
        {
            TempTransform = null;
        }
        #region Location
        public override PathGeometry GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            // The same rectangle as Figures whatever the flags say.
            return new PathGeometry(Figures.Figures);
        }
        public override Tuple<double, double, double, double, double, double> GetMatrixValue()
        {
            // Values are returned in M11, M12, M21, M22, OffsetX, OffsetY order, the same order
            // SetMatrixTransform and ChangeAngleAndFigures take.
            var m = new Matrix(TransformGroupBeforeRotate);
            return Tuple.Create(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);
        }
        #endregion

        #region SetLocation
        public override void InnerMoveBy(double dx, double dy, UnitConverter.Unit unit, bool isStretching, bool isMoving)
        {
            // dx and dy are converted to SC units before being appended as a translation to the
            // base matrix.
            TranslateImage(UnitConverter.ToSC(dx, unit), UnitConverter.ToSC(dy, unit));
        }
        void TranslateImage(double x, double y)
        {
            SetTransform(Matrix.Translate(x, y));
        }
        public override void SetMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY, bool dpiAware = true)
        {
            // Replaces the base matrix outright, whereas ApplyMatrixTransform appends to it.
            TransformGroupBeforeRotate = Matrix.Create(m11, m12, m21, m22, offsetX, offsetY);
        }
        public override void ApplyMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            SetTransform(Matrix.Create(m11, m12, m21, m22, offsetX, offsetY));
        }

        /// <summary>
        /// Rotates the drag transform back by -rotationAngle around the center of its bounds,
        /// scales about the fix point moved into that unrotated frame, then rotates forward again,
        /// so scaling runs along the element's own axes. With rotationAngle 0 only the scale is
        /// added: scaleX 2 about fixPoint x = 10 moves x = 20 to x = 30. TempTransform must already
        /// be set by BeginStretch.
        /// </summary>
        public override void StretchByRate(double scaleX, double scaleY, DoublePoint fixPoint, double rotationAngle)
        {
            MatrixGroup mg = new MatrixGroup();
            mg.Add(TempTransform);
            var center = GetBounds(TempTransform).CenterPoint;
            var fixPoint2 = Utils.IsEqual(rotationAngle, 0) ? fixPoint : fixPoint.RotateAround(-rotationAngle, center);

            if (!Utils.IsEqual(rotationAngle, 0))
            {
                mg.Add(Matrix.Rotate(Angle.FromDegrees(-rotationAngle), center.X, center.Y));
            }
            mg.Add(Matrix.Scale(scaleX, scaleY, fixPoint2.X, fixPoint2.Y));

            if (!Utils.IsEqual(rotationAngle, 0))
            {
                mg.Add(Matrix.Rotate(Angle.FromDegrees(rotationAngle), center.X, center.Y));
            }
            TempTransform = mg.Value;
        }

        // ドラック中
        public override void StretchByRate(double scaleX, double scaleY, bool isStretching, PointPosition pos, Structures.DoublePoint oldPoint)
        {
            // When isStretching is true the drag transform is dropped by writing the field
            // directly, with no redraw; the scale below always goes onto the base matrix about the
            // point (0, 0).
            if (isStretching)
            {
                tempTransform = null;
            }
            StretchImage(scaleX, scaleY, 0, 0);
        }

        public override void ChangeAngleAndFigures(double angle, IRestoreData restoreData)
        {
            // Restores the base matrix from the six saved values, read in the order GetMatrixValue
            // produces.
            SetMatrixTransform(restoreData.Matrix.Item1, restoreData.Matrix.Item2, restoreData.Matrix.Item3, restoreData.Matrix.Item4, restoreData.Matrix.Item5, restoreData.Matrix.Item6);
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            ImageElement result = (ImageElement)base.Clone(manager, addToCanvas);
            // Gives the copy its own matrix instance so later changes to one element do not move
            // the other; the drag transform is not copied.
            result.transformGroupBeforeRotate = transformGroupBeforeRotate.Clone();
            return result;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Returns early if there is no view or shape; a hidden shape only marks the view for
        /// redraw. Otherwise it resizes the view and re-applies the transform already stored on the
        /// shape, without reading TransformGroupBeforeRotate or TempTransform; UpdateToActualFigure
        /// is the method here that computes a new transform and pushes it.
        /// </summary>
        public override void UpdateFigureView()
        {
            if (FigureView == null || mShape == null) return;
            if (!mShape.Visible)
            {
                FigureView.NeedsDisplay = true;
                return;
            }

            UpdateFigureViewSize();
            UpdateImage(mShape.AffineTransform);
        }

        /// <summary>
        /// The view spans the whole document view size from the origin; nothing changes while it
        /// has no superview.
        /// </summary>
        void UpdateFigureViewSize()
        {
            if (FigureView.Superview == null) return;

            FigureView.SetFrameSize(Canvas.ViewSize.Get(Manager.CanvasManager).DocumentViewSizeSC);
            FigureView.SetFrameOrigin(CGPoint.Empty);
            FigureView.NeedsDisplay = true;
        }

        /// <summary>
        /// An in-progress stretch takes priority, so the drag shows exactly what StretchByRate
        /// computed.
        /// </summary>
        public override void UpdateToActualFigure(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            Matrix<double> transform;
            if (tempTransform != null)
            {
                transform = tempTransform;
            }
            else
            {
                transform = GetActualTransform(angle, centerPoint, scanCanvasObject);
            }
            UpdateImage(transform);
        }

        Matrix<double> GetActualTransform()
        {
            // Uses the owner form's angle, the center of the unrotated bounds, and the owner form
            // as the start of the group walk.
            return GetActualTransform(((IScanCanvasObject)OwnerForm).Angle, GetBounds().CenterPoint, (IScanCanvasObject)OwnerForm);
        }

        /// <summary>
        /// Order is the base matrix, then the element's own rotation about centerPoint (skipped
        /// when the angle is about 0), then each enclosing group's rotation about its own center,
        /// walking outward until FindMultipleObjects returns null. For example, angle 30 inside one
        /// group at 15 gives base, rotate 30, rotate 15.
        /// </summary>
        Matrix<double> GetActualTransform(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            MatrixGroup mg = new MatrixGroup();
            mg.Add(TransformGroupBeforeRotate);
            if (!Utils.IsEqual(angle, 0))
            {
                mg.Add(Matrix.Rotate(Angle.FromDegrees(angle), centerPoint.X, centerPoint.Y));
            }

            var mo = Manager.GroupManager.FindMultipleObjects(scanCanvasObject);
            while (mo != null)
            {
                if (!Utils.IsEqual(((IScanCanvasObject)mo).Angle, 0))
                {
                    var center = mo.CenterPoint;
                    mg.Add(Matrix.Rotate(Angle.FromDegrees(((IScanCanvasObject)mo).Angle), center.X, center.Y));
                }
                mo = Manager.GroupManager.FindMultipleObjects((IScanCanvasObject)mo);
            }
            return mg.Value;
        }

        #region SetLocation
        /// <summary>
        /// Appends transform after the current base matrix and commits the result through the
        /// property, which redraws.
        /// </summary>
        void SetTransform(Matrix<double> transform)
        {
            MatrixGroup mg = new MatrixGroup();
            mg.Add(TransformGroupBeforeRotate);
            mg.Add(transform);
            TransformGroupBeforeRotate = mg.Value;
        }
        void StretchImage(double scaleX, double scaleY, double centerX, double centerY)
        {
            SetTransform(Matrix.Scale(scaleX, scaleY, centerX, centerY));
        }

        protected override IFigure AddFigure(IManager manager)
        {
            // The copy is built as an Image figure from the same cached base64 data.
            return manager.FigureBuilder.Build(FigureType.Image, Base64Image);
        }
        NSBezierPath CreateImagePath(Matrix<double> transform)
        {
            // The outline is the image's pixel rectangle at the origin, carried to its canvas
            // position by the same transform that is used for drawing.
            NSBezierPath path = NSBezierPath.FromRect(Util.ToCGRect(mShape.ImageSize));
            path = Util.ToAffineTransform(transform).TransformBezierPath(path);
            return path;
        }
        void UpdateImage(Matrix<double> transform)
        {
            // Transform, origin and path are set together so the drawn image and its outline path
            // come from the same matrix.
            mShape.AffineTransform = transform;
            mShape.Origin = ScanCanvas.Canvas.ViewSize.GetOrigin(Manager.CanvasManager);
            mShape.ImagePath = CreateImagePath(transform);
        }

        void UpdateThumbnail()
        {
            NSData data = mShape.GetResizeData(256, 256);
            base64ThumbnailImage = Convert.ToBase64String(data.ToArray());
        }
        #endregion
        #endregion

        #region Action
        public override void ClipImage(double x, double y, double w, double h)
        {
            var image = mShape.Image;
            // Maps the clip rectangle from owner-form units to image pixels proportionally. With a
            // 200x100 form, a 400x200 image and a clip of (50, 25, 100, 50), the result is x 100,
            // y 50, width 200, height 100.
            var newX = x / OwnerForm.Width * (double)image.Size.Width;
            var newY = y / OwnerForm.Height * (double)image.Size.Height;
            var newWidth = w / OwnerForm.Width * (double)image.Size.Width;
            var newHeight = h / OwnerForm.Height * (double)image.Size.Height;
            NSImage newImage = new NSImage(new CoreGraphics.CGSize(newWidth, newHeight));
            newImage.LockFocus();
			// NSImage measures y from the bottom, so the source y is height - newY - newHeight; in
			// the example above that is 200 - 50 - 100 = 50. The destination is the whole new
			// image.
			image.DrawInRect(new CoreGraphics.CGRect(0, 0, newWidth, newHeight), new CoreGraphics.CGRect(newX, image.Size.Height - newY - newHeight, newWidth, newHeight), NSCompositingOperation.Copy, 1);
            newImage.UnlockFocus();
            // The new image is registered in the cache before being given to the shape; the
            // transform is left as it was.
            ReplaceImage(newImage);
            mShape.Image = newImage;
            UpdateThumbnail();
        }

        public override void CropImage(ScanCanvas.Geometry.PathGeometry geo)
        {
            double angle = ((IScanCanvasObject)OwnerForm).Angle;
            // Bakes the full rotated placement into the base matrix with the form angle set to 0,
            // so the crop geometry can be mapped into plain image pixel space with one inverse.
            Matrix<double> transform = GetActualTransform();
            ((IScanCanvasObject)OwnerForm).Angle = 0;
            TransformGroupBeforeRotate = transform;

            // EllipseTool/RectangleToolで使われているgeoの座標は、FigureMarkがあれば指揮しているので、
            // transformして戻しておく
            geo.Transform = new MatrixTransform(transform.Inverse());

            // With the inverse transform applied, these bounds are in image pixels and are clipped
            // to the image's own pixel rectangle.
            Rect clipRect = geo.GetBounds();
            Rect imageRect = new Rect(0, 0, (double)mShape.ImageSize.Width, (double)mShape.ImageSize.Height);
            Rect intersect = Rect.Intersect(clipRect, imageRect);
            // The top-left corner is rounded to whole pixels before geo is shifted so that this
            // corner becomes its origin, ready for use as the clip path.
            intersect.Left = Math.Round(intersect.Left);
            intersect.Top = Math.Round(intersect.Top);
            geo.Transform = new TranslateTransform(-intersect.Left, -intersect.Top);

            // An empty or disjoint overlap leaves nothing to crop, so it throws before any state
            // is changed beyond the base matrix and angle set above.
            if (intersect.Width <= 0 || intersect.Height <= 0)
            {
                // キャッチしないとアプリケーション終了する
                throw new ArgumentException();
            }

            // intersect.TopLeftの座標が表示画面上での位置
            Polygon2D p2 = new Polygon2D(new Point2D[] { new Point2D(0, 0), intersect.TopLeft.ToPoint2D() });
            // Transforms both (0, 0) and the crop's corner and takes their difference, so the
            // translation part of the transform cancels and only the canvas displacement remains;
            // with a pure scale of 2 and a corner at (10, 5), the element moves by (20, 10) and
            // the cropped image stays where that region appeared.
            p2 = new MatrixTransform(transform).Convert(p2);
            var v = p2[1] - p2[0];
            InnerMoveBy(v.X, v.Y, UnitConverter.Unit.SC, false, false);

            NSImage origImage = mShape.Image;
            // The new image is sized to the crop scaled by 1 / ScreenScale and drawn under the
            // same scale; for example, with ScreenScale 2 a 100x80 crop gives a 50x40 image.
            nfloat newScale = 1 / (nfloat)Global.DDParameters.ScreenScale;
            // destRect is the crop region inside the source image and is passed as the source of
            // DrawInRect; orgRect is the same size at the origin and is the destination.
            CGRect destRect = Util.ToRoundedCGRect(Util.ToCGRect(intersect));
            CGRect orgRect = Util.ToRoundedCGRect(new CGRect(CGPoint.Empty, destRect.Size));
            NSImage newImage = new NSImage(Util.Scale(orgRect, (double)newScale).Size);
            newImage.LockFocusFlipped(true);
            NSAffineTransform trans = new NSAffineTransform();
            trans.Scale(newScale);
            trans.Concat();
            // Clips to the shifted crop geometry, so pixels outside a non-rectangular shape such
            // as an ellipse are not drawn into the new image.
            Util.ToNativePathGeometry(geo).AddClip();
            origImage.Flipped = !origImage.Flipped;
            origImage.DrawInRect(orgRect, destRect, NSCompositingOperation.Copy, 1);
            origImage.Flipped = !origImage.Flipped;
            newImage.UnlockFocus();
            ReplaceImage(newImage);
            mShape.Image = newImage;

            ((IScanCanvasObject)OwnerForm).Angle = -angle;
            transform = GetActualTransform();
            TransformGroupBeforeRotate = transform;
            ((IScanCanvasObject)OwnerForm).Angle = angle;
            UpdateThumbnail();
        }
        #endregion
    }
}
