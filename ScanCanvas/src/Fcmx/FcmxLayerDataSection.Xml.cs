/*
 * Saves one layer's name, id, visibility, lock state and pieces, and recreates a layer with its
 * pieces on load.
 */
using ProtoBuf;
using ScanCanvas;
using ScanCanvas.Fcmx;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public partial class FcmxLayerDataSection
    {
        public static LayerDataSection ToXml(IManager manager, ILayer layer)
        {
            var layerData = new LayerDataSection
            {
                Name = layer.Name,
                LayerId = layer.Id,
                Visible = layer.Visible,
                Locked = layer.Locked,
                PieceTable = FcmxPieceTable.ToXml(manager, layer)
            };

            return layerData;
        }

        public static void FromXml(IManager manager, FcmxFile fcmxFile, LayerDataSection layerData)
        {
            // The saved values are read before creation; the id is applied only after Create.
            var name = layerData.Name;
            var id = layerData.LayerId;
            var visible = layerData.Visible;
            var locked = layerData.Locked;
            var layer = manager.LayerManager.Create(name);

            // Forces the stored id so the ids in the saved LayerSection refer to this layer.
            layer.ForceSetId(id);
            // The new layer is selected before its piece table loads. FcmxPieceTable.FromXml
            // receives only the manager, not the layer.
            manager.LayerManager.Selected = layer;

            layer.Visible = visible;
            layer.Locked = locked;

            FcmxPieceTable.FromXml(manager, fcmxFile, layerData.PieceTable);
        }
    }
}
