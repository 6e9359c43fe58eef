/*
 * Carries the editor canvas display settings: zoom, grid visibility, size, unit and colour, the
 * cut area, mat and align mark visibility, and the position-adjust flag. ToXml copies them from
 * the live ICanvasManager into the XML EditorCanvasSection. FromXml reads them back into an
 * immutable instance. The grid unit is stored as an int and converted with ToInt on save and
 * ToUnit on load.
 */
using Fcmxcore;
using ScanCanvas.Geometry;

namespace ScanCanvas.Fcmx
{
    public class FcmxEditorCanvasSection
    {
        public double ScalePercent { get; }
        public bool GridVisible { get; }
        public bool CutAreaVisible { get; }
        public bool MatVisible { get; }
        public double GridSize { get; }
        public UnitConverter.Unit GridSizeUnit { get; }
        public long GridColor { get; }
        public bool NeedAdjustPosition { get; }
        public bool AlignMarkVisible { get; }

        /// <summary>
        /// Private, so instances are only created through FromXml, with every property fixed at
        /// construction.
        /// </summary>
        FcmxEditorCanvasSection(
            double scalePercent,
            bool gridVisible,
            bool cutAreaVisible,
            bool matVisible,
            double gridSize,
            UnitConverter.Unit gridSizeUnit,
            long gridColor,
            bool needAdjustPosition,
            bool alignMarkVisible)
        {
            ScalePercent = scalePercent;
            GridVisible = gridVisible;
            CutAreaVisible = cutAreaVisible;
            MatVisible = matVisible;
            GridSize = gridSize;
            GridSizeUnit = gridSizeUnit;
            GridColor = gridColor;
            NeedAdjustPosition = needAdjustPosition;
            AlignMarkVisible = alignMarkVisible;
        }

        /// <summary>
        /// Reads each setting from the canvas manager once, then builds the XML section. The grid
        /// size unit is stored as its integer form.
        /// </summary>
        public static EditorCanvasSection ToXml(ICanvasManager canvasManager)
        {
            double scalePercent = canvasManager.ScalePercent;
            bool gridVisible = canvasManager.GridVisible;
            bool cutAreaVisible = canvasManager.CutAreaVisible;
            bool matVisible = canvasManager.MatVisible;
            double gridSize = canvasManager.GridSize;
            UnitConverter.Unit gridSizeUnit = canvasManager.GridSizeUnit;
            long gridColor = canvasManager.GridColor;
            bool needAdjustPosition = canvasManager.NeedAdjustPosition;
            bool alignMarkVisible = canvasManager.AlignMarkVisible;

            return new EditorCanvasSection
            {
                ScalePercent = scalePercent,
                GridVisible = gridVisible,
                CutAreaVisible = cutAreaVisible,
                MatVisible = matVisible,
                GridSize = gridSize,
                GridSizeUnit = gridSizeUnit.ToInt(),
                GridColor = gridColor,
                NeedAdjustPosition = needAdjustPosition,
                AlignMarkVisible = alignMarkVisible
            };
        }
        /// <summary>
        /// Only builds the snapshot and does not change the canvas. In FcmxFile.InnerFromXml, only
        /// NeedAdjustPosition and AlignMarkVisible are applied from it.
        /// </summary>
        public static FcmxEditorCanvasSection FromXml(EditorCanvasSection canvas)
        {
            return new FcmxEditorCanvasSection(
                scalePercent: canvas.ScalePercent,
                gridVisible: canvas.GridVisible,
                cutAreaVisible: canvas.CutAreaVisible,
                matVisible: canvas.MatVisible,
                gridSize: canvas.GridSize,
                gridSizeUnit: canvas.GridSizeUnit.ToUnit(),
                gridColor: canvas.GridColor,
                needAdjustPosition: canvas.NeedAdjustPosition,
                alignMarkVisible: canvas.AlignMarkVisible);
        }
    }
}
