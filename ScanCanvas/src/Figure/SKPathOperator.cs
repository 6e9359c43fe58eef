/*
 * Applies set operations to collections of `SKPaths` whose `Id` marks the source shape, using the
 * pairwise `Union`, `Intersect` and `Difference` from `SKPaths`. `Subtract` and `RemoveOverlap`
 * merge their results per `Id` through `GroupById`. `Divide` returns the pieces it splits out as
 * separate entries.
 */
using ScanCanvas.Geometry;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// SKPathを操作する関数群
    /// </summary>
    internal static class SKPathOperator
    {
        public static List<SKPaths> Union(IEnumerable<SKPaths> paths)
        {
            // Paths sharing an `Id` are first fused into one. The nested loops then merge paths of
            // different ids that actually overlap.
            var unionedById = paths.GroupBy(p => p.Id).Select(UnionSimple).ToList();

            for (int i = 0; i < unionedById.Count() - 1; i++)
            {
                for (int j = i + 1; j < unionedById.Count();)
                {
                    // Pairs whose bounds do not touch cannot merge and are skipped without a path
                    // operation.
                    if (!unionedById[i].Path.Bounds.IntersectsWithInclusive(unionedById[j].Path.Bounds))
                    {
                        j++;
                        continue;
                    }
                    var union = SKPaths.Union(unionedById[i], unionedById[j]);
                    // The union is kept only when it has fewer regions than the two inputs
                    // together. Example: 1+1 regions that join into 1 region merge. Two disjoint
                    // regions stay at 2 and are left apart. The merged path takes the `Id` of the
                    // j-th path.
                    if (unionedById[i].RegionCount + unionedById[j].RegionCount > union.RegionCount)
                    {
                        unionedById[i] = union;
                        unionedById.RemoveAt(j);
                        // The grown path may now touch paths already passed over, so scanning
                        // restarts right after i.
                        j = i + 1; // Restart inner loop to check for further overlaps
                    }
                    else
                    {
                        j++;
                    }
                }
            }

            return unionedById;
        }

        public static SKPaths UnionSimple(IEnumerable<SKPaths> paths)
        {
            // `Aggregate` throws on an empty sequence. The result carries the `Id` of the last
            // path, because `Union` keeps the second operand's `Id`.
            return paths.Aggregate(new Func<SKPaths, SKPaths, SKPaths>(SKPaths.Union));
        }

        public static IEnumerable<SKPaths> Intersect(IEnumerable<SKPaths> paths, SKPaths rect)
        {
            // Each result carries `rect`'s `Id`, because `Intersect` keeps the second operand's
            // `Id`.
            return paths.Select(p => SKPaths.Intersect(p, rect));
        }

        public static SKPaths Subtract(IEnumerable<SKPaths> paths)
        {
            var id = paths.First().Id;
            // For the i-th path sharing the first path's `Id`, the element at position i of the
            // whole sequence has every later element subtracted from it. The results are merged by
            // `Id`, and `Single` throws unless exactly one group remains.
            return paths.Where(p => p.Id == id).Select((p, i) => paths.Skip(i).Aggregate(SKPaths.Difference)).GroupById().Single();
        }
        public static List<SKPaths> RemoveOverlap(IEnumerable<SKPaths> paths)
        {
            // Each path loses whatever any later path covers, so later paths win overlaps. The
            // pieces are then merged per `Id`.
            return paths.Select((p, i) => paths.Skip(i).Aggregate(SKPaths.Difference)).GroupById().ToList();
        }

        public static List<SKPaths> Divide(IEnumerable<SKPaths> paths)
        {
            var list = paths.ToList();

            var dividedPaths = new List<SKPaths>();
            for (int i = 0; i < list.Count; i++)
            {
                // `ToList` materializes the new pieces before `AddRange`, since adding to
                // `dividedPaths` while enumerating it would throw. Empty intersections are
                // dropped.
                dividedPaths.AddRange(dividedPaths.Select(p => Divide(p, list[i])).Where(d => !d.Path.IsEmpty).ToList());
                // By now `list[i]` has been trimmed in place by the private `Divide`, so only its
                // uncovered part is added. Example: overlapping A then B give A−B, A∩B with B's
                // `Id`, and B−A.
                dividedPaths.Add(list[i]);
            }
            return dividedPaths;
        }

        private static SKPaths Divide(SKPaths p1, SKPaths p2)
        {
            if (!p1.Path.Bounds.IntersectsWithInclusive(p1.Path.Bounds))
            {
                return SKPaths.Empty;
            }
            // The intersection is returned with `p2`'s `Id`, while `p1` and `p2` are both cut down
            // in place to their differences.
            var intersect = SKPaths.Intersect(p1, p2);
            if (intersect.Path.IsEmpty)
            {
                return intersect;
            }

            var p1Diff = SKPaths.Difference(p1, p2);
            var p2Diff = SKPaths.Difference(p2, p1);

            p1.Path = p1Diff.Path;
            p1.Id = p1Diff.Id;

            p2.Path = p2Diff.Path;
            return intersect;
        }

        internal static IEnumerable<SKPaths> GroupById(this IEnumerable<SKPaths> paths)
        {
            // All paths with the same `Id` become a single `SKPaths` holding their combined
            // outlines.
            return paths.GroupBy(p => p.Id).Select(g => new SKPaths(Combine(g.Select(path => path.Path)), g.Key));
        }

        private static SKPath Combine(IEnumerable<SKPath> paths)
        {
            var p = new SKPath();
            foreach (var path in paths)
            {
                p.AddPath(path);
            }
            // The combined path goes through `AdjustDirection` like every operation result.
            return SKPaths.AdjustDirection(p);
        }
    }
}
