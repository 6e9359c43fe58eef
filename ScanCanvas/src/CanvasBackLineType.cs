namespace ScanCanvas
{
    /// <summary>
    /// How the canvas border or grid lines are drawn.
    /// </summary>
    public enum CanvasBackLineType
    {
        None,
        Solid,
        Dashed,
        Dot,
    }
}
