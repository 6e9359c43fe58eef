namespace RenveLor.Resources.Controls
{
    /// <summary>
    /// HTML colour strings of the canvas and of new shapes and text.
    /// </summary>
    public static class Colors
    {
        /// <summary>
        /// Background of the canvas around the page.
        /// </summary>
        public const string CanvasBackgroundColor = "#F2F2F2";

        /// <summary>
        /// Border of the canvas work area.
        /// </summary>
        public const string CanvasBorderColor = "#B4B4B4";

        /// <summary>
        /// Border of the page (the sticker sheet).
        /// </summary>
        public const string CanvasPageBorderColor = "#808080";

        /// <summary>
        /// Grid lines.
        /// </summary>
        public const string CanvasGridColor = "#DCDCDC";

        /// <summary>
        /// Fill of a new shape.
        /// </summary>
        public const string DefaultShapeFillColor = "#FFFFFF";

        /// <summary>
        /// Outline of a new shape.
        /// </summary>
        public const string DefaultShapeLineColor = "#000000";

        /// <summary>
        /// Fill of new text.
        /// </summary>
        public const string DefaultTextFillColor = "#000000";

        /// <summary>
        /// Outline of new text.
        /// </summary>
        public const string DefaultTextLineColor = "#000000";

        /// <summary>
        /// Fill of the points placed while a path is drawn.
        /// </summary>
        public const string InputPathFillColor = "#FFFFFF";
    }
}
