/*
 * Feature switches that core code queries: each method answers with a bool whether one function is
 * available. These functions include rhinestones, stamps, embossing, foiling, roll feeder,
 * perforating and USB transfer.
 */
namespace RenveLor.Core.Services
{
    public interface ISupportFunctionService
    {
        bool IsRhinestoneSupported();
        bool IsStampSupported();
        bool IsEmbossSupported();
        bool IsFoilSupported();
        bool IsRollFeederSupported();
        bool IsEITSupported();
        /// <summary>
        /// IGNORE_URL.txt 파일 유무.
        /// </summary>
        bool IsImageImportSupported();
        bool IsContentsCatalogSupported();
        bool IsPrintToCutSupported();
        bool IsArtBoardLandscapeSupported();
        bool IsPerforatingSupported();
        bool IsScanNCutLinkSupported();
        bool IsVinylBladeSupported();
        bool IsTransferUsbSupported();
    }
}
