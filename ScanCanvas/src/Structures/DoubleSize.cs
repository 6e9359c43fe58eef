using System;
using System.Globalization;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// サイズを示す構造体を示します。
    /// </summary>
    public struct DoubleSize
    {
        /// <summary>
        /// Wを取得または設定します。
        /// </summary>
        public double W { get; set; }

        /// <summary>
        /// Hを取得または設定します。
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="w">Wサイズ</param>
        /// <param name="h">Hサイズ</param>
        public DoubleSize(double w, double h)
        {
            W = w;
            H = h;
        }

        /// <summary>
        /// 乗算演算子。
        /// </summary>
        /// <param name="z">サイズ</param>
        /// <param name="c">値</param>
        /// <returns>演算結果のサイズ</returns>
        public static DoubleSize operator *(DoubleSize z, double c)
        {
            // Both dimensions are scaled by the same factor.
            return new DoubleSize(z.W * c, z.H * c);
        }

        /// <summary>
        /// 除算演算子。
        /// </summary>
        /// <param name="z">サイズ</param>
        /// <param name="c">値</param>
        /// <returns>演算結果のサイズ</returns>
        public static DoubleSize operator /(DoubleSize z, double c)
        {
            // Division by zero does not throw for doubles; it gives infinite or NaN sizes.
            return new DoubleSize(z.W / c, z.H / c);
        }

        /// <summary>
        /// 指定したオブジェクトが、DoubleSizeに等しいかどうかを判断します。
        /// </summary>
        /// <param name="obj">比較対象のDoubleSize</param>
        /// <returns>判断結果</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is DoubleSize))
            {
                return false;
            }

            // The object overload always compares exactly, since it calls Equals with the default
            // tolerance of zero.
            return Equals((DoubleSize)obj);
        }

        /// <summary>
        /// 指定したサイズが、DoubleSizeに等しいかどうかを判断します。
        /// </summary>
        /// <param name="other">比較対象のDoubleSize</param>
        /// <param name="esp">許容差</param>
        /// <returns>判断結果</returns>
        public bool Equals(DoubleSize other, double esp = 0)
        {
            // With esp greater than zero, sizes that differ by up to esp in each dimension count
            // as equal; for example 10,5 and 10.4,5 are equal with esp 0.5.
            if (Math.Abs(W - other.W) > esp)
            {
                return false;
            }

            return Math.Abs(H - other.H) <= esp;
        }

        /// <summary>
        /// ハッシュ コード生成関数。
        /// </summary>
        /// <returns>ハッシュ コード</returns>
        public override int GetHashCode()
        {
            // The hash matches only exact equality; sizes that are equal within a tolerance can
            // hash differently.
            return W.GetHashCode() * 397 ^ H.GetHashCode();
        }

        /// <summary>
        /// 指定したDoubleSize値が相互に等しいかどうか判断します。
        /// </summary>
        /// <param name="size1">比較元のサイズ</param>
        /// <param name="size2">比較先のサイズ</param>
        /// <returns>判断結果</returns>
        public static bool operator ==(DoubleSize size1, DoubleSize size2)
        {
            // The operators use exact comparison, with no tolerance.
            return size1.Equals(size2);
        }

        /// <summary>
        /// 指定したDoubleSize値が等しくないかどうかを判断します。
        /// </summary>
        /// <param name="size1">比較元のサイズ</param>
        /// <param name="size2">比較先のサイズ</param>
        /// <returns>判断結果</returns>
        public static bool operator !=(DoubleSize size1, DoubleSize size2)
        {
            return !size1.Equals(size2);
        }

        /// <summary>
        /// サイズ値を人が読める形式の文字列に変換します。
        /// </summary>
        /// <returns>サイズ値を表現する文字列</returns>
        public override string ToString()
        {
            // The invariant culture keeps the decimal point and separator fixed whatever the
            // current culture is.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", W, H);
        }
    }
}
