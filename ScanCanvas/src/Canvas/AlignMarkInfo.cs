using System.Collections.Generic;
using ScanCanvas.Structures;
using ScanCanvas.Geometry;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 位置合わせマーク(トンボ)の位置と、図形を置けない範囲の定義です。Marks sit at the four
    /// corners of the sheet; the FCM values are their distances from the sheet edges in 1/100 mm
    /// as the cut file stores them (right and bottom measured from 6 mm inside the edge).
    /// </summary>
    public static class AlignMarkInfo
    {
        /// <summary>
        /// 左側のマークの用紙左端からの距離(1/100mm)です。
        /// </summary>
        public const int FCM_X1 = 1000;

        /// <summary>
        /// 上側のマークの用紙上端からの距離(1/100mm)です。
        /// </summary>
        public const int FCM_Y1 = 1000;

        /// <summary>
        /// 右側のマークの、用紙右端から6mm内側の位置からの距離(1/100mm)です。
        /// </summary>
        public const int FCM_X2 = 400;

        /// <summary>
        /// 下側のマークの、用紙下端から6mm内側の位置からの距離(1/100mm)です。
        /// </summary>
        public const int FCM_Y2 = 400;

        /// <summary>
        /// マークの大きさ(mm)です。
        /// </summary>
        public const double MARK_SIZE = 5;

        /// <summary>
        /// 1つのマークの周りで図形を置けない正方形の一辺(mm)です。マークの外側に同じだけの余白を取ります。
        /// </summary>
        public const double AREA_SIZE = FCM_X1 / 100.0 + MARK_SIZE * 2;

        /// <summary>
        /// 指定の大きさの用紙上で、図形を置けない範囲を取得します。
        /// </summary>
        /// <param name="sheetWidth">用紙の幅(SC)</param>
        /// <param name="sheetHeight">用紙の高さ(SC)</param>
        /// <returns>左上、右上、右下、左下の順の範囲(SC)</returns>
        public static IList<Rect> GetAreas(double sheetWidth, double sheetHeight)
        {
            var a = UnitConverter.MMToSC(AREA_SIZE);
            return new List<Rect>
            {
                new Rect(0, 0, a, a),
                new Rect(sheetWidth - a, 0, a, a),
                new Rect(sheetWidth - a, sheetHeight - a, a, a),
                new Rect(0, sheetHeight - a, a, a),
            };
        }
    }
}
