/*
 * Exports the current canvas to a one-page PDF with PdfSharp by walking the live WPF visual tree.
 * Display settings are applied for the export, the page is sized to the canvas view, and a global
 * scale maps canvas units to points. The canvas objects are drawn first in Z order, then the
 * visible alignment-mark rectangles on top, each inside a saved and restored graphics state so
 * that transforms do not leak between elements. File-access errors and all other failures are
 * turned into separate error codes.
 */
using RenveLor.Core.Models;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ScanCanvas;
using ScanCanvas.Canvas;
using ScanCanvas.Fcmx;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = ScanCanvas.Misc.Color;

namespace RenveLor.Wpf.Services
{
	/// <summary>
	/// PDFに関するサービス
	/// <see cref="RenveLor.Core.Services.IPDFService"/>を参照
	/// </summary>
	public class PDFService : Core.Services.IPDFService
	{
		/// <summary>
		/// PDF変換
		/// </summary>
		/// <param name="path"></param>
		/// <param name="manager"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		public ReturnValue ExportToPDF(string path, IManager manager, PDFExportMode mode)
		{
			try
			{
				// The back canvas supplies the margin that offsets the alignment marks; the mark
				// and view canvases supply the elements to draw.
				var canvasBack = manager.CanvasManager.CanvasBack as CanvasBack;
				var canvasAlignMark = manager.CanvasManager.CanvasAlignMark.GetContainer<Panel>();
				var canvasView = manager.CanvasManager.CanvasView.GetContainer<Panel>();

				// In ImageOnly mode paths are hidden, so only images reach the PDF; guide lines
				// are hidden in every mode.
				var setting = new ThumbnailSetting
				{
					HidePath = mode == PDFExportMode.ImageOnly,
					HideGuideLine = true
				};

				// The object returned by ApplySetting is disposed when the export finishes or
				// throws.
				using (setting.ApplySetting(manager))
				{
					using (var pdfDocument = new PdfDocument())
					{
						var pdfPage = pdfDocument.AddPage();
						// The page takes the canvas view size converted from canvas units to
						// millimetres and then to points.
						pdfPage.Width = SCToPoint(canvasView.Width);
						pdfPage.Height = SCToPoint(canvasView.Height);

						var gfx = XGraphics.FromPdfPage(pdfPage);
						// After this scale the remaining drawing can use raw canvas coordinates,
						// because one canvas unit becomes SCToPoint(1) points.
						gfx.ScaleTransform(SCToPoint(1).Point);

						// The canvas is drawn before the marks, so the marks appear on top of it.
						DrawCanvas(gfx, canvasView);
						DrawMark(gfx, canvasAlignMark, canvasBack.Margin);

						// save

						pdfDocument.Save(path);
					}
				}
				// The bool converts implicitly to a successful ReturnValue.
				return true;
			}
			catch (System.IO.IOException)
			{
				// Disk and permission errors share E10009; any other failure falls through to
				// E10007.
				return ErrorCode.E10009;
			}
			catch (System.UnauthorizedAccessException)
			{
				return ErrorCode.E10009;
			}
			catch
			{
				return ErrorCode.E10007;
			}
		}

		/// <summary>
		/// マークを描画する
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="mark"></param>
		/// <param name="margin"></param>
		private void DrawMark(XGraphics gfx, Panel mark, ScanCanvas.Structures.DoubleSize margin)
		{
			// Only visible Rectangle children are exported; other element types in the mark panel
			// are ignored.
			var markRectlistvisible = mark.Children.OfType<Rectangle>().Where(e => e.Visibility == Visibility.Visible);

			foreach (var elem in markRectlistvisible)
			{
				var state = gfx.Save();
				DrawRectangle(gfx, elem, margin);
				gfx.Restore(state);
			}
		}

		/// <summary>
		/// キャンバス内のオブジェクトを描画する
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="panel"></param>
		private void DrawCanvas(XGraphics gfx, Panel panel)
		{
			// OrderBy is stable and ascending, so higher ZIndex values are drawn later (on top)
			// and equal values keep their child order.
			var orderedlistvisible = panel.Children.OfType<UIElement>()
				.Where(e => e.Visibility == Visibility.Visible)
				.OrderBy(e => Panel.GetZIndex(e));

			foreach (var element in orderedlistvisible)
			{
				var state = gfx.Save();
				DrawUIElement(gfx, element);
				gfx.Restore(state);
			}
		}

		/// <summary>
		/// UI要素を指定した領域に描画する
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="elem"></param>
		private void DrawUIElement(XGraphics gfx, UIElement elem)
		{
			// The element's RenderTransform is combined with the current transform, so nested
			// canvases stack their parents' transforms.
			gfx.MultiplyTransform(elem.RenderTransform.Value.ToXMatrix());

			if (elem is Image image)
			{
				var xImage = image.ToXImage();
				// PdfSharp draws an image at its size in points, which depends on its DPI; scaling
				// by DPI/72 makes the image span its pixel size in canvas units, for example 200
				// px at 144 dpi gives 100 pt, times 2 gives 200.
				gfx.ScaleTransform(xImage.HorizontalResolution / 72d, xImage.VerticalResolution / 72d);
				gfx.DrawImage(xImage, 0, 0);
			}
			if (elem is Path path)
			{
				PDFService.DrawPath(gfx, path);
			}
			if (elem is Canvas canvas)
			{
				// Child canvases are drawn by recursion under the transform already applied for
				// this element.
				DrawCanvas(gfx, canvas);
			}
		}

		/// <summary>
		/// 四角形(キャンバスマット、キャンバス背景)を描画する
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="rect"></param>
		/// <param name="margin"></param>
		private void DrawRectangle(XGraphics gfx, Rectangle rect, ScanCanvas.Structures.DoubleSize margin)
		{
			// Marks are positioned by Canvas.Left/Top relative to the back canvas margin, so a
			// mark at Left 50 with margin W 20 lands at x 30.
			gfx.TranslateTransform(
					Canvas.GetLeft(rect) - margin.W,
					Canvas.GetTop(rect) - margin.H
				);

			if (rect.Fill is DrawingBrush drawingBrush)
			{
				var drawingGroup = drawingBrush.Drawing as DrawingGroup;
				// The drawing is scaled uniformly to fit inside the rectangle; with a 200×100
				// rectangle and 100×100 drawing bounds the scale is min(2, 1) = 1.
				var scale = Math.Min(
					rect.ActualWidth / drawingGroup.Bounds.Width,
					rect.ActualHeight / drawingGroup.Bounds.Height
					);
				gfx.ScaleTransform(scale);

				// Each child is cast to GeometryDrawing during the loop.
				foreach (GeometryDrawing elem in drawingGroup.Children)
				{
					PDFService.DrawGeometryDrawing(gfx, elem);
				}
			}
			else if (rect.Fill is VisualBrush visualBrush)
			{
				//VisualBrush程度ならそう深い階層になることもないと思うので、
				//VisualTreeHelperを使わずに直に取得しています
				var viewbox = visualBrush.Visual as Viewbox;
				// Uses the same uniform fit against the Viewbox's Width and Height.
				var scale = Math.Min(
					rect.ActualWidth / viewbox.Width,
					rect.ActualHeight / viewbox.Height
					);
				gfx.ScaleTransform(scale);

				DrawCanvas(gfx, viewbox.Child as Canvas);
			}
			else if (rect.Fill is SolidColorBrush)
			{
				// Fills of any other brush type draw nothing.
				PDFService.DrawRectangle(gfx, rect);
			}
		}

		/// <summary>
		/// Rectangleを描く
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="rect"></param>
		public static void DrawRectangle(XGraphics gfx, Rectangle rect)
		{
			var pen = rect.ToXPen();
			var brush = rect.Fill?.ToXBrush();
			// Nothing is drawn when the stroke and fill are both absent or fully transparent.
			if (pen == null && brush == null)
			{
				return;
			}

			// The rectangle is drawn at the origin at its own size; its position comes from the
			// caller's translation.
			gfx.DrawRectangle(rect.ToXPen(), rect.Fill.ToXBrush(), rect.ToXRect());
		}

		/// <summary>
		/// Pathを描く
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="path"></param>
		public static void DrawPath(XGraphics gfx, Path path)
		{
			// A DrawingBrush stroke is drawn from its GeometryDrawing instead of from the path's
			// own Data, Stroke and Fill.
			if (path.Stroke is DrawingBrush drawingBrush)
			{
				var dg = drawingBrush.Drawing as GeometryDrawing;
				DrawGeometryDrawing(gfx, dg);
			}
			else
			{
				var pen = path.ToXPen();
				var brush = path.Fill?.ToXBrush();
				if (pen == null && brush == null)
				{
					return;
				}

				// A stroke with no Fill is drawn with a null brush here.
				gfx.DrawPath(pen, brush, path.Data.ToXPath());
			}
		}

		/// <summary>
		/// GemotryDrawingを描く
		/// </summary>
		/// <param name="gfx"></param>
		/// <param name="drawing"></param>
		public static void DrawGeometryDrawing(XGraphics gfx, GeometryDrawing drawing)
		{
			var pen = drawing.Pen?.ToXPen();
			var brush = drawing.Brush?.ToXBrush();
			if (pen == null && brush == null)
			{
				return;
			}

			// The pen and brush come from the drawing itself, with the same skip rule as for
			// shapes.
			gfx.DrawPath(pen, brush, drawing.Geometry.ToXPath());
		}

		/// <summary>
		/// スキャンキャンバス上の座標系(WPF上の座標系)からポイントに変換する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static XUnit SCToPoint(double value)
		{
			// Canvas units are converted to millimetres first, then wrapped as a PdfSharp unit
			// that reports points.
			return XUnit.FromMillimeter(ScanCanvas.Geometry.UnitConverter.SCToMM(value));
		}
	}
}
