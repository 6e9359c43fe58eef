using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;
using LoadPiece = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection;

namespace ScanCanvas.Fcm
{
    /// <summary>
    /// One piece of a cut file: its paths and the transform that places them.
    /// </summary>
    public class FcmPieceSection
    {
        internal FcmPieceSection(LoadPiece piece)
        {
            // The file keeps the matrix as a11 a21 a12 a22 a13 a23, where row 1 gives x and row 2
            // gives y.
            AffineTransform = new AffineTransform(Matrix.Create(
                piece.AffineTransformationMatrixA11, piece.AffineTransformationMatrixA21,
                piece.AffineTransformationMatrixA12, piece.AffineTransformationMatrixA22,
                piece.AffineTransformationMatrixA13, piece.AffineTransformationMatrixA23));
            Paths = piece.PathHeaderSection.SelectMany(FcmPathSection.Create).ToList();
        }

        /// <summary>
        /// The paths. A rhinestone path holding several stones counts one path a stone.
        /// </summary>
        public IReadOnlyList<FcmPathSection> Paths { get; }

        /// <summary>
        /// Maps the paths' coordinates to the canvas.
        /// </summary>
        public AffineTransform AffineTransform { get; }
    }
}
