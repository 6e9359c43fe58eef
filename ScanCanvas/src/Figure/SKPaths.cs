/*
 * Wraps an `SKPath` together with the integer `Id` of the shape it came from, so that results of
 * Skia path operations can be traced to a source. The static `Union`, `Intersect` and `Difference`
 * each pass their result through `AdjustDirection`. `Union` and `Intersect` keep the second
 * operand's `Id`, and `Difference` keeps the first's. Paths are built from a form's regions or
 * from glyph outlines, and `ToFigure` converts back to segment collections.
 */
using System.Collections.Generic;
using System.Linq;
using ScanCanvas;
using ScanCanvas.Geometry;
using ScanCanvas.Skia;
using SkiaSharp;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// SKPath用ユーティリティ関数クラス。
    /// </summary>
    internal class SKPaths
    {
        /// <summary>
        /// path
        /// </summary>
        public SKPath Path;
        /// <summary>
        /// id
        /// </summary>
        public int Id;
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="id">id</param>
        public SKPaths(SKPath path, int id)
        {
            Path = path;
            Id = id;
        }

        /// <summary>
        /// 図形からパスを取得する。
        /// </summary>
        /// <param name="freeForm">図形</param>
        /// <returns>SKPaths</returns>
        public static List<SKPaths> FromFreeForm(IFreeForm freeForm)
        {
            // Each region of the form's actual figures becomes its own `SKPaths`, all tagged with
            // the form's `Id`.
            return freeForm.Figure.ActualFigures.GetRegions()
                .Select(reg => new SKPaths(new PathGeometry(reg.Figures).ToSKPath(), freeForm.Id)).ToList();
        }

        /// <summary>
        /// 文字の輪郭図形からパスを取得する。
        /// </summary>
        /// <param name="figure">文字の輪郭図形</param>
        /// <returns>SKPaths</returns>
        public static SKPaths FromGlyphFigure(PathSegmentCollections figure)
        {
            // Glyph outlines have no owning form, so they use `Id` -1, the same as `Empty`.
            return new SKPaths(new PathGeometry(figure.Figures).ToSKPath(), -1);
        }

        public static SKPaths Union(SKPaths path1, SKPaths path2)
        {
            return new SKPaths(AdjustDirection(path1.Path.Op(path2.Path, SKPathOp.Union)), path2.Id);
        }

        public static SKPaths Intersect(SKPaths path1, SKPaths path2)
        {
            return new SKPaths(AdjustDirection(path1.Path.Op(path2.Path, SKPathOp.Intersect)), path2.Id);
        }

        public static SKPaths Difference(SKPaths path1, SKPaths path2)
        {
            return new SKPaths(AdjustDirection(path1.Path.Op(path2.Path, SKPathOp.Difference)), path1.Id);
        }

        internal static SKPath AdjustDirection(SKPath path)
        {
            // Empty paths and paths with a single sub-path are returned unchanged. Only
            // multi-contour paths are run through `AdjustRegions`.
            if (path.IsEmpty || GetSubPathCount(path) == 1) return path;
            var figures = path.ToPathGeometry().AdjustRegions();
            return new PathGeometry(figures.Figures).ToSKPath();
        }

        public int SubPathCount => GetSubPathCount(Path);
        /// <summary>
        /// Counts regions by converting the path back to a geometry. `SKPathOperator.Union`
        /// compares this count before and after merging.
        /// </summary>
        public int RegionCount => Path.ToPathGeometry().GetRegions().Count;

        private static int GetSubPathCount(SKPath path)
        {
            // Each `Move` verb starts a new contour, so the count equals the number of sub-paths.
            return GetPathVerbs(path).Count(verb => verb == SKPathVerb.Move);
        }

        private static IEnumerable<SKPathVerb> GetPathVerbs(SKPath path)
        {
            var iterator = path.CreateIterator(false);
            // The iterator writes up to four points per verb (a cubic segment), so the buffer must
            // hold four.
            var points = new SKPoint[4];
            while (true)
            {
                var verb = iterator.Next(points);
                if (verb == SKPathVerb.Done)
                {
                    break;
                }
                yield return verb;
            }
        }

        /// <summary>
        /// 空のパス
        /// </summary>
        public static SKPaths Empty = new SKPaths(new SKPath(), -1);

        /// <summary>
        /// 図形に変換する。
        /// </summary>
        /// <returns>図形</returns>
        public PathSegmentCollections ToFigure()
        {
            return (PathSegmentCollections)Path.ToPathGeometry();
        }
    }
}
