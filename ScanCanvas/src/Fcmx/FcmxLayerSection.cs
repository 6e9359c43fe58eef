/*
 * Writes all layers in manager order, together with the selected layer id and the layer count, and
 * restores each layer on load.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Fcmx;
using Fcmxcore;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    public static class FcmxLayerSection
    {
        public static LayerSection ToXml(IManager manager)
        {
            // Requires a selected layer; its Id is read without a null check.
            var selectedLayerId = manager.LayerManager.Selected.Id;
            var totalNumberOfLayers = manager.LayerManager.Layers.Items.Count;

            var layerSection = new LayerSection
            {
                SelectedLayerId = selectedLayerId,
                TotalNumberOfLayers = totalNumberOfLayers
            };

            layerSection.Layer.AddRange(manager.LayerManager.Layers.Items.Select(layer => FcmxLayerDataSection.ToXml(manager, layer)));

            return layerSection;
        }

        public static void FromXml(IManager manager, FcmxFile fcmxFile, LayerSection layerSection)
        {
            var selectedId = layerSection.SelectedLayerId;
            // The saved selection is looked up before the loop creates any layers, and each
            // FcmxLayerDataSection.FromXml call then selects the layer it creates.
            manager.LayerManager.Selected = manager.LayerManager.Find(selectedId);

            foreach (var layer in layerSection.Layer)
            {
                FcmxLayerDataSection.FromXml(manager, fcmxFile, layer);
            }
        }

        /// <summary>
        /// Legacy FCM data carries a single piece table, so it goes through one layer-data load.
        /// </summary>
        internal static void FromFcm(IManager manager, FcmxFile fcmxFile, Fcm.FcmPieceTable pieceTable, bool isRollFeeder)
        {
            FcmxLayerDataSection.FromFcm(manager, fcmxFile, pieceTable, isRollFeeder);
        }
    }
}
