using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using SaveOutline = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// One figure as the files keep it: runs of lines and Beziers that chain end to start.
    /// </summary>
    public class FcmxOutlineList
    {
        /// <summary>
        /// The runs, in order.
        /// </summary>
        public List<FcmxOutline> List { get; }

        /// <summary>
        /// Where the figure ends.
        /// </summary>
        public DoublePoint End { get; }

        /// <summary>
        /// Where the figure starts: the first run's start, or the end when there are no runs.
        /// </summary>
        public DoublePoint Start => List.Count > 0 ? List[0].Start : End;

        /// <summary>
        /// True for a closed figure.
        /// </summary>
        public bool Closed { get; }

        /// <summary>
        /// A figure of the given runs that ends at end.
        /// </summary>
        public FcmxOutlineList(List<FcmxOutline> list, DoublePoint end, bool closed)
        {
            List = list;
            End = end;
            Closed = closed;
        }

        /// <summary>
        /// The runs of a canvas figure.
        /// </summary>
        public static FcmxOutlineList FromFigure(PathSegmentCollection figure)
        {
            var list = FcmxOutline.Split(figure);
            return new FcmxOutlineList(list, list.Count > 0 ? list[list.Count - 1].End : new DoublePoint(), figure.Closed);
        }

        /// <summary>
        /// The canvas figure of the runs.
        /// </summary>
        public PathSegmentCollection ToFigure()
        {
            return new PathSegmentCollection(List.SelectMany(outline => outline.SegmentList), Closed);
        }

        /// <summary>
        /// The runs in the cut file's form.
        /// </summary>
        public IEnumerable<SaveOutline> ToFcm()
        {
            return List.Where(outline => outline.SegmentList.Count > 0).Select(outline => outline.ToFcm());
        }
    }
}
