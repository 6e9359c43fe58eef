/*
 * Converts values between the platform-neutral ScanCanvas types and AppKit or CoreGraphics types:
 * colors, points, rectangles, images, affine matrices, fill rules and paths. The path helpers form
 * a chain. ToNSBezierPath turns a PathGeometry into an NSBezierPath. Figures thinner than the line
 * width are redrawn as a small circle or flattened through GetFlatten. The element walker
 * GetElements feeds the conversions to CGPath and to SVG text. The CGPath route is also what
 * BezierPathByStrokingPath uses to obtain a stroke outline. AddConstraints is a separate layout
 * helper that pins a child view to its parent.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Misc;
using ScanCanvas.Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using CoreGraphics;
using CoreText;
using AppKit;
using Foundation;
using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas
{
    /// <summary>
    /// Stateless extension and helper methods; none of them keeps data between calls.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Equality is strict: for example, 1.0 and 1.0005 are equal with the default precision,
        /// while 1.0 and 1.001 are not.
        /// </summary>
        public static bool IsEqual(double v1, double v2, double precision = 0.001)
        {
            return Math.Abs(v1 - v2) < precision;
        }

        public static NSColor ToNSColor(long color)
        {
            // BitConverter yields the low byte first on a little-endian machine. For example,
            // 0xFF112233 gives the bytes 33 22 11 FF, so the code reads blue, green, red and alpha
            // from indices 0 to 3.
            var byteColors = BitConverter.GetBytes(color);
            // The bytes are reordered into red, green, blue and alpha, which treats the long as
            // laid out like 0xAARRGGBB.
            return NSColor.FromRgba(byteColors[2], byteColors[1], byteColors[0], byteColors[3]);
        }

        public static long FromNSColor(NSColor color)
        {
            // The color is moved into sRGB first, because the component getters need an RGB color.
            // Each 0–1 component is then scaled to 0–255 and rounded; for example, 0.5 becomes
            // 128.
            var c = color.UsingColorSpace(NSColorSpace.SRGBColorSpace);
            var a = (byte) Math.Round(c.AlphaComponent * 255);
            var r = (byte)Math.Round(c.RedComponent * 255);
            var g = (byte)Math.Round(c.GreenComponent * 255);
            var b = (byte)Math.Round(c.BlueComponent * 255);

            return ColorTranslator.FromARGB(a, r, g, b);
        }

        /// <summary>
        /// 与えられた座標を含んでいるかどうか
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static bool Contains(this NSBezierPath path, DoublePoint p)
        {
            // An empty path always returns false.
            var point = ToCGPoint(p);

            if (!path.IsEmpty)
            {
                // The bounding-box test is a cheap rejection before the exact hit test on the
                // path's outline.
                if (path.Bounds.Contains(point))
                {
                    return path.Contains(point);
                }
            }

            return false;
        }

        /// <summary>
        /// DoublePoint を CGPoint に変換する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static CGPoint ToCGPoint(this DoublePoint p)
        {
            return new CGPoint(p.X, p.Y);
        }

        /// <summary>
        /// <see cref="CGPoint"/> を <see cref="DoublePoint"/> に変換する
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static DoublePoint ToDoublePoint(this CGPoint p)
        {
            return new DoublePoint(p.X, p.Y);
        }

        /// <summary>
        /// ポイントの座標値を四捨五入するメソッド
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static CGPoint ToRoundedCGPoint(this CGPoint p)
        {
            // The point is routed through CGSize so that the rounding done by ToRoundedCGSize
            // applies to both coordinates.
            var size = new CGSize(p);
            size = size.ToRoundedCGSize();
            return size.ToCGPoint();
        }

        /// <summary>
        /// CGRect to Rect
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static Rect ToRect(this CGRect rect)
        {
            return new Rect(rect.X, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>
        /// Rect to CGRect
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static CGRect ToCGRect(this Rect rect)
        {
            return new CGRect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        /// <summary>
        /// 長方形の要素を四捨五入するメソッド
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static CGRect ToRoundedCGRect(this CGRect rect)
        {
            return new CGRect(rect.Location.ToRoundedCGPoint(), rect.Size.ToRoundedCGSize());
        }

        /// <summary>
        /// 長方形をスケーリングするメソッド
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static CGRect Scale(this CGRect rect, double value)
        {
            // CGRect is a struct, so only this copy changes and the caller's rectangle keeps its
            // values. Scaling is about the origin: (10, 20, 30, 40) scaled by 2 becomes (20, 40,
            // 60, 80).
            var scale = (float)value;

            rect.X *= scale;
            rect.Y *= scale;
            rect.Width *= scale;
            rect.Height *= scale;

            return rect;
        }

        /// <summary>
        /// CGSize to CGRect
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static CGRect ToCGRect(this CGSize size)
        {
            return new CGRect(CGPoint.Empty, size);
        }

        public static byte[] NSImageToByteArray(NSImage target, bool release = true)
        {
            // The image is written as TIFF and read back. The first bitmap representation is then
            // used as the source for PNG encoding, so the TIFF data must yield at least one
            // representation.
            var primaryImage = NSBitmapImageRep.ImageRepsWithData(target.AsTiff())[0] as NSBitmapImageRep;
            target.AddRepresentation(primaryImage);
            var imageData = primaryImage.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png);

            // When release is true the caller's image is disposed before returning, so it must not
            // be used afterwards.
            if (release)
            {
                target.Dispose();
            }

            return imageData.ToArray();
        }

        public static string NSImageToBase64(NSImage target, bool release = true)
        {
            var bytes = NSImageToByteArray(target, release);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Geometry(ScanCanvas) -> GeometryNSBezierPath
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static NSBezierPath ToNativePathGeometry(PathGeometry geometry)
        {
            // Uses the even-odd rule and the default line width of 1.
            return ToNativePathGeometry(geometry, FillRule.EvenOdd);
        }

        /// <summary>
        /// Geometry(ScanCanvas) -> PathGeometry(Mac)
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static NSBezierPath ToNativePathGeometry(PathGeometry geometry, FillRule fillRule, double lineWidth = 1)
        {
            var path = ToNSBezierPath(geometry, (nfloat)lineWidth);
            path.WindingRule = ToWindingRule(fillRule);
            return path;
        }

        /// <summary>
        /// FrillルールのMac版変換
        /// </summary>
        /// <param name="fillRule"></param>
        /// <returns></returns>
        public static NSWindingRule ToWindingRule(this FillRule fillRule)
        {
            // Any fill rule other than EvenOdd maps to NonZero; ToFillRule does the same in the
            // other direction.
            return fillRule == FillRule.EvenOdd ? NSWindingRule.EvenOdd : NSWindingRule.NonZero;
        }

        /// <summary>
        /// FrillルールのWin版変換
        /// </summary>
        /// <param name="windingRule"></param>
        /// <returns></returns>
        public static FillRule ToFillRule(this NSWindingRule windingRule)
        {
            return windingRule == NSWindingRule.EvenOdd ? FillRule.EvenOdd : FillRule.NonZero;
        }

        /// <summary>
        /// Geometry(ScanCanvas) -> NSBezierPath
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="lineWidth"></param>
        /// <returns></returns>
        internal static NSBezierPath ToNSBezierPath(PathGeometry geometry, nfloat lineWidth)
        {
            // result records whether any figure was replaced by a circle; it decides the cap and
            // join styles after the loop.
            var resultPath = new NSBezierPath();
            var result = false;

            foreach (var figure in geometry.Figures)
            {
                var target = new NSBezierPath();
                // Each figure becomes its own subpath that starts at its first segment's start
                // point, so a figure needs at least one segment.
                target.MoveTo(figure.Segments[0].StartPoint.ToCGPoint());

                foreach (var segment in figure.Segments)
                {
                    // Only Line and Bezier segments add drawing commands; any other segment type
                    // is skipped. NSBezierPath.CurveTo takes the end point first and then the two
                    // control points.
                    var line = segment as Line;
                    if (line != null)
                    {
                        target.LineTo(line.EndPoint.ToCGPoint());
                    }

                    var bezier = segment as Bezier;
                    if (bezier != null)
                    {
                        target.CurveTo(bezier.EndPoint.ToCGPoint(), bezier.ControlPoint1.ToCGPoint(), bezier.ControlPoint2.ToCGPoint());
                    }
                }

                if (figure.IsClosed) { target.ClosePath(); }

                // A figure is thin if its bounds are narrower or shorter than the line width; with
                // a width of 1, a 0.5-wide figure takes this branch.
                if (target.Bounds.Width < lineWidth || target.Bounds.Height < lineWidth)
                {
                    if (IsPierce(figure))
                    {
                        var bounds = figure.GetBounds();
                        var opa = new NSBezierPath();
                        // A near-square dot is replaced by a full circle centered on its bounds,
                        // with a diameter equal to the bounds width, and then flattened into
                        // lines.
                        opa.AppendPathWithArc(bounds.CenterPoint.ToCGPoint(), (float)bounds.Width / 2, 0, 360);
                        target = opa.BezierPathByFlatteningPath();

                        result = true;
                    }
                    else
                    {
                        target.LineWidth = lineWidth;
                        // LineWidth is set first because GetFlatten reads it to choose its scale.
                        target = target.GetFlatten();
                    }
                }

                resultPath.AppendPath(target);
            }

            // Round caps and joins apply to the whole combined path, not only to the figure that
            // was replaced.
            if (result)
            {
                resultPath.LineCapStyle = NSLineCapStyle.Round;
                resultPath.LineJoinStyle = NSLineJoinStyle.Round;
            }

            return resultPath;
        }

        /// <summary>
        /// 薄い線を書く場合true
        /// </summary>
        /// <param name="figures"></param>
        /// <returns></returns>
        static bool IsPierce(PathFigure figure)
        {
            // Matches only a figure of exactly four Bezier segments. For example, a 2 × 2.5 figure
            // passes because the sides differ by 0.5, which is under 1.5 and both sides are below
            // 3.5. A 2 × 4 figure fails.
            if (figure.Segments.Count != 4) return false;        // セグメントが4の場合に限る
            if (!figure.Segments.All((seg) => seg is Bezier)) return false;  // Bezier-Line

            var bounds = figure.GetBounds();
            if (!Util.IsEqual(bounds.Width, bounds.Height, 1.5)) return false;     // 正方形に近い

            if (bounds.Width >= 3.5) return false;
            if (bounds.Height >= 3.5) return false;

            return true;
        }
        
        /// <summary>
        /// 薄い線を回避するパスを作成して返す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static NSBezierPath GetFlatten(this NSBezierPath path)
        {
            // The lower bound of 1/32 caps the enlargement at 32 times, however thin the path is.
            nfloat MIN_SKALE = (nfloat)1 / 32;

            // 例えば線幅1mmの長方形を 0.0001mmで描くとき 
            // scale == 0.0001
            var scale = (nfloat)Math.Max(path.Bounds.Width / path.LineWidth, MIN_SKALE);

            // path を 1/scale倍に拡大
            var affine = new NSAffineTransform();
            // Flattening tolerance is measured in path units. Enlarging by 1/scale first gives
            // more line segments relative to the original size. For example, a width of 0.5 with a
            // line width of 1 gives a scale of 0.5, so the path is doubled before flattening.
            affine.Scale((nfloat)1 / scale);
            // This transforms the passed-in path in place. The inverse is applied only to the
            // flattened copy that is returned.
            path.TransformUsingAffineTransform(affine);

            // フラット化
            var result = path.BezierPathByFlatteningPath();
            // フラット化前に戻す
            affine.Invert();
            result.TransformUsingAffineTransform(affine);

            return result;
        }

        /// <summary>
        /// パスの要素を一覧で取得する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static IEnumerable<(NSBezierPathElement Element, CGPoint[] Points)> GetElements(this NSBezierPath path)
        {
            // Items are yielded lazily, one ElementAt call per element, in path order.
            for (var i = 0; i < path.ElementCount; i++)
            {
                CGPoint[] points;
                var element = path.ElementAt(i, out points);
                yield return (element, points);
            }
        }

        /// <summary>
        /// NSBezierPath を CGPath に変換する。
        /// </summary>
        /// <param name="nsPath"></param>
        /// <returns></returns>
        // https://stackoverflow.com/questions/20507720/figure-out-if-cgpoint-is-inside-a-closed-cgpath
        public static CGPath ToCGPath(this NSBezierPath nsPath)
        {
            var result = new CGPath();

            var elements = GetElements(nsPath);
            foreach (var element in elements)
            {
                var type = element.Element;
                var points = element.Points;

                switch (type)
                {
                    // NSBezierPath curve elements list control point 1, control point 2 and then
                    // the end point, which is the same order that AddCurveToPoint expects.
                    case NSBezierPathElement.MoveTo:
                        result.MoveToPoint(points[0]);
                        break;
                    case NSBezierPathElement.LineTo:
                        result.AddLineToPoint(points[0]);
                        break;
                    case NSBezierPathElement.CurveTo:
                        result.AddCurveToPoint(points[0], points[1], points[2]);
                        break;
                    case NSBezierPathElement.ClosePath:
                        result.CloseSubpath();
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// CGPath を NSBezierPath に変換する
        /// </summary>
        /// <param name="cgPath"></param>
        /// <returns></returns>
        // https://stackoverflow.com/questions/20507720/figure-out-if-cgpoint-is-inside-a-closed-cgpath
        public static NSBezierPath ToNSBezierPath(this CGPath cgPath)
        {
            NSBezierPath nsPath = new NSBezierPath();
            // Apply visits each element of the CGPath in order, so the current point of nsPath is
            // the start of the next element.
            cgPath.Apply(element =>
            {
                switch (element.Type)
                {
                    case CGPathElementType.MoveToPoint:
                        nsPath.MoveTo(element.Point1);
                        break;
                    case CGPathElementType.AddLineToPoint:
                        nsPath.LineTo(element.Point1);
                        break;
                    case CGPathElementType.AddQuadCurveToPoint:
                        // CGPath quadratic segments have no NSBezierPath counterpart.
                        // Bezier.FromQuad turns them into a cubic, using the current point as the
                        // start, Point1 as the control point and Point2 as the end.
                        var bezier = Bezier.FromQuad(nsPath.CurrentPoint.ToDoublePoint(), element.Point1.ToDoublePoint(), element.Point2.ToDoublePoint());
                        nsPath.CurveTo(bezier.EndPoint.ToCGPoint(), bezier.ControlPoint1.ToCGPoint(), bezier.ControlPoint2.ToCGPoint());
                        break;
                    case CGPathElementType.AddCurveToPoint:
                        // For cubic elements, Point1 and Point2 are the controls and Point3 is the
                        // end; CurveTo wants the end first.
                        nsPath.CurveTo(element.Point3, element.Point1, element.Point2);
                        break;
                    case CGPathElementType.CloseSubpath:
                        nsPath.ClosePath();
                        break;
                }
            });
            return nsPath;
        }

        /// <summary>
        /// ストロークの大きさから輪郭線を取得して、NSBezierPath に変換し返す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static NSBezierPath BezierPathByStrokingPath(this NSBezierPath path)
        {
            var cgPath = path.ToCGPath();
            // The AppKit cap and join values are cast straight to their CoreGraphics enums, so
            // this relies on both using the same numbering.
            var flattened = cgPath.CopyByStrokingPath(path.LineWidth, (CoreGraphics.CGLineCap)path.LineCapStyle, (CoreGraphics.CGLineJoin)path.LineJoinStyle, path.MiterLimit);
            var nsPath = flattened.ToNSBezierPath();

            // The stroked outline comes back with the default rule, so the source path's winding
            // rule is copied over.
            nsPath.WindingRule = path.WindingRule;
            return nsPath;
        }

        /// <summary>
        /// パスをSVGのパス表現に変換する
        /// </summary>
        /// <param name="bezierPath"></param>
        /// <returns></returns>
        public static string ToSVG(this NSBezierPath bezierPath)
        {
            var result = new System.Text.StringBuilder();

            var elements = GetElements(bezierPath);
            foreach (var element in elements)
            {
                var type = element.Element;
                var points = element.Points;

                switch (type)
                {
                    case NSBezierPathElement.MoveTo:
                        // Commands are concatenated with no separator other than the command
                        // letter. The coordinate text comes from DoublePoint.ToString.
                        result.Append($"M{points[0].ToDoublePoint().ToString()}");
                        break;
                    case NSBezierPathElement.LineTo:
                        result.Append($"L{points[0].ToDoublePoint().ToString()}");
                        break;
                    case NSBezierPathElement.CurveTo:
                        result.Append($"C{points[0].ToDoublePoint().ToString()} {points[1].ToDoublePoint().ToString()} {points[2].ToDoublePoint().ToString()}");
                        break;
                    case NSBezierPathElement.ClosePath:
                        result.Append("Z");
                        break;
                }
            }

            return result.ToString();
        }

        public static NSAffineTransform ToAffineTransform(Matrix<double> m)
        {
            return ToAffineTransform(new Geometry.Matrix(m));
        }

        public static NSAffineTransform ToAffineTransform(Geometry.Matrix m)
        {
            // Matrix fields map to CGAffineTransform's a, b, c, d, tx and ty in that order, so M12
            // and M21 keep their positions.
            return new NSAffineTransform()
            {
                TransformStruct = new CoreGraphics.CGAffineTransform((nfloat)m.M11, (nfloat)m.M12, (nfloat)m.M21, (nfloat)m.M22, (nfloat)m.OffsetX, (nfloat)m.OffsetY),
            };
        }

        /// <summary>
        /// Nativeの標準的な親ビューへ子ビューの配置法のサンプル。
        /// fill wideスタイルにする。上下左右マージン0。
        /// </summary>
        /// <param name="parentView"></param>
        /// <param name="child"></param>
        public static void AddConstraints(NSView parentView, NSView child)
        {
            var dictionary = NSDictionary.FromObjectsAndKeys(new NSObject[] { child }, new NSObject[] { (NSString)"child" });

            // Must be switched off first, or the autoresizing mask would add its own constraints
            // that conflict with the ones below.
            child.TranslatesAutoresizingMaskIntoConstraints = false;
            // Both visual formats pin the child to every edge with zero spacing, so it always
            // fills the parent.
            parentView.AddConstraints(
                NSLayoutConstraint.FromVisualFormat("H:|-(==0)-[child]-(==0)-|", (NSLayoutFormatOptions)0, new NSDictionary(), dictionary));
            parentView.AddConstraints(
                NSLayoutConstraint.FromVisualFormat("V:|-(==0)-[child]-(==0)-|", (NSLayoutFormatOptions)0, new NSDictionary(), dictionary));
        }
    }
}
