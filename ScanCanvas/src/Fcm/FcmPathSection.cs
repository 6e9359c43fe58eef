using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Structures;
using LoadPath = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;

namespace ScanCanvas.Fcm
{
    /// <summary>
    /// One path of a cut file: its header and either its line segments or its rhinestone points.
    /// </summary>
    public class FcmPathSection
    {
        FcmPathSection(LoadPath header, FcmLineSegment lineSegment, IReadOnlyList<DoublePoint> points, uint radius)
        {
            PathHeader = header;
            LineSegment = lineSegment;
            RhinestonePoints = points;
            RhinestoneRadius = radius;
        }

        /// <summary>
        /// A rhinestone path becomes one path a stone; a perforating line keeps its holes together,
        /// since they make one line.
        /// </summary>
        internal static IEnumerable<FcmPathSection> Create(LoadPath path)
        {
            if (path.LineSegment != null)
            {
                return new[] { new FcmPathSection(path, new FcmLineSegment(path.LineSegment), null, 0) };
            }
            if (path.RhinestoneSegment == null)
            {
                return Enumerable.Empty<FcmPathSection>();
            }
            var radius = path.RhinestoneSegment.Radius;
            var points = path.RhinestoneSegment.Point.Select(p => new DoublePoint(p.X, p.Y)).ToList();
            if (path.IsPerforating)
            {
                return new[] { new FcmPathSection(path, null, points, radius) };
            }
            return points.Select(p => new FcmPathSection(path, null, new[] { p }, radius));
        }

        /// <summary>
        /// The path's header: its cut and draw flags, open or closed, rhinestone or perforating.
        /// </summary>
        public LoadPath PathHeader { get; }

        /// <summary>
        /// The line segments, or null for a rhinestone or perforating path.
        /// </summary>
        public FcmLineSegment LineSegment { get; }

        /// <summary>
        /// The stone centres or perforating holes, or null for a path of line segments.
        /// </summary>
        public IReadOnlyList<DoublePoint> RhinestonePoints { get; }

        /// <summary>
        /// The radius of the stones or holes.
        /// </summary>
        public uint RhinestoneRadius { get; }
    }

    /// <summary>
    /// The line segments of a path: its start point and its outlines, each starting where the one
    /// before ended.
    /// </summary>
    public class FcmLineSegment
    {
        internal FcmLineSegment(LoadPath.Types.LineSegmentSection section)
        {
            X = section.StartPointCoordinatesX;
            Y = section.StartPointCoordinatesY;
            Data = section.OutlineList;
        }

        /// <summary>
        /// X of the start point.
        /// </summary>
        public int X { get; }

        /// <summary>
        /// Y of the start point.
        /// </summary>
        public int Y { get; }

        /// <summary>
        /// The outlines.
        /// </summary>
        public IReadOnlyList<LoadPath.Types.LineSegmentSection.Types.Outline> Data { get; }
    }
}
