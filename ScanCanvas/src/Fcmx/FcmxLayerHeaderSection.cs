/*
 * Immutable holder for the selected layer id and the layer count.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Fcmx;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class FcmxLayerHeaderSection
    {
        public int SelectedLayerId { get; }

        public int TotalNumberOfLayers { get; }

        public FcmxLayerHeaderSection(int selectedLayerId, int totalNumberOfLayers)
        {
            SelectedLayerId = selectedLayerId;

            TotalNumberOfLayers = totalNumberOfLayers;
        }
    }
}
