using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Geometry;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 位置決めマークです。Each mark area of the sheet is painted white on the align mark canvas
    /// with a black square of MARK_SIZE at its centre. Roll feeder mats never show marks.
    /// </summary>
    internal class AlignMark
    {
        private readonly CanvasBack mBack;
        private PanelWrapper mCanvas;
        private readonly System.Collections.Generic.List<Shape> mShapes = new System.Collections.Generic.List<Shape>();
        private bool mVisible;

        public AlignMark(CanvasBack back)
        {
            mBack = back;
        }

        /// <summary>
        /// 描画先のキャンバスを設定します。
        /// </summary>
        public void SetCanvas(PanelWrapper canvas)
        {
            mCanvas = canvas;
        }

        /// <summary>
        /// 表示するか
        /// </summary>
        public bool Visible
        {
            get => mVisible;
            set => mVisible = value;
        }

        /// <summary>
        /// 実際に表示されるか
        /// </summary>
        public bool ActuallyVisible => mVisible && mBack.Type != CanvasMatType.RollFeederL && mBack.Type != CanvasMatType.RollFeederP;

        /// <summary>
        /// Draws the marks at the owner's mark areas, which are in figure canvas coordinates; the
        /// figure canvas and the align mark canvas must both be laid out.
        /// </summary>
        public void Draw()
        {
            Clear();
            if (!ActuallyVisible || mCanvas == null)
            {
                return;
            }
            var view = mBack.Owner.CanvasView.GetContainer<UIElement>();
            var origin = view.TranslatePoint(new Point(), mCanvas.Container);
            var mark = UnitConverter.MMToSC(AlignMarkInfo.MARK_SIZE);
            foreach (var area in mBack.Owner.AlignMarkAreas)
            {
                Add(new Rectangle { Width = area.Width, Height = area.Height, Fill = Brushes.White }, origin.X + area.Left, origin.Y + area.Top);
                Add(new Rectangle { Width = mark, Height = mark, Fill = Brushes.Black },
                    origin.X + area.Left + (area.Width - mark) / 2, origin.Y + area.Top + (area.Height - mark) / 2);
            }
        }

        private void Add(Shape shape, double x, double y)
        {
            shape.IsHitTestVisible = false;
            mShapes.Add(shape);
            mCanvas.AddShape(shape, x, y);
        }

        /// <summary>
        /// マークを消します。
        /// </summary>
        public void Clear()
        {
            foreach (var shape in mShapes)
            {
                mCanvas?.RemoveShape(shape);
            }
            mShapes.Clear();
        }
    }
}
