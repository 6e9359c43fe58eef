/*
 * Keeps an ordered list of outlines, each a PathSegmentCollection, and treats them as one path;
 * the file also holds a Pen with stroke and fill settings. Transform, rotate, bounds, length and
 * intersection calls are passed on to each outline. Positions along the path are one running
 * length across the outlines in list order, so GetPointAndAngle, GetPosition, GetLengthUntilPath
 * and GetFitPath agree on which outline a length falls in. EraseWith splits outlines against
 * another set's closed outlines. GetRegions and AdjustRegions sort outlines into outer boundaries
 * and holes by area, containment and winding direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Geometry;
using ScanCanvas.Skia;
using ScanCanvas.Structures;
using MathNet.Numerics.LinearAlgebra;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// Assign, the sequence constructor and Clone store the result of each outline's Clone rather
    /// than the outline passed in, while TransformBy and Rotate change the held outlines in place.
    /// </summary>
    public class PathSegmentCollections
    {
        public int Count
        {
            get { return Figures.Count; }
        }

        public List<PathSegmentCollection> Figures { get; } = new List<PathSegmentCollection>();

        public PathSegmentCollections()
        {
        }

        public PathSegmentCollections(IEnumerable<PathSegmentCollection> figures)
        {
            Assign(figures);
        }

        public void Assign(IEnumerable<PathSegmentCollection> figures)
        {
            Figures.Clear();
            Figures.AddRange(figures.Select(figure => figure.Clone()));
        }

        public PathSegmentCollections Clone()
        {
            var pathes = new PathSegmentCollections();
            pathes.Figures.AddRange(Figures.Select(figure => figure.Clone()));
            return pathes;
        }

        /// <summary>
        /// Changes every outline in place and returns this same instance, not a copy, so calls can
        /// be chained.
        /// </summary>
        public PathSegmentCollections TransformBy(Matrix<double> m)
        {
            foreach (var fig in Figures)
            {
                fig.TransformBy(m);
            }
            return this;
        }

        /// <summary>
        /// The argument order differs from the outline's own Rotate, which takes the center first
        /// and the angle second.
        /// </summary>
        public void Rotate(double angle, DoublePoint centerPoint)
        {
            foreach (var fig in Figures)
            {
                fig.Rotate(centerPoint, angle);
            }
        }

        public Rect GetBounds()
        {
            return Figures.Select(f => f.Bounds).Union();
        }

        /// <summary>
        /// Recomputed from every outline on each read; nothing is cached.
        /// </summary>
        public Rect Bounds => GetBounds();

        public double Length => Figures.Sum(fig => fig.Length);

        /// <summary>
        /// Reverses both the order of the outlines and the direction of each, so walking the result
        /// visits the original path backwards; the constructor then clones each reversed outline.
        /// </summary>
        public PathSegmentCollections Reverse() => new PathSegmentCollections(Figures.Select(fig => fig.Reverse()).Reverse());

        public bool IntersectsWith(PathSegmentCollections other)
        {
            // True as soon as any pair of outlines, one from each set, intersects; an empty set on
            // either side gives false.
            return Figures.Any(fig => other.Figures.Any(ofig => ofig.IntersectsWith(fig)));
        }

        /// <summary>
        /// With includeInside, an outline lying wholly inside a closed outline of other counts too.
        /// </summary>
        public bool IntersectsWith(PathSegmentCollections other, bool includeInside)
        {
            // The crossing test runs first, and only outlines of other marked Closed are used for
            // the containment test.
            return IntersectsWith(other)
                || (includeInside && Figures.Any(fig => other.Figures.Any(ofig => ofig.Closed && ofig.Contains(fig))));
        }

        /// <summary>
        /// Cuts away the parts of the outlines that lie inside the eraser's closed outlines. A cut
        /// outline is left open; pieces shorter than minLength are dropped. True when anything was
        /// cut away.
        /// </summary>
        public bool EraseWith(PathSegmentCollections eraser, double minLength)
        {
            // The eraser's outlines become one Skia path, used only to test whether each piece's
            // midpoint lies inside.
            var region = new PathGeometry(eraser.Figures).ToSKPath();
            // Every segment of every eraser outline, closed or not, serves as a cut line.
            var eraserSegments = eraser.Figures.SelectMany(fig => fig.Items).ToList();
            var erased = false;
            var result = new List<PathSegmentCollection>();
            foreach (var fig in Figures)
            {
                // runs holds the kept stretches of the outline; a new run starts only when an
                // erased piece follows a non-empty run, so a row of erased pieces leaves no empty
                // runs in the middle.
                var runs = new List<List<IFreeFormSegment>> { new List<IFreeFormSegment>() };
                foreach (var seg in fig.Items)
                {
                    // Every item must be a SegmentBase or the cast throws; the segment is split at
                    // each point where it meets any eraser segment.
                    var points = eraserSegments.SelectMany(eseg => ((SegmentBase)seg).GetIntersectionWith(eseg)).ToList();
                    foreach (var piece in ((SegmentBase)seg).DivideBy(points))
                    {
                        // Because the segment was split at every crossing, the midpoint of a piece
                        // is taken to stand for the whole piece.
                        var mid = piece.GetPointAndAngle(piece.Length / 2).Item1;
                        if (region.Contains((float)mid.X, (float)mid.Y))
                        {
                            erased = true;
                            if (runs[runs.Count - 1].Count > 0) runs.Add(new List<IFreeFormSegment>());
                        }
                        else
                        {
                            runs[runs.Count - 1].Add(piece);
                        }
                    }
                }
                // A single run means no erased piece came after a kept piece, and the original
                // outline object is kept as it was.
                if (runs.Count == 1)
                {
                    result.Add(fig);
                    continue;
                }
                // A closed outline that was cut joins its last piece to its first.
                if (fig.Closed && runs[0].Count > 0 && runs[runs.Count - 1].Count > 0)
                {
                    // Example: a closed square cut once inside its second side gives runs [side 1,
                    // first part of side 2] and [rest of side 2, sides 3 and 4]; prepending the
                    // last run gives one open run that starts at the rest of side 2.
                    runs[0].InsertRange(0, runs[runs.Count - 1]);
                    runs.RemoveAt(runs.Count - 1);
                }
                // Each run becomes an open outline, and runs whose total length is below minLength
                // are dropped, so a run of exactly minLength is kept.
                result.AddRange(runs.Where(run => run.Sum(seg => seg.Length) >= minLength)
                    .Select(run => new PathSegmentCollection(run, false)));
            }
            // The set is replaced only when something was erased, and Assign clones the results
            // again.
            if (erased) Assign(result);
            return erased;
        }

        /// <summary>
        /// 指定位置の点および角度を取得
        /// </summary>
        public Tuple<DoublePoint, Angle> GetPointAndAngle(double position, double offset)
        {
            // Subtracts each outline's length until position falls inside one; offset is added
            // only after that choice, so it can push the query past the chosen outline's end.
            // Example: with lengths 10 and 20, position 15 skips the first and asks the second for
            // 5 + offset, and position 10 already lands in the second at 0.
            foreach (var fig in Figures)
            {
                if (position >= fig.Length)
                {
                    position -= fig.Length;
                    continue;
                }
                return fig.GetPointAndAngle(position + offset);
            }
            // Reached when position is at or beyond the total length, and an empty set gives null.
            // Example: lengths 10 and 20 with position 35 leave 5 after both, so the last outline
            // is asked for 25 + offset, past its own end.
            var lastFigure = Figures.LastOrDefault();
            if(lastFigure == null)
            {
                return null;
            }
            // nullを返さないよう無理やり近傍の点を返す
            return lastFigure.GetPointAndAngle(Figures.Last().Length + position + offset);
        }

        /// <summary>
        /// 指定した点の基準線に沿った位置を返す
        /// </summary>
        public double GetPosition(DoublePoint point)
        {
            // Picks the outline whose own GetPosition gives the smallest second value, and an
            // empty set throws here; that outline's local position is then shifted by the lengths
            // of the outlines before it.
            var fitFig = Figures.OrderBy(fig => fig.GetPosition(point).Item2).First();
            var base_pos = 0.0;
            foreach (var fig in Figures)
            {
                if (fitFig != fig)
                {
                    base_pos += fig.Length;
                }
                else
                {
                    return fig.GetPosition(point).Item1 + base_pos;
                }
            }

            // ここには来ないはず
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// パスがnのパスの始点までの長さを返す
        /// </summary>
        /// <param name="path">パス番目(0から)</param>
        /// <returns>長さ(0からパス番号のパスの初めまで)</returns>
        internal double GetLengthUntilPath(int path)
        {
            // Example: lengths 10, 20 and 30 with path 2 give 30; path 0 gives 0, and a path past
            // the end gives the total length.
            return Figures.Take(path).Sum(f => f.Length);
        }

        /// <summary>
        /// 指定した位置がどのパスの項目に収まるか求める.
        /// </summary>
        /// <param name="position">パス始点を0とした長さ</param>
        /// <returns>該当するパス番号</returns>
        internal int GetFitPath(double position)
        {
            // Same walk as GetPointAndAngle, so a position exactly at an outline's end belongs to
            // the next one. Example: lengths 10 and 20 with position 10 give 1; position 30 or
            // more gives the last index, and an empty set gives -1.
            foreach (var fig in Figures)
            {
                if (position >= fig.Length)
                {
                    position -= fig.Length;
                    continue;
                }
                return Figures.IndexOf(fig);
            }
            return Figures.Count - 1;
        }

        public List<PathSegmentCollections> GetRegions()
        {
            // The winding of the largest-area outline marks outer boundaries, and every outline
            // with the other winding is a candidate hole; an empty set throws here.
            bool outDir = Figures.OrderByDescending(f => f.Area).First().IsClockwise;
            var outers = Figures.Where(f => f.IsClockwise == outDir).ToList();
            var inners = Figures.Except(outers).ToList();
            var regions = outers.ToDictionary(f => f, f => new List<PathSegmentCollection>());
            for (int i = 0; i < inners.Count;)
            {
                var fig = inners[i];
                // A hole goes to the smallest outer that contains it; the index only advances when
                // nothing was removed.
                var reg_fig = outers.Where(f => f.Contains(fig)).OrderBy(f => f.Area).FirstOrDefault();
                if (reg_fig != null)
                {
                    regions[reg_fig].Add(fig);
                    inners.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // Holes that no outer contains are reversed and become regions of their own, with no
            // holes.
            foreach (var inner in inners)
            {
                regions.Add(inner.Reverse(), new List<PathSegmentCollection>());
            }

            // Each region lists its outer outline first and then its holes, and the constructor
            // clones them all.
            return regions.Select(reg => new PathSegmentCollections(reg.Key.Concat(reg.Value))).ToList();
        }

        /// <summary>
        /// 内外になるはずのパスの向きを調整
        /// </summary>
        public PathSegmentCollections AdjustRegions()
        {
            var f_outers = new List<PathSegmentCollection>();
            var f_inners = new List<PathSegmentCollection>();

            // Sorted largest first, so each outer is taken before any smaller outline it could
            // contain.
            var figs = Figures.OrderByDescending(f => f.Area).ToList();

            while (figs.Count > 0)
            {
                // 親
                f_outers.Add(figs.First());
                figs.RemoveAt(0);
                // Any remaining outline inside an outer found so far becomes an inner, so only
                // uncontained outlines are left to become the next outer; a ToList copy is
                // iterated because figs changes inside the loop.
                foreach (var fig in figs.ToList())
                {
                    if (f_outers.Any(outf => outf.Contains(fig)))
                    {
                        f_inners.Add(fig);
                        figs.Remove(fig);
                    }
                }
            }
            // Every outer is turned to the winding of the largest outline and every inner to the
            // opposite one, so an outline nested two levels deep still counts as inner; an empty
            // set throws here.
            var top_dir = f_outers.First().IsClockwise;
            for (int i = 0; i < f_outers.Count; i++)
            {
                if (f_outers[i].IsClockwise != top_dir)
                    f_outers[i] = f_outers[i].Reverse();
            }
            for (int i = 0; i < f_inners.Count; i++)
            {
                if (f_inners[i].IsClockwise == top_dir)
                    f_inners[i] = f_inners[i].Reverse();
            }
            // Outers come first and inners after them, not grouped by region.
            return new PathSegmentCollections(f_outers.Concat(f_inners));
        }

        public override string ToString()
        {
            return string.Concat(Figures.Select(f => f.ToString()));
        }

        public override bool Equals(object other)
        {
            var o = other as PathSegmentCollections;
            return o != null && Equals(o);
        }

        public bool Equals(PathSegmentCollections other)
        {
            // Two sets are equal when their joined outline strings match, so equality rests wholly
            // on PathSegmentCollection.ToString; GetHashCode hashes the same string to stay
            // consistent with it.
            return this.ToString() == other?.ToString();
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
    }

    public class Pen
    {
        /// <summary>
        /// Colors and thickness start at zero, while PierceSize and PenStyle keep their type
        /// defaults.
        /// </summary>
        public Pen()
        {
            StrokeColor = 0;
            StrokeThickness = 0;
            FillColor = 0;
        }

        public static Pen CreateByDefaultSetting()
        {
            // Copies the five current values from the shared FreeFormCommonSetting pen.
            return new Pen
            {
                StrokeColor = FreeFormCommonSetting.Instance.Pen.StrokeColor,
                StrokeThickness = FreeFormCommonSetting.Instance.Pen.StrokeThickness,
                PierceSize = FreeFormCommonSetting.Instance.Pen.PierceSize,
                FillColor = FreeFormCommonSetting.Instance.Pen.FillColor,
                PenStyle = FreeFormCommonSetting.Instance.Pen.PenStyle
            };
        }

        /// <summary>
        /// ARGB color(0,255,0,0) for red.
        /// </summary>
        public long StrokeColor { get; set; }

        public int StrokeThickness { get; set; }

        /// <summary>
        /// ミシン目のサイズ (㎜)
        /// </summary>
        public int PierceSize { get; set; }

        /// <summary>
        /// ARGB color(0,255,0,0) for red.
        /// </summary>
        public long FillColor { get; set; }

        public PenStyle PenStyle { get; set; }
    }
}
