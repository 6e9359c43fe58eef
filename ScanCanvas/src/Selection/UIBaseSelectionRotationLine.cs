/*
 * Abstract connector between the rotation handle and the top-centre resize point. The frame's
 * Update passes both ends through SetPoint, and subclasses draw the line and track its visibility.
 */
using System;
using ScanCanvas.Canvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    public abstract class UIBaseSelectionRotationLine : IUISelectionRotationLine, INativeShapeOwner
    {
        protected const long BorderColor = 0xFF0000FF;

        protected const int BorderWidth = 2;

        public abstract bool IsVisible { get; set; }
        public abstract void SetPoint(DoublePoint point1, DoublePoint point2);
        public abstract Object NativeShape { get;  }
    }
}
