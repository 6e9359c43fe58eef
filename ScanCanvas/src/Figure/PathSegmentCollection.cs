/*
 * Holds an ordered list of free-form segments forming one outline, open or closed, and offers
 * editing, transforms and measurement over it. The closed flag is stored apart from the geometry:
 * Close appends a joining Line when the ends differ, and Open rotates the list so the path
 * restarts at a removed segment. Length and Area are cached against ToString(), which also decides
 * equality and hash codes. StartPoint and EndPoint index Items directly, so the members that use
 * them expect at least one segment.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Figure
{
    public class PathSegmentCollection
    {
        public int Count => Items.Count;
        public void Remove(IFreeFormSegment item) => Items.Remove(item);
        public void Add(IFreeFormSegment item) => Items.Add(item);
        public void Add(IEnumerable<IFreeFormSegment> items) => Items.AddRange(items);

        /// <summary>
        /// Unlike the constructor, this only sets the flag and adds no closing segment.
        /// </summary>
        public void Add(IEnumerable<IFreeFormSegment> items, bool isClosed)
        {
            Items.AddRange(items);
            closed = isClosed;
        }

        public void Clear() => Items.Clear();

        internal DoublePoint StartPoint => Items[0].StartPoint;

        internal DoublePoint EndPoint
        {
            get => Items[Items.Count - 1].EndPoint;
            private set => Items[Items.Count - 1].EndPoint = value;
        }

        private bool closed = false;
        public bool Closed
        {
            get => closed;
            // Assigning Closed changes only the flag; unlike Close, it neither adds nor removes
            // segments.
            set => closed = value;
        }

        private bool IsClosed()
        {
            // This is an exact floating-point comparison of the first start point with the last
            // end point, and the constructor uses it to decide whether a closing line is needed.
            if (Items.Count < 2) return false;

            var start = StartPoint;
            var end = EndPoint;
            return start.X == end.X && start.Y == end.Y;
        }

        public void Close()
        {
            // This returns early whenever the flag is already set, even if the end points differ.
            if (closed) return;
            if((EndPoint.X != StartPoint.X) || (EndPoint.Y != StartPoint.Y))
            {
                // For example, segments A→B and B→C get an added Line C→A.
                Items.Add(new Line(EndPoint, StartPoint));
            }
            closed = true;
        }

        public void Open(IFreeFormSegment segment)
        {
            if (!closed) return;

            var index = Items.IndexOf(segment);
            if (index == -1) return;

            // For example, with [s0,s1,s2,s3] and segment s2 this gives [s0,s1,s3] and then
            // [s3,s0,s1], so the path now starts at s2's end and finishes at s2's start.
            Items.RemoveAt(index);

            var removeRange = Items.GetRange(0, index);
            Items.RemoveRange(0, index);

            Items.AddRange(removeRange);

            closed = false;
        }

        /// <summary>
        /// Each enumeration clones again; edits to the clones never reach Items.
        /// </summary>
        public IEnumerable<IFreeFormSegment> FreeFormSegments => CloneItems();

        ///<summary>
        /// Free Form Segments
        ///</summary>
        public List<IFreeFormSegment> Items { get; private set; } = new List<IFreeFormSegment>();


        public PathSegmentCollection() { }
        public PathSegmentCollection(IEnumerable<IFreeFormSegment> segments, bool isClosed)
        {
            this.Items.AddRange(segments);

            // closed is still false at this point, so Close is not skipped and appends the joining
            // line.
            if(isClosed && !IsClosed())
            {
                Close();
            }

            this.closed = isClosed;
        }
        public IEnumerable<IFreeFormSegment> CloneItems()
            => Items.Select((item) => item.Clone());


        public virtual PathSegmentCollection Clone()
            => new PathSegmentCollection(CloneItems(), Closed);

        public void Rotate(DoublePoint centerPoint, double angle)
        {
            // Items is replaced with the results of item.Rotate, so references to the old segments
            // no longer point into the list.
            Items = GetRotation(centerPoint, angle).ToList();
        }

        private IEnumerable<IFreeFormSegment> GetRotation(DoublePoint centerPoint, double angle)
            => Items.Select((item) => item.Rotate(centerPoint, angle));

        public IFreeFormSegment SetSegmentType(IFreeFormSegment segment, FreeFormSegmentType freeFormSegmentType)
        {
            if (freeFormSegmentType == segment.Type) return segment;

            // If segment is not in Items, the converted segment is still returned but the list is
            // left unchanged.
            var converted = segment.ChangeSegmentType();

            var index = Items.IndexOf(segment);
            if(index != -1)
            {
                Items[index] = converted;
            }

            return converted;
        }

        /// <summary>
        /// Works in two passes. Each relation whose kind is neither Normal nor BezierStart deletes
        /// its segment and hands that segment's start point to the next one, so the outline stays
        /// joined. Each Normal or BezierStart relation then drops the first segment.
        /// </summary>
        public void RemovePoints(FreeFormPointRelationList list)
        {
            var removedSegments = new HashSet<IFreeFormSegment>();

            // This query is lazy and runs only in the second loop, after the first loop has
            // already edited Items.
            var noBeizerRels = list.Points.Where((rel) => rel.Kind == FreeFormPointRelation.PointKind.Normal || rel.Kind == FreeFormPointRelation.PointKind.BezierStart);

            foreach (var rel in list.Points.Where((rel) => rel.Kind != FreeFormPointRelation.PointKind.Normal && rel.Kind != FreeFormPointRelation.PointKind.BezierStart))
            {
                // A segment already deleted by an earlier relation is skipped.
                if (removedSegments.Contains(rel.Segment)) continue;

                // When a closed outline has fewer than 3 segments, or an open one fewer than 2,
                // the whole list is cleared and any remaining relations are ignored.
                if ((closed && Items.Count < 3) || (!closed && Items.Count < 2))
                {
                    Items.Clear();
                    return;
                }

                for(var i = 0; i < Items.Count; i++)
                {
                    if(Items[i] == rel.Segment)
                    {
                        var start = Items[i].StartPoint;

                        // For example, removing s2 from a closed [s0,s1,s2] sets s0's start to
                        // s2's start, which is s1's end. Removing the last segment of an open
                        // outline passes its start to no segment.
                        if(i == Items.Count - 1 && closed)
                        {
                            Items[0].StartPoint = start;
                        }
                        else if(i + 1 < Items.Count)
                        {
                            Items[i + 1].StartPoint = start;
                        }

                        removedSegments.Add(Items[i]);
                        Items.RemoveAt(i);
                        break;
                    }
                }
            }

            foreach (var rel in noBeizerRels)
            {
                // The same minimum-count rule is checked again before each removal from the front.
                if ((closed && Items.Count < 3) || (!closed && Items.Count < 2))
                {
                    Items.Clear();
                    return;
                }

                // Start kinds come only for the first point of an open figure, so each drops the
                // current first segment.
                Items.RemoveAt(0);
            }
        }



        public PathSegmentCollection TransformBy(Matrix<double> matrix)
        {
            // This changes this instance in place and returns it for chaining; it does not return
            // a copy.
            Items = Items.Select((seg) => seg.TransformBy(matrix)).ToList();
            return this;
        }

        public Rect GetBounds()
            => Items.Select((s) => s.Bounds).Union();

        public Rect Bounds => GetBounds();

        public void InsertSegment(HashSet<IFreeFormSegment> segments)
        {
            for(var i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                // The caller's set is consumed as matches are found. The loop then steps over the
                // pieces from Divide, which are divided again only if they are themselves in the
                // set.
                if (segments.Contains(item))
                {
                    Items.RemoveAt(i);
                    Items.InsertRange(i, item.Divide());
                    segments.Remove(item);
                }
            }
        }

        public static PathSegmentCollection FromRect(Rect rect, bool clockwise = false)
        {
            // The four edges end where they began, so the constructor adds no closing line. With
            // clockwise set, the top edge is traced first.
            if (!clockwise)
            {
                return new PathSegmentCollection(
                    new Line[]
                    {
                        new Line(rect.TopLeft, rect.BottomLeft),
                        new Line(rect.BottomLeft, rect.BottomRight),
                        new Line(rect.BottomRight, rect.TopRight),
                        new Line(rect.TopRight, rect.TopLeft)
                    }, true);
            }
            else
            {
                return new PathSegmentCollection(
                    new Line[]
                    {
                        new Line(rect.TopLeft, rect.TopRight),
                        new Line(rect.TopRight, rect.BottomRight),
                        new Line(rect.BottomRight, rect.BottomLeft),
                        new Line(rect.BottomLeft, rect.TopLeft)
                    }, true);
            }
        }

        public static PathSegmentCollection FromPolygon2D(Polygon2D polygon, bool close = true)
        {
            // A polygon with n vertices gives n−1 lines, so 4 vertices give 3. When close is true,
            // the constructor adds the fourth line unless the last vertex repeats the first.
            return new PathSegmentCollection(polygon.Take(polygon.Count - 1).Zip(polygon.Skip(1), (p1, p2) => new Line(p1.X, p1.Y, p2.X, p2.Y)), close);
        }

        /// <summary>
        /// Lines joining consecutive points; close adds the line back to the first point.
        /// </summary>
        public static PathSegmentCollection FromPoints(IEnumerable<DoublePoint> points, bool close = true)
        {
            var list = points.ToList();
            // For points P, Q, R this makes P→Q and Q→R, and the constructor adds R→P when close
            // is true.
            return new PathSegmentCollection(list.Zip(list.Skip(1), (p1, p2) => new Line(p1, p2)), close);
        }

        /// <summary>
        /// This outline followed by the others.
        /// </summary>
        public IEnumerable<PathSegmentCollection> Concat(IEnumerable<PathSegmentCollection> others) => new[] { this }.Concat(others);

        internal List<DoublePoint> GetPoints()
        {
            // A closed square made of 4 lines gives 5 points, and the last point equals the first.
            return StartPoint.Concat(Items.Select(seg => seg.EndPoint)).ToList();
        }

        public bool IntersectsWith(PathSegmentCollection other)
        {
            // Every segment pair is tested, so the cost grows with the product of both segment
            // counts.
            return Items.Any((seg) => other.Items.Any((oseg) => oseg.IntersectsWith(seg)));
        }

        public bool Contains(PathSegmentCollection other)
        {
            // The bounds test rejects cheaply first. ReverseDifference keeps the part of other
            // outside self, so an empty result means other lies within self.
            if (!Bounds.Contains(other.Bounds)) return false;

            var self = new PathFigure(this).ToSKPath();
            var path = new PathFigure(other).ToSKPath();

            return self.Op(path, SKPathOp.ReverseDifference).IsEmpty;
        }

        public double Length
        {
            get
            {
                var key = ToString();

                // The value is recomputed when the text key changes and also whenever the cached
                // length is 0, so a zero-length outline is summed on every call. Building the key
                // costs a full ToString each time.
                if (cache != key || cachedLength == 0)
                {
                    cache = key;
                    cachedLength = Items.Sum(seg => seg.Length); 
                }

                return cachedLength;
            }
        }

        /// <summary>
        /// 開始位置と終了位置を反転した新しいインスタンスを作成します。
        /// </summary>
        /// <returns>反転した新しいインスタンス</returns>
        public PathSegmentCollection Reverse() => new PathSegmentCollection(Items.Select(seg => seg.Reverse()).Reverse(), Closed);


        /// <summary>
        /// The position is an arc length from the start, and point-like segments are skipped. On a
        /// closed outline of length 10, -4 wraps to 6, and 23 passes the outer loop twice, 23→13→3,
        /// ending 3 units into the first segment.
        /// </summary>
        public Tuple<DoublePoint, Angle> GetPointAndAngle(double position)
        {
                do
                {
                    while (Closed && position < 0 && Length > 0) position += Length;

                    foreach (var seg in Items.Where((seg) => !seg.IsPoint()))
                    {
                        if (position > seg.Length)
                        {
                            position -= seg.Length;
                        }
                        else
                        {
                            return seg.GetPointAndAngle(position);
                        }
                    }
                }
                while (Closed && Length > 0);

                // Only an open outline gets here. The leftover past the end is added to the last
                // segment's length, so the point is asked for beyond that segment's end.
                return Items.Last().GetPointAndAngle(Items.Last().Length + position);
        }

        public Tuple<double, double> GetPosition(DoublePoint point)
        {
            // The closest segment wins by the distance in Item2, and ties go to the earlier one.
            // The result is the lengths of the segments before it plus the offset within it,
            // paired with that distance.
            var nearest = Items.OrderBy(seg => seg.GetPosition(point).Item2).First();
            var total = 0.0;

            foreach (var seg in Items)
            {
                if (nearest != seg)
                {
                    total += seg.Length;
                    continue;
                }

                var lengthAndDistance = seg.GetPosition(point);

                return Tuple.Create<double, double>(lengthAndDistance.Item1 + total, lengthAndDistance.Item2);
            }

            throw new NotSupportedException();
        }

        public void InsertPoint(DoublePoint point)
        {
            var nearest = Items.OrderBy(seg => seg.GetPosition(point).Item2).First();
            var index = Items.IndexOf(nearest);
            Items.RemoveAt(index);
            // A curved nearest segment becomes two straight lines, so its curvature is lost.
            Items.InsertRange(index, new Line[] { new Line(nearest.StartPoint, point), new Line(point, nearest.EndPoint) });
        }

        public override string ToString()
        {
            if (Items.Count == 0) return string.Empty;

            // The text is "M", then the start, then each segment's text, then "Z" if closed. It
            // serves as the cache key for Length and Area and as the identity for Equals.
            return $"M{StartPoint}{string.Concat(Items)}{(Closed ? "Z" : "")}";
        }

        public override bool Equals(object other)
        {
            return other is PathSegmentCollection oCollection && Equals(oCollection);
        }

        public bool Equals(PathSegmentCollection other) => this.ToString() == other.ToString();

        /// <summary>
        /// This stays consistent with Equals because both are built from ToString().
        /// </summary>
        public override int GetHashCode() => ToString().GetHashCode();

        /// <summary>
        /// Only segment end points are used, so curves appear here as straight chords.
        /// </summary>
        public Polygon2D Polygon => new Polygon2D(GetPoints().Select(p => p.ToPoint2D()));

        public double Area
        {
            get
            {
                var key = ToString();

                if (areaCache != key || cachedArea == 0)
                {
                    areaCache = key;

                    // Each segment is flattened first, so curves add to the area, whereas Polygon
                    // and IsClockwise use end points only. This value is also recomputed whenever
                    // it is 0.
                    cachedArea = Math.Abs(new PathSegmentCollection(Items.SelectMany(seg => seg.Flattened), Closed).Polygon.GetArea());
                }

                return cachedArea;
            }
        }

        public bool IsClockwise => Polygon.IsClockwise();

        /// <summary>
        /// These string keys hold the ToString() text from when cachedLength and cachedArea were
        /// last computed.
        /// </summary>
        private string cache;
        private string areaCache;
        private double cachedLength;
        private double cachedArea;
    }
}
