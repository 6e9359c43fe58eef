/*
 * Keeps points, drags and moves inside a region bounded by four edges. Contains and the
 * two-argument GetPointWithinRange treat every edge as inclusive and clamp each axis on its own.
 * The overload taking a Rect and a PointPosition clamps a dragged handle. For a corner handle it
 * keeps the rect's width-to-height ratio whenever the range's top or bottom edge is what stops the
 * drag. GetSizeWithinRange shortens a move so that a Rect, shifted with Rect.Move, stops at the
 * range edges, and the point overloads just unpack X and Y.
 */
using ScanCanvas.Figure;
using System;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// 範囲を示す構造体です。
    /// </summary>
    public struct DoubleRange
    {
        /// <summary>
        /// LeftのX座標を取得または設定します
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// Rightの座標を取得または設定します
        /// </summary>
        public double Right { get; set; }

        /// <summary>
        /// Topの座標を取得または設定します
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Bottom座標を取得または設定します
        /// </summary>
        public double Bottom { get; set; }

        /// <summary>
        /// 最大範囲取得。
        /// </summary>
        public static DoubleRange Max =
            new DoubleRange(double.MinValue, double.MinValue,
                            double.MaxValue, double.MaxValue);

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="left">Left座標</param>
        /// <param name="top">Top座標</param>
        /// <param name="right">Right座標</param>
        /// <param name="bottom">Bottom座標</param>
        public DoubleRange(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="rect">矩形</param>
        public DoubleRange(Rect rect)
        {
            // Copies the rect's edges as they are, without reordering, so an inverted Rect gives
            // an inverted range.
            Left = rect.Left;
            Top = rect.Top;
            Right = rect.Right;
            Bottom = rect.Bottom;
        }

        /// <summary>
        /// 指定した座標値が範囲内に含まれているかどうかを判断します。
        /// </summary>
        /// <param name="point">座標値</param>
        /// <returns>判断結果</returns>
        public bool Contains(DoublePoint point)
        {
            return Contains(point.X, point.Y);
        }

        /// <summary>
        /// 指定した座標値が範囲内に含まれているかどうかを判断します。
        /// </summary>
        /// <param name="x">X座標値</param>
        /// <param name="y">Y座標値</param>
        /// <returns>判断結果</returns>
        public bool Contains(double x, double y)
        {
            // All four edges are inclusive, unlike Rect.PtInRect, so a point exactly on Right or
            // Bottom counts as inside.
            return x >= Left && x <= Right && y >= Top && y <= Bottom;
        }

        /// <summary>
        /// 指定した座標値について、指定した矩形が範囲を超える場合、はみ出さないように修正した値を返します。
        /// </summary>
        /// <param name="x">X座標値</param>
        /// <param name="y">Y座標値</param>
        /// <param name="rect">矩形</param>
        /// <param name="pointPosition">矩形の位置</param>
        /// <returns>座標値</returns>
        public DoublePoint GetPointWithinRange(double x, double y, Rect rect, PointPosition pointPosition)
        {
            // Edge-centre handles move along one axis only, so both coordinates are clamped on
            // their own and no ratio is kept.
            switch (pointPosition)
            {
                case PointPosition.CenterLeft:
                case PointPosition.TopCenter:
                case PointPosition.BottomCenter:
                case PointPosition.CenterRight:
                    return new DoublePoint(Math.Min(Math.Max(x, Left), Right), Math.Min(Math.Max(y, Top), Bottom));
            }

            // For corner handles, x is clamped first so that the horizontal scale below starts
            // from an x inside the range.
            x = Math.Min(Math.Max(x, Left), Right);
            double scale = 1;

            switch (pointPosition)
            {
                case PointPosition.TopLeft:
                case PointPosition.BottomLeft:
                    // Scale is the new width over the old width with the opposite side held fixed:
                    // the right edge for left corners and the left edge for right corners. A rect
                    // from Left 20 to Right 80 dragged to x 0 gives (80 - 0) / 60, about 1.33.
                    scale = (rect.Right - x) / rect.Width;
                    break;

                case PointPosition.TopRight:
                case PointPosition.BottomRight:
                    scale = (x - rect.Left) / rect.Width;
                    break;
            }

            double scaley = 1;

            switch (pointPosition)
            {
                case PointPosition.TopLeft:
                case PointPosition.TopRight:
                    // Projects the top edge after scaling the height by the same factor. If it
                    // stays inside the range, the clamped x stands and y is returned exactly as
                    // passed, without clamping.
                    if (rect.Bottom - rect.Height * scale < Top)
                    {
                        y = Top;
                        // Otherwise y stops at Top, and the vertical scale becomes the height
                        // still available above the fixed bottom edge.
                        scaley = (rect.Bottom - y) / rect.Height;
                    }
                    else
                    {
                        return new DoublePoint(x, y);
                    }

                    break;

                case PointPosition.BottomLeft:
                case PointPosition.BottomRight:
                    // The same check mirrored for bottom corners, with the top edge held fixed.
                    if (rect.Top + rect.Height * scale > Bottom)
                    {
                        y = Bottom;
                        scaley = (y - rect.Top) / rect.Height;
                    }
                    else
                    {
                        return new DoublePoint(x, y);
                    }

                    break;
            }

            // The width implied by the vertical scale keeps the rect's width-to-height ratio.
            // Continuing the example with Top 10 and Bottom 50 inside a range whose Top is 0: the
            // projected top is 50 - 40 times 1.33, about -3.3, so y becomes 0, scaley is 1.25, the
            // width is 75 and x = 20 + (60 - 75) = 5.
            double scaleXYWidth = rect.Width * scaley;

            switch (pointPosition)
            {
                case PointPosition.TopLeft:
                case PointPosition.BottomLeft:
                    x = rect.Left + (rect.Width - scaleXYWidth);
                    break;

                case PointPosition.TopRight:
                case PointPosition.BottomRight:
                    x = rect.Right - (rect.Width - scaleXYWidth);
                    break;
            }

            return new DoublePoint(x, y);
        }

        /// <summary>
        /// 指定した座標値について、指定した矩形が範囲を超える場合、はみ出さないように修正した値を返します。
        /// </summary>
        /// <param name="point">座標値</param>
        /// <param name="rect">矩形</param>
        /// <param name="pointPosition">矩形の位置</param>
        /// <returns>座標値</returns>
        public DoublePoint GetPointWithinRange(DoublePoint point, Rect rect, PointPosition pointPosition)
        {
            return GetPointWithinRange(point.X, point.Y, rect, pointPosition);
        }

        /// <summary>
        /// 指定した移動量について、指定した矩形が範囲を超える場合、はみ出さないように修正した値を返します。
        /// </summary>
        /// <param name="rect">矩形</param>
        /// <param name="dx">X方向の移動量</param>
        /// <param name="dy">Y方向の移動量</param>
        /// <returns>はみ出さないように修正された移動量</returns>
        public DoubleSize GetSizeWithinRange(Rect rect, double dx, double dy)
        {
            // Starts from the requested move and tests a moved copy of rect; each axis is
            // corrected only in the direction it moves.
            DoubleSize size = new DoubleSize(dx, dy);
            Rect r = rect.Move(dx, dy);

            if (dx < 0 && r.Left < Left)
            {
                // Replaces dx with the distance from the rect's left edge to the range's Left, so
                // rect.Left 5, dx -10 and Left 0 give -5. If the rect already lies past that edge,
                // this value points back toward the range.
                size.W = Left - rect.Left;
            }

            if (dx > 0 && r.Right > Right)
            {
                size.W = Right - rect.Right;
            }

            if (dy < 0 && r.Top < Top)
            {
                size.H = Top - rect.Top;
            }

            if (dy > 0 && r.Bottom > Bottom)
            {
                size.H = Bottom - rect.Bottom;
            }

            return size;
        }

        /// <summary>
        /// 指定した座標値が範囲を超える場合、はみ出さないように修正した値を返します。
        /// </summary>
        /// <param name="x">X座標値</param>
        /// <param name="y">Y座標値</param>
        /// <returns>はみ出さないように修正された座標値</returns>
        public DoublePoint GetPointWithinRange(double x, double y)
        {
            // Lower bounds are applied before upper ones, so on an inverted range the Right and
            // Bottom values win.
            if (x < Left)
            {
                x = Left;
            }

            if (x > Right)
            {
                x = Right;
            }

            if (y < Top)
            {
                y = Top;
            }

            if (y > Bottom)
            {
                y = Bottom;
            }

            return new DoublePoint(x, y);
        }

        /// <summary>
        /// 指定した座標値が範囲を超える場合、はみ出さないように修正した値を返します。
        /// </summary>
        /// <param name="point">座標値</param>
        /// <returns>はみ出さないように修正された座標値</returns>
        public DoublePoint GetPointWithinRange(DoublePoint point)
        {
            return GetPointWithinRange(point.X, point.Y);
        }
    }
}
