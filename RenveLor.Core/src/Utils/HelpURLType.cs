namespace RenveLor.Core.Utils
{
    /// <summary>
    /// GetURLForHelp 에서 필요한 문서 종류들
    /// </summary>
    public enum HelpURLType
    {
        // 사용자 매뉴얼
        QRG,
        /// <summary>
        /// Help page kinds that follow the user manual.
        /// </summary>
        VideoTutorial,
        Support,
        Rhinestone,
        Sticker,
        EIT,
        RollFeeder,
        Perforating,
        PrintToCut,
        VBK
    }
}
