/*
 * Wraps a WPF Image control as a canvas figure whose pixels are shared through ImageCacheManager
 * by index and whose placement is one accumulated matrix kept in TransformGroupBeforeRotate.
 * InnerMoveBy, the four-argument StretchByRate and ApplyMatrixTransform fold a new transform onto
 * that matrix through SetTransform. GetActualTransform layers the owner form's rotation and the
 * rotation of each enclosing group on top of it, for rendering, bounds and export. Interactive
 * stretching works on a separate tempTransform: BeginStretch seeds it, the fix-point StretchByRate
 * wraps it, and EndStretch either drops it or bakes it into the matrix. ClipImage and CropImage
 * replace the bitmap, register it in the cache and rebuild the thumbnail.
 */
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Transform = System.Windows.Media.Transform;
using UnitConverter = ScanCanvas.Geometry.UnitConverter;
using Rect = System.Windows.Rect;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using TransformGroup = System.Windows.Media.TransformGroup;
using PathSegmentCollection = ScanCanvas.Figure.PathSegmentCollection;

namespace ScanCanvas.SCUIElements
{
    public class ImageElement : SCUIElement
    {
        /// <summary>
        /// Cache index of the current pixels; ReplaceImage reassigns it whenever the bitmap
        /// changes, so Base64Image follows the latest clip or crop.
        /// </summary>
        int imageIdx;

        /// <summary>
        /// Filled only by UpdateThumbnail, which runs at construction and after ClipImage or
        /// CropImage; any other change to Image.Source leaves it as it was.
        /// </summary>
        string base64ThumbnailImage;

        /// <summary>
        /// Typed view of the base class's mShape; the getter yields null if mShape is not an Image,
        /// which GetBounds checks for.
        /// </summary>
        private System.Windows.Controls.Image Image 
        { 
            get { return mShape as System.Windows.Controls.Image; }
            set { mShape = value; }
        }

        public override string Base64Image
        {
            get
            {
                // Reads the encoded text from the cache by index instead of re-encoding
                // Image.Source.
                return ImageCacheManager.GetBase64Image(imageIdx);
            }
        }

        /// <summary>
        /// Encodes the new bitmap, gets its index from ImageCacheManager.GetImage, and stores the
        /// bitmap object only when that index has none yet; an object already held under the index
        /// is kept. The caller still has to assign Image.Source itself.
        /// </summary>
        private void ReplaceImage(BitmapSource source)
        {
            string base64Image = ImageUtil.BitmapSourceToBase64(source);
            imageIdx = ImageCacheManager.GetImage(base64Image);

            if (ImageCacheManager.GetImageObject(imageIdx) == null)
            {
                ImageCacheManager.SetImageObject(imageIdx, source);
            }
        }

        public override string Base64ThumbnailImage
        {
            get
            {
                return base64ThumbnailImage;
            }
        }

        public override string Base64ImageTransformed
        {
            get
            {
                // Renders through the full actual transform and returns the result as base64; any
                // exception falls back to the untransformed Base64Image.
                try 
                {
                    BitmapSource source = Image.Source as BitmapSource;
                    Transform transform = GetActualTransform(OwnerForm.Angle, GetBounds().CenterPoint, OwnerForm);
                    // Appended after all rotations; the factor is the reciprocal of what PixelToSC
                    // returns for one pixel at 96 dpi.
                    double factor = 1 / UnitConverter.PixelToSC(1, 96);
                    (transform as TransformGroup).Children.Add(new System.Windows.Media.ScaleTransform(factor, factor));
                    Rect rect = new Rect(0, 0, Width, Height);
                    return ImageUtil.BitmapSourceToBase64(GetTransformedBitmap(source, transform, rect));
                }
                catch
                {
                    return Base64Image;
                }
            }
        }

        /// <summary>
        /// Works in two passes: the transformed draw is recorded into a DrawingGroup, then that
        /// drawing is rendered into a RenderTargetBitmap sized to its bounds.
        /// </summary>
        private BitmapSource GetTransformedBitmap(BitmapSource source, Transform transform, Rect rect)
        {
            DrawingGroup group = new DrawingGroup();
            using (DrawingContext ctx = group.Open())
            {
                ctx.PushTransform(transform);
                ctx.DrawImage(source, rect);
            }
            // A DrawingImage takes its size from the bounds of the drawn content, so drawing it at
            // the origin with its own width and height moves the transformed image to the bitmap's
            // top-left corner and drops any translation.
            DrawingImage image = new DrawingImage(group);
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext ctx = visual.RenderOpen())
            {
                ctx.DrawImage(image, new Rect(0, 0, image.Width, image.Height));
            }
            // Width and height are truncated to whole pixels; at 96 dpi one device-independent
            // unit is one pixel.
            var bitmap = new RenderTargetBitmap((int)image.Width, (int)image.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>
        /// Decodes the bytes twice: once with System.Drawing only to read the pixel size, then into
        /// a WPF BitmapImage told to decode at exactly that size.
        /// </summary>
        public BitmapImage ByteArrayToBitmapImage(byte[] byteDate)
        {
            ImageConverter converter = new ImageConverter();
            System.Drawing.Image drawingImage = (System.Drawing.Image)converter.ConvertFrom(byteDate);
            int width = drawingImage.Width;
            int height = drawingImage.Height;
            drawingImage.Dispose();

            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(byteDate))
            {
                stream.Seek(0, SeekOrigin.Begin);
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, which lets the MemoryStream be
                // disposed when the using block ends.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.DecodePixelWidth = width;
                bitmapImage.DecodePixelHeight = height;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();

                // A decoded size that differs from the requested one is treated as a failed
                // decode.
                if (bitmapImage.DecodePixelWidth != bitmapImage.PixelWidth || bitmapImage.DecodePixelHeight != bitmapImage.PixelHeight)
                {
                    bitmapImage.StreamSource.Dispose();
                    bitmapImage = null;
                    // Reported as out of memory; the constructor does not catch it, so it reaches
                    // whoever creates the element.
                    throw new OutOfMemoryException();
                }

                // Frozen so the bitmap is immutable and usable from other threads, as it may be
                // once stored in the cache.
                bitmapImage.Freeze();
            }

            return bitmapImage;
        }

        /// <summary>
        /// Clone마다 MatrixTransform을 새로 만들어 주긴 하지만 MatrixTransform 안의 Matrix는 만들 수 없음.
        /// ApplyMatrixTransform api로 해당 Matrix를 계속 변경 시킬 때 Clone된 색션도 변경되는 것을 방지하기 위해 Matrix를 재설정 함.
        /// </summary>
        public System.Windows.Media.MatrixTransform TransformGroupBeforeRotate
        {
            get;
            set;
        }

        /// <summary>
        /// Reuses the cached bitmap object for the same base64 text when one exists; otherwise it
        /// decodes the text and caches the result. The placement matrix starts as identity.
        /// </summary>
        public ImageElement(IManager manager, string base64Image) : base(manager, new System.Windows.Controls.Image())
        {
            imageIdx = ImageCacheManager.GetImage(base64Image);

            BitmapSource source = ImageCacheManager.GetImageObject(imageIdx) as BitmapSource;
            if (source == null)
            {
                source = ByteArrayToBitmapImage(Convert.FromBase64String(base64Image));
                ImageCacheManager.SetImageObject(imageIdx, source);
            }

            Image.Source = source;

            // Sized by pixel count, not by DPI-scaled size, so a 600×600-pixel image at 300 dpi
            // starts as 600×600.
            Width = source.PixelWidth;
            Height = source.PixelHeight;

            UpdateThumbnail();
            Image.Stretch = Stretch.Fill;
            TransformGroupBeforeRotate = new System.Windows.Media.MatrixTransform();
        }

        private void UpdateThumbnail()
        {
            BitmapSource source = Image.Source as BitmapSource;
            // Scales the longer side to 256 and the shorter in proportion; for a 1024×512 source
            // the ratio is 0.25 and the thumbnail is 256×128, and sides under 256 are enlarged.
            // The ratio uses Width and Height in device-independent units while TransformedBitmap
            // scales pixels; the two agree at 96 dpi.
            double length = source.Height < source.Width ? source.Width : source.Height;

            // 잘라서 사용하던 썸네일 이미지를 전체 컨버스를 보여주도록 수정해 글자로 쓴 텍스트가 깨지지 않도록 함. 
            double ratioToThumbnail = 256 / length;

            TransformedBitmap bitmap = new TransformedBitmap(source, new System.Windows.Media.ScaleTransform(ratioToThumbnail, ratioToThumbnail));
            base64ThumbnailImage = ImageUtil.BitmapSourceToBase64(bitmap);
        }


        public override void SetMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY, bool dpiAware = true)
        {
            // Starts again from identity, so the given values replace the current placement
            // instead of composing with it; only the optional DPI scale comes before them.
            TransformGroupBeforeRotate = new System.Windows.Media.MatrixTransform();
            // When dpiAware is false, 96/dpi is applied first to undo the DPI scaling. For
            // example, a 300-dpi image is scaled by 0.32. This needs a BitmapSource source.
            if (!dpiAware)
            {
                BitmapSource bitmapImage = Image.Source as BitmapSource;
                StretchImage(96 / bitmapImage.DpiX, 96 / bitmapImage.DpiY, 0, 0);
            }

            ApplyMatrixTransform(m11, m12, m21, m22, offsetX, offsetY);
        }

        /// <summary>
        /// Composes onto the current matrix instead of replacing it.
        /// </summary>
        public override void ApplyMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            SetTransform(new System.Windows.Media.MatrixTransform(m11, m12, m21, m22, offsetX, offsetY));
        }

        /// <summary>
        /// Gives only the placement matrix, without form or group rotation, in the order
        /// SetMatrixTransform takes its six values.
        /// </summary>
        public override Tuple<double, double, double, double, double, double> GetMatrixValue()
        {
            return Tuple.Create(TransformGroupBeforeRotate.Matrix.M11, TransformGroupBeforeRotate.Matrix.M12, TransformGroupBeforeRotate.Matrix.M21, TransformGroupBeforeRotate.Matrix.M22, TransformGroupBeforeRotate.Matrix.OffsetX, TransformGroupBeforeRotate.Matrix.OffsetY);
        }

        /// <summary>
        /// The new transform comes after the current matrix, so it acts in already-transformed
        /// coordinates: a translate of (10, 0) after a 2× scale moves the image by 10, not 20. The
        /// product is written into the same MatrixTransform object, so TransformGroups from
        /// GetActualTransform that hold it as a child see the change.
        /// </summary>
        private void SetTransform(System.Windows.Media.Transform transform)
        {
            TransformGroup group = new TransformGroup();
            group.Children.Add(TransformGroupBeforeRotate);
            group.Children.Add(transform);
            TransformGroupBeforeRotate.Matrix = group.Value;
        }

        private void TranslateImage(double x, double y)
        {
            SetTransform(new System.Windows.Media.TranslateTransform(x, y));
        }

        private void StretchImage(double scaleX, double scaleY, double centerX, double centerY)
        {
            SetTransform(new System.Windows.Media.ScaleTransform(scaleX, scaleY, centerX, centerY));
        }

        public override PathSegmentCollections Figures
        {
            get
            {
                // Built from GetBounds, so it reflects only the placement matrix; the free form's
                // angle is passed to RotatedRect separately.
                RotatedRect rotatedRect = new RotatedRect(GetBounds(), mFreeForm.Angle);

                return new PathSegmentCollections(new[]
                {
                    PathSegmentCollection.FromRect(rotatedRect.Rect, false)
                });
            }
        }

        public override PathSegmentCollections ActualFigures
        {
            get
            {
                // Maps the untransformed corners through the full actual transform, so the result
                // can be a rotated quadrilateral rather than a box.
                ScanCanvas.Structures.Rect size = new ScanCanvas.Structures.Rect(0, 0, Image.Width, Image.Height);
                Matrix<double> matrix = GetActualTransform().ToTransform().Matrix;

                var figures = new PathSegmentCollections(new[]
                {
                    PathSegmentCollection.FromRect(size, false)
                });

                // 선택된 이미지의 좌표를 회전된 페이지의 좌표로 변환
                return figures.TransformBy(matrix);
            }
        }

        public override bool IsImage
        {
            get
            {
                return true;
            }
        }

        public override void ChangeAngleAndFigures(double angle, IRestoreData restoreData)
        {
            // The angle argument is ignored; only the stored matrix is restored, with dpiAware
            // left true so no DPI scale is applied again.
            SetMatrixTransform(restoreData.Matrix.Item1, restoreData.Matrix.Item2, restoreData.Matrix.Item3, restoreData.Matrix.Item4, restoreData.Matrix.Item5, restoreData.Matrix.Item6);
        }

        public override IFigure Clone(IManager manager, bool addToCanvas = true)
        {
            var element = base.Clone(manager, addToCanvas) as ImageElement;
            // Runs after base.Clone, so whatever matrix the copy got there is replaced with a
            // clone of this one.
            element.TransformGroupBeforeRotate = TransformGroupBeforeRotate.Clone();
            return element;
        }

        public override ScanCanvas.Structures.Rect GetBounds()
        {
            // Bounds under the placement matrix only; GetActualBounds adds form and group
            // rotation, so a 100×50 image rotated 90° has 50×100 bounds there.
            return GetBounds(TransformGroupBeforeRotate);
        }

        public override ScanCanvas.Structures.Rect GetActualBounds()
        {
            return GetBounds(GetActualTransform());
        }

        // TransformGroup을 TransformGorupBeforeRotate로 변경함에 따라 항상 구해진 EleBound에 보정값이 추가되서 나온다.
        private ScanCanvas.Structures.Rect GetBounds(Transform transform)
        {
            // Returns an empty rect when mShape is not an Image.
            if (Image == null)
                return new ScanCanvas.Structures.Rect();

            Rect size = new Rect(0, 0, Image.Width, Image.Height);
            return transform.TransformBounds(size).ToRect();
        }

        /// <summary>
        /// Rotation is not stored on the element; GetActualTransform reads OwnerForm.Angle and the
        /// group angles each time it runs.
        /// </summary>
        public override void RotateBy(bool isRotating, double angle, DoublePoint centerPoint)
        {
        }

        private Transform GetActualTransform()
        {
            return GetActualTransform(OwnerForm.Angle, GetBounds().CenterPoint, OwnerForm);
        }

        /// <summary>
        /// Order matters: the placement matrix first, then the form rotation around centerPoint,
        /// then the rotation of each enclosing group from innermost outward, each around that
        /// group's own centre. Groups with angle 0 add nothing, and the loop stops when
        /// FindMultipleObjects returns null past the outermost group.
        /// </summary>
        private Transform GetActualTransform(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            var transforms = new TransformGroup();
            transforms.Children.Add(TransformGroupBeforeRotate);

            if (angle != 0)
            {
                transforms.Children.Add(new System.Windows.Media.RotateTransform(angle, centerPoint.X, centerPoint.Y));
            }

            for (IMultipleObjects objects = Manager.GroupManager.FindMultipleObjects(scanCanvasObject); objects != null; objects = Manager.GroupManager.FindMultipleObjects(objects))
            {
                if (objects.Angle != 0)
                {
                    centerPoint = objects.CenterPoint;
                    transforms.Children.Add(new System.Windows.Media.RotateTransform(objects.Angle, centerPoint.X, centerPoint.Y));
                }
            }

            return transforms;
        }

        public override void UpdateToActualFigure(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            System.Windows.Media.Transform actualTransform;
            // During a stretch tempTransform already holds the live transform, so it is shown as
            // is instead of being rebuilt from the matrix.
            if (tempTransform != null)
            {
                actualTransform = tempTransform;
            }
            else
            {
                actualTransform = GetActualTransform(angle, centerPoint, scanCanvasObject);
            }

            Image.RenderTransform = actualTransform;
            // Runs a layout pass at once so the new render transform is in effect when this
            // returns.
            Image.UpdateLayout();
        }

        public override void InnerMoveBy(double dx, double dy, UnitConverter.Unit unit, bool isStretching, bool isMoving)
        {
            // Converts both offsets from the given unit to SC units and composes a translate after
            // the current matrix; isStretching and isMoving are not read.
            TranslateImage(UnitConverter.ToSC(dx, unit), UnitConverter.ToSC(dy, unit));
        }

        /// <summary>
        /// Live transform during an interactive stretch: set by BeginStretch, replaced by the
        /// fix-point StretchByRate, cleared by either EndStretch.
        /// </summary>
        private System.Windows.Media.Transform tempTransform;

        public override void StretchByRate(double scaleX, double scaleY, bool isStretching, PointPosition pos, DoublePoint oldPoint)
        {
            if (isStretching) // 마우스 움직임에 의한 변형이면 시작점부터 변형량을 다시 계산한다.
            {
                tempTransform = null;
            }

            // Scales about the matrix origin, not the image centre.
            StretchImage(scaleX, scaleY, 0, 0);
        }

        /// <summary>
        /// Wraps the current tempTransform in un-rotate, scale about the fix point, re-rotate, so
        /// the scale runs along the element's own axes while the fix point stays in place. The
        /// result replaces tempTransform, so repeated calls compound, and tempTransform has to be
        /// set by BeginStretch before the first call.
        /// </summary>
        public override void StretchByRate(double scaleX, double scaleY, DoublePoint fixPoint, double rotationAngle)
        {
            var transforms = new TransformGroup();
            transforms.Children.Add(tempTransform);

            DoublePoint center = GetBounds().CenterPoint;
            // The fix point is rotated by -rotationAngle around the bounds centre to match the
            // un-rotated frame the scale works in.
            DoublePoint newFixPoint = rotationAngle == 0 ? fixPoint : fixPoint.RotateAround(-rotationAngle, center);
            if (rotationAngle != 0)
            {
                transforms.Children.Add(new System.Windows.Media.RotateTransform(-rotationAngle, center.X, center.Y));
            }

            transforms.Children.Add(new System.Windows.Media.ScaleTransform(scaleX, scaleY, newFixPoint.X, newFixPoint.Y));

            if (rotationAngle != 0)
            {
                transforms.Children.Add(new System.Windows.Media.RotateTransform(rotationAngle, center.X, center.Y));
            }

            tempTransform = transforms;
        }

        /// <summary>
        /// Returns the Figures outline; every argument and any form or group rotation are ignored.
        /// </summary>
        public override PathGeometry GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            return new PathGeometry(Figures.Figures);
        }

        /// <summary>
        /// No setup is needed because transforms are derived on demand from the matrix and the
        /// current angles.
        /// </summary>
        public override void BeginRotate(bool isRotating, bool isStretching, bool isMoving, ScanCanvas.Structures.DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }

        public override void EndRotate()
        {
        }

        public override void BeginMoving(bool isRotating, bool isStretching, bool isMoving, ScanCanvas.Structures.DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
        }

        public override void EndMoving()
        {
        }

        public override void BeginStretch(bool isRotating, bool isStretching, bool isMoving, ScanCanvas.Structures.DoublePoint centerPoint, IScanCanvasObject scanCanvasObject)
        {
            // Snapshots the full actual transform, with the form rotation around the given centre,
            // as the starting point for the fix-point StretchByRate.
            tempTransform = GetActualTransform(OwnerForm.Angle, centerPoint, scanCanvasObject);
        }

        public override void EndStretch()
        {
            tempTransform = null;
        }

        public override void EndStretch(double rotationAngle, ScanCanvas.Structures.DoublePoint center)
        {
            var transform = new TransformGroup();
            transform.Children.Add(this.tempTransform);
            transform.Children.Add(new System.Windows.Media.RotateTransform(rotationAngle, center.X, center.Y));
            // Overwrites the placement matrix instead of composing, since tempTransform already
            // began from it.
            TransformGroupBeforeRotate.Matrix = transform.Value;

            tempTransform = null;
        }

        protected override IFigure AddFigure(IManager manager)
        {
            // Builds the new figure from the cached base64, so a clipped or cropped image rebuilds
            // with its current pixels.
            return manager.FigureBuilder.Build(FigureType.Image, Base64Image);
        }

        public override void ClipImage(double x, double y, double w, double h)
        {
            BitmapSource pixelSource = Image.Source as BitmapSource;
            // Maps the rectangle from the owner form's size to pixels in proportion: with a
            // 200-wide form over an 800-pixel image, x = 50 becomes pixel 200. The Int32Rect
            // truncates fractions.
            double srcX = x / OwnerForm.Width * pixelSource.PixelWidth;
            double srcY = y / OwnerForm.Height * pixelSource.PixelHeight;
            double srcW = w / OwnerForm.Width * pixelSource.PixelWidth;
            double srcH = h / OwnerForm.Height * pixelSource.PixelHeight;
            
            CroppedBitmap source = new CroppedBitmap(Image.Source as BitmapSource, new Int32Rect((int)srcX, (int)srcY, (int)srcW, (int)srcH));
            // Registered before Image.Source is set so that the cache and Base64Image track the
            // clipped pixels.
            ReplaceImage(source);
            
            Image.Source = source;
            Image.Width = srcW;
            Image.Height = srcH;
            UpdateThumbnail();
        }

        public override void CropImage(PathGeometry geo)
        {
            // Folds the full actual transform into the matrix and sets the form angle to 0, so the
            // crop runs in one unrotated frame; both are put back on the empty-crop path and at
            // the end.
            double angle = OwnerForm.Angle;
            var originalMatrix = TransformGroupBeforeRotate.Matrix;
            Transform transform = GetActualTransform().CloneCurrentValue();
            OwnerForm.Angle = 0;
            TransformGroupBeforeRotate.Matrix = transform.Value;

            double dpi = (Image.Source as BitmapSource).DpiX;
            (transform as TransformGroup).Children.Insert(0, new System.Windows.Media.ScaleTransform(dpi / 96, dpi / 96));

            geo.Transform = transform.Inverse.ToTransform();
            ScanCanvas.Structures.Rect mask = geo.GetBounds();
            ScanCanvas.Structures.Rect roi = new ScanCanvas.Structures.Rect(0, 0, Image.Source.Width, Image.Source.Height);
            // The crop box is the mask bounds clipped to the source image.
            ScanCanvas.Structures.Rect croppedSize = ScanCanvas.Structures.Rect.Intersect(mask, roi);

            // pixel 시작점 보정
            croppedSize.Left = RoundByDpi(croppedSize.Left, dpi);
            croppedSize.Top = RoundByDpi(croppedSize.Top, dpi);
            // Shifts the geometry so the crop's top-left corner becomes the origin of the new
            // bitmap.
            geo.Transform = new ScanCanvas.Geometry.TranslateTransform(-croppedSize.Left, -croppedSize.Top);

            roi = roi.Move(-croppedSize.Left, -croppedSize.Top);

            // A mask lying outside the image gives an empty box; the matrix and angle are restored
            // before throwing.
            if (croppedSize.Width <= 0 || croppedSize.Height <= 0)
            {
                TransformGroupBeforeRotate.Matrix = originalMatrix;
                OwnerForm.Angle = angle;
                throw new ArgumentException();
            }

            // Paints the source at its natural size, offset by the crop origin through the shifted
            // roi, so filling the shifted path reproduces the pixels that were under it.
            ImageBrush brush = new ImageBrush()
            {
                ImageSource = Image.Source,
                Stretch = Stretch.None,
                Viewport = roi.ToWinRect(),
                ViewportUnits = BrushMappingMode.Absolute,
                TileMode = TileMode.None
            };

            // Maps the origin and the crop origin through the same transform; their difference is
            // how far the smaller image must move for its content to stay in place, passed as
            // UnitConverter.Unit.SpotColor.
            Polygon2D polygon2D = new Polygon2D(new[] { new Point2D(0, 0), croppedSize.TopLeft.ToPoint2D() });
            polygon2D = transform.ToTransform().Convert(polygon2D);
            Vector2D moveVector = polygon2D[1] - polygon2D[0];
            InnerMoveBy(moveVector.X, moveVector.Y, UnitConverter.Unit.SpotColor, false, false);

            BitmapSource source = ImageUtil.CreateImage(new System.Windows.Shapes.Path()
            {
                Data = new ScanCanvas.Geometry.PathGeometry(geo.Figures).ToNativePathGeometry(),
                Fill = brush 
            }, dpi);
            
            ReplaceImage(source);
            Image.Source = source;

            // Size follows the new bitmap's pixel count.
            Width = source.PixelWidth;
            Height = source.PixelHeight;

            Image.Stretch = Stretch.Fill;
            // With the angle negated, GetActualTransform appends a rotation by -angle about the
            // new bounds centre; that result becomes the matrix before the original angle is
            // restored.
            OwnerForm.Angle = -angle;
            transform = GetActualTransform().CloneCurrentValue();
            TransformGroupBeforeRotate.Matrix = transform.Value;
            OwnerForm.Angle = angle;
            UpdateThumbnail();
        }

        private double RoundByDpi(double value, double dpi)
        {
            // Snaps a DIP value to the nearest whole pixel at this DPI: at 300 dpi, 10 DIP is
            // 31.25 pixels, which rounds to 31 and gives 9.92.
            return Math.Round(value * dpi / 96) * 96 / dpi;
        }
    }
}
