using System;
using System.Globalization;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// 整数座標を示す構造体です。
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        /// <summary>
        /// X座標を取得または設定します。
        /// </summary>
        public int X { get; set; }

        /// <summary>
        /// Y座標を取得または設定します。
        /// </summary>
        public int Y { get; set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// DoublePoint構造体値から、Point構造体値に変換します。
        /// </summary>
        /// <param name="value">DoublePoint構造体値</param>
        /// <returns>Point構造体</returns>
        public static explicit operator Point(DoublePoint value)
        {
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4,
            // and -2.5 becomes -2.
            return new Point((int)Math.Round(value.X), (int)Math.Round(value.Y));
        }

        /// <summary>
        /// ハッシュ コード生成関数。
        /// </summary>
        /// <returns>ハッシュコード</returns>
        public override int GetHashCode()
        {
            // Points with swapped coordinates share a hash, for example (1,2) and (2,1) both give
            // 3; Equals still tells them apart.
            return X ^ Y;
        }

        /// <summary>
        /// 指定されたオブジェクトが、Pointに等しいかどうかを判断します。
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>判断結果</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Point))
            {
                return false;
            }

            // Boxed Point values are unboxed and compared by coordinates; any other type,
            // including null, is unequal.
            return Equals((Point)obj);
        }

        /// <summary>
        /// 指定されたPointが、Pointに等しいかどうかを判断します。
        /// </summary>
        /// <param name="other">比較対象のPoint</param>
        /// <returns>判断結果</returns>
        public bool Equals(Point other)
        {
            if (X != other.X)
            {
                return false;
            }

            if (Y != other.Y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 指定したPoint値が相互に等しいかどうか判断します。
        /// </summary>
        /// <param name="point1">比較元のPoint</param>
        /// <param name="point2">比較先のPoint</param>
        /// <returns>判断結果</returns>
        public static bool operator ==(Point point1, Point point2)
        {
            return point1.Equals(point2);
        }

        /// <summary>
        /// 指定したPoint値が等しくないかどうかを判断します。
        /// </summary>
        /// <param name="point1">比較元のPoint</param>
        /// <param name="point2">比較先のPoint</param>
        /// <returns>判断結果</returns>
        public static bool operator !=(Point point1, Point point2)
        {
            return !point1.Equals(point2);
        }

        /// <summary>
        /// 座標値を人が読める形式の文字列に変換します。
        /// </summary>
        /// <returns>整数座標を表現する文字列</returns>
        public override string ToString()
        {
            // The invariant culture keeps the output as "x,y" whatever the current culture is.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }
}
