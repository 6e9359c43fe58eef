using static ScanCanvas.Figure.LineProperty;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// One path of a piece: how it is cut or drawn and its line segments.
    /// </summary>
    public abstract class FcmxPathSectionBase
    {
        /// <summary>
        /// How the path is cut or drawn; null when the file did not say.
        /// </summary>
        public CutDrawType? CutDrawType { get; }

        /// <summary>
        /// The path's line segments, or its stones for a rhinestone path.
        /// </summary>
        public FcmxLineSegmentSection LineSegmentSection { get; }

        /// <summary>
        /// A path of the given kind and segments.
        /// </summary>
        protected FcmxPathSectionBase(CutDrawType? cutDrawType, FcmxLineSegmentSection lineSegmentSection)
        {
            CutDrawType = cutDrawType;
            LineSegmentSection = lineSegmentSection;
        }
    }
}
