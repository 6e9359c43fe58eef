/*
 * Loads a legacy FCM piece table by handing it, along with the roll-feeder flag, to
 * FcmxPieceTable.FromFcm.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Fcm;
using ScanCanvas.Fcmx;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public partial class FcmxLayerDataSection
    {
        public static void FromFcm(IManager manager, FcmxFile fcmxFile, FcmPieceTable pieceTable, bool isRollFeeder)
        {
            FcmxPieceTable.FromFcm(manager, fcmxFile, pieceTable, isRollFeeder);
        }
    }
}
