namespace RenveLor.Core.Models
{ 
    /// <summary>
    /// Mat or paper size of the canvas; values count from zero, so inserting one shifts every later
    /// value.
    /// </summary>
    public enum CanvasAreaType
    {
        Inch12,
        Inch24,
        A4,
        Letter,
        PostCard,
        A3,
        Ledger,
        Free,
        /// <summary>
        /// match size
        /// </summary>
        Tiling,
        /// <summary>
        /// For Roll Feeder
        /// </summary>
        RollFeeder,
    }
}
