namespace ScanCanvas.Figure
{
    /// <summary>
    /// What a figure is built from: path data or an image.
    /// </summary>
    public enum FigureType
    {
        path,
        image,
        Path = path,
        Image = image,
        ImageFigure = image,
    }
}
