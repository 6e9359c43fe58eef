/*
 * Sets an absolute zoom on an NSView, reading it back as the width of a unit square in window
 * coordinates.
 */
using ScanCanvas.SCUIElements;
using AppKit;
using CoreGraphics;


namespace ScanCanvas.Canvas
{
	public class ScalableView
	{
		private static CGSize unitSize = new CGSize(1, 1);

		private NSView mView;

		public double Scale
		{
			get
			{
				return mView.ConvertSizeToView(unitSize, null).Width;
			}
			set
			{
				SetScale(value);
			}
		}

		public ScalableView(NSView view)
		{
			mView = view;
		}

		/// <summary>
		/// Converting a unit size from window coordinates gives the inverse of the current scale.
		/// Scaling by it returns the view to 1:1; for example, a current scale of 2 gives 0.5.
		/// </summary>
		private void ResetScaling()
		{
			mView.ScaleUnitSquareToSize(mView.ConvertSizeFromView(unitSize, null));
		}

		/// <summary>
		/// Resets to 1:1 first so the new scale replaces the old one instead of multiplying it.
		/// </summary>
		private void SetScale(double scale)
		{
			var scaleSize = new CGSize(scale, scale);
			ResetScaling();
			mView.ScaleUnitSquareToSize(scaleSize);
			mView.SetNeedsDisplayInRect(mView.VisibleRect());
		}
	}
}
