namespace ScanCanvas
{
    /// <summary>
    /// An item with an engine-wide id, as kept in the engine's collections.
    /// </summary>
    public interface ICollectable
    {
        int Id { get; }

        /// <summary>
        /// Replaces the id, for example with the one read from a project file.
        /// </summary>
        void ForceSetId(int id);
    }
}
