/*
 * An ellipse shape that keeps its bounding box in x, y, width and height and mirrors it into a
 * native bezier path. Each setter rebuilds the path through UpdateShape, and SetData assigns all
 * four values and rebuilds it once.
 */
using ScanCanvas.Structures;
using ScanCanvas.SCUIElements;
using AppKit;
using CoreGraphics;

namespace ScanCanvas.SCUIElements
{
    public class Ellipse : Shape
    {
		double width;
		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
				UpdateShape();
			}
		}

		double height;
		public double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
				UpdateShape();
			}
		}

		double x;
		public double X 
        {
			get
			{
				return x;
			}
			set
			{
				x = value;
                UpdateShape();
			}
        }

		double y;
		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
                UpdateShape();
			}
		}

		/// <summary>
		/// The center comes from the box, so x=10 and width=8 give 14. Setting center (20,20) on an
		/// 8 by 8 box moves x and y to 16 and keeps the size.
		/// </summary>
		public DoublePoint CenterPoint
        {
			get
			{
				return new DoublePoint(width/2 + x, height/2 + y);
			}
			set
			{
				x = value.X - width/2;
				y = value.Y - height/2;
				UpdateShape();
			}
        }

		public Ellipse()
		{
		}

        public Ellipse(double x, double y, double width, double height)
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

		void UpdateShape()
		{
            // The existing path is cleared and reused. Without RemoveAllPoints, the old oval would
            // stay in the path next to the new one.
            if (mShape == null) 
            {
                mShape = new NSBezierPath ();
            } 
            else 
            {
                mShape.RemoveAllPoints ();
            }
			mShape.AppendPathWithOvalInRect(new CGRect(X, Y, Width, Height));
            UpdateStrokingPath();
		}
    }
}
