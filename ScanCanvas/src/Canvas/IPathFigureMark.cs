using System.Collections.Generic;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// パス入力中の点、制御点、吸着位置を示すマークです。Positions are in canvas coordinates.
    /// </summary>
    public interface IPathFigureMark
    {
        /// <summary>
        /// 入力済みの頂点を示します。最初の頂点は別の色で示します。
        /// </summary>
        void SetPoints(IList<DoublePoint> points);

        /// <summary>
        /// 頂点から伸びる制御点と、その反対側の制御点を示します。nullの場合は隠します。
        /// </summary>
        void SetControl(DoublePoint anchor, DoublePoint? control);

        /// <summary>
        /// 吸着する位置を示します。nullの場合は隠します。
        /// </summary>
        void SetSnapped(DoublePoint? point);

        /// <summary>
        /// すべてのマークを消します。
        /// </summary>
        void Clear();
    }
}
