using ScanCanvas.Figure;
using ScanCanvas.Structures;
using ScanCanvas.Geometry;

namespace ScanCanvas
{
    /// <summary>
    /// An object on the canvas: a free form or a group. Its geometry is kept without its own
    /// rotation; <see cref="Angle"/> turns it about the centre of its frame, and the angles of the
    /// groups around it turn it further.
    /// </summary>
    public interface IScanCanvasObject : ICollectable, ISelectable
    {
        IManager Manager { get; }

        string Name { get; set; }

        bool Visible { get; set; }

        bool Locked { get; set; }

        /// <summary>
        /// Rotation in degrees about the centre of <see cref="ObjFrame"/>.
        /// </summary>
        double Angle { get; set; }

        /// <summary>
        /// The layer that holds the object directly, or null when a group holds it.
        /// </summary>
        ILayer ParentLayer { get; set; }

        /// <summary>
        /// The layer or group that holds the object directly.
        /// </summary>
        IBaseSCObjectContainer Parent { get; }

        SCObjectFrame ObjFrame { get; }

        bool IsPathFitting { get; }

        bool IsGroup();

        IGroup AsGroup();

        bool IsFreeForm();

        IFreeForm AsFreeForm();

        bool IsRhinestoneGroup();

        bool IsReadyMadeRhinestoneGroup();

        bool IsOrderMadeRhinestoneGroup();

        /// <summary>
        /// The figure that draws a free form; null for groups.
        /// </summary>
        IFigure GetFigure();

        /// <summary>
        /// Angle including the angles of the groups around the object.
        /// </summary>
        double GetAngleWithGroup();

        /// <summary>
        /// Unrotated bounds as they are drawn inside the rotated groups around the object.
        /// </summary>
        Rect GetBoundsWithGroup();

        IScanCanvasObject Clone(IManager manager, bool needMessage);

        IScanCanvasObject FindScanCanvasObjectByName(string name);

        void MoveBy(double dx, double dy, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        /// <summary>
        /// Moves the top left of the bounds to the point.
        /// </summary>
        void Move(double x, double y, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        void MoveX(double x, UnitConverter.Unit unit);

        void MoveY(double y, UnitConverter.Unit unit);

        /// <summary>
        /// Moves the centre of the bounds to the point.
        /// </summary>
        void MoveByCentralCoordinate(double x, double y, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        /// <summary>
        /// Sets the rotation to the angle in degrees.
        /// </summary>
        void Rotate(double angle);

        /// <summary>
        /// Resizes the unrotated bounds to the size, keeping the point at <paramref name="pos"/>.
        /// </summary>
        void StretchBySize(double width, double height, PointPosition pos, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        void StretchByRate(double scaleX, double scaleY, PointPosition pos);

        void FlipHorizontal();

        void FlipVertical();

        void SetFillColor(long color);

        void SetStrokeColor(long color);

        void SetStrokeThickness(double thickness, UnitConverter.Unit unit = UnitConverter.Unit.sc);

        void SetPierceSpacing(double spacing, UnitConverter.Unit unit);

        void SetLineCutDraw(LineProperty.CutDrawType cutDraw);

        void SetLineType(LineProperty.LineType line);

        /// <summary>
        /// Called by a container that removes the object for good.
        /// </summary>
        void BeforeRemoveByContainer();

        /// <summary>
        /// Takes the object off the canvas without messages or history.
        /// </summary>
        void FastRemove();
    }
}
