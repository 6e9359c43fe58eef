/*
 * Draws the control line joining two free-form element points while a point is moved with the
 * mouse. The constructor registers the line in both points' Lines lists and starts it hidden.
 * Update redraws it between the points' window positions at the given scale, and SetSelected swaps
 * its stroke color.
 */
namespace ScanCanvas.Selection
{
	/// <summary>
	/// フリーフォームの制御点をマウスで動かす時の制御線制御クラス
	/// </summary>
	public class UIFreeFormBejierControlLine
	{
		public SCUIElements.Line Path { get; private set; }
		private UIFreeFormElementPoint point1;
		private UIFreeFormElementPoint point2;

		private const int BorderWidth = 1;
		private const long BorderColor = 0xff0000ff;
		private const long SelectedBorderColor = 0xff00ffff;

		public bool IsVisible
		{
			set { this.Path.Visible = value; }
			get { return this.Path.Visible; }
		}

		public UIFreeFormBejierControlLine(SCUIElements.Line path, UIFreeFormElementPoint point1, UIFreeFormElementPoint point2)
		{
			this.point1 = point1;
			this.point2 = point2;
			point1.Lines.Add(this);
			point2.Lines.Add(this);

			this.Path = path;
			this.Path.StrokeColor = BorderColor;
			this.Path.StrokeThickness = BorderWidth;
			this.Path.Visible = false;
		}

		/// <summary>
		/// The line stores no positions itself, so each call redraws it from both points at
		/// canvasScale.
		/// </summary>
		internal void Update(double canvasScale)
		{
			var start = this.point1.GetWindowsPoint (canvasScale);
			var end = this.point2.GetWindowsPoint (canvasScale);
			this.Path.SetData (start.X, start.Y, end.X, end.Y, 0);
		}

		/// <summary>
		/// 引数のポイントを所有しているか
		/// </summary>
		/// <param name="point">Point.</param>
		public bool HasPoint(IUIFreeFormElementPoint point)
		{
			return (this.point1 == point || this.point2 == point);
		}

		public void SetSelected(bool isSelected)
		{
			var color = isSelected ? SelectedBorderColor : BorderColor;
			this.Path.StrokeColor = color;
		}
	}
}
