// Stand-in for the MvvmCross main-thread dispatcher interface (not served here), written from its
// callers in RenveLor.Core.
namespace MvvmCross.Base
{
    /// <summary>
    /// Runs actions on the user-interface thread; the platform registers an implementation.
    /// </summary>
    public interface IMvxMainThreadAsyncDispatcher
    {
        /// <summary>
        /// Runs the action on the main thread; the task ends when it has run. With maskExceptions
        /// its exceptions are swallowed.
        /// </summary>
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
    }
}
