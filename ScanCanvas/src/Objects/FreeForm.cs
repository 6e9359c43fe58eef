namespace ScanCanvas.Figure
{
    /// <summary>
    /// A path or an image shape.
    /// </summary>
    public class FreeForm : BaseFreeForm
    {
        /// <summary>
        /// A path shape with the geometry.
        /// </summary>
        public FreeForm(IManager manager, bool needMessage, PathSegmentCollections figures)
            : base(manager, needMessage, manager.FigureBuilder.Build(FigureType.Path))
        {
            Figure.Figures = figures;
            UpdateFigurePoint();
        }

        /// <summary>
        /// An image shape of the base64 picture.
        /// </summary>
        public FreeForm(IManager manager, bool needMessage, string base64Image)
            : base(manager, needMessage, manager.FigureBuilder.Build(FigureType.Image, base64Image))
        {
            UpdateFigurePoint();
        }

        protected FreeForm(IManager manager, bool needMessage, IFigure figure)
            : base(manager, needMessage, figure)
        {
        }

        protected override BaseFreeForm CreateClone(IManager manager, bool needMessage, IFigure figure)
        {
            return new FreeForm(manager, needMessage, figure);
        }
    }
}
