/*
 * Wraps a path segment collection with per-path export attributes (cut or draw type, line type,
 * fill flag, rhinestone, pierce and stone size) so they travel with the geometry. Create applies
 * one attribute set to a batch of segments, and Clone carries every attribute onto the cloned base
 * geometry.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Figure;
using static ScanCanvas.Figure.LineProperty;

namespace ScanCanvas.Fcmx
{
    public class FcmPathSegmentCollection : PathSegmentCollection
    {
        public CutDrawType CutDraw { get; }
        public LineType Line { get; }
        public int StoneSize { get; }
        public bool IsRhinestone { get; }
        public bool IsPierce { get; }
        public bool PaintTheFaceWhenDrawing { get; }
        /// <summary>
        /// The private setter lets Create clear this flag on the first figure of a pierce batch
        /// after construction.
        /// </summary>
        public bool IsRhinestoneInGroup { get; private set; }

        public FcmPathSegmentCollection(PathSegmentCollection segmentCollection, CutDrawType cutDraw,
            LineType line = LineType.Line, bool paintTheFaceWhenDrawing = false,
            bool isRhinestone = false, bool isPierce = false, int stoneSize = 0, bool isRhinestoneInGroup = false)
            : base(segmentCollection.Items, segmentCollection.Closed)
        {
            CutDraw = cutDraw;
            Line = line;
            PaintTheFaceWhenDrawing = paintTheFaceWhenDrawing;
            IsRhinestone = isRhinestone;
            StoneSize = stoneSize;
            IsRhinestoneInGroup = isRhinestoneInGroup;
            IsPierce = isPierce;
        }

        /// <summary>
        /// For a pierce batch every wrapper is first flagged IsRhinestoneInGroup and then the first
        /// is cleared, so three pierce figures give false, true, true. With isPierce set, an empty
        /// segments sequence makes First throw InvalidOperationException.
        /// </summary>
        public static List<PathSegmentCollection> Create(IEnumerable<PathSegmentCollection> segments,
            CutDrawType cutDraw, LineType line, bool paintTheFaceWhenDrawing,
            bool isRhinestone = false, bool isPierce = false, int stoneSize = 0, bool isRhinestoneInGroup = false)
        {
            var figures = segments.Select(segment =>
                new FcmPathSegmentCollection(segment, cutDraw, line, paintTheFaceWhenDrawing, isRhinestone, isPierce,
                    stoneSize, isRhinestoneInGroup || isPierce)).ToList<PathSegmentCollection>();

            if (isPierce)
            {
                (figures.First() as FcmPathSegmentCollection).IsRhinestoneInGroup = false;
            }

            return figures;
        }

        public override PathSegmentCollection Clone()
        {
            return new FcmPathSegmentCollection(base.Clone(), CutDraw, Line, PaintTheFaceWhenDrawing, IsRhinestone, IsPierce, StoneSize, IsRhinestoneInGroup);
        }
    }
}
