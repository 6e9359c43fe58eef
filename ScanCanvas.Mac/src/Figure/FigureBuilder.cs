/*
 * Builds canvas figures by type, passing each one the manager stored earlier through SetManager;
 * until that call, elements are built with a null manager.
 */
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Figure
{
    public class FigureBuilder : IFigureBuilder
    {
        IManager manager = null;

        public FigureBuilder()
        {
        }

        public void SetManager(IManager manager)
        {
            this.manager = manager;
        }

        public IFigure Build(FigureType figType, string base64Image = "")
        {
            switch (figType)
            {
                case FigureType.Path:
                    return new PathElement(manager);
                case FigureType.Image:
                    return new ImageElement(manager, base64Image);
            }
            // Any FigureType without a case yields null; base64Image is only used for images.
            return null;
        }
    }
}
