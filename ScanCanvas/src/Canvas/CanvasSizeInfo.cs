/*
 * Describes mat and canvas sizes in millimetres: a printable area, margins around it, and a header
 * and side margin outside those. Fixed mats are shared static instances. Free, roll feeder, tiling
 * and image-trace sizes are built from a canvas size in SC units. GetInfo selects one or the other
 * by type. GetMatType and GetMatTypeForFCM map paper sizes onto 12- or 24-inch mats, and
 * GetMatSize returns the chosen size in SC units.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
	/// <summary>
	/// キャンバスのサイズ情報
	/// </summary>
	public class CanvasSizeInfo
	{
		/// <summary>
		/// None has all sizes zero. Reading it yields zero widths and heights rather than null.
		/// </summary>
		public readonly static CanvasSizeInfo None = new CanvasSizeInfo(CanvasMatType.None, 0, 0, 0, 0, 0, 0, 0, 0);
		public readonly static CanvasSizeInfo Inch12P = new CanvasSizeInfo(CanvasMatType.Inch12P, HEADER_HEIGHT, LEFT_MARGIN, INCH12_MARGIN_LEFT, INCH12_MARGIN_TOP, INCH12_MARGIN_RIGHT, INCH12_MARGIN_BOTTOM, INCH12_WIDTH, INCH12_HEIGHT);
		/// <summary>
		/// Landscape swaps width and height. Its right and bottom margins are also swapped, giving
		/// right 3 and bottom 5.13.
		/// </summary>
		public readonly static CanvasSizeInfo Inch12L = new CanvasSizeInfo(CanvasMatType.Inch12L, HEADER_HEIGHT, LEFT_MARGIN, INCH12_MARGIN_LEFT, INCH12_MARGIN_TOP, INCH12_MARGIN_BOTTOM, INCH12_MARGIN_RIGHT, INCH12_HEIGHT, INCH12_WIDTH);
		public readonly static CanvasSizeInfo Inch24P = new CanvasSizeInfo(CanvasMatType.Inch24P, HEADER_HEIGHT, LEFT_MARGIN, INCH24_MARGIN_LEFT, INCH24_MARGIN_TOP, INCH24_MARGIN_RIGHT, INCH24_MARGIN_BOTTOM, INCH24_WIDTH, INCH24_HEIGHT);
		public readonly static CanvasSizeInfo Inch24L = new CanvasSizeInfo(CanvasMatType.Inch24L, HEADER_HEIGHT, LEFT_MARGIN, INCH24_MARGIN_LEFT, INCH24_MARGIN_TOP, INCH24_MARGIN_BOTTOM, INCH24_MARGIN_RIGHT, INCH24_HEIGHT, INCH24_WIDTH);
		public readonly static CanvasSizeInfo A4P = new CanvasSizeInfo(CanvasMatType.A4P, HEADER_HEIGHT, LEFT_MARGIN, A4_MARGIN_LEFT, A4_MARGIN_TOP, A4_MARGIN_RIGHT, A4_MARGIN_BOTTOM, A4_WIDTH, A4_HEIGHT);
		/// <summary>
		/// A4L swaps only width and height. The margins keep their portrait order, which is the
		/// same here because all four are 3.
		/// </summary>
		public readonly static CanvasSizeInfo A4L = new CanvasSizeInfo(CanvasMatType.A4L, HEADER_HEIGHT, LEFT_MARGIN, A4_MARGIN_LEFT, A4_MARGIN_TOP, A4_MARGIN_RIGHT, A4_MARGIN_BOTTOM, A4_HEIGHT, A4_WIDTH);
		public readonly static CanvasSizeInfo LetterP = new CanvasSizeInfo(CanvasMatType.LetterP, HEADER_HEIGHT, LEFT_MARGIN, LETTER_MARGIN_LEFT, LETTER_MARGIN_TOP, LETTER_MARGIN_RIGHT, LETTER_MARGIN_BOTTOM, LETTER_WIDTH, LETTER_HEIGHT);
		public readonly static CanvasSizeInfo LetterL = new CanvasSizeInfo(CanvasMatType.LetterL, HEADER_HEIGHT, LEFT_MARGIN, LETTER_MARGIN_LEFT, LETTER_MARGIN_TOP, LETTER_MARGIN_RIGHT, LETTER_MARGIN_BOTTOM, LETTER_HEIGHT, LETTER_WIDTH);
		public readonly static CanvasSizeInfo PostCardP = new CanvasSizeInfo(CanvasMatType.PostCardP, HEADER_HEIGHT, LEFT_MARGIN, POSTCARD_MARGIN_LEFT, POSTCARD_MARGIN_TOP, POSTCARD_MARGIN_RIGHT, POSTCARD_MARGIN_BOTTOM, POSTCARD_WIDTH, POSTCARD_HEIGHT);
		public readonly static CanvasSizeInfo PostCardL = new CanvasSizeInfo(CanvasMatType.PostCardL, HEADER_HEIGHT, LEFT_MARGIN, POSTCARD_MARGIN_LEFT, POSTCARD_MARGIN_TOP, POSTCARD_MARGIN_RIGHT, POSTCARD_MARGIN_BOTTOM, POSTCARD_HEIGHT, POSTCARD_WIDTH);
		public readonly static CanvasSizeInfo A3P = new CanvasSizeInfo(CanvasMatType.A3P, HEADER_HEIGHT, LEFT_MARGIN, A3_MARGIN_LEFT, A3_MARGIN_TOP, A3_MARGIN_RIGHT, A3_MARGIN_BOTTOM, A3_WIDTH, A3_HEIGHT);
		public readonly static CanvasSizeInfo A3L = new CanvasSizeInfo(CanvasMatType.A3L, HEADER_HEIGHT, LEFT_MARGIN, A3_MARGIN_LEFT, A3_MARGIN_TOP, A3_MARGIN_RIGHT, A3_MARGIN_BOTTOM, A3_HEIGHT, A3_WIDTH);
		public readonly static CanvasSizeInfo LedgerP = new CanvasSizeInfo(CanvasMatType.LedgerP, HEADER_HEIGHT, LEFT_MARGIN, LEDGER_MARGIN_LEFT, LEDGER_MARGIN_TOP, LEDGER_MARGIN_RIGHT, LEDGER_MARGIN_BOTTOM, LEDGER_WIDTH, LEDGER_HEIGHT);
		public readonly static CanvasSizeInfo LedgerL = new CanvasSizeInfo(CanvasMatType.LedgerL, HEADER_HEIGHT, LEFT_MARGIN, LEDGER_MARGIN_LEFT, LEDGER_MARGIN_TOP, LEDGER_MARGIN_RIGHT, LEDGER_MARGIN_BOTTOM, LEDGER_HEIGHT, LEDGER_WIDTH);

		/// <summary>
		/// Every millimetre value in this class is in this unit; ToSC converts it to SC units.
		/// </summary>
		public const UnitConverter.Unit UNIT = UnitConverter.Unit.mm;

		/// <summary>
		/// ヘッダ部高さ
		/// </summary>
		private const double HEADER_HEIGHT = 56.088d;
		/// <summary>
		/// 左排紙分マージン
		/// </summary>
		private const double LEFT_MARGIN = 21.168d;

		/// <summary>
		/// ロールフィーダ縦の余白サイズ(左マージン)
		/// </summary>
		private const double ROLL_MARGIN_LEFT = 25d;

		/// <summary>
		/// ロールフィーダ縦の余白サイズ(上マージン)
		/// </summary>
		private const double ROLL_MARGIN_TOP = 10d;

		/// <summary>
		/// ロールフィーダ縦の余白サイズ(右マージン)
		/// </summary>
		private const double ROLL_MARGIN_RIGHT = 28d;

		/// <summary>
		/// ロールフィーダ縦の余白サイズ(下マージン)
		/// </summary>
		private const double ROLL_MARGIN_BOTTOM = 33.5d;

		/// <summary>
		/// ロールフィーダ縦の幅サイズ
		/// </summary>
		private const double ROLL_WIDTH = 251.8d;

		/// <summary>
		/// 12インチマット(縦)の余白情報(左マージン)
		/// </summary>
		private const double INCH12_MARGIN_LEFT = 3d;

		/// <summary>
		/// 12インチマット(縦)の余白情報(上マージン)
		/// </summary>
		private const double INCH12_MARGIN_TOP = 3d;

		/// <summary>
		/// 12インチマット(縦)の余白情報(右マージン)
		/// </summary>
		private const double INCH12_MARGIN_RIGHT = 5.13d;

		/// <summary>
		/// 12インチマット(縦)の余白情報(下マージン)
		/// </summary>
		private const double INCH12_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// 12インチマット(縦)の幅情報
		/// </summary>
		private const double INCH12_WIDTH = 296.67d;

		/// <summary>
		/// 12インチマット(縦)の高さ情報
		/// </summary>
		private const double INCH12_HEIGHT = 298.8d;

		/// <summary>
		/// 24インチマット(縦)の余白情報(左マージン)
		/// </summary>
		private const double INCH24_MARGIN_LEFT = 3d;

		/// <summary>
		/// 24インチマット(縦)の余白情報(上マージン)
		/// </summary>
		private const double INCH24_MARGIN_TOP = 3d;

		/// <summary>
		/// 24インチマット(縦)の余白情報(右マージン)
		/// </summary>
		private const double INCH24_MARGIN_RIGHT = 5.13d;

		/// <summary>
		/// 24インチマット(縦)の余白情報(下マージン)
		/// </summary>
		private const double INCH24_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// 24インチマット(縦)の幅情報
		/// </summary>
		private const double INCH24_WIDTH = 296.67d;

		/// <summary>
		/// 24インチマット(縦)の高さ情報
		/// </summary>
		private const double INCH24_HEIGHT = 603.6d;

		/// <summary>
		/// A4サイズ(縦)の余白情報(左マージン)
		/// </summary>
		private const double A4_MARGIN_LEFT = 3d;

		/// <summary>
		/// A4サイズ(縦)の余白情報(上マージン)
		/// </summary>
		private const double A4_MARGIN_TOP = 3d;

		/// <summary>
		/// A4サイズ(縦)の余白情報(右マージン)
		/// </summary>
		private const double A4_MARGIN_RIGHT = 3d;

		/// <summary>
		/// A4サイズ(縦)の余白情報(下マージン)
		/// </summary>
		private const double A4_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// A4サイズ(縦)の幅情報
		/// </summary>
		private const double A4_WIDTH = 204d;

		/// <summary>
		/// A4サイズ(縦)の高さ情報
		/// </summary>
		private const double A4_HEIGHT = 291d;

		/// <summary>
		/// レターサイズ(縦)の余白情報(左マージン)
		/// </summary>
		private const double LETTER_MARGIN_LEFT = 3d;

		/// <summary>
		/// レターサイズ(縦)の余白情報(上マージン)
		/// </summary>
		private const double LETTER_MARGIN_TOP = 3d;

		/// <summary>
		/// レターサイズ(縦)の余白情報(右マージン)
		/// </summary>
		private const double LETTER_MARGIN_RIGHT = 3d;

		/// <summary>
		/// レターサイズ(縦)の余白情報(下マージン)
		/// </summary>
		private const double LETTER_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// レターサイズ(縦)の幅情報
		/// </summary>
		private const double LETTER_WIDTH = 209.9d;

		/// <summary>
		/// レターサイズ(縦)の高さ情報
		/// </summary>
		private const double LETTER_HEIGHT = 273.4d;

		/// <summary>
		/// ハガキサイズ(縦)の余白情報(左マージン)
		/// </summary>
		private const double POSTCARD_MARGIN_LEFT = 3d;

		/// <summary>
		/// ハガキサイズ(縦)の余白情報(上マージン)
		/// </summary>
		private const double POSTCARD_MARGIN_TOP = 3d;

		/// <summary>
		/// ハガキサイズ(縦)の余白情報(右マージン)
		/// </summary>
		private const double POSTCARD_MARGIN_RIGHT = 3d;

		/// <summary>
		/// ハガキサイズ(縦)の余白情報(下マージン)
		/// </summary>
		private const double POSTCARD_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// ハガキサイズ(縦)の幅情報
		/// </summary>
		private const double POSTCARD_WIDTH = 94d;

		/// <summary>
		/// ハガキサイズ(縦)の高さ情報
		/// </summary>
		private const double POSTCARD_HEIGHT = 142d;

		/// <summary>
		/// A3サイズ(縦)の余白情報(左マージン)
		/// </summary>
		private const double A3_MARGIN_LEFT = 3d;

		/// <summary>
		/// A3サイズ(縦)の余白情報(上マージン)
		/// </summary>
		private const double A3_MARGIN_TOP = 3d;

		/// <summary>
		/// A3サイズ(縦)の余白情報(右マージン)
		/// </summary>
		private const double A3_MARGIN_RIGHT = 3d;

		/// <summary>
		/// A3サイズ(縦)の余白情報(下マージン)
		/// </summary>
		private const double A3_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// A3サイズ(縦)の幅情報
		/// </summary>
		private const double A3_WIDTH = 291d;

		/// <summary>
		/// A3サイズ(縦)の高さ情報
		/// </summary>
		private const double A3_HEIGHT = 414d;

		/// <summary>
		/// レジャーサイズ(縦)の余白情報(左マージン)
		/// </summary>
		private const double LEDGER_MARGIN_LEFT = 3d;

		/// <summary>
		/// レジャーサイズ(縦)の余白情報(上マージン)
		/// </summary>
		private const double LEDGER_MARGIN_TOP = 3d;

		/// <summary>
		/// レジャーサイズ(縦)の余白情報(右マージン)
		/// </summary>
		private const double LEDGER_MARGIN_RIGHT = 3d;

		/// <summary>
		/// レジャーサイズ(縦)の余白情報(下マージン)
		/// </summary>
		private const double LEDGER_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// レジャーサイズ(縦)の幅情報
		/// </summary>
		private const double LEDGER_WIDTH = 273.4d;

		/// <summary>
		/// レジャーサイズ(縦)の高さ情報
		/// </summary>
		private const double LEDGER_HEIGHT = 425.8d;

		/// <summary>
		/// フリー設定の余白情報(左マージン)
		/// </summary>
		private const double FREE_MARGIN_LEFT = 3d;

		/// <summary>
		/// フリー設定の余白情報(上マージン)
		/// </summary>
		private const double FREE_MARGIN_TOP = 3d;

		/// <summary>
		/// フリー設定の余白情報(右マージン)
		/// </summary>
		private const double FREE_MARGIN_RIGHT = 3d;

		/// <summary>
		/// フリー設定の余白情報(下マージン)
		/// </summary>
		private const double FREE_MARGIN_BOTTOM = 3d;

		/// <summary>
		/// ヘッダ部高さ
		/// </summary>
		public double HeaderHeight { get; private set; }

		/// <summary>
		/// 左排紙分マージン
		/// </summary>
		public double LeftMargin { get; private set; }

		/// <summary>
		/// 種類
		/// </summary>
		public CanvasMatType Type { get; private set; }

		/// <summary>
		/// 左の余白サイズ
		/// </summary>
		public double MarginLeft { get; private set; }

		/// <summary>
		/// 上の余白サイズ
		/// </summary>
		public double MarginTop { get; private set; }

		/// <summary>
		/// 右の余白サイズ
		/// </summary>
		public double MarginRight { get; private set; }

		/// <summary>
		/// 下の余白サイズ
		/// </summary>
		public double MarginBottom { get; private set; }

		/// <summary>
		/// 幅
		/// </summary>
		public double Width { get; private set; }

		/// <summary>
		/// 高さ
		/// </summary>
		public double Height { get; private set; }

		/// <summary>
		/// 余白を含む幅
		/// </summary>
		public double AllWidth { get { return Width + MarginLeft + MarginRight; } }

		/// <summary>
		/// 余白を含む高さ
		/// </summary>
		public double AllHeight { get { return Height + MarginTop + MarginBottom; } }

		/// <summary>
		/// マットの幅（ヘッダ部分・排紙余白の幅含む）
		/// </summary>
		public double MatWidth { get { return AllWidth + LeftMargin * 2; } }

		/// <summary>
		/// マットの高さ（ヘッダ部分の幅含む）
		/// </summary>
		public double MatHeight { get { return AllHeight + HeaderHeight * 2; } }

		/// <summary>
		/// Size and SizeSC cover only the printable area. AllSize and AllSizeSC add the four
		/// margins but not the header or side margin.
		/// </summary>
		public DoubleSize Size { get { return new DoubleSize(Width, Height); } }
		public DoubleSize SizeSC { get { return new DoubleSize(ToSC(Width), ToSC(Height)); } }
		public DoubleSize AllSize { get { return new DoubleSize(AllWidth, AllHeight); } }
		public DoubleSize AllSizeSC { get { return new DoubleSize(ToSC(AllWidth), ToSC(AllHeight)); } }

		/// <summary>
		/// Converts a millimetre value to SC units using UNIT.
		/// </summary>
		public static double ToSC(double value)
		{
			return UnitConverter.ToSC(value, CanvasSizeInfo.UNIT);
		}

		/// <summary>
		/// Fixed types return the shared instance, and the size argument is ignored for them. The
		/// other types build a new instance from canvasSize on each call.
		/// </summary>
		public static CanvasSizeInfo GetInfo(CanvasMatType type, DoubleSize canvasSize)
		{
			switch (type)
			{
				case CanvasMatType.None: return CanvasSizeInfo.None;
				case CanvasMatType.Inch12P: return CanvasSizeInfo.Inch12P;
				case CanvasMatType.Inch12L: return CanvasSizeInfo.Inch12L;
				case CanvasMatType.Inch24P: return CanvasSizeInfo.Inch24P;
				case CanvasMatType.Inch24L: return CanvasSizeInfo.Inch24L;
				case CanvasMatType.A4P: return CanvasSizeInfo.A4P;
				case CanvasMatType.A4L: return CanvasSizeInfo.A4L;
				case CanvasMatType.LetterP: return CanvasSizeInfo.LetterP;
				case CanvasMatType.LetterL: return CanvasSizeInfo.LetterL;
				case CanvasMatType.PostCardP: return CanvasSizeInfo.PostCardP;
				case CanvasMatType.PostCardL: return CanvasSizeInfo.PostCardL;
				case CanvasMatType.A3P: return CanvasSizeInfo.A3P;
				case CanvasMatType.A3L: return CanvasSizeInfo.A3L;
				case CanvasMatType.LedgerP: return CanvasSizeInfo.LedgerP;
				case CanvasMatType.LedgerL: return CanvasSizeInfo.LedgerL;
				case CanvasMatType.ImageTraceMat: return GetImageTraceMatInfo(canvasSize);
				// Portrait roll uses the canvas height as the roll length. Landscape uses the
				// width.
				case CanvasMatType.RollFeederP: return GetRollFeederPInfo(canvasSize.H);
				case CanvasMatType.RollFeederL: return GetRollFeederLInfo(canvasSize.W);
				case CanvasMatType.Free: return GetFreeInfo(canvasSize);
				case CanvasMatType.Tiling: return GetTilingInfo(canvasSize);
			}

			// 取得できない場合はnullを返します。
			return null;
		}

		/// <summary>
		/// フリーサイズのデータを取得します。
		/// </summary>
		/// <param name="size">サイズオブジェクト</param>
		/// <returns>CanvasSizeInfoオブジェクト</returns>
		public static CanvasSizeInfo GetFreeInfo(DoubleSize size)
		{
			// Worked example: a 400 mm wide canvas gets right margin 3 + (400 − 302.67) = 100.33.
			// Its width is 400 − 3 − 100.33 = 296.67. At or below 302.67 mm the right margin stays
			// 3.
			var widthMM = UnitConverter.SCToMM(size.W);
			var heightMM = UnitConverter.SCToMM(size.H);

			var rightMargin = FREE_MARGIN_RIGHT;
			if (widthMM > 302.67)
			{
				rightMargin += widthMM - 302.67;
			}

			// No header or side margin. The height loses 3 mm at the top and 3 mm at the bottom.
			return new CanvasSizeInfo(CanvasMatType.Free, 0, 0, FREE_MARGIN_LEFT, FREE_MARGIN_TOP, rightMargin, FREE_MARGIN_BOTTOM, widthMM - FREE_MARGIN_LEFT - rightMargin, heightMM - FREE_MARGIN_TOP - FREE_MARGIN_BOTTOM);
		}

		/// <summary>
		/// 敷き詰めのデータを取得します。
		/// </summary>
		/// <param name="size">サイズオブジェクト</param>
		/// <returns>CanvasSizeInfoオブジェクト</returns>
		public static CanvasSizeInfo GetTilingInfo(DoubleSize size)
		{
			// Tiling uses the whole canvas as printable area, with all margins zero.
			return new CanvasSizeInfo(CanvasMatType.Tiling, 0, 0, 0, 0, 0, 0, UnitConverter.SCToMM(size.W), UnitConverter.SCToMM(size.H));
		}

		/// <summary>
		/// マットタイプからマットサイズを取得する
		/// </summary>
		/// <param name="type">CanvasMatType</param>
		/// <param name="back">ICanvasBack</param>
		/// <returns>取得マットサイズ。取得出来なかった場合はサイズ0を返却する</returns>
		public static DoubleSize GetMatSize(CanvasMatType type, ICanvasBack back)
		{
			// Paper types are first mapped to a mat type. The size then comes from that mat, not
			// from the paper.
			var mat = GetMatType(type, back);

			switch (mat)
			{
				case CanvasMatType.Inch12P:
				case CanvasMatType.Inch12L:
				case CanvasMatType.Inch24P:
				case CanvasMatType.Inch24L:
					// Fixed mats ignore the size argument, so an empty DoubleSize is enough here.
					return CanvasSizeInfo.GetInfo(mat, new DoubleSize()).AllSizeSC;

				case CanvasMatType.ImageTraceMat:
					// Image trace returns SizeSC, not AllSizeSC, because its margins are all zero.
					return back.CurrentSizeInfo.SizeSC;

				case CanvasMatType.Free:
				case CanvasMatType.RollFeederP:
				case CanvasMatType.RollFeederL:
				case CanvasMatType.Tiling:
					// These sizes depend on the current canvas, so they come from back rather than
					// a fixed instance.
					return back.CurrentSizeInfo.AllSizeSC;
			}

			// Any type not listed after mapping gets a 0×0 size, for example None, A3L or LedgerL.
			return new DoubleSize(0, 0);
		}

		/// <summary>
		/// FCMのマット判別を利用してマットタイプを取得する
		/// </summary>
		/// <param name="type">CanvasMatType</param>
		/// <param name="back">ICanvasBack</param>
		/// <returns>CanvasMatType</returns>
		public static CanvasMatType GetMatType(CanvasMatType type, ICanvasBack back)
		{
			switch(type)
			{
				case CanvasMatType.A4P:
				case CanvasMatType.A4L:
				case CanvasMatType.LetterP:
				case CanvasMatType.LetterL:
				case CanvasMatType.PostCardP:
				case CanvasMatType.PostCardL:
					// Portrait and landscape A4, Letter and PostCard all use the portrait 12-inch
					// mat.
					return CanvasMatType.Inch12P;

				case CanvasMatType.A3P:
				case CanvasMatType.LedgerP:
					// Only the portrait A3 and Ledger types are mapped. Their landscape types pass
					// through unchanged.
					return CanvasMatType.Inch24P;

				default:    // フリー・敷き詰め・画像トレース含む
					return type;
			}
		}

		/// <summary>
		/// FCMにマットタイプを代入して取得する
		/// </summary>
		/// <param name="type">CanvasMatType</param>
		/// <param name="back">ICanvasBack</param>
		/// <returns>CanvasMatType</returns>
		public static CanvasMatType GetMatTypeForFCM(CanvasMatType type, ICanvasBack back = null)
		{
			switch (type)
			{
				case CanvasMatType.Free:
					// Free needs a non-null back. It picks the 24-inch mat only when the current
					// total height exceeds the 12-inch total of 304.8 mm.
					if (back.CurrentSizeInfo.AllHeight > CanvasSizeInfo.Inch12P.AllHeight)
					{
						return CanvasMatType.Inch24P;
					}
					else
					{
						return CanvasMatType.Inch12P;
					}
					

				case CanvasMatType.A4P:
				case CanvasMatType.A4L:
				case CanvasMatType.LetterP:
				case CanvasMatType.LetterL:
				case CanvasMatType.PostCardP:
				case CanvasMatType.PostCardL:
					return CanvasMatType.Inch12P;

				case CanvasMatType.A3P:
				case CanvasMatType.LedgerP:
					return CanvasMatType.Inch24P;

				default:    // 敷き詰め・画像トレース含む
					return type;
			}
		}


		/// <summary>
		/// 画像トレースマットのデータを取得します。
		/// </summary>
		/// <param name="size">サイズオブジェクト</param>
		/// <returns>CanvasSizeInfoオブジェクト</returns>
		public static CanvasSizeInfo GetImageTraceMatInfo(DoubleSize size)
		{
			// Image trace uses the canvas size directly, with no margins.
			return new CanvasSizeInfo(CanvasMatType.ImageTraceMat, 0, 0, 0, 0, 0, 0, UnitConverter.SCToMM(size.W), UnitConverter.SCToMM(size.H));
		}



		/// <summary>
		/// ロールフィーダのデータを取得します。（ロール横設置の場合）
		/// </summary>
		/// <param name="length">長さ</param>
		/// <returns>CanvasSizeInfoオブジェクト</returns>
		public static CanvasSizeInfo GetRollFeederPInfo(double length)
		{
			// Portrait roll keeps a fixed 251.8 mm width. Its height is the length minus 10 and
			// 33.5 mm, so a 500 mm length leaves 456.5 mm.
			return new CanvasSizeInfo(CanvasMatType.RollFeederP, 0, 0, ROLL_MARGIN_LEFT, ROLL_MARGIN_TOP, ROLL_MARGIN_RIGHT, ROLL_MARGIN_BOTTOM, ROLL_WIDTH, UnitConverter.SCToMM(length) - ROLL_MARGIN_TOP - ROLL_MARGIN_BOTTOM);
		}

		/// <summary>
		/// ロールフィーダのデータを取得します。（ロール縦設置の場合）
		/// </summary>
		/// <param name="length">長さ</param>
		/// <returns>CanvasSizeInfoオブジェクト</returns>
		public static CanvasSizeInfo GetRollFeederLInfo(double length)
		{
			// Landscape roll turns the portrait layout. The width is the length minus 10 and 33.5
			// mm. The left and right margins are 10 and 33.5, the top is 28 and the bottom is 25.
			return new CanvasSizeInfo(CanvasMatType.RollFeederL, 0, 0, ROLL_MARGIN_TOP, ROLL_MARGIN_RIGHT, ROLL_MARGIN_BOTTOM, ROLL_MARGIN_LEFT, UnitConverter.SCToMM(length) - ROLL_MARGIN_TOP - ROLL_MARGIN_BOTTOM, ROLL_WIDTH);
		}

		// ロールフィーダのカット開始位置からキャンバス全体の位置への変換を行います。
		public static double ConvertRollFeederCutAreaToCanvasArea(double cutAreaLengthSC)
		{
			// Adds the roll top and bottom margins, 10 + 33.5 = 43.5 mm in SC units, to a cut-area
			// length.
			return cutAreaLengthSC + UnitConverter.MMToSC(ROLL_MARGIN_TOP) + UnitConverter.MMToSC(ROLL_MARGIN_BOTTOM);
		}

		// フリー・敷き詰めのカット開始位置からキャンバス全体の位置への変換を行います。
		public static double ConvertFreeCutAreaToCanvasArea(double cutAreaLengthSC)
		{
			// Adds the free top and bottom margins, 3 + 3 = 6 mm in SC units, to a cut-area
			// length.
			return cutAreaLengthSC + UnitConverter.MMToSC(FREE_MARGIN_TOP) + UnitConverter.MMToSC(FREE_MARGIN_BOTTOM);
		}

		/// <summary>
		/// Stores values as given; there is no check that sizes are positive. The fixed instances
		/// above pass the orientation swaps through argument order.
		/// </summary>
		public CanvasSizeInfo(CanvasMatType type, double headerHeight, double leftMargin, double marginLeft, double marginTop, double marginRight, double marginBottom, double width, double height)
		{
			this.Type = type;

			this.HeaderHeight = headerHeight;
			this.LeftMargin = leftMargin;

			this.MarginLeft = marginLeft;
			this.MarginTop = marginTop;
			this.MarginRight = marginRight;
			this.MarginBottom = marginBottom;

			this.Width = width;
			this.Height = height;
		}
	}
}
