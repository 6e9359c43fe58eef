using ScanCanvas.SCUIElements;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// WPFの図形を構築します。Paths become a WPF Path and images a WPF Image.
    /// </summary>
    public class FigureBuilder : IFigureBuilder
    {
        IManager mManager;

        /// <summary>
        /// 図形を所有させる Manager を設定します。
        /// </summary>
        public void SetManager(IManager manager)
        {
            mManager = manager;
        }

        /// <summary>
        /// base64Image is used only for images. Other types give null. The manager is the one
        /// last passed to SetManager.
        /// </summary>
        public IFigure Build(FigureType figType, string base64Image = "")
        {
            switch (figType)
            {
                case FigureType.Path:
                    return new PathElement(mManager);
                case FigureType.Image:
                    return new ImageElement(mManager, base64Image);
            }
            return null;
        }
    }
}
