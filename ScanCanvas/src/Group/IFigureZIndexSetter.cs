/*
 * Sets ordering for all objects of the given IManager through SetAllObjects.
 */
namespace ScanCanvas.Group
{
    public interface IFigureZIndexSetter
    {
        void SetAllObjects(IManager manager);
    }
}
