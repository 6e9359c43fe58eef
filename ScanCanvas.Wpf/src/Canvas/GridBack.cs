using System.Linq;
using System.Windows;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using PathGeometry = ScanCanvas.Geometry.PathGeometry;
using PathFigure = ScanCanvas.Geometry.PathFigure;
using Line = ScanCanvas.Figure.Line;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 背景のグリッドです。The lines are one path on the back canvas, laid over the mat when the
    /// mat is shown and over the sheet otherwise; none is drawn on the left or top edge.
    /// </summary>
    internal class GridBack
    {
        private readonly CanvasBack mBack;
        private System.Windows.Shapes.Path mPath;
        private bool mVisible = true;
        private double mSize = 1000.0;
        private long mColor = 0xFFBBBBBB;

        public GridBack(CanvasBack back)
        {
            mBack = back;
        }

        /// <summary>
        /// 表示するか
        /// </summary>
        public bool Visible
        {
            get => mVisible;
            set
            {
                mVisible = value;
                Draw();
            }
        }

        /// <summary>
        /// 間隔(SC)
        /// </summary>
        public double Size
        {
            get => mSize;
            set
            {
                mSize = value;
                Draw();
            }
        }

        /// <summary>
        /// 線の色
        /// </summary>
        public long Color
        {
            get => mColor;
            set
            {
                mColor = value;
                Draw();
            }
        }

        /// <summary>
        /// 線の種類
        /// </summary>
        public CanvasBackLineType GridType { get; set; }

        /// <summary>
        /// Redraws from the sheet rectangle of the back; nothing is drawn before the back has one,
        /// or for a spacing of 0 or less.
        /// </summary>
        public void Draw()
        {
            Clear();
            var sheet = mBack.Back;
            if (!mVisible || sheet == null || mSize <= 0 || GridType == CanvasBackLineType.None)
            {
                return;
            }
            var size = mBack.MatVisible ? mBack.GetMatSize(mBack.Type) : new Structures.DoubleSize();
            if (size.W <= 0 || size.H <= 0)
            {
                size = new Structures.DoubleSize(sheet.Width, sheet.Height);
            }
            var lines = Enumerable.Range(1, (int)(size.H / mSize)).Select(i => new Line(0, i * mSize, size.W, i * mSize))
                .Concat(Enumerable.Range(1, (int)(size.W / mSize)).Select(i => new Line(i * mSize, 0, i * mSize, size.H)));
            var geometry = new PathGeometry(lines.Select(line => new PathFigure(new[] { line }, false)));
            mPath = new System.Windows.Shapes.Path
            {
                Data = geometry.ToNativePathGeometry(),
                Stroke = mColor.ToBrush(),
                StrokeThickness = mBack.StrokeThickness,
                StrokeDashArray = GridType == CanvasBackLineType.Solid ? null
                    : GridType == CanvasBackLineType.Dot ? Util.CreateDashArray(1, 1) : Util.CreateDashArray(2, 2),
                IsHitTestVisible = false
            };
            mBack.AddShape(mPath, System.Windows.Controls.Canvas.GetLeft(sheet), System.Windows.Controls.Canvas.GetTop(sheet));
        }

        /// <summary>
        /// 線を消します。
        /// </summary>
        public void Clear()
        {
            if (mPath != null)
            {
                mBack.RemoveShape(mPath);
                mPath = null;
            }
        }
    }
}
