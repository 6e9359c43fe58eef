using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Selection;
using ScanCanvas.Structures;

namespace ScanCanvas.ImageTrace
{
    /// <summary>
    /// Canvas steps of the image-trace mode: the image drawn centred and scaled on the canvas, the
    /// trace frame (an eight-point free form over the image) and the ink canvas for the cut-out mask.
    /// Canvas positions are in SC units; image positions are pixels of the original image.
    /// </summary>
    public static class ImageTraceUtils
    {
        /// <summary>
        /// What the ink canvas does: ADD takes input, VISIBLE shows the strokes without taking input,
        /// DRAW and ERASE paint the add and delete colours, ERASER erases strokes, ALLERASE clears them.
        /// </summary>
        public enum InkCanvasMode
        {
            INK_MODE_ADD,
            INK_MODE_DRAW,
            INK_MODE_ERASE,
            INK_MODE_ERASER,
            INK_MODE_ALLERASE,
            INK_MODE_VISIBLE
        }

        /// <summary>
        /// Scale from image pixels to canvas units that fits the whole image in the work area.
        /// </summary>
        public static double GetStrechRate(IManager manager, IBackgroundImage backgroundImage)
        {
            var area = manager.CanvasManager.WorkArea;
            return Math.Min(area.Width / backgroundImage.Size.W, area.Height / backgroundImage.Size.H);
        }

        /// <summary>
        /// Where the image, scaled by stretchRate, lies centred in the work area.
        /// </summary>
        public static Rect GetImagePosInCenterOfCanvas(IManager manager, IBackgroundImage backgroundImage, double stretchRate)
        {
            var centre = manager.CanvasManager.WorkArea.CenterPoint;
            double width = backgroundImage.Size.W * stretchRate, height = backgroundImage.Size.H * stretchRate;
            return new Rect(centre.X - width / 2, centre.Y - height / 2, width, height);
        }

        /// <summary>
        /// Draws the image on the canvas background.
        /// </summary>
        public static void DrawImage(IManager manager, IBackgroundImage backgroundImage, double left, double top, double width, double height)
        {
            manager.CanvasManager.CanvasBack.DrawImage(backgroundImage, left, top, width, height);
        }

        /// <summary>
        /// Lays the ink canvas for the cut-out mask over the image.
        /// </summary>
        public static void CreateInkCanvas(IManager manager, double left, double top, double width, double height)
        {
            manager.CanvasManager.CanvasBack.CreateInkCanvas(left, top, width, height);
        }

        /// <summary>
        /// Adds the trace frame over the whole image and selects it: a closed free form through the
        /// image's corners and the middles of its sides, the eight points the cut-out mode reads.
        /// </summary>
        public static void CreateFreeFormForSelection(IManager manager, Rect imageRect)
        {
            var points = new[]
            {
                imageRect.TopLeft, new DoublePoint(imageRect.CenterX, imageRect.Top),
                new DoublePoint(imageRect.Right, imageRect.Top), new DoublePoint(imageRect.Right, imageRect.CenterY),
                new DoublePoint(imageRect.Right, imageRect.Bottom), new DoublePoint(imageRect.CenterX, imageRect.Bottom),
                new DoublePoint(imageRect.Left, imageRect.Bottom), new DoublePoint(imageRect.Left, imageRect.CenterY)
            };
            var d = "M" + string.Join(" L", points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1}", p.X, p.Y))) + " Z";
            var freeForm = FreeFormBuilder.BuildFromSvgPathData(manager, d, 0x00_00_00_00, 0xFF_00_00_00, 1);
            manager.CanvasManager.AddFreeForm(freeForm, manager.EditModeManager.EditMode.Group);
            manager.SelectionManager.Select(freeForm);
        }

        /// <summary>
        /// Smallest frame on the canvas: minPixel image pixels each way (the whole image when it is
        /// smaller), scaled by stretchRate.
        /// </summary>
        public static DoubleSize GetMinRectInSelection(DoubleSize imageSize, double stretchRate, double minPixel)
        {
            return new DoubleSize(Math.Min(minPixel, imageSize.W) * stretchRate, Math.Min(minPixel, imageSize.H) * stretchRate);
        }

        /// <summary>
        /// Keeps the frame inside the image and no smaller than minSize; it cannot be rotated or fitted to a path.
        /// </summary>
        public static void SetSelectionFrameForImageTrace(IUISelectionFrame selectionFrame, Rect imageRect, DoubleSize minSize)
        {
            selectionFrame.IsLimitedSize = true;
            selectionFrame.RangeOfMaxSize = new DoubleRange(imageRect);
            selectionFrame.RangeOfMinSize = minSize;
            selectionFrame.RotationPointIsVisible = false;
            selectionFrame.PathFittingPointIsVisible = false;
            selectionFrame.Update();
        }

        /// <summary>
        /// Point editing of the frame: its points are corners, so control points are hidden and
        /// points that lie outside the image are brought to its edge.
        /// </summary>
        public static void SetElementFrameForImageTrace(IElementManager elementManager, Rect imageRect)
        {
            elementManager.SetControlPointVisibility(false);
            foreach (var point in elementManager.ElementFrame.GetElementPointList())
            {
                var p = point.Coordinate;
                double dx = Math.Clamp(p.X, imageRect.Left, imageRect.Right) - p.X, dy = Math.Clamp(p.Y, imageRect.Top, imageRect.Bottom) - p.Y;
                if (dx != 0 || dy != 0)
                {
                    point.MoveBy(dx, dy, UnitConverter.Unit.sc);
                }
            }
            elementManager.Update();
        }

        /// <summary>
        /// Bounds of the trace frame on the canvas.
        /// </summary>
        public static Rect GetSelectionFrameCoordinateOnCanvas(IManager manager)
        {
            return GetFrame(manager).ObjFrame.Bounds;
        }

        /// <summary>
        /// Bounds of the trace frame from the image's top left, in canvas units.
        /// </summary>
        public static Rect GetSelectionFrameCoordinateOnImage(IManager manager, Rect imageRect)
        {
            var bounds = GetSelectionFrameCoordinateOnCanvas(manager);
            return new Rect(bounds.Left - imageRect.Left, bounds.Top - imageRect.Top, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Bounds of the trace frame in pixels of the original image.
        /// </summary>
        public static Rect GetSelectionFrameCoordinateOnOriginalImage(IManager manager, Rect imageRect, double stretchRate)
        {
            var bounds = GetSelectionFrameCoordinateOnImage(manager, imageRect);
            return new Rect(bounds.Left / stretchRate, bounds.Top / stretchRate, bounds.Width / stretchRate, bounds.Height / stretchRate);
        }

        /// <summary>
        /// The trace frame's points, in order, in pixels of the original image.
        /// </summary>
        public static IList<DoublePoint> GetSelectionFrameElementPoints(IManager manager, Rect imageRect, double stretchRate)
        {
            var figure = GetFrame(manager).Figure.ActualFigures.Figures[0];
            return figure.Items.Select(item => new DoublePoint((item.StartPoint.X - imageRect.Left) / stretchRate,
                (item.StartPoint.Y - imageRect.Top) / stretchRate)).ToList();
        }

        /// <summary>
        /// The trace frame: the free form being point-edited, else the selected one.
        /// </summary>
        private static IFreeForm GetFrame(IManager manager)
        {
            return manager.ElementManager.IsActive() ? manager.ElementManager.FreeForm : (IFreeForm)manager.SelectionManager.Items[0];
        }
    }
}
