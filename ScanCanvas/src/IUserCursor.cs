/*
 * Cursor registry keyed by a generic name: it registers, looks up and unregisters cursors, and
 * assigns them to targets or globally.
 */
namespace ScanCanvas
{
    public interface IUserCursor
    {
        bool Registered<T>(T name);

        bool Register<T>(T name, object cursor);

        bool Unregister<T>(T name);

        /// <summary>
        /// force defaults to false when omitted.
        /// </summary>
        bool Assign<T>(T name, object target, bool force = false);

        void Unassign(object target);

        void SetGlobal<T>(T name);

        object GetCursor<T>(T name);
    }
}
