/*
 * Builds and restores the cut-data block of an FCMX file, which is made of the header section and
 * the layer section. Saving reads the current canvas type and size, then serializes the layers.
 * Loading restores the layers first, then reads the header and calls manager.SetCanvasType with a
 * size that, for roll feeder and Free mats, is first converted from cut area to canvas area.
 */
using ScanCanvas.Geometry;
using XmlCutDataSection = Fcmxcore.CutDataSection;

namespace ScanCanvas.Fcmx
{
	public class FcmxCutDataSection
	{
		/// <summary>
		/// XML へ変換。
		/// </summary>
		public static XmlCutDataSection ToXml(IManager manager)
		{
			var cutData = new XmlCutDataSection();

		    // The size saved is the canvas's current size info, the same source that
		    // FcmxFile.ToFcm uses.
		    var info = manager.CanvasManager.CanvasBack.CurrentSizeInfo;
            
            cutData.CutDataHeaderSection = FcmxCutDataHeaderSection.ToXml(manager.CanvasManager.Type, info);

			cutData.LayerSection = FcmxLayerSection.ToXml(manager);

			return cutData;
		}

		/// <summary>
		/// XML からデータを復元。
		/// </summary>
		public static void FromXml(IManager manager, FcmxFile fcmxFile, XmlCutDataSection cutData)
		{
			// The layers are rebuilt before the canvas type and size are set from the header.
			FcmxLayerSection.FromXml(manager, fcmxFile, cutData.LayerSection);

			var header = FcmxCutDataHeaderSection.FromXml(cutData.CutDataHeaderSection);

		    double cuttingAreaWidth = header.CuttingAreaWidth;
		    double cuttingAreaHeight = header.CuttingAreaHeight;
            // RollFeederP converts only the height and RollFeederL only the width, while Free
            // converts both. Every other mat type uses the header size unchanged. The result is
            // always passed in sc units.
            if (header.CanvasMatType == CanvasMatType.RollFeederP)
			{
				cuttingAreaHeight = Canvas.CanvasSizeInfo.ConvertRollFeederCutAreaToCanvasArea(cuttingAreaHeight);
			}
			else if (header.CanvasMatType == CanvasMatType.RollFeederL)
			{
				cuttingAreaWidth = Canvas.CanvasSizeInfo.ConvertRollFeederCutAreaToCanvasArea(cuttingAreaWidth);
			}
			else if (header.CanvasMatType == CanvasMatType.Free)
			{
				cuttingAreaWidth = Canvas.CanvasSizeInfo.ConvertFreeCutAreaToCanvasArea(cuttingAreaWidth);
				cuttingAreaHeight = Canvas.CanvasSizeInfo.ConvertFreeCutAreaToCanvasArea(cuttingAreaHeight);
			}
		    manager.SetCanvasType(header.CanvasMatType, cuttingAreaWidth, cuttingAreaHeight, UnitConverter.Unit.sc);
		}

        /// <summary>
        /// Only the layers are restored from FCM data. The canvas type is not set here.
        /// </summary>
        public static void FromFcm(IManager manager, FcmxFile fcmxFile, Fcm.FcmCutData cutData, bool isRollFeeder)
        {
            FcmxLayerSection.FromFcm(manager, fcmxFile, cutData.PieceTable, isRollFeeder);
        }
    }
}
