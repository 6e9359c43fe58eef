namespace ScanCanvas.Fcm
{
    /// <summary>
    /// The cut data of a cut file.
    /// </summary>
    public class FcmCutData
    {
        internal FcmCutData(FcmPieceTable pieceTable)
        {
            PieceTable = pieceTable;
        }

        /// <summary>
        /// The pieces to cut.
        /// </summary>
        public FcmPieceTable PieceTable { get; }
    }
}
