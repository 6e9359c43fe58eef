/*
 * Turns the selection's outline into a wide stroke of 8.0 that can be grabbed to move the object.
 * Binding happens last, after every view-model property has been set.
 */
using ScanCanvas.Vm;
using ScanCanvas.Geometry;

namespace ScanCanvas.Selection
{
    public class UISelectionMoveBorder : UISelectionMoveArea, IUISelectionMoveBorder
    {
        public UISelectionMoveBorder(IScanCanvasObject scobject) : base(scobject)
        {
            this.pathVM.Stroke = 0x00ffffff;
            this.pathVM.StrokeThickness = 8.0;
            this.pathVM.Transparency = true;
            this.pathVM.SnapsToDevicePixels = true;
            PathBinding.Bind(this.Path, this.pathVM);
        }
        /// <summary>
        /// Write-only: each assignment converts the geometry to a native PathGeometry and replaces
        /// the old data.
        /// </summary>
        public PathGeometry Data
        {
            set => this.pathVM.Data = Util.ToNativePathGeometry(value);
        }
    }
}
