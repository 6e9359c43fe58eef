/*
 * Holds one straight segment's endpoints and rebuilds the inherited NSBezierPath as a move to the
 * first point and a line to the second whenever SetData is called, then refreshes the stroking
 * path.
 */
using AppKit;
using CoreGraphics;
using Foundation;

namespace ScanCanvas.SCUIElements
{
    public class Line : Shape
    {
        public Line()
        {
        }

        public Line(double x1, double y1, double x2, double y2)
        {
            SetData(x1, y1, x2, y2);
        }
        
        /// <summary>
        /// Endpoints in the path's own coordinates; they change only through SetData, which also
        /// rebuilds the path.
        /// </summary>
        double x1;
        double y1;
        double x2;
        double y2;
        
        public void SetData(double x1, double y1, double x2, double y2)
        {
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            UpdateShape();
        }
        
        void UpdateShape()
        {
            // Creates the path on first use and afterwards clears and reuses it, so it never holds
            // more than one segment.
            if(mShape == null)
                mShape = new NSBezierPath();
            else
                mShape.RemoveAllPoints();
            
            mShape.MoveTo(new  CGPoint(x1, y1));
            mShape.LineTo(new  CGPoint(x2, y2));
                          
            UpdateStrokingPath();
        }
    }
}
