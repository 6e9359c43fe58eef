/*
 * Describes an axis-aligned rectangle as an NSBezierPath rebuilt from x, y, width and height.
 * Every property setter rebuilds the path, so setting the four properties one by one rebuilds it
 * four times, while SetData assigns all four values and rebuilds once.
 */
using AppKit;
using CoreGraphics;

namespace ScanCanvas.SCUIElements
{
    public class Rectangle : Shape
    {
        double width;
        double height;
        double x;
        double y;
        
        public double Width
        {
            get { return width; }
            set { width = value; UpdateShape(); }
        }
        public double Height
        {
            get { return height; }
            set { height = value; UpdateShape(); }
        }      
        public double X
        {
            get { return x; }
            set { x = value; UpdateShape(); }
        }     
        public double Y
        {
            get { return y; }
            set { y = value; UpdateShape(); }
        }
        
        public Rectangle()
        {
        }
        
        public Rectangle(double x, double y, double width, double height)
        {
            SetData(x, y, width, height);
        }
 
        public void SetData(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            UpdateShape();
        }
        /// <summary>
        /// Creates the path on first use and otherwise clears it before appending the rectangle, so
        /// earlier rectangles never remain in the path; the stroking path is then refreshed to
        /// match.
        /// </summary>
        void UpdateShape()
        {
            if(mShape == null)
                mShape =  new NSBezierPath();
            else
                mShape.RemoveAllPoints ();
            
            mShape.AppendPathWithRect(new CGRect(x, y, width, height));
            
            UpdateStrokingPath();
        }
    }
}
