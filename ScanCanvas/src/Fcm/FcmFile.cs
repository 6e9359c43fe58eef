using System.Collections.Generic;
using System.Linq;
using FCM.Core;
using Fcmcore;

namespace ScanCanvas.Fcm
{
    /// <summary>
    /// A cut file as read back from its bytes: its header, its cut data and what its paths hold.
    /// </summary>
    public class FcmFile
    {
        private const string RollFormatIdentifier = "#RCM";

        private readonly string formatIdentifier;

        FcmFile(LoadFcmData data)
        {
            // The reader gives an empty message for bytes it cannot read, so a missing header is
            // the sign of a read error.
            IsReadError = data.FileHeader == null || data.PieceTableHeader == null;
            if (IsReadError)
            {
                return;
            }
            formatIdentifier = data.FileHeader.FormatIdentifier;
            FileHeader = new FcmFileHeader(data.FileHeader);
            CutData = new FcmCutData(new FcmPieceTable(data.PieceTableHeader));
        }

        /// <summary>
        /// Reads the bytes of a cut file. Bytes that cannot be read give a file whose IsReadError
        /// is true.
        /// </summary>
        public static FcmFile Create(byte[] data)
        {
            return new FcmFile(FcmData.FromFCM(data));
        }

        /// <summary>
        /// True when the bytes could not be read; the other members are then empty.
        /// </summary>
        public bool IsReadError { get; }

        /// <summary>
        /// The file header, or null after a read error.
        /// </summary>
        public FcmFileHeader FileHeader { get; }

        /// <summary>
        /// The cut data, or null after a read error.
        /// </summary>
        public FcmCutData CutData { get; }

        /// <summary>
        /// True for a file made for the roll feeder ("#RCM").
        /// </summary>
        public bool IsRollFeeder => formatIdentifier == RollFormatIdentifier;

        /// <summary>
        /// True when a path asks for the scanner's position correction.
        /// </summary>
        public bool IncludeNeedAdjustPosition => Paths.Any(p => p.PathHeader.CorrectionByScannerCorrectionValue);

        /// <summary>
        /// True when a path is a perforating line.
        /// </summary>
        public bool IncludePerforating => Paths.Any(p => p.PathHeader.IsPerforating);

        /// <summary>
        /// True when a path holds rhinestones; perforating holes do not count.
        /// </summary>
        public bool IncludeRhinestone => Paths.Any(p => p.PathHeader.Rhinestone && !p.PathHeader.IsPerforating);

        private IEnumerable<FcmPathSection> Paths => CutData?.PieceTable.Piece.SelectMany(piece => piece.Paths) ?? Enumerable.Empty<FcmPathSection>();
    }
}
