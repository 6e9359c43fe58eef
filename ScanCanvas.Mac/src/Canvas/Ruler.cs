/*
 * Draws a ruler for a canvas scroll view in inches, millimetres, pixels or ScanCanvas units.
 * ChangeUnit registers the chosen unit with NSRulerView, with a step size scaled by the canvas
 * zoom, and sets the origin offset. It also stores mOnePixel, which the custom drawing uses. In
 * the original style, DrawHashMarksAndLabels paints the background and then draws ticks and labels
 * from the origin outward in both directions through drawHashMarkAndLabel. Otherwise it draws the
 * base NSRulerView marks. The Scale setter changes the label step and marks the ruler for
 * redrawing.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	public class Ruler : NSRulerView
	{
			
		public const string Pixels = "Pixels";
		public const string PixelAb = "px";
		public const float PixelCF = 1.0f;
		public const float PixelStepUp = 10;

		public const string ScanCanvasUnits = "ScanCanvasUnits";
		public const string ScanCanvasUnitAb = "sc";
		/// <summary>
		/// One unit is a thousandth of a point, which is why its step-up is 10000.
		/// </summary>
		public const float ScanCanvasUnitCF = 1f/1000;
		public const float ScanCanvasUnitStepUp = 1000f*10;

		public const string Inches = "Inches";
		public const string InchAb = "in";
		public const float InchCF = 72;
		public const float InchStepUp = 2;

		public const string Millimeters = "Millimeters";
		public const string MillimeterAb = "mm";
		public const float MillimeterCF = 2.835f; // 1mm -> 2.835Pixel;
		public const float MillimeterStepUp = 2;

		public const long RULER_BACK_COLOR = 0xFF7C8DC4;
		public const long RULER_BOUND_LINE_COLOR = 0xFF6471A3;
		public const long RULER_SCALE_MARK_COLOR = 0xFFD3DBF0;
		public const int RULER_HEIGHT = 15;
		public const int RULER_BOUND_LINE_HEIGHT = 1;
		public const int RULER_ALL_HEIGHT = 16;
		/// <summary>
		/// The ruler band and its boundary line together, 15 + 1 = 16, used as RuleThickness.
		/// </summary>
		public const int RULER_MARGIN = RULER_HEIGHT + RULER_BOUND_LINE_HEIGHT;
		public const int RULER_SCALE_HEIGHT = 14;
		public const int RULER_SCALE_HALF_HEIGHT = 6;
		public const int RULER_SCALE_QUARTER_HEIGHT = 3;
		public const int RULER_SCALE_HALF_SPACE_MM = 5;
		public const double RULER_SCALE_QUARTER_SPACE_INCH = 0.125;
		public const int RULER_MARK_COUNT = 8;
		public const int RULER_HALF_MARK_COUNT = 4;
		public const int RULER_MARK_COUNT_MM = 2;
		public const int RULER_HALF_MARK_COUNT_MM = 1;
		public const long RULER_FONT_COLOR = 0xffffffff;
		public const int RULER_FONT_SIZE = 9;
		public const int RULER_SCALE_TEXT_MARGIN = 3;

		private ICanvasManager mCanvasManager;
		private ICanvasBack mCanvasBack;
		private NSColor mBackColor;
		private NSColor mLineColor;
		private NSColor mScaleMarkColor;
		private NSColor mLabelColor;
		private UnitConverter.Unit mUnit;

		/// <summary>
		/// 作場で使用しているオリジナルのルーラスタイルならtrue
		/// 新規作成したマットに表示するルーラスタイルでfalse
		/// </summary>
		private bool mOriginalStyle;
		/// <summary>
		/// Used both as a multiplier on the tick spacing and as the amount each label adds to the
		/// previous one.
		/// </summary>
		private int mScale;
		public int Scale
		{
			set
			{
				mScale = value;
				InvalidateHashMarks();
			} 
			get { return mScale;}
		}
		private double mOnePixel;

		public Ruler(CanvasBack canvas, bool isOriginal = false)
		{
			mCanvasManager = canvas.Owner;
			mCanvasBack = canvas;
			mOriginalStyle = isOriginal;
			mUnit = UnitConverter.Unit.Inches;
			mScale = 1;

			mBackColor = RULER_BACK_COLOR.ToNSColor();
			mLineColor = RULER_BOUND_LINE_COLOR.ToNSColor();
			mScaleMarkColor = RULER_SCALE_MARK_COLOR.ToNSColor();
			mLabelColor = RULER_FONT_COLOR.ToNSColor();

			this.Init();
		}

		public void Init()
		{
			WantsLayer = true;
			ReservedThicknessForMarkers = 0;
			ReservedThicknessForAccessoryView = 0;
			RuleThickness = RULER_MARGIN;
		}

		/// <summary>
		/// Returns without changing anything if the canvas has no owner. Any unit other than
		/// millimetres, pixels or ScanCanvas units uses the inch settings. The points per unit
		/// equal the factor times the zoom times 1.53755; for inches at 100% zoom this is 72 × 1 ×
		/// 1.53755 ≈ 110.7. That value is kept in mOnePixel for custom drawing. The step-up list
		/// has one entry and the step-down list halves the spacing.
		/// </summary>
		public void ChangeUnit(UnitConverter.Unit unit, DoublePoint origin)
		{
			if (mCanvasManager == null)
			{
				return;
			}

			mUnit = unit;

			string mark = Inches;
			string abbreviation = InchAb;
			float calculationFactor = InchCF;
			float stepUpRulerBy = InchStepUp;
			switch (unit)
			{
				case UnitConverter.Unit.Millimeters :
					mark = Millimeters;
					abbreviation = MillimeterAb;
					calculationFactor = MillimeterCF;
					stepUpRulerBy = MillimeterStepUp;
					break;
				case UnitConverter.Unit.Pixels :
					mark = Pixels;
					abbreviation = PixelAb;
					calculationFactor = PixelCF;
					stepUpRulerBy = PixelStepUp;
					break;
				case UnitConverter.Unit.ScanCanvasUnits :
					mark = ScanCanvasUnits;
					abbreviation = ScanCanvasUnitAb;
					calculationFactor = ScanCanvasUnitCF;
					stepUpRulerBy = ScanCanvasUnitStepUp;
					break;
			}

			var iar = new NSNumber[]{NSNumber.FromDouble(stepUpRulerBy)};
			var ipc = new NSNumber[]{NSNumber.FromDouble( .5 )};

			double scale = ((IPanelWrapper)mCanvasBack).Scale;
			double zoomScale = ((IPanelWrapper)mCanvasBack).Owner.ScalePercent / 100.0;
			mOnePixel = calculationFactor * zoomScale * 1.53755f;
			RegisterUnit(mark, abbreviation, (nfloat)(float)mOnePixel, iar, ipc);

			MeasurementUnits = mark;

			var visibleRect = mCanvasBack.CurrentSizeInfo;

			// The origin is scaled by the panel scale; a horizontal ruler uses the X part and a
			// vertical ruler the Y part.
			double originvX = origin.X * scale;
			double originvY = origin.Y * scale;

			OriginOffset = (nfloat)((Orientation == NSRulerOrientation.Horizontal) ? (float)originvX : (float)originvY);
		}

		/// <summary>
		/// In the original style, the tick spacing for inches is an eighth of an inch times Scale,
		/// with a full labelled tick every 8 ticks and a half tick every 4. For millimetres it is 5
		/// mm, with a label every second tick and half-height ticks between.
		/// </summary>
		public override void DrawHashMarksAndLabels(CoreGraphics.CGRect rect)
		{
			if (!mOriginalStyle)
			{
				base.DrawHashMarksAndLabels(rect);
				return;
			}

			//背景色
			drawBackground(rect);

			double delta = mOnePixel * RULER_SCALE_QUARTER_SPACE_INCH * mScale;
			int div1 = RULER_MARK_COUNT;
			int div2 = RULER_HALF_MARK_COUNT;

			double h3 = RULER_SCALE_QUARTER_HEIGHT;
			if (mUnit == UnitConverter.Unit.Millimeters)
			{
				delta = mOnePixel * RULER_SCALE_HALF_SPACE_MM * mScale;
				div1 = RULER_MARK_COUNT_MM;
				div2 = RULER_HALF_MARK_COUNT_MM;
				h3 = RULER_SCALE_HALF_HEIGHT;
			}

			//ラベルの高さ
			nfloat labelHeight = 0;

			//原点位置（つまり左端）
			nfloat gap = OriginOffset - ScrollView.DocumentVisibleRect.X;

			// On macOS 10.13 and earlier the horizontal origin is pushed further by the rule
			// thickness. The vertical branch below recomputes gap, so this adjustment never
			// reaches vertical rulers.
			var systemVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersion;
			if (systemVersion.Major == 10 && systemVersion.Minor <= 13)
			{
				gap = gap + RuleThickness;
			}

			// Rotates the current context 90 degrees, shifted by the height of a sample "0", for
			// vertical text. That height is passed on as labelHeight.
			if (Orientation == NSRulerOrientation.Vertical)
			{
				gap = OriginOffset - ScrollView.DocumentVisibleRect.Y;

				var str = new NSMutableAttributedString("0");
				str.AddAttribute(NSStringAttributeKey.Font, NSFont.UserFontOfSize(RULER_FONT_SIZE), new NSRange(0, str.Length));
				CGRect box = str.BoundingRectWithSize(new CGSize(ScanCanvasUnitStepUp, ScanCanvasUnitStepUp), NSStringDrawingOptions.UsesFontLeading);
				var t1 = new NSAffineTransform();
				t1.Translate(box.Height, 0);
				t1.RotateByDegrees(90);
				t1.Concat();

				labelHeight = box.Height;
			}

			//目盛りが描けなかったら何もしない
			if (delta.Equals(0.0d))
			{
				return;
			}

			//原点から小さい目盛りを追加していく
			drawHashMarkAndLabel(gap, rect, delta, div1, div2, RULER_SCALE_HEIGHT, RULER_SCALE_HALF_HEIGHT, h3, labelHeight);

			//原点から小さい目盛りを追加していく
			drawHashMarkAndLabel(gap, rect, -delta, div1, div2, RULER_SCALE_HEIGHT, RULER_SCALE_HALF_HEIGHT, h3, labelHeight);

			// Paints a square of side rect.Height at the corner over whatever the tick loops drew
			// there.
			if (Orientation == NSRulerOrientation.Horizontal)
			{
				//左上だけ90度分塗らないとだめだった
				mBackColor.SetFill();
				NSBezierPath.FillRect(new CGRect(0, 0, rect.Height, rect.Height));
			}
		}

		/// <summary>
		/// org is the screen position of the origin, and the parameter named gap receives
		/// labelHeight. Tick i is full height with a label when i % div1 is 0, half height when i %
		/// div2 is 0, and h3 tall otherwise. With div1 = 8 and div2 = 4, ticks 0 and 8 are labelled
		/// and tick 4 is half height. The loop stops when the position goes below 0 for a negative
		/// delta, or past the rect width or height for a positive one.
		/// </summary>
		private void drawHashMarkAndLabel(nfloat org, CGRect rect, double delta, int div1, int div2, double h1, double h2, double h3, nfloat gap)
		{
			nfloat zero = gap - RuleThickness + 1;
			// Horizontal ticks run back from RuleThickness by h. Vertical ticks start at zero and
			// extend by h.
			nfloat start = Orientation == NSRulerOrientation.Horizontal ? RuleThickness : zero;
			int i = 0; nfloat txt = 0; double length = 0d;
			while (true)
			{
				bool isDrawText = false;
				nfloat h = (nfloat)h3;

				//補助線の間隔で一本小さい目盛りを増す
				if (i % div1 == 0)
				{
					h = (nfloat)h1;
					isDrawText = true;
				}
				else if (i % div2 == 0)
				{
					h = (nfloat)h2;
				}

				//目盛り追加
				mScaleMarkColor.Set();

				NSBezierPath.StrokeLine(new CGPoint(org + length, start), new CGPoint(org + length, Orientation == NSRulerOrientation.Horizontal ? RuleThickness - h : (h + zero)));

				//目盛りに数字
				if (isDrawText)
				{
					// Labels start at 0 and grow by Scale at each labelled tick. The negative pass
					// also counts up, so labels on both sides of the origin are non-negative.
					var str = new NSMutableAttributedString(txt.ToString());
					str.AddAttribute(NSStringAttributeKey.Font, NSFont.UserFontOfSize(RULER_FONT_SIZE), new NSRange(0, str.Length));
					str.AddAttribute(NSStringAttributeKey.ForegroundColor, mLabelColor, new NSRange(0, str.Length));

					CGRect box = str.BoundingRectWithSize(new CGSize(ScanCanvasUnitStepUp, ScanCanvasUnitStepUp), NSStringDrawingOptions.UsesFontLeading);

					if (Orientation == NSRulerOrientation.Horizontal)
					{
						str.DrawAtPoint(new CGPoint(org + length + RULER_SCALE_TEXT_MARGIN, 0));
					}
					else
					{
						// Rotates 180 degrees, draws at negated coordinates, then concatenates the
						// same transform again. Two half turns make a full turn, so later drawing
						// uses the earlier orientation.
						var t1 = new NSAffineTransform();
						t1.RotateByDegrees(180);
						t1.Concat();

						var rectY = org + length - RULER_SCALE_TEXT_MARGIN * str.Length;
						str.DrawAtPoint(new CGPoint(-rectY, -box.Height));

						t1.Concat();
					}
					txt += Scale;

				}
				//小さい目盛りに足す
				i++;
				length += delta;

				//負の方向を描いてる
				if (delta < 0)
				{
					if (org + length < 0)
					{
						break;
					}
					continue;
				}

				//正の方向を描いてる
				if (Orientation == NSRulerOrientation.Horizontal && org + length > rect.Width)
				{
					break;
				}
				if (Orientation == NSRulerOrientation.Vertical && org + length > rect.Height)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Fills the ruler except for a 1-point strip, then fills that strip with the line colour.
		/// The strip is on the right for vertical rulers and at the largest y for horizontal ones.
		/// </summary>
		private void drawBackground(CGRect rect)
		{
			bool vert = Orientation == NSRulerOrientation.Vertical;

			mBackColor.SetFill();
			NSBezierPath.FillRect(new CGRect(
				rect.X, 
				rect.Y, 
				vert ? rect.Width - 1 : rect.Width, 
				vert ? rect.Height : rect.Height - 1
			));

			if (mLineColor != null)
				mLineColor.SetFill();

			//外線
			NSBezierPath.FillRect(new CGRect(
				vert ? rect.X + rect.Width - 1 : rect.X, 
				vert ? rect.Y : rect.Y + rect.Height - 1, 
				vert ? 1 : rect.Width, 
				vert ? rect.Height : 1
			));
		}
	}
}
