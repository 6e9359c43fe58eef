/*
 * Small square handle at the selection centre that drags the whole object. The constructor sets
 * rectangle data first so that the Center setter's cast to RectangleGeometry holds.
 */
using ScanCanvas.Vm;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public class UISelectionMovePoint : UISelectionMoveArea, IUISelectionMovePoint
    {
        /// <summary>
        /// Keeps the square at 2×2 and centres it using integer division, size/2 = 1. For example,
        /// a centre of (10, 10) gives a Rect at (9, 9) with size 2×2.
        /// </summary>
        public DoublePoint Center
        {
            set
            {
                int size = 2;
                ((System.Windows.Media.RectangleGeometry)this.pathVM.Data).Rect = 
                    new System.Windows.Rect(value.X - size/2, value.Y - size/2, size, size);
            }
        }

        public UISelectionMovePoint(IScanCanvasObject scobject) : base(scobject)
        {
            this.pathVM.Stroke = 0xff0000ff;
            this.pathVM.StrokeThickness = 2.0;
            this.pathVM.StrokeThicknessExpand = 10.0;
            this.pathVM.Fill = 0x80ffffff;
            this.pathVM.Transparency = false;
            this.pathVM.SetRectangleData(0, 0, 2, 2);
            this.pathVM.SnapsToDevicePixels = true;
            PathBinding.Bind(this.Path, this.pathVM);
        }
    }
}
