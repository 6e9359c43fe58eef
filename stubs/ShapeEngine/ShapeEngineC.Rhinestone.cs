// Stand-in for the maker's shape engine (not in the repository), written from its caller
// ScanCanvas Figure/FreeFormRhinestoneBuilder.cs: stone placement on and in an outline.
using System;
using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;

namespace ScanCanvas.Figure.UnionDivide
{
    public partial class ShapeEngineC
    {
        /// <summary>
        /// Most stones one call places.
        /// </summary>
        public const int MaxStoneCount = 10000;

        /// <summary>
        /// Radius in millimetres of a pierce mark: stone size 1, 2 SC across.
        /// </summary>
        private const double PierceRadius = 0.01;

        public IRhinestoneArrangement RhinestoneArrrangeParam { get; set; }

        /// <summary>
        /// Places stones (SVGCircleAttr, centre and radius in millimetres) by the arrangement's
        /// pattern: along the outline, or for the fill patterns wholly inside the even-odd filled
        /// outline. Pierce puts pierce marks along the outline. Fails with ErrS07 when a fill pattern
        /// meets an open figure, and with ErrS05 when a pitch is not positive or more than
        /// MaxStoneCount stones would be placed.
        /// </summary>
        public void CreateRhinestoneData(ref SVGCommandHeader header, ref List<SVGElement> elems)
        {
            var param = RhinestoneArrrangeParam;
            var contours = TakeContours();
            var pierce = param.Pattern == RhinestoneArrangePattern.Pierce;
            var diameter = pierce ? 2 * PierceRadius : param.StoneDiameter / SCPerMM;

            List<PointD> centres;
            switch (param.Pattern)
            {
                case RhinestoneArrangePattern.None:
                    centres = new List<PointD>();
                    break;
                case RhinestoneArrangePattern.AlongLine:
                    centres = AlongLines(contours, diameter + param.AlongLineSpacing / SCPerMM);
                    break;
                case RhinestoneArrangePattern.Pierce:
                    centres = AlongLines(contours, param.PierceSpacing / SCPerMM);
                    break;
                default:
                    if (contours.Any(c => !c.Closed))
                    {
                        Fail(header, "ErrS07");
                        return;
                    }
                    var region = Clipper.Union(new PathsD(contours.Select(c => c.Path)), FillRule.EvenOdd);
                    centres = Fill(param, Clipper.InflatePaths(region, -diameter / 2, JoinType.Round, EndType.Polygon, 2, Precision), diameter);
                    break;
            }
            if (centres == null)
            {
                Fail(header, "ErrS05");
                return;
            }

            Succeed(header);
            elems.AddRange(centres.Select(c => new SVGCircleAttr()
            {
                cx = c.x,
                cy = c.y,
                r = diameter / 2,
                ss = pierce ? 1 : param.RhinestoneSizeSS,
                piercing = pierce
            }));
        }

        /// <summary>
        /// Centres for a fill pattern, given the region the centres may take (the outline inset by
        /// a stone's radius). Pitches are the stone diameter plus the pattern's spacing.
        /// </summary>
        private static List<PointD> Fill(IRhinestoneArrangement param, PathsD inside, double diameter)
        {
            switch (param.Pattern)
            {
                case RhinestoneArrangePattern.LatticeFill:
                    return Lattice(inside, diameter + param.LatticeFillXSpacing / SCPerMM, diameter + param.LatticeFillYSpacing / SCPerMM,
                        param.LatticeFillDirAngle, param.LatticeFillSlantAngle);
                case RhinestoneArrangePattern.FitFill:
                    return FitRows(inside, diameter + param.FitFillXSpacing / SCPerMM, diameter + param.FitFillYSpacing / SCPerMM, param.FitFillDirAngle);
                case RhinestoneArrangePattern.ContourFill:
                    return ContourRings(inside, diameter + param.ContFillXSpacing / SCPerMM, diameter + param.ContFillYSpacing / SCPerMM);
                default:
                    return Circular(inside, diameter + param.CircleFillSpacing / SCPerMM, param.CircleFillStartAngle, param.CircleFillStep);
            }
        }

        /// <summary>
        /// Centres along every contour, neighbours pitch or more apart in a straight line, spread
        /// evenly: an open contour from end to end, a closed one all round (a circle of length L
        /// takes about L / pitch). Null when pitch is not positive or there would be too many.
        /// </summary>
        private static List<PointD> AlongLines(IEnumerable<(PathD Path, bool Closed)> contours, double pitch)
        {
            if (!(pitch > 0))
            {
                return null;
            }
            var centres = new List<PointD>();
            foreach (var (path, closed) in contours)
            {
                var points = closed ? path.Append(path[0]).ToList() : path.ToList();
                var stones = Walk(points, pitch);
                if (centres.Count + stones.Count > MaxStoneCount + 1)
                {
                    return null;
                }
                // The widest spacing that still takes as many stones puts the last one on the end.
                double low = pitch, high = points.Skip(1).Select((p, i) => Distance(points[i], p)).Sum();
                for (int i = 0; i < 40 && stones.Count > 1; i++)
                {
                    var middle = (low + high) / 2;
                    if (Walk(points, middle).Count == stones.Count)
                    {
                        low = middle;
                    }
                    else
                    {
                        high = middle;
                    }
                }
                stones = Walk(points, low);
                if (closed)
                {
                    // The last stone lies on the start again.
                    stones.RemoveAt(stones.Count - 1);
                }
                centres.AddRange(stones);
            }
            return centres.Count > MaxStoneCount ? null : centres;
        }

        /// <summary>
        /// Stones along the polyline from its start, each on the first point of the path that is
        /// pitch away from the one before.
        /// </summary>
        private static List<PointD> Walk(List<PointD> points, double pitch)
        {
            var stones = new List<PointD>() { points[0] };
            var from = points[0];
            var t = 0.0;
            for (int edge = 0; edge < points.Count - 1 && stones.Count <= MaxStoneCount; )
            {
                // Where the edge leaves the circle of radius pitch round the last stone.
                PointD a = points[edge], b = points[edge + 1];
                double dx = b.x - a.x, dy = b.y - a.y, fx = a.x - from.x, fy = a.y - from.y;
                double qa = dx * dx + dy * dy, qb = 2 * (fx * dx + fy * dy), qc = fx * fx + fy * fy - pitch * pitch;
                var s = qa > 0 ? (-qb + Math.Sqrt(Math.Max(0, qb * qb - 4 * qa * qc))) / (2 * qa) : 2;
                if (s >= t && s <= 1)
                {
                    t = s;
                    from = new PointD(a.x + s * dx, a.y + s * dy);
                    stones.Add(from);
                }
                else
                {
                    edge++;
                    t = 0;
                }
            }
            return stones;
        }

        /// <summary>
        /// Centres on a lattice anchored at the region's corner: rows xPitch apart along dirAngle,
        /// yPitch between rows, each row shifted along by yPitch / tan(slantAngle).
        /// </summary>
        private static List<PointD> Lattice(PathsD inside, double xPitch, double yPitch, double dirAngle, double slantAngle)
        {
            if (!(xPitch > 0 && yPitch > 0))
            {
                return null;
            }
            var centres = new List<PointD>();
            if (inside.Count == 0)
            {
                return centres;
            }
            var dir = dirAngle * Math.PI / 180;
            var slant = slantAngle * Math.PI / 180;
            var shift = slant > 0 && slant < Math.PI ? yPitch / Math.Tan(slant) : 0;
            var (min, max) = Bounds(inside, -dir);
            for (var y = min.y; y <= max.y + 1e-9; y += yPitch)
            {
                var offset = ((y - min.y) / yPitch * shift % xPitch + xPitch) % xPitch;
                for (var x = min.x + offset - xPitch; x <= max.x + 1e-9; x += xPitch)
                {
                    var centre = Rotate(new PointD(x, y), dir);
                    if (Inside(inside, centre))
                    {
                        if (centres.Count == MaxStoneCount)
                        {
                            return null;
                        }
                        centres.Add(centre);
                    }
                }
            }
            return centres;
        }

        /// <summary>
        /// Centres in rows along dirAngle, yPitch apart and centred across the region; each stretch
        /// of a row inside the region takes as many stones xPitch apart as fit, centred in it.
        /// </summary>
        private static List<PointD> FitRows(PathsD inside, double xPitch, double yPitch, double dirAngle)
        {
            if (!(xPitch > 0 && yPitch > 0))
            {
                return null;
            }
            var centres = new List<PointD>();
            if (inside.Count == 0)
            {
                return centres;
            }
            var dir = dirAngle * Math.PI / 180;
            var frame = new PathsD(inside.Select(path => new PathD(path.Select(p => Rotate(p, -dir)))));
            var (min, max) = Bounds(frame, 0);
            var rows = (int)Math.Floor((max.y - min.y) / yPitch + 1e-9) + 1;
            var firstRow = (min.y + max.y) / 2 - (rows - 1) * yPitch / 2;
            for (int row = 0; row < rows; row++)
            {
                var y = firstRow + row * yPitch;
                // Where the row crosses the region's edges, in order: inside between pairs.
                var crossings = frame.SelectMany(path => path.Select((p, i) => (p, q: path[(i + 1) % path.Count])))
                    .Where(e => (e.p.y <= y) != (e.q.y <= y))
                    .Select(e => e.p.x + (y - e.p.y) * (e.q.x - e.p.x) / (e.q.y - e.p.y))
                    .OrderBy(x => x).ToList();
                for (int i = 0; i + 1 < crossings.Count; i += 2)
                {
                    var count = (int)Math.Floor((crossings[i + 1] - crossings[i]) / xPitch + 1e-9) + 1;
                    if (centres.Count + count > MaxStoneCount)
                    {
                        return null;
                    }
                    var first = (crossings[i] + crossings[i + 1]) / 2 - (count - 1) * xPitch / 2;
                    for (int n = 0; n < count; n++)
                    {
                        centres.Add(Rotate(new PointD(first + n * xPitch, y), dir));
                    }
                }
            }
            return centres;
        }

        /// <summary>
        /// Centres along the region's edge and along each inset of it ringPitch further in, stones
        /// alongPitch apart; a ring too short for a stone round it takes one at its middle.
        /// </summary>
        private static List<PointD> ContourRings(PathsD inside, double alongPitch, double ringPitch)
        {
            if (!(alongPitch > 0 && ringPitch > 0))
            {
                return null;
            }
            var centres = new List<PointD>();
            for (var ring = inside; ring.Count > 0; ring = Clipper.InflatePaths(ring, -ringPitch, JoinType.Round, EndType.Polygon, 2, Precision))
            {
                var stones = AlongLines(ring.Select(path => (path, true)), alongPitch);
                if (stones != null && stones.Count == 0)
                {
                    var (min, max) = Bounds(ring, 0);
                    stones.Add(new PointD((min.x + max.x) / 2, (min.y + max.y) / 2));
                }
                if (stones == null || centres.Count + stones.Count > MaxStoneCount)
                {
                    return null;
                }
                centres.AddRange(stones);
            }
            return centres;
        }

        /// <summary>
        /// Centres on circles round the middle of the region, pitch apart, starting with one stone at
        /// the middle; each circle holds as many stones pitch apart as fit (at most k * step on the
        /// k-th when step is positive), the first at startAngle.
        /// </summary>
        private static List<PointD> Circular(PathsD inside, double pitch, double startAngle, int step)
        {
            if (!(pitch > 0))
            {
                return null;
            }
            var centres = new List<PointD>();
            if (inside.Count == 0)
            {
                return centres;
            }
            var (min, max) = Bounds(inside, 0);
            var middle = new PointD((min.x + max.x) / 2, (min.y + max.y) / 2);
            var reach = Math.Sqrt((max.x - min.x) * (max.x - min.x) + (max.y - min.y) * (max.y - min.y)) / 2;
            var start = startAngle * Math.PI / 180;
            for (int k = 0; k * pitch <= reach; k++)
            {
                var radius = k * pitch;
                var count = k == 0 ? 1 : (int)Math.Floor(2 * Math.PI * radius / pitch + 1e-9);
                if (k > 0 && step > 0)
                {
                    count = Math.Min(count, k * step);
                }
                for (int i = 0; i < count; i++)
                {
                    var angle = start + 2 * Math.PI * i / count;
                    var centre = new PointD(middle.x + radius * Math.Cos(angle), middle.y + radius * Math.Sin(angle));
                    if (Inside(inside, centre))
                    {
                        if (centres.Count == MaxStoneCount)
                        {
                            return null;
                        }
                        centres.Add(centre);
                    }
                }
            }
            return centres;
        }

        /// <summary>
        /// Whether the point is in the even-odd filled region (its edge counts as in).
        /// </summary>
        private static bool Inside(PathsD region, PointD point)
        {
            return region.Count(path => Clipper.PointInPolygon(point, path, Precision) != PointInPolygonResult.IsOutside) % 2 == 1;
        }

        /// <summary>
        /// Corners of the box round the region after turning it by angle.
        /// </summary>
        private static (PointD Min, PointD Max) Bounds(PathsD region, double angle)
        {
            var points = region.SelectMany(path => path).Select(p => Rotate(p, angle)).ToList();
            return (new PointD(points.Min(p => p.x), points.Min(p => p.y)), new PointD(points.Max(p => p.x), points.Max(p => p.y)));
        }

        private static PointD Rotate(PointD point, double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            return new PointD(point.x * cos - point.y * sin, point.x * sin + point.y * cos);
        }

        private static double Distance(PointD p, PointD q)
        {
            return Math.Sqrt((p.x - q.x) * (p.x - q.x) + (p.y - q.y) * (p.y - q.y));
        }
    }
}
