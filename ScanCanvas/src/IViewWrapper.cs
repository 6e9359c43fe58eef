/*
 * Returns a container of the requested reference type T.
 */
namespace ScanCanvas
{
    public interface IViewWrapper
    {
        T GetContainer<T>() where T : class;
    }
}
