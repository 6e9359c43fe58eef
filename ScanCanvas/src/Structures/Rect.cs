/*
 * Holds an axis-aligned rectangle as four mutable edges, with Width, Height, centres and the eight
 * handle points computed from them on each read. Set and the property setters change the instance
 * in place, whereas Move, Scale, Rotate, Inflate, Intersect and Union build new instances, with
 * Clone being Move by zero. PtInRect excludes the right and bottom edges, while IntersectsWith and
 * Contains include them and accept a tolerance. Empty returns inverted extremes that work as a
 * starting value for Union, unlike the all-zero default instance that Intersect returns when there
 * is no overlap.
 */
using ScanCanvas.Figure;
using ScanCanvas.Misc;
using System;
using System.Globalization;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// 矩形座標を示すクラスです。
    /// </summary>
    public class Rect
    {
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public Rect() { }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="x">X座標値</param>
        /// <param name="y">Y座標値</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        public Rect(double x, double y, double width, double height)
        {
            // Delegates to Set, so a negative width or height is stored as given and leaves Right
            // left of Left or Bottom above Top; for example, Rect(10, 0, -4, 5) has Left 10 and
            // Right 6.
            Set(x, y, width, height);
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="point">座標値</param>
        /// <param name="size">サイズ</param>
        public Rect(DoublePoint point, DoubleSize size) : this(point.X, point.Y, size.W, size.H) { }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="point1">座標値１</param>
        /// <param name="point2">座標値２</param>
        public Rect(DoublePoint point1, DoublePoint point2)
        {
            // Orders the two corners so that Left is not greater than Right and Top is not greater
            // than Bottom, whichever pair is passed; points (10, 5) and (2, 8) give Left 2, Top 5,
            // Right 10 and Bottom 8.
            Left = Math.Min(point1.X, point2.X);
            Top = Math.Min(point1.Y, point2.Y);
            Right = Math.Max(point1.X, point2.X);
            Bottom = Math.Max(point1.Y, point2.Y);
        }

        /// <summary>
        /// 左座標値を取得または設定します。
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// 右座標値を取得または設定します。
        /// </summary>
        public double Right { get; set; }

        /// <summary>
        /// 下座標値を取得または設定します。
        /// </summary>
        public double Bottom { get; set; }

        /// <summary>
        /// 上座標値を取得または設定します。
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// 高さを取得または設定します。
        /// </summary>
        public double Height { get => Bottom - Top; set => Bottom = Top + value; }

        /// <summary>
        /// 幅を取得または設定します。
        /// </summary>
        public double Width { get => Right - Left; set => Right = Left + value; }

        /// <summary>
        /// X座標値を取得します。
        /// </summary>
        public double X => Left;

        /// <summary>
        /// Y座標値を取得します。
        /// </summary>
        public double Y => Top;

        /// <summary>
        /// 中央のX座標値を取得します。
        /// </summary>
        public double CenterX => (Left + Right) / 2;

        /// <summary>
        /// 中央のY座標値を取得します。
        /// </summary>
        public double CenterY => (Top + Bottom) / 2;

        /// <summary>
        /// 下左座標値を取得します。
        /// </summary>
        public DoublePoint BottomLeft => new DoublePoint(Left, Bottom);

        /// <summary>
        /// 下右座標値を取得します。
        /// </summary>
        public DoublePoint BottomRight => new DoublePoint(Right, Bottom);

        /// <summary>
        /// 上左座標値を取得します。
        /// </summary>
        public DoublePoint TopLeft => new DoublePoint(Left, Top);

        /// <summary>
        /// 上右座標値を取得します。
        /// </summary>
        public DoublePoint TopRight => new DoublePoint(Right, Top);

        /// <summary>
        /// 上中座標値を取得します。
        /// </summary>
        public DoublePoint TopCenter => new DoublePoint(CenterX, Top);

        /// <summary>
        /// 左中座標値を取得します。
        /// </summary>
        public DoublePoint CenterLeft => new DoublePoint(Left, CenterY);

        /// <summary>
        /// 右中座標値を取得します。
        /// </summary>
        public DoublePoint CenterRight => new DoublePoint(Right, CenterY);

        /// <summary>
        /// 下中座標値を取得します。
        /// </summary>
        public DoublePoint BottomCenter => new DoublePoint(CenterX, Bottom);

        /// <summary>
        /// 重心座標値を取得します。
        /// </summary>
        public DoublePoint CenterPoint => new DoublePoint(CenterX, CenterY);

        /// <summary>
        /// サイズを取得します。
        /// </summary>
        public DoubleSize Size => new DoubleSize(Width, Height);

        /// <summary>
        /// 矩形領域を再設定します。
        /// </summary>
        /// <param name="x">X座標値</param>
        /// <param name="y">Y座標値</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <returns>矩形</returns>
        public Rect Set(double x, double y, double width, double height)
        {
            // Overwrites all four edges of this instance and returns the same object, so calls can
            // be chained and every holder of the reference sees the change.
            Bottom = y + height;
            Left = x;
            Right = x + width;
            Top = y;

            return this;
        }

        /// <summary>
        /// 矩形を移動させます。
        /// </summary>
        /// <param name="dx">X移動量</param>
        /// <param name="dy">Y移動量</param>
        /// <returns>移動後の矩形</returns>
        public Rect Move(double dx, double dy)
        {
            // Builds a new rect from this one's origin plus the offset and its current Width and
            // Height, leaving this instance untouched.
            return new Rect(Left + dx, Top + dy, Width, Height);
        }

        /// <summary>
        /// 矩形を移動させます。
        /// </summary>
        /// <param name="pos">座標値</param>
        /// <returns>移動後の矩形</returns>
        public Rect Move(DoublePoint pos)
        {
            return Move(pos.X, pos.Y);
        }

        /// <summary>
        /// X、Y座標値0からの矩形を取得します。
        /// </summary>
        /// <returns>移動後の矩形</returns>
        public Rect MoveToZero()
        {
            // Offsets by minus Left and minus Top, so the copy starts at (0, 0) with the same
            // size; (5, 7, 10, 2) becomes (0, 0, 10, 2).
            return Move(-Left, -Top);
        }

        /// <summary>
        /// 複製を作成します。
        /// </summary>
        /// <returns>複製</returns>
        public Rect Clone()
        {
            // A zero move is the copy. On a rect from Empty the width, MinValue minus MaxValue,
            // overflows to negative infinity, so the copy has Right and Bottom of negative
            // infinity instead of MinValue; Union still treats it as empty.
            return Move(0, 0);
        }

        /// <summary>
        /// 指定したスケール倍に拡大した矩形を返します。
        /// </summary>
        /// <param name="scale">拡大するスケール</param>
        /// <returns>拡大後の矩形</returns>
        public Rect Scale(double scale)
        {
            return Scale(scale, scale);
        }

        /// <summary>
        /// 指定したスケール倍に拡大した矩形を返します。
        /// </summary>
        /// <param name="scaleX">拡大するXスケール</param>
        /// <param name="scaleY">拡大するYスケール</param>
        /// <returns>拡大後の矩形</returns>
        public Rect Scale(double scaleX, double scaleY)
        {
            // Multiplies the origin as well as the size, so scaling is about (0, 0) and not the
            // rect's centre; Rect(10, 20, 30, 40).Scale(2) gives (20, 40, 60, 80).
            return new Rect(X * scaleX, Y * scaleY, Width * scaleX, Height * scaleY);
        }

        /// <summary>
        /// 指定した矩形が等しいかどうかを判断します。
        /// </summary>
        /// <param name="rect1">比較元の矩形</param>
        /// <param name="rect2">比較先の矩形</param>
        /// <returns>判断結果</returns>
        public static bool Equals(Rect rect1, Rect rect2)
        {
            // Compares the exact double values of all six properties, so NaN edges never match.
            // The instance Equals(object) and == are not overridden here and stay reference
            // comparisons. A null argument raises NullReferenceException.
            return rect1.Bottom == rect2.Bottom
                && rect1.Height == rect2.Height
                && rect1.Left == rect2.Left
                && rect1.Right == rect2.Right
                && rect1.Top == rect2.Top
                && rect1.Width == rect2.Width;
        }

        /// <summary>
        /// ハッシュ コード生成関数。
        /// </summary>
        /// <returns>ハッシュ コード値</returns>
        public override int GetHashCode()
        {
            // XORs the hashes of the four edges, so rects that the static Equals treats as equal
            // also hash equally.
            return Left.GetHashCode() ^ Right.GetHashCode() ^ Top.GetHashCode() ^ Bottom.GetHashCode();
        }

        /// <summary>
        /// 指定した座標値が矩形内に含まれているかどうかを判断します。
        /// </summary>
        /// <param name="point">座標値</param>
        /// <returns>判断結果</returns>
        public bool PtInRect(DoublePoint point)
        {
            // A half-open test: the left and top edges are inside, the right and bottom edges are
            // not, so a point at (Right, y) misses and a zero-width rect contains no point.
            return point.X >= Left && point.X < Right && point.Y >= Top && point.Y < Bottom;
        }

        /// <summary>
        /// 指定した矩形が重なっていた場合、重なった範囲を返します。
        /// </summary>
        /// <param name="rect1">矩形</param>
        /// <param name="rect2">矩形</param>
        /// <returns>指定した矩形が重なっていた場合、重なった範囲。ただし重なっていない場合は、空の矩形を返します。</returns>
        public static Rect Intersect(Rect rect1, Rect rect2)
        {
            // Touching edges count as overlap because IntersectsWith defaults to a zero tolerance,
            // so rects meeting at x = 10 yield a zero-width result at x = 10.
            if (!rect1.IntersectsWith(rect2))
            {
                // Disjoint input returns the all-zero default instance, not Empty(), so a
                // zero-size rect at the origin is how no overlap shows.
                return new Rect();
            }

            // Starts from a copy of rect1 and pulls each edge inward to rect2's where rect2 is
            // tighter; (0, 0, 10, 10) with (5, 5, 10, 10) gives Left 5, Top 5, Right 10 and Bottom
            // 10.
            Rect result = rect1.Clone();

            // 重なった範囲を作る
            if (rect2.Left > result.Left)
            {
                result.Left = rect2.Left;
            }

            if (rect2.Top > result.Top)
            {
                result.Top = rect2.Top;
            }

            if (rect2.Right < result.Right)
            {
                result.Right = rect2.Right;
            }

            if (rect2.Bottom < result.Bottom)
            {
                result.Bottom = rect2.Bottom;
            }

            return result;
        }

        /// <summary>
        /// 指定した矩形を結合した矩形を返します。
        /// </summary>
        /// <param name="rect1">矩形</param>
        /// <param name="rect2">矩形</param>
        /// <returns>指定した矩形を結合した矩形</returns>
        public static Rect Union(Rect rect1, Rect rect2)
        {
            // Starts from a copy of rect1 and pushes each edge outward to rect2's where rect2
            // reaches further, giving the smallest rect around both; when rect1 comes from
            // Empty(), the result has rect2's edges.
            Rect result = rect1.Clone();

            // 結合した範囲を作る
            if (rect2.Left < result.Left)
            {
                result.Left = rect2.Left;
            }

            if (rect2.Top < result.Top)
            {
                result.Top = rect2.Top;
            }

            if (rect2.Right > result.Right)
            {
                result.Right = rect2.Right;
            }

            if (rect2.Bottom > result.Bottom)
            {
                result.Bottom = rect2.Bottom;
            }

            return result;
        }

        /// <summary>
        /// 指定した矩形が重なっているかどうかを判断します。
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <returns>判断結果</returns>
        public bool IntersectsWith(Rect rect, double delta = 0)
        {
            // 重なっているか確認
            if (rect.Left - Right > -delta)
            {
                // Each test rejects a pair whose overlap on one axis side is less than delta. A
                // positive delta demands that much overlap, zero lets touching edges pass, and a
                // negative delta allows a gap up to its size. With this rect spanning x 0 to 10
                // and the other starting at x 9, the overlap is 1, so delta 2 rejects and delta 0
                // continues.
                return false;
            }

            if (rect.Right - Left < delta)
            {
                return false;
            }

            if (rect.Top - Bottom > -delta)
            {
                return false;
            }

            // The last check is also inclusive, so equality still counts as overlap.
            return rect.Bottom - Top >= delta;
        }

        /// <summary>
        /// 空の矩形を取得します。
        /// </summary>
        /// <returns>空の矩形</returns>
        public static Rect Empty()
        {
            // The inverted extremes make Width and Height overflow to negative infinity. Any Union
            // with this seed adopts the other rect's edges, so it works as the start of a running
            // union.
            return new Rect()
            {
                Left = double.MaxValue,
                Right = double.MinValue,
                Top = double.MaxValue,
                Bottom = double.MinValue
            };
        }

        /// <summary>
        /// 矩形の座標値を取得します。
        /// </summary>
        /// <param name="pos">座標値</param>
        /// <returns>矩形の座標値</returns>
        public DoublePoint GetPoint(PointPosition pos)
            => pos switch
            {
                PointPosition.TopLeft       => TopLeft,
                PointPosition.CenterLeft    => CenterLeft,
                PointPosition.BottomLeft    => BottomLeft,
                PointPosition.TopCenter     => TopCenter,
                PointPosition.BottomCenter  => BottomCenter,
                PointPosition.TopRight      => TopRight,
                PointPosition.CenterRight   => CenterRight,
                PointPosition.BottomRight   => BottomRight,
                _ => throw new ArgumentException("PointPositionに間違いがあります。"),
            };

        /// <summary>
        /// 矩形を中心に、指定された角度だけ回転させます。
        /// </summary>
        /// <param name="degrees">回転角度</param>
        /// <returns>回転後の矩形</returns>
        public Rect Rotate(double degrees)
        {
            // Rotates about this rect's own centre point.
            return Rotate(degrees, CenterPoint);
        }

        /// <summary>
        /// 矩形を中心に、指定された角度だけ回転させます。
        /// </summary>
        /// <param name="degrees">回転角度</param>
        /// <param name="centerPoint">中心点</param>
        /// <returns>回転後の矩形</returns>
        public Rect Rotate(double degrees, DoublePoint centerPoint)
        {
            // Rotates each corner about the given point with DoublePoint.RotateAround and builds a
            // new rect from them, leaving this instance unchanged.
            var cp = centerPoint;
            var tl = TopLeft.RotateAround(degrees, cp);
            var tr = TopRight.RotateAround(degrees, cp);
            var bl = BottomLeft.RotateAround(degrees, cp);
            var br = BottomRight.RotateAround(degrees, cp);

            // Takes the extremes of the four rotated corners with Utils.Min and Utils.Max, so the
            // result is the axis-aligned box holding them and not a rotated shape.
            var left = Utils.Min(tl.X, tr.X, bl.X, br.X);
            var right = Utils.Max(tl.X, tr.X, bl.X, br.X);
            var top = Utils.Min(tl.Y, tr.Y, bl.Y, br.Y);
            var bottom = Utils.Max(tl.Y, tr.Y, bl.Y, br.Y);

            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// 指定した矩形が含まれているかどうかを判断します。
        /// </summary>
        /// <param name="rect">比較対象の矩形</param>
        /// <returns>判断結果</returns>
        public bool Contains(Rect rect, double delta = 0)
        {
            // Checks edge by edge that rect lies within this one, inclusive at equality. A
            // positive delta lets rect stick out by up to delta on each side, and a negative delta
            // requires a margin. With this rect at Left 0 and rect at Left -1, delta 1 passes this
            // test and delta 0 fails it.
            if (rect.Left - Left < -delta)
            {
                return false;
            }

            if (rect.Right - Right > delta)
            {
                return false;
            }

            if (rect.Top - Top < -delta)
            {
                return false;
            }

            return rect.Bottom - Bottom <= delta;
        }

        /// <summary>
        /// 矩形の辺を指定したサイズだけ広げます。
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <returns>辺が広げられた矩形</returns>
        public static Rect Inflate(Rect rect, double width, double height)
        {
            // Moves each side outward by the given amount, so the width grows by twice width and
            // the height by twice height; (10, 10, 20, 20) inflated by 5 becomes (5, 5, 30, 30).
            // Negative values shrink it, and shrinking by more than half the size gives a negative
            // Width or Height.
            return new Rect(rect.Left - width, rect.Top - height,
                rect.Width + width * 2, rect.Height + height * 2);
        }

        /// <summary>
        /// 矩形の辺を指定したサイズだけ広げます。
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="size">サイズ</param>
        /// <returns>辺が広げられた矩形</returns>
        public static Rect Inflate(Rect rect, double size)
        {
            // Uses the same amount for both axes.
            return Inflate(rect, size, size);
        }

        /// <summary>
        /// 矩形の辺を指定したサイズだけ広げます。
        /// </summary>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <returns>辺が広げられた矩形</returns>
        public Rect Inflate(double width, double height)
        {
            // This instance form returns a new rect and leaves this one unchanged.
            return Inflate(this, width, height);
        }

        /// <summary>
        /// 矩形の辺を指定したサイズだけ広げます。
        /// </summary>
        /// <param name="size">サイズ</param>
        /// <returns>辺が広げられた矩形</returns>
        public Rect Inflate(double size)
            => Inflate(size, size);

        /// <summary>
        /// 矩形を人が読める形式の文字列に変換します。
        /// </summary>
        /// <returns>矩形を表現する文字列</returns>
        public override string ToString()
        {
            // Formats X, Y, Width and Height with the invariant culture, so the decimal separator
            // is a period; Rect(1.5, 2, 3, 4) prints as 1.5, 2, 3, 4.
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", X, Y, Width, Height);
        }
    }
}
