/*
 * A set of free-form point handles that can pick one relation per handle and group the picks by
 * figure. AddRange adds through the set, so a handle already present is not added twice.
 */
using System.Collections.Generic;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    public class UIFreeFormElementPointList : HashSet<IUIFreeFormElementPoint>
    {
        public HashSet<IUIFreeFormElementPoint> Points
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// A handle whose only point is a start point contributes that start point. Any other
        /// handle contributes its first relation in Segments that is not a start point. A handle
        /// whose relations are all start points contributes nothing. AddIfNotExist keeps two
        /// handles on the same relation from adding it twice.
        /// </summary>
        public Dictionary<PathSegmentCollection, FreeFormPointRelationList> ExcludeStartPoint()
        {
            var dic = new Dictionary<PathSegmentCollection, FreeFormPointRelationList>();

            foreach (var point in Points)
            {
                if(point.Segments.Points.Count == 1)
                {
                    if (point.Segments.Points[0].IsStartPoint())
                    {
                        var start = point.Segments.Points[0];
                        if (!dic.ContainsKey(start.Figure))
                        {
                            dic.Add(start.Figure, new FreeFormPointRelationList());
                        }
                        dic[start.Figure].AddIfNotExist(start);
                        continue;
                    }
                }

                foreach (var segment in point.Segments)
                {
                    if(!segment.IsStartPoint())
                    {
                        if (!dic.ContainsKey(segment.Figure))
                        {
                            dic.Add(segment.Figure, new FreeFormPointRelationList());
                        }
                        dic[segment.Figure].AddIfNotExist(segment);
                        break;
                    }
                }
            }

            return dic;
        }

        public void AddRange(IEnumerable<IUIFreeFormElementPoint> pointCollection)
        {
            foreach(var point in pointCollection)
            {
                this.Points.Add(point);
            }
        }
    }
}
