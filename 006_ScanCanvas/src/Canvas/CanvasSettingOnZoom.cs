using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	/// <summary>
	/// キャンバスに関する設定を保持する
	/// </summary>
	public class CanvasSettingOnZoom : System.IDisposable
	{
		private ICanvasManager manager = null;

		/// <summary>
		/// Offset of the canvas back is removed here and added back in ScrollSize, so center is
		/// kept relative to the back, not the screen.
		/// </summary>
		private DoublePoint center = DoublePoint.Empty();
		private double scale = 1d;

		/// <summary>
		/// スクロールするサイズ
		/// </summary>
		public DoubleSize ScrollSize
		{
			// Each read adds DistanceFromOrigin to the stored center again, so the result depends
			// on how many times this getter has been read.
			get
			{
				double cx = manager.ScrollView.PhysicalWorkAreaWidth / 2d;
				double cy = manager.ScrollView.PhysicalWorkAreaHeight / 2d;

				var d = manager.CanvasBack.DistanceFromOrigin;
				center.X += d.X;
				center.Y += d.Y;

				var p = Global.NativeOperator.CanvasToScreen(manager.Owner, center.X, center.Y);

				// The scroll offset puts the stored canvas point in the middle of the work area,
				// e.g. point at screen x 900 with a 1200 px wide area scrolls to 300.
				return new DoubleSize(p.X - cx, p.Y - cy);
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="canvasManager">CanvasManager</param>
		public CanvasSettingOnZoom(ICanvasManager canvasManager)
		{
			this.manager = canvasManager;

			// Saved so Dispose can restore the zoom level that was in effect when this object was
			// made.
			scale = canvasManager.Scale;

			// 現在画面中央が指す点のキャンバス上の位置
			double wx = this.manager.ScrollView.Position.X;
			double wy = this.manager.ScrollView.Position.Y;
			double cw = this.manager.ScrollView.PhysicalWorkAreaWidth;
			double ch = this.manager.ScrollView.PhysicalWorkAreaHeight;
			double cx = wx + cw / 2d;
			double cy = wy + ch / 2d;

			center = Global.NativeOperator.ScreenToCanvas(this.manager.Owner, cx, cy);

			var bd = this.manager.CanvasBack.DistanceFromOrigin;
			center.X -= bd.X;
			center.Y -= bd.Y;

			// When virtual and physical sizes match there is no scrolling on that axis, so the
			// centre falls back to the middle of the canvas view.
			bool isWidthOver  = System.Math.Abs(this.manager.ScrollView.VirtualWidth - this.manager.ScrollView.PhysicalWidth) > 0.001;
			bool isHeightOver = System.Math.Abs(this.manager.ScrollView.VirtualHeight - this.manager.ScrollView.PhysicalHeight) > 0.001;
			if (!isWidthOver)
				center.X = manager.CanvasView.Width / 2d;
			if (!isHeightOver)
				center.Y = manager.CanvasView.Height / 2d;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="canvasManager">CanvasManager</param>
		public CanvasSettingOnZoom(ICanvasManager canvasManager, double x, double y)
		{
			this.manager = canvasManager;

			// Centres on a given screen point (e.g. the mouse position) instead of the work area
			// middle; the scale is not saved, so Dispose restores scale 1.
			center = Global.NativeOperator.ScreenToCanvas(this.manager.Owner, x, y);

			var bd = this.manager.CanvasBack.DistanceFromOrigin;
			center.X -= bd.X;
			center.Y -= bd.Y;
		}

		/// <summary>
		/// スクロールサイズを更新する
		/// </summary>
		public void Update()
		{
			var ss = ScrollSize;
			// Must run after the scale has changed so the saved canvas point is mapped with the
			// new zoom.
			manager.ScrollView.ScrollXY(ss.W, ss.H);
		}

		/// <summary>
		/// 元に戻す
		/// </summary>
		public void Dispose()
		{
			manager.Scale = scale;
			Update();
		}
	}
}
