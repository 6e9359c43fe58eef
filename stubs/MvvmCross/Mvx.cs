// Stand-in for the MvvmCross library (not served here), written from its callers in 005 and 003:
// only the members they use.
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// Entry point to the shared IoC container.
    /// </summary>
    public static class Mvx
    {
        /// <summary>
        /// The one container of the application, made when the class is first used.
        /// </summary>
        public static IMvxIoCProvider IoCProvider { get; } = new MvxIoCContainer();
    }
}

namespace MvvmCross.Navigation
{
    /// <summary>
    /// Callers import this namespace but use nothing from it; a namespace exists only with a type in it.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.ValueConverters
{
    /// <summary>
    /// Callers import this namespace but use nothing from it; a namespace exists only with a type in it.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
