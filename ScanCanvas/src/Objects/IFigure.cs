using System;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// The platform's drawing of one free form. A path figure keeps the form's geometry in
    /// <see cref="Figures"/> without the form's rotation and draws what
    /// <see cref="SetGeometryData"/> hands it; an image figure keeps its own placement matrix and
    /// takes moves and stretches through <see cref="InnerMoveBy"/> and the StretchByRate calls.
    /// </summary>
    public interface IFigure
    {
        FigureType Type { get; }

        /// <summary>
        /// The free form this figure draws.
        /// </summary>
        IFreeForm OwnerForm { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        double Angle { get; set; }

        /// <summary>
        /// Drawing order on the canvas.
        /// </summary>
        int ZIndex { get; set; }

        bool Visible { get; set; }

        /// <summary>
        /// Draws the figure fully transparent, for an image shown through a crop outline.
        /// </summary>
        bool Transparency { get; set; }

        long StrokeColor { get; set; }

        long StrokeThickness { get; set; }

        /// <summary>
        /// Fill colour, or null for no fill.
        /// </summary>
        long? FillColor { get; set; }

        double[] StrokeDashArray { get; set; }

        double StrokeMiterLimit { get; set; }

        bool IsImage { get; }

        string Base64Image { get; }

        string Base64ThumbnailImage { get; }

        /// <summary>
        /// The image as drawn, with its rotation.
        /// </summary>
        string Base64ImageTransformed { get; }

        CursorTypes Cursor { get; }

        /// <summary>
        /// The geometry without the form's rotation. For a path figure it is the stored geometry
        /// itself, which the form replaces through the setter; for an image it is its outline.
        /// </summary>
        PathSegmentCollections Figures { get; set; }

        /// <summary>
        /// The outline as drawn, with every rotation applied.
        /// </summary>
        PathSegmentCollections ActualFigures { get; }

        event SCMouseEventHandler MouseLeftButtonDown;

        event SCMouseEventHandler MouseLeftButtonUp;

        event SCMouseEventHandler MouseRightButtonDown;

        event SCMouseEventHandler MouseRightButtonUp;

        event SCMouseEventHandler MouseMove;

        event SCMouseEventHandler MouseEnter;

        event SCMouseEventHandler MouseLeave;

        event SCMouseEventHandler MouseDoubleClick;

        event SCQueryCursorEventHandler SCQueryCursor;

        event SCKeyEventHandler KeyDown;

        event SCKeyEventHandler KeyUp;

        void OnMouseLeftButtonUp(object sender, SCMouseEventArgs e);

        T GetNativeShape<T>() where T : class;

        /// <summary>
        /// A copy of the figure for the manager, put on its canvas when asked.
        /// </summary>
        IFigure Clone(IManager manager, bool addToCanvas = true);

        /// <summary>
        /// Takes the figure off the canvas for good.
        /// </summary>
        void Destroy();

        Rect GetBounds();

        Rect GetActualBounds();

        bool ContainsPoint(DoublePoint pos);

        void SetSelectable(bool canSelect);

        /// <summary>
        /// Draws the geometry, which already holds every rotation.
        /// </summary>
        void SetGeometryData(PathGeometry pathGeometry, FillRule fillRule = FillRule.EvenOdd);

        /// <summary>
        /// Draws the outline as perforation along the geometry.
        /// </summary>
        void UpdatePerforating(PathSegmentCollections geo);

        void UpdateFigureView();

        Tuple<double, double, double, double, double, double> GetMatrixValue();

        void SetMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY, bool dpiAware = true);

        void ApplyMatrixTransform(double m11, double m12, double m21, double m22, double offsetX, double offsetY);

        void ChangeAngleAndFigures(double angle, IRestoreData restoreData);

        void ClipImage(double x, double y, double w, double h);

        void CropImage(PathGeometry geo);

        void InnerMoveBy(double dx, double dy, UnitConverter.Unit unit, bool isStretching, bool isMoving);

        void RotateBy(bool isRotating, double angle, DoublePoint centerPoint);

        /// <summary>
        /// Scales about the origin; the form then moves the figure back to its fixed point.
        /// </summary>
        void StretchByRate(double scaleX, double scaleY, bool isStretching, PointPosition pos, DoublePoint oldPoint);

        /// <summary>
        /// Previews a stretch about the fixed point of a figure rotated by the angle.
        /// </summary>
        void StretchByRate(double scaleX, double scaleY, DoublePoint fixPoint, double rotationAngle);

        void BeginRotate(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject);

        void EndRotate();

        void BeginMoving(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject);

        void EndMoving();

        void BeginStretch(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject);

        void EndStretch();

        void EndStretch(double rotationAngle, DoublePoint center);

        /// <summary>
        /// Brings the drawing up to date with the form's angle and the rotations of its groups.
        /// </summary>
        void UpdateToActualFigure(double angle, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject);

        PathGeometry GetActualPathGeometry(bool isRotating, bool isStretching, bool isMoving, DoublePoint centerPoint, IScanCanvasObject scanCanvasObject);
    }
}
