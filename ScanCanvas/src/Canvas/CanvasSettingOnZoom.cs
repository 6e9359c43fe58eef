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
			// Each read adds DistanceFromOrigin to a copy of the stored center, so the stored
			// center stays relative to the back.
			get
			{
				double cx = manager.ScrollView.PhysicalWorkAreaWidth / 2d;
				double cy = manager.ScrollView.PhysicalWorkAreaHeight / 2d;

				var d = manager.CanvasBack.DistanceFromOrigin;
				double px = center.X + d.X;
				double py = center.Y + d.Y;

				var p = Global.NativeOperator.CanvasToScreen(manager.Owner, px, py);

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
			// middle; the scale is saved so Dispose can restore it.
			scale = canvasManager.Scale;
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
