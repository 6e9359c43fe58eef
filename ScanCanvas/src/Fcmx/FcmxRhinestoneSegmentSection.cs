using System.Collections.Generic;
using System.Linq;
using Fcmxcore;
using Google.Protobuf;
using ScanCanvas.Figure;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using SaveRhinestone = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// One stone of a rhinestone shape, or a perforating line: the figure and the stone size.
    /// </summary>
    public class FcmxRhinestoneSegmentSection : FcmxLineSegmentSection
    {
        /// <summary>
        /// The stone size in SS; 1 for the holes of a perforating line.
        /// </summary>
        public int StoneSize { get; }

        /// <summary>
        /// A stone or perforating line of the given figure and size.
        /// </summary>
        public FcmxRhinestoneSegmentSection(FcmxOutlineList outlineList, int stoneSize) : base(outlineList)
        {
            StoneSize = stoneSize;
        }

        /// <summary>
        /// The project file form: the stone size and the figure.
        /// </summary>
        public static RhinestoneSegmentSection ToXml(FcmxOutlineList outlineList, int stoneSize)
        {
            var section = new RhinestoneSegmentSection
            {
                StoneSize = stoneSize,
                Closed = outlineList.Closed,
                StartPointCoordinatesX = outlineList.Start.X,
                StartPointCoordinatesY = outlineList.Start.Y
            };
            section.Outline.AddRange(outlineList.List.Select(outline => FcmxOutline.ToXml(outline.SegmentList)));
            return section;
        }

        /// <summary>
        /// Reads a stone of a project file.
        /// </summary>
        public static FcmxRhinestoneSegmentSection FromXml(RhinestoneSegmentSection section, bool closed)
        {
            var start = new DoublePoint(section.StartPointCoordinatesX, section.StartPointCoordinatesY);
            var list = new List<FcmxOutline>();
            foreach (var outline in section.Outline)
            {
                var fc = FcmxOutline.FromXml(outline, start);
                list.Add(fc);
                start = fc.End;
            }
            return new FcmxRhinestoneSegmentSection(new FcmxOutlineList(list, start, closed), section.StoneSize);
        }

        /// <summary>
        /// Reads a rhinestone or perforating path of a cut file. A stone becomes a circle of the
        /// stone's radius about its centre; a perforating line becomes the line through its holes.
        /// Returns null when the path has no points.
        /// </summary>
        public static FcmxRhinestoneSegmentSection FromFcm(Fcm.FcmPathSection path, AffineTransform affineTransform)
        {
            if (path.RhinestonePoints == null || path.RhinestonePoints.Count == 0)
            {
                return null;
            }
            var points = path.RhinestonePoints.Select(affineTransform.Convert).ToList();
            var stoneSize = RhinestoneManager.Instance.GetStoneSizeByRadius(path.RhinestoneRadius);
            PathSegmentCollection figure;
            if (path.PathHeader.IsPerforating)
            {
                figure = PathSegmentCollection.FromPoints(points, !path.PathHeader.OpenOrClosePath);
            }
            else
            {
                var r = (double)path.RhinestoneRadius;
                figure = Circle(points[0], r);
            }
            return new FcmxRhinestoneSegmentSection(FcmxOutlineList.FromFigure(figure), stoneSize);
        }

        /// <summary>
        /// A circle of four Beziers.
        /// </summary>
        static PathSegmentCollection Circle(DoublePoint center, double r)
        {
            // The control points sit at this fraction of the radius for a quarter circle.
            var k = r * 0.5522847498;
            var x = center.X;
            var y = center.Y;
            return new PathSegmentCollection(new IFreeFormSegment[]
            {
                new Bezier(new DoublePoint(x + r, y), new DoublePoint(x + r, y + k), new DoublePoint(x + k, y + r), new DoublePoint(x, y + r)),
                new Bezier(new DoublePoint(x, y + r), new DoublePoint(x - k, y + r), new DoublePoint(x - r, y + k), new DoublePoint(x - r, y)),
                new Bezier(new DoublePoint(x - r, y), new DoublePoint(x - r, y - k), new DoublePoint(x - k, y - r), new DoublePoint(x, y - r)),
                new Bezier(new DoublePoint(x, y - r), new DoublePoint(x + k, y - r), new DoublePoint(x + r, y - k), new DoublePoint(x + r, y)),
            }, true);
        }

        /// <summary>
        /// The cut file form: the radius of the stone size, and the stone's centre, or for a
        /// perforating line (size 1) every hole along it.
        /// </summary>
        public override IMessage ToFcm()
        {
            var section = new SaveRhinestone
            {
                Radius = (uint)RhinestoneManager.Instance.GetRhinestoneRadius(StoneSize)
            };
            IEnumerable<DoublePoint> points;
            var figure = OutlineList.ToFigure();
            if (StoneSize == 1)
            {
                points = figure.Items.Select(segment => segment.StartPoint);
                if (!figure.Closed && figure.Count > 0)
                {
                    points = points.Concat(new[] { figure.Items[figure.Count - 1].EndPoint });
                }
            }
            else
            {
                points = new[] { figure.GetBounds().CenterPoint };
            }
            section.Point.AddRange(points.Select(p => new SaveRhinestone.Types.Point { X = FcmxUtil.ToInt(p.X), Y = FcmxUtil.ToInt(p.Y) }));
            return section;
        }
    }
}
