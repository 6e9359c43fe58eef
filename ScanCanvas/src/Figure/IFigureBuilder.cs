namespace ScanCanvas.Figure
{
    /// <summary>
    /// プラットフォームの図形を構築するビルダーです。
    /// </summary>
    public interface IFigureBuilder
    {
        /// <summary>
        /// 図形を所有させる Manager を設定します。
        /// </summary>
        void SetManager(IManager manager);

        /// <summary>
        /// 指定の種類の図形を構築します。
        /// </summary>
        /// <param name="figType">図形の種類</param>
        /// <param name="base64Image">画像の場合のBase64データ</param>
        /// <returns>構築した図形。対応しない種類の場合はnull。</returns>
        IFigure Build(FigureType figType, string base64Image = "");
    }
}
