// Stand-in for the MvvmCross library (not served here), written from its callers in RenveLor.Core and RenveLor.Wpf:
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
