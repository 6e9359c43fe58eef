/*
 * Draws overlays on top of the canvas back view: alignment mark areas with their image, and the
 * dashed cut line. The constructor links itself to the back view through back.AlignMark. DrawRect
 * reads every value from backView.CanvasBack. It recalculates the areas first and then draws both
 * overlays, so each redraw uses current geometry.
 */
using AppKit;
using CoreGraphics;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	public class SCLAlignMarkView : SCLFlippedView
	{
		public SCLBackView backView;

		public NSImage AlignMarkImage; 

		internal CanvasBack CanvasBack
		{
			get{ return backView.CanvasBack; }
		}

		public SCLAlignMarkView (SCLBackView back)
		{
			backView = back;
			back.AlignMark = this;
		}

		/// <summary>
		/// Each mark area is first filled white after being moved by DistanceFromOrigin. The whole
		/// image is then drawn into each image area as given, without that shift.
		/// </summary>
		private void DrawAlignMark()
		{
			if ( CanvasBack.AlignMarkActuallyVisible == false ){
				return;
			}
			if (AlignMarkImage == null)
			{
				return;
			}

			//位置決めマーク
			foreach (var v in CanvasBack.Owner.AlignMarkAreas)
			{
				NSColor.White.SetFill();
				NSBezierPath.FromRect(v.Move(CanvasBack.DistanceFromOrigin).ToCGRect()).Fill();
			}

			foreach (var v in CanvasBack.Owner.AlignMarkImageAreas)
			{
				AlignMarkImage.DrawInRect(v.ToCGRect(), new CGRect(CGPoint.Empty, AlignMarkImage.Size), NSCompositingOperation.SourceOver, 1f);
			}

		}
			
		/**
		 * 断ち切り位置表示ラインを表示
		 * 断ち切り位置がわからない場合（端の情報がないマット）は表示しない
		 */
		private void DrawCutArea()
		{
			if (!CanvasBack.CutAreaVisible)
			{
				return;
			}

			// ロールマットは断ち切りの概念が無いため
			if (CanvasBack.Type == CanvasMatType.Roll)
			{
				return;
			}

			var origin = ViewSize.GetOrigin(CanvasBack.Owner);

			var path = new PathGeometry(new PathSegmentCollection[] {CanvasBack.WorkAreaGeometry});
			path.Transform = new MatrixTransform(Matrix.Translate(origin.X, origin.Y));

			// 背景
			backView.DrawGeometry(0xFFFFFFFF, path, .8f, CanvasBackLineType.WorkAreaDashed);
			// 点線
			backView.DrawGeometry(0xFFFF0000, path, .8f, CanvasBackLineType.WorkArea);
		}

		public override void DrawRect (CoreGraphics.CGRect dirtyRect)
		{
			if (CanvasBack == null) {
				return;
			}

			CanvasBack.CalcArea ();
			DrawAlignMark ();
			DrawCutArea ();

		}

	}
}
