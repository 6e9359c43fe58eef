namespace ScanCanvas.Text
{
    /// <summary>
    /// Font slant, as Windows names it.
    /// </summary>
    public enum WinFontStyles
    {
        Normal,
        Italic,
        Oblique,
    }

    /// <summary>
    /// Horizontal placement of text along a path.
    /// </summary>
    public enum AlignPosition
    {
        Left,
        Center,
        Right,
        Justify,
        Distribute,
    }

    /// <summary>
    /// Vertical placement of glyphs against a line or path.
    /// </summary>
    public enum GeometryPosition
    {
        Top,
        Center,
        Bottom,
        Baseline,
        Middle = Center,
    }

    /// <summary>
    /// Direction in which text runs along a path.
    /// </summary>
    public enum FittingDirection
    {
        StartToEnd,
        EndToStart,
        Backward = EndToStart,
    }

    /// <summary>
    /// Platform whose font naming a text object uses.
    /// </summary>
    public enum OsType
    {
        Win,
        Mac,
    }
}
