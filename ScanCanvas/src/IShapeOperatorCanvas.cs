/*
 * Canvas that places native shapes, passed as object, at x and y. Shapes can be added, moved and
 * removed, and are listed as IShapeWrapper.
 */
namespace ScanCanvas
{
    using System.Collections.Generic;

    public interface IShapeOperatorCanvas : IPanelWrapper, IViewWrapper
    {
        void MoveShape(object shape, double x, double y);

        void AddShape(object shape, double x, double y);

        void RemoveShape(object shape);

        IEnumerable<IShapeWrapper> Shapes { get; }
    }
}
