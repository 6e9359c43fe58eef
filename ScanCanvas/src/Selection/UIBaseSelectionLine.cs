/*
 * Abstract outline of the selection frame. Subclasses provide visibility, the native shape and a
 * setter for the path that the frame's Update assigns. It is drawn with the colour and width
 * constants below.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Geometry;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionLine : IUISelectionLine, INativeShapeOwner
    {
        protected const long BorderColor = 0xFF0000FFu;
        protected const int BorderWidth = 1;

        public abstract bool IsVisible { get; set; }
        public abstract PathGeometry Data { set; }
        public abstract Object NativeShape { get;  }
    }
}
