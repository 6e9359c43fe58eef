using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// Several objects handled as one: a group or the selection.
    /// </summary>
    public interface IMultipleObjects : IScanCanvasObject, ISCObjectContainer
    {
        /// <summary>
        /// Union of the members' bounds, without this object's own rotation.
        /// </summary>
        Rect GetBounds();

        /// <summary>
        /// Whether the bounds changed since <see cref="GetBounds"/> last ran.
        /// </summary>
        bool IsBoundsChanged { get; }

        /// <summary>
        /// Centre of the bounds, the point the object rotates about.
        /// </summary>
        DoublePoint CenterPoint { get; }

        /// <summary>
        /// Hands this object's rotation on to its members and sets its own angle to 0, so the
        /// members keep their place on the canvas.
        /// </summary>
        void ResetChildrenAngle();
    }
}
