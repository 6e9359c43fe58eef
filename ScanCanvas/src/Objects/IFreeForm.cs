using System;
using System.Collections.Generic;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// A single shape on the canvas: a path, an image or a text. Its figure draws it.
    /// </summary>
    public interface IFreeForm : IScanCanvasObject
    {
        /// <summary>
        /// The figure that holds and draws the shape.
        /// </summary>
        IFigure Figure { get; }

        /// <summary>
        /// Cut, draw or other use of the outline, and its dash pattern.
        /// </summary>
        LineProperty LineProp { get; }

        /// <summary>
        /// The text of a text object, or null.
        /// </summary>
        TextPath TextPath { get; set; }

        /// <summary>
        /// Handlers of the element editor's point events.
        /// </summary>
        FreeFormElement Element { get; }

        /// <summary>
        /// Fill paint that is not a plain colour, such as an image, or null.
        /// </summary>
        IPaint Fill { get; set; }

        long FillColor { get; set; }

        long StrokeColor { get; set; }

        /// <summary>
        /// Fill colour as set by the user, kept while the shape is drawn otherwise.
        /// </summary>
        long OriginalFillColor { get; }

        long OriginalStrokeColor { get; }

        int StrokeThickness { get; set; }

        bool IsPierce { get; set; }

        /// <summary>
        /// Spacing of the perforation in SC units.
        /// </summary>
        double PierceSpacing { get; set; }

        bool IsGuideLine { get; set; }

        bool IsTextObject { get; }

        bool IsImage { get; }

        bool IsRhinestone { get; }

        bool IsScanNCutObject { get; }

        /// <summary>
        /// A plain path: not an image, text, rhinestone, guide line or text-on-path member.
        /// </summary>
        bool IsNormalObject { get; }

        /// <summary>
        /// Whether a hit anywhere inside the bounds selects the shape, as for text.
        /// </summary>
        bool HitTestByBounds { get; }

        bool IsSelectable { get; }

        double Width { get; }

        double Height { get; }

        /// <summary>
        /// Horizontal scale of the text; negative when mirrored.
        /// </summary>
        double TextScaleX { get; }

        /// <summary>
        /// Vertical scale of the text; negative when mirrored.
        /// </summary>
        double TextScaleY { get; }

        event EventHandler<SCObjectArgs> PropertyChanged;

        /// <summary>
        /// Puts the figure on the canvas and shows it.
        /// </summary>
        void Show();

        /// <summary>
        /// Takes the shape off the canvas and out of its container.
        /// </summary>
        void Remove();

        bool IsBlank();

        /// <summary>
        /// Redraws the figure from the shape's geometry.
        /// </summary>
        void UpdateFigurePoint();

        /// <summary>
        /// Geometry to draw, rotated by the shape's own angle.
        /// </summary>
        PathGeometry GetPathData();

        /// <summary>
        /// The shape's own rotation about the centre of its bounds.
        /// </summary>
        Transform GetRotationTransform();

        void ChangeAngleAndFigures(double angle, IRestoreData restoreData);

        /// <summary>
        /// Moves the given points, and the opposite control points with them, by the distance.
        /// </summary>
        void MovePointBy(double dx, double dy, IList<FreeFormPointRelation> points, ISet<FreeFormPointRelation> controlPoints);

        void MoveToTopLeft(DoublePoint point);

        void MoveToTopRight(DoublePoint point);
    }
}
