/*
 * Holds the options for splitting a drawing into tiles and computes the tile grid. It gives one
 * tile's usable size (the mat size minus stroke and optional weeding margins), each tile's
 * rectangle, grey area and overlap strips, and the number of columns and rows needed. Only visible
 * objects that are neither images nor guide lines count towards coverage. For the roll feeder mat
 * the height grows with the drawing, and CheckSetting accepts only one row of at most six columns.
 */
using FCM.Core;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System;
using System.Linq;

namespace ScanCanvas.Tiling
{
	/// <summary>
	/// Tileの設定
	/// </summary>
	public class TileSetting
	{
        private const double rollFeederSizeMaxValue = 182880;
        public const double OFFSET = 500;
		private static int StrokeThickness => Pen.CreateByDefaultSetting().StrokeThickness;
        public double Overlap { get; set; } = 0;
		public bool AddWeedingBox { get; set; } = false;
		public static double MaxTilingWidth => CanvasSizeInfo.GetRollFeederPInfo(rollFeederSizeMaxValue).SizeSC.W * 6;
		public static double MaxTilingHeight => CanvasSizeInfo.GetRollFeederPInfo(rollFeederSizeMaxValue).SizeSC.H;
		public string FileName { get; set; } = "";
		public CanvasMatType TilingSize { get; set; } = CanvasMatType.Inch12P;
		public double WeedingSpacing { get; set; } = 300;

		public CanvasMatType TypeForFCM => CanvasSizeInfo.GetMatTypeForFCM(TilingSize);

		/// <summary>
		/// Returns the larger of a 24-inch mat's height and the drawing's height plus two strokes
		/// converted to canvas area. When enabled, two weeding margins are added after that
		/// conversion.
		/// </summary>
		public double GetRollFeederHeight(Rect bounds)
		{
            double h0 = CanvasSizeInfo.Inch24P.AllSizeSC.H;
            double h1 = CanvasSizeInfo.ConvertRollFeederCutAreaToCanvasArea(bounds.Height + StrokeThickness * 2);
			if (AddWeedingBox)
			{
				h1 += WeedingSpacing * 2;
			}
            return System.Math.Max(h0, h1);
		}

		/// <summary>
		/// タイリングエリアサイズ
		/// </summary>
		/// <param name="matType">マットタイプ</param>
		/// <param name="rfSize">拡大後のロールフィーダーサイズ</param>
		/// <returns>サイズ(インチ)</returns>
		public DoubleSize GetTilingSize(CanvasMatType matType, double rfSize)
		{
			var size = CanvasSizeInfo.GetInfo(matType, new DoubleSize(rfSize, rfSize)).SizeSC;
			// Height is rounded up before the stroke and weeding margins are taken off both
			// dimensions.
			size.H = System.Math.Ceiling(size.H);

			size.W -= StrokeThickness * 2;
			size.H -= StrokeThickness * 2;
			if (AddWeedingBox)
			{
				size.W -= WeedingSpacing * 2;
				size.H -= WeedingSpacing * 2;
			}
			return size;
		}

		public bool CheckSetting(IManager manager)
		{
			if (TilingSize != CanvasMatType.RollFeederP)
			{
				return true;
			}
			var result = GetTilingCount(manager);
            return result.Item1 <= 6 && result.Item2 == 1;
		}

		public Tuple<int, int, Rect> GetTilingCount(IManager manager)
		{
			var boundsForFcm = GetBoundsForFcm(manager);
			var rfHeight = GetRollFeederHeight(boundsForFcm);


			// テンプレートが載る最小Row/Columnを探す
			int column = 0;
			// Adds tiles until the far edge covers the drawing, each extra tile adding its size
			// minus Overlap: width 1000 and overlap 100 reach 1000, 1900, 2800. Columns are sized
			// with rfSize 0 and rows with the roll feeder height.
			while (GetTilingAreaRight(column) < boundsForFcm.Width)
			{
				column++;
			}
			int row = 0;
			while (GetTilingAreaBottom(row, rfHeight) < boundsForFcm.Height)
			{
				row++;
			}
			return Tuple.Create(column + 1, row + 1, boundsForFcm);
		}

		private double GetTilingAreaRight(int column)
		{
			var size = GetTilingSize(TilingSize, 0);
			return column * (size.W - Overlap) + size.W;
		}

		private double GetTilingAreaBottom(int row, double height)
		{
			var size = GetTilingSize(TilingSize, height);
			return row * (size.H - Overlap) + size.H;
		}

		public Rect GetTilingArea(int column, int row, double rfSize)
		{
			var size = GetTilingSize(TilingSize, rfSize);
			var left = column * (size.W - Overlap);
			var top = row * (size.H - Overlap);
			return new Rect(left, top, size.W, size.H);
		}

		/// <summary>
		/// Shrinks the tile by Overlap on every side, then pushes the grid's outer edges out by
		/// Overlap plus OFFSET.
		/// </summary>
		public Rect GetGreyArea(int column, int row, double rfSize, int totalCol, int totalRow)
		{
			var r = GetTilingArea(column, row, rfSize);

			r = r.Inflate(-1 * Overlap);
			if (row == 0)
			{
				r.Top -= Overlap + TileSetting.OFFSET;
			}

			if (column == 0)
			{
				r.Left -= Overlap + TileSetting.OFFSET;
			}

			if (row == totalRow - 1)
			{
				r.Bottom += Overlap + TileSetting.OFFSET;
			}

			if (column == totalCol - 1)
			{
				r.Right += Overlap + TileSetting.OFFSET;
			}

			return r;
		}

		/// <summary>
		/// The strip is Overlap high at the top of the given row and extends 500 past each side of
		/// width.
		/// </summary>
		public Rect GetOverlapAreaX(int row, double width)
		{
			var size = GetTilingSize(TilingSize, 0);
			var top = row * (size.H - Overlap);
			return new Rect(-500, top, width + 1000, Overlap);
		}

		public Rect GetOverlapAreaY(int column, double height)
		{
			var size = GetTilingSize(TilingSize, height);
			return new Rect(column * (size.W - Overlap), -500, Overlap, height + 1000);
		}


		public static Rect GetBoundsForFcm(IManager manager)
		{
			return manager.GetAllObjectsOnLayer<IFreeForm>()
				.Where(f => !f.IsImage && !f.IsGuideLine && f.Visible)
				.Select(f => f.Figure.ActualFigures.Bounds)
				.Union();
		}
	}
}
