using System.Collections.Generic;
using System.Linq;
using Fcmcore;

namespace ScanCanvas.Fcm
{
    /// <summary>
    /// The pieces of a cut file, in file order.
    /// </summary>
    public class FcmPieceTable
    {
        internal FcmPieceTable(LoadFcmData.Types.PieceTableHeaderSection pieceTable)
        {
            Piece = pieceTable.PieceHeaderSection.Select(piece => new FcmPieceSection(piece)).ToList();
        }

        /// <summary>
        /// The pieces.
        /// </summary>
        public IReadOnlyList<FcmPieceSection> Piece { get; }
    }
}
