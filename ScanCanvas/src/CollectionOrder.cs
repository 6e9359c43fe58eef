namespace ScanCanvas
{
    /// <summary>
    /// Which end of an object list is drawn on top.
    /// </summary>
    public enum CollectionOrder
    {
        /// <summary>The first item is the topmost.</summary>
        TopIsFirst,
        /// <summary>The last item is the topmost, the order of drawing.</summary>
        TopIsLast,
        /// <summary>Descending from the top: the first item is the topmost.</summary>
        Descendants = TopIsFirst,
        /// <summary>In printing order: the last item is the topmost.</summary>
        PrintForBuild = TopIsLast,
    }
}
