/*
 * Keeps an ordered list of point relations, each pairing a segment with a point kind, and answers
 * whether a given segment is referenced. Because it exposes a public GetEnumerator, callers can
 * use it directly in a foreach loop.
 */
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Figure
{
    public class FreeFormPointRelationList
    {
        public IList<FreeFormPointRelation> Points { get; } = new List<FreeFormPointRelation>();

        public void Add(FreeFormPointRelation point)
        {
            Points.Add(point);
        }

        /// <summary>
        /// Duplicates are detected through List.Contains, which uses the relation type's own
        /// Equals. Each call scans the whole list, so the cost grows with its length.
        /// </summary>
        public void AddIfNotExist(FreeFormPointRelation rel)
        {
            if (!Points.Contains(rel))
            {
                Add(rel);
            }
        }

        public IEnumerator<FreeFormPointRelation> GetEnumerator()
        {
            return Points.GetEnumerator();
        }

        /// <summary>
        /// Both the segment and the kind must match. The segment is compared with ==, so a
        /// different segment object with equal coordinates does not count.
        /// </summary>
        public bool Contains(IFreeFormSegment segment, FreeFormPointRelation.PointKind pointKind)
        {
            foreach (var point in Points)
            {
                if (point.Segment == segment && point.Kind == pointKind) return true;
            }

            return false;
        }

        /// <summary>
        /// Relations of kind LineStart or BezierStart are skipped, so a segment counts as contained
        /// only through a relation of some other kind. An empty list gives false.
        /// </summary>
        public bool Contains(IFreeFormSegment segment)
        {
            foreach (var point in Points)
            {
                switch (point.Kind)
                {
                    case FreeFormPointRelation.PointKind.LineStart:
                    case FreeFormPointRelation.PointKind.BezierStart:
                        continue;
                }

                if (point.Segment == segment)
                    return true;
            }

            return false;
        }
    }
}
