using AppKit;
using ScanCanvas.Structures;

namespace ScanCanvas.SCUIElements
{
    /// <summary>
    /// Common drawing properties for a shape on the canvas, with colors packed as long values.
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// ストローク幅の取得/設定
        /// </summary>
        long StrokeThickness { get; set; }
        /// <summary>
        /// ストローク先端の取得/設定
        /// </summary>
        double StrokeMiterLimit { get; set; }
        /// <summary>
        /// ストローク色の取得/設定
        /// </summary>
        long StrokeColor { get; set; }
        /// <summary>
        /// 塗りつぶし色の取得/設定
        /// </summary>
        long FillColor { get; set; }
        /// <summary>
        /// 表示/非表示の取得/設定
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Area the shape covers, used for hit testing and layout.
        /// </summary>
        Rect Bounds { get; }

        void DrawOrigin();
        bool ContainsPoint(DoublePoint point);
    }
}
