namespace ScanCanvas
{
    /// <summary>
    /// Shorthands on canvas objects.
    /// </summary>
    public static class ScanCanvasObjectExtensions
    {
        /// <summary>
        /// A copy of the object for the manager, announced to the receivers. Groups are always
        /// copied with copies of their members, so <paramref name="alwaysDeep"/> only states what
        /// the caller needs.
        /// </summary>
        public static IScanCanvasObject Clone(this IScanCanvasObject obj, IManager manager, bool alwaysDeep = false)
        {
            return obj.Clone(manager, true);
        }
    }
}
