/*
 * Converts the cut-data header, which holds the cutting mat kind and the cut area size, between
 * the canvas model, the FCMX XML form and the FCM form. ToXml and ToFcm both map a CanvasMatType
 * to a numeric mat id through GetCuttingMatID, then scale the size from CanvasSizeInfo into each
 * format's units. FromXml goes the other way and keeps the raw id; the CanvasMatType property
 * turns that id back into a type through GetCanvasSizeType. The two switch tables mirror each
 * other for ids 0x00 to 0x13, and either one throws ArgumentException outside that set. ToFcm also
 * places four alignment marks at the corners of the full canvas size.
 */
using System;
using ScanCanvas.Canvas;
using Fcmxcore;
using ScanCanvas.Geometry;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// Holds header values read back from XML. CanvasMatType is recomputed on every read, so an id
    /// outside 0x00 to 0x13 throws only when that property is read, not when the object is built.
    /// </summary>
    public class FcmxCutDataHeaderSection
    {
        public int CuttingMatId { get; }
        public int CuttingAreaWidth { get; }
        public int CuttingAreaHeight { get; }
        public CanvasMatType CanvasMatType => GetCanvasSizeType(this.CuttingMatId);

        public const string TagName = "CutDataHeaderSection";

        public const uint SeamAllowanceWidth = 2000;
        /// <summary>
        /// Written as the mark count into every FCM header that ToFcm builds, matching the four
        /// mark positions it sets.
        /// </summary>
        public const uint AlignMarkCount = 4;
        /// <summary>
        /// Written as AlignFlag into every FCM header. It is a static field rather than a constant,
        /// so its value is read at each ToFcm call.
        /// </summary>
        public static uint AlignMarkFlag = 1;

        public FcmxCutDataHeaderSection(int matId, int width, int height)
        {
            this.CuttingMatId = matId;
            this.CuttingAreaWidth = width;
            this.CuttingAreaHeight = height;
        }

        #region XML への変換

        /// <summary>
        /// The mat id comes from GetCuttingMatID, so an unmapped type throws here. The width and
        /// height are treated as millimetres and converted with UnitConverter.MMToSC.
        /// </summary>
        public static Fcmxcore.CutDataHeaderSection ToXml(
            CanvasMatType canvasMatType,
            CanvasSizeInfo info)
        {
            return new Fcmxcore.CutDataHeaderSection
            {
                CuttingMatId = GetCuttingMatID(canvasMatType),
                CuttingAreaWidth = UnitConverter.MMToSC(info.Width),
                CuttingAreaHeight = UnitConverter.MMToSC(info.Height)
            };
        }

        #endregion

        #region FCM への変換

        /// <summary>
        /// Unlike ToXml, sizes here are the millimetre values times 100, rounded by ToInt. For
        /// example, a width of 304.8 becomes 30480. alignMarkNeeded is copied into the header as
        /// given.
        /// </summary>
        public static Fcmcore.SaveFcmData.Types.CutDataHeaderSection ToFcm(
            CanvasMatType canvasMatType, CanvasSizeInfo info, bool alignMarkNeeded)
        {
            int cuttingMatId = GetCuttingMatID(canvasMatType);
            int cutAreaWidth = (info.Width * 100.0).ToInt();
            int cutAreaHeight = (info.Height * 100.0).ToInt();

            var section = new Fcmcore.SaveFcmData.Types.CutDataHeaderSection
            {
                CuttingMatId = (uint)cuttingMatId,
                CutAreaWidth = (uint)cutAreaWidth,
                CutAreaHeight = (uint)cutAreaHeight,
                AlignMarkNeeded = alignMarkNeeded,
                AlignFlag = AlignMarkFlag,
                AlignMarkCount = AlignMarkCount
            };

            // Mark 1 is at the fixed offset (FCM_X1, FCM_Y1). Marks 2 and 3 are measured back from
            // the full width, and marks 3 and 4 back from the full height, each after first taking
            // 6.0 off the full size. The marks therefore go round the corners in order 1, 2, 3, 4.
            // For example, AllWidth 320.0 gives (314.0 × 100) = 31400 minus FCM_X2 for marks 2 and
            // 3.
            int alignMark1X = AlignMarkInfo.FCM_X1;
            int alignMark1Y = AlignMarkInfo.FCM_Y1;
            int alignMark2X = ((info.AllWidth - 6.0) * 100.0).ToInt() - AlignMarkInfo.FCM_X2;
            int alignMark2Y = AlignMarkInfo.FCM_Y1;
            int alignMark3X = ((info.AllWidth - 6.0) * 100.0).ToInt() - AlignMarkInfo.FCM_X2;
            int alignMark3Y = ((info.AllHeight - 6.0) * 100.0).ToInt() - AlignMarkInfo.FCM_Y2;
            int alignMark4X = AlignMarkInfo.FCM_X1;
            int alignMark4Y = ((info.AllHeight - 6.0) * 100.0).ToInt() - AlignMarkInfo.FCM_Y2;

            // The mark positions are set whether or not alignMarkNeeded is true.
            section.AlignMark1X = alignMark1X;
            section.AlignMark1Y = alignMark1Y;
            section.AlignMark2X = alignMark2X;
            section.AlignMark2Y = alignMark2Y;
            section.AlignMark3X = alignMark3X;
            section.AlignMark3Y = alignMark3Y;
            section.AlignMark4X = alignMark4X;
            section.AlignMark4Y = alignMark4Y;

            return section;
        }

        #endregion

        #region XML からの変換

        /// <summary>
        /// The size is taken from the XML as stored, in the sc units that ToXml writes, and ToInt
        /// only turns it into an int. The mat id is not checked here.
        /// </summary>
        internal static FcmxCutDataHeaderSection FromXml(Fcmxcore.CutDataHeaderSection cutDataHeaderSection)
        {

            return new FcmxCutDataHeaderSection(
                 cutDataHeaderSection.CuttingMatId,
                 cutDataHeaderSection.CuttingAreaWidth.ToInt(),
                 cutDataHeaderSection.CuttingAreaHeight.ToInt());

        }

        #endregion


        /// <summary>
        /// Maps each of the 20 handled mat types to its file id, from 0x00 to 0x13. Any other enum
        /// value throws ArgumentException.
        /// </summary>
        static int GetCuttingMatID(CanvasMatType canvasMatType)
        {
            switch (canvasMatType)
            {
                case CanvasMatType.Inch12P: return 0x00;
                case CanvasMatType.Inch24P: return 0x01;
                case CanvasMatType.None: return 0x02;
                case CanvasMatType.Inch12L: return 0x03;
                case CanvasMatType.Inch24L: return 0x04;
                case CanvasMatType.A4P: return 0x05;
                case CanvasMatType.A4L: return 0x06;
                case CanvasMatType.LetterP: return 0x07;
                case CanvasMatType.LetterL: return 0x08;
                case CanvasMatType.PostCardP: return 0x09;
                case CanvasMatType.PostCardL: return 0x0A;
                case CanvasMatType.Tiling: return 0x0B;
                case CanvasMatType.ImageTraceMat: return 0x0C;
                case CanvasMatType.RollFeederP: return 0x0D;
                case CanvasMatType.RollFeederL: return 0x0E;
                case CanvasMatType.A3P: return 0x0F;
                case CanvasMatType.A3L: return 0x10;
                case CanvasMatType.LedgerP: return 0x11;
                case CanvasMatType.LedgerL: return 0x12;
                case CanvasMatType.Free: return 0x13;
                default: throw new ArgumentException("CanvasSizeType not found");
            }
        }



        /// <summary>
        /// The inverse of GetCuttingMatID for the same 20 ids, so a type written and read back
        /// comes out unchanged.
        /// </summary>
        static CanvasMatType GetCanvasSizeType(int cuttingMatID)
        {
            switch (cuttingMatID)
            {
                case 0x00: return CanvasMatType.Inch12P;
                case 0x01: return CanvasMatType.Inch24P;
                case 0x02: return CanvasMatType.None;  // Other_P は送られてこないので None にして業務でカバー
                case 0x03: return CanvasMatType.Inch12L;
                case 0x04: return CanvasMatType.Inch24L;
                case 0x05: return CanvasMatType.A4P;
                case 0x06: return CanvasMatType.A4L;
                case 0x07: return CanvasMatType.LetterP;
                case 0x08: return CanvasMatType.LetterL;
                case 0x09: return CanvasMatType.PostCardP;
                case 0x0A: return CanvasMatType.PostCardL;
                case 0x0B: return CanvasMatType.Tiling;
                case 0x0C: return CanvasMatType.ImageTraceMat;
                case 0x0D: return CanvasMatType.RollFeederP;
                case 0x0E: return CanvasMatType.RollFeederL;
                case 0x0F: return CanvasMatType.A3P;
                case 0x10: return CanvasMatType.A3L;
                case 0x11: return CanvasMatType.LedgerP;
                case 0x12: return CanvasMatType.LedgerL;
                case 0x13: return CanvasMatType.Free;
                default: throw new ArgumentException("CanvasSizeType not found");
            }
        }

        /// <summary>
        /// Maps ids 0x00 and 0x01 to themselves and both roll feeder ids, 0x0D and 0x0E, to 0x02.
        /// Every other id falls back to 0x00; for example, 0x05 (A4P) gives 0x00.
        /// </summary>
        private static int convertFcmSheetIdFromFcmxMatId(int cuttingMatId)
        {
            switch (cuttingMatId)
            {
                case 0x00:
                    return 0x00;
                case 0x01:
                    return 0x01;
                case 0x0d:
                case 0x0e:
                    return 0x02;
                default:
                    return 0x00;
            }

        }

    }
}
