/*
 * Transfer kinds: FCM data sent to one of two destinations, or scan data received.
 */
namespace RenveLor.Core.Models
{
    public enum TransferType
    {
        SendFcmToScanNCut = 0,
        SendFcmToArtspira,
        ReceiveScanData
    }
}
