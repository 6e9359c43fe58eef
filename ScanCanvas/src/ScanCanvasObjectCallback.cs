/*
 * Callback given a depth, a container object and an IFreeForm.
 */
namespace ScanCanvas
{
    public delegate void ScanCanvasObjectCallback(int depth, object container, IFreeForm form);
}
