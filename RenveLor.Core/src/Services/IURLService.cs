/*
 * Supplies URL strings for the news page, the QRG and the help page of each feature, plus a server
 * number.
 */
namespace RenveLor.Core.Services
{
    /// <summary>
    /// 응용프로그램 서비스.
    /// </summary>
    public interface IURLService
    {
        string GetURLForNews();
        string GetURLForQRG();
        string GetURLForHelpRhinestone();
        string GetURLForHelpSticker();
        string GetURLForHelpEIT();
        string GetURLForHelpRollFeeder();
        string GetURLForHelpPerforating();
        string GetURLForHelpPrintToCut();
        string GetURLForHelpVBK();
        /// <summary>
        /// This is the only member here that returns an int rather than a URL string.
        /// </summary>
        int GetServerNo();
    }
}
