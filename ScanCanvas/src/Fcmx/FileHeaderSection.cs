/*
 * Holds the file header for FCMX saves and produces the header for legacy FCM export. FCMX writes
 * text metadata, thumbnail block size and the machine/OS stamp, with nulls replaced by empty
 * strings. The FCM path chooses its format identifier and thumbnail block size from the canvas mat
 * type and align-mark state. Readers build a new header from either format, and CheckVersion
 * compares the stored version with CurrentFileVersion.
 */
using ScanCanvas;
using ScanCanvas.Fcm;
using ScanCanvas.Fcmx;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class FileHeaderSection
    {
        public string FormatIdentifier => "#FCMX";

        private const string FcmMatFormatIdentifier = "#FCM";
        private const string FcmRollFormatIdentifier = "#RCM";
        private const string VcmFormatIdentifier = "#VCM";

        public const string CurrentFileVersion = "0100";

        /// <summary>
        /// The roll-feeder check comes first, so a roll canvas gets the roll identifier even when
        /// align marks are visible; the VCM identifier is used only for non-roll canvases showing
        /// marks.
        /// </summary>
        public static string GetFcmFormatId(ICanvasManager canvasManager)
        {
            if (canvasManager.TypeForFCM == CanvasMatType.RollFeederP || canvasManager.TypeForFCM == CanvasMatType.RollFeederL)
            {
                return FcmRollFormatIdentifier;
            }

            if (canvasManager.AlignMarkActuallyVisible)
            {
                return VcmFormatIdentifier;
            }

            return FcmMatFormatIdentifier;
        }

        /// <summary>
        /// Accepts only the three legacy identifiers, not the FCMX identifier.
        /// </summary>
        public static bool CheckFormatIdentifier(string id)
        {
            return id == FcmMatFormatIdentifier || id == FcmRollFormatIdentifier || id == VcmFormatIdentifier;
        }

        public uint ContentId => 400000002u;

        public string FileVersion { get; set; } = CurrentFileVersion;

        public string SelectLabelName { get; set; }

        public string DesignName { get; set; }

        public static string DefaultStorageMachineModelId = "1APP";

        /// <summary>
        /// Inch12P gives 3×3 blocks; Roll12L, Roll24L and Inch24P give 3×4; every other type falls
        /// back to 3×3.
        /// </summary>
        public static ThumbnailBlockSize GetThumbnailBlockSize(CanvasMatType type)
        {
            switch (type)
            {
                case CanvasMatType.Inch12P:
                    return new ThumbnailBlockSize(3, 3);
                case CanvasMatType.Roll12L:
                case CanvasMatType.Roll24L:
                case CanvasMatType.Inch24P:
                    return new ThumbnailBlockSize(3, 4);
                default:
                    return new ThumbnailBlockSize(3, 3);
            }
        }

        public string AuthorName { get; set; }

        public string CopyrightNotice { get; set; }

        /// <summary>
        /// Private setters, so only the readers in this class can set these; ToXml writes the block
        /// size passed in rather than these values.
        /// </summary>
        public int ThumbnailBlockSizeWidth { get; private set; }

        public int ThumbnailBlockSizeHeight { get; private set; }

        public string ThumbnailImage { get; set; }

        public string StorageMachineModelId { get; set; } = DefaultStorageMachineModelId;

        public uint SaveMachineVer { get; set; }

        public string SaveOsVer { get; set; }

        public Fcmxcore.FileHeaderSection ToXml(ThumbnailBlockSize blockSize)
        {
            return new Fcmxcore.FileHeaderSection
            {
                FileVersion = this.FileVersion,
                SelectLabelName = this.SelectLabelName ?? string.Empty,
                DesignName = this.DesignName ?? string.Empty,
                AuthorName = this.AuthorName ?? string.Empty,
                CopyrightNotice = this.CopyrightNotice ?? string.Empty,
                ThumbnailBlockSizeWidth = blockSize.Width,
                ThumbnailBlockSizeHeight = blockSize.Height,
                ThumbnailImage = this.ThumbnailImage ?? string.Empty,
                StorageMachineModelId = this.StorageMachineModelId,
                SaveMachineVer = this.SaveMachineVer,
                SaveOsVer = this.SaveOsVer ?? string.Empty
            };
        }

        /// <summary>
        /// Builds and returns a new header from the message; the instance it is called on is not
        /// changed.
        /// </summary>
        internal FileHeaderSection FromXml(Fcmxcore.FileHeaderSection fileHeader)
        {
            return new FileHeaderSection
            {
                FileVersion = fileHeader.FileVersion,
                SelectLabelName = fileHeader.SelectLabelName,
                DesignName = fileHeader.DesignName,
                AuthorName = fileHeader.AuthorName,
                CopyrightNotice = fileHeader.CopyrightNotice,
                ThumbnailBlockSizeWidth = fileHeader.ThumbnailBlockSizeWidth,
                ThumbnailBlockSizeHeight = fileHeader.ThumbnailBlockSizeHeight,
                StorageMachineModelId = fileHeader.StorageMachineModelId,
                SaveMachineVer = fileHeader.SaveMachineVer,
                SaveOsVer = fileHeader.SaveOsVer
            };
        }

        /// <summary>
        /// Compares the versions numerically. For example, "0090" gives 90 ≤ 100 and passes, "0200"
        /// gives 200 and fails, and a non-numeric version fails.
        /// </summary>
        public bool CheckVersion()
        {
            if (!int.TryParse(FileVersion, out int version)) return false;

            var current = int.Parse(CurrentFileVersion);

            return version <= current;
        }

        /// <summary>
        /// Values an FCM header doesn't carry keep their property defaults, so FileVersion becomes
        /// CurrentFileVersion and StorageMachineModelId becomes the default id.
        /// </summary>
        public static FileHeaderSection FromFcm(FcmFileHeader fileHeader)
        {
            return new FileHeaderSection
            {
                SelectLabelName = fileHeader.ShortName,
                DesignName = fileHeader.DesignName,
                AuthorName = fileHeader.Author,
                CopyrightNotice = fileHeader.Copyright,
                ThumbnailBlockSizeWidth = fileHeader.ThumbnailBlockCountW,
                ThumbnailBlockSizeHeight = fileHeader.ThumbnailBlockCountH
            };
        }

        public static Fcmcore.SaveFcmData.Types.FileHeaderSection ToFcm(uint machineVer, byte[] bmpBytes, ICanvasManager canvasManager)
        {
            var fcmFileHeader = new Fcmcore.SaveFcmData.Types.FileHeaderSection();

            // Both the block size and the identifier depend on the canvas, so the header matches
            // the mat chosen for export.
            var blockSize = GetThumbnailBlockSize(canvasManager.TypeForFCM);
            var identifier = GetFcmFormatId(canvasManager);

            fcmFileHeader.FormatIdentifier = identifier;
            fcmFileHeader.ThumbnailBlockSizeWidth = blockSize.Width;
            fcmFileHeader.ThumbnailBlockSizeHeight = blockSize.Height;
            // CopyFrom copies the bitmap bytes into an immutable ByteString.
            fcmFileHeader.ThumbnailBytes = Google.Protobuf.ByteString.CopyFrom(bmpBytes);
            fcmFileHeader.StorageMachineModelId = DefaultStorageMachineModelId;
            fcmFileHeader.SaveMachineVer = machineVer;

            if (canvasManager.AlignMarkActuallyVisible)
            {
                // Sets the lowest FileType bit under the same align-mark condition as the VCM
                // identifier, and leaves any other bits untouched.
                fcmFileHeader.FileType |= 1u;
            }

            return fcmFileHeader;
        }
    }
}
