/*
 * Native shape owner with a free object Tag for caller data.
 */
namespace ScanCanvas
{
    public interface IShapeWrapper : INativeShapeOwner
    {
        object Tag { get; set; }
    }
}
