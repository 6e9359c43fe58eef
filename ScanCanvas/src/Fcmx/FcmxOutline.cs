using System.Collections.Generic;
using System.Linq;
using Fcmxcore;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using SaveOutline = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline;
using LoadOutline = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// A run of segments of one kind, all lines or all Beziers, each starting where the one before
    /// ended. The files keep only the end and control points; the start comes from the run before.
    /// </summary>
    public class FcmxOutline
    {
        /// <summary>
        /// The segments of the run.
        /// </summary>
        public List<IFreeFormSegment> SegmentList { get; }

        /// <summary>
        /// Where the run starts.
        /// </summary>
        public DoublePoint Start { get; }

        /// <summary>
        /// Where the run ends, and the next one starts.
        /// </summary>
        public DoublePoint End => SegmentList.Count > 0 ? SegmentList[SegmentList.Count - 1].EndPoint : Start;

        /// <summary>
        /// True for a run of Beziers.
        /// </summary>
        public bool IsBezier => SegmentList.Count > 0 && SegmentList[0] is Bezier;

        /// <summary>
        /// A run of the given segments, starting at start.
        /// </summary>
        public FcmxOutline(List<IFreeFormSegment> segmentList, DoublePoint start)
        {
            SegmentList = segmentList;
            Start = start;
        }

        /// <summary>
        /// Splits a figure into runs of lines and runs of Beziers.
        /// </summary>
        public static List<FcmxOutline> Split(PathSegmentCollection figure)
        {
            var list = new List<FcmxOutline>();
            foreach (var segment in figure.Items)
            {
                var last = list.LastOrDefault();
                if (last == null || last.IsBezier != segment is Bezier)
                {
                    last = new FcmxOutline(new List<IFreeFormSegment>(), segment.StartPoint);
                    list.Add(last);
                }
                last.SegmentList.Add(segment);
            }
            return list;
        }

        /// <summary>
        /// The project file form of a run: its kind and the end and control points of its segments.
        /// </summary>
        public static Outline ToXml(List<IFreeFormSegment> segmentList)
        {
            var outline = new Outline
            {
                OutlineControlCode = segmentList.FirstOrDefault() is Bezier ? Outline.Types.LineType.Bezier : Outline.Types.LineType.Line
            };
            foreach (var segment in segmentList)
            {
                if (segment is Bezier bezier)
                {
                    outline.LineOrBezier.Add(new Fcmxcore.SegmentLineOrBezier
                    {
                        Bezier = new Fcmxcore.SegmentBezier
                        {
                            Control1X = bezier.ControlPoint1.X,
                            Control1Y = bezier.ControlPoint1.Y,
                            Control2X = bezier.ControlPoint2.X,
                            Control2Y = bezier.ControlPoint2.Y,
                            EndX = bezier.EndPoint.X,
                            EndY = bezier.EndPoint.Y
                        }
                    });
                }
                else
                {
                    outline.LineOrBezier.Add(new Fcmxcore.SegmentLineOrBezier
                    {
                        Line = new Fcmxcore.SegmentLine { X = segment.EndPoint.X, Y = segment.EndPoint.Y }
                    });
                }
            }
            return outline;
        }

        /// <summary>
        /// Reads a run of a project file that starts at start.
        /// </summary>
        public static FcmxOutline FromXml(Outline outline, DoublePoint start)
        {
            var list = new List<IFreeFormSegment>();
            var from = start;
            foreach (var segment in outline.LineOrBezier)
            {
                if (segment.Bezier != null)
                {
                    var b = segment.Bezier;
                    list.Add(new Bezier(from, new DoublePoint(b.Control1X, b.Control1Y), new DoublePoint(b.Control2X, b.Control2Y), new DoublePoint(b.EndX, b.EndY)));
                }
                else if (segment.Line != null)
                {
                    list.Add(new Line(from, new DoublePoint(segment.Line.X, segment.Line.Y)));
                }
                else
                {
                    continue;
                }
                from = list[list.Count - 1].EndPoint;
            }
            return new FcmxOutline(list, start);
        }

        /// <summary>
        /// Reads a run of a cut file that starts at start.
        /// </summary>
        public static FcmxOutline FromFcm(LoadOutline outline, DoublePoint start)
        {
            var list = new List<IFreeFormSegment>();
            var from = start;
            foreach (var segment in outline.LineOrBezier)
            {
                if (segment.Bezier != null)
                {
                    var b = segment.Bezier;
                    list.Add(new Bezier(from, new DoublePoint(b.Control1X, b.Control1Y), new DoublePoint(b.Control2X, b.Control2Y), new DoublePoint(b.EndX, b.EndY)));
                }
                else if (segment.Line != null)
                {
                    list.Add(new Line(from, new DoublePoint(segment.Line.EndX, segment.Line.EndY)));
                }
                else
                {
                    continue;
                }
                from = list[list.Count - 1].EndPoint;
            }
            return new FcmxOutline(list, start);
        }

        /// <summary>
        /// The cut file form of the run; the cut file keeps whole numbers.
        /// </summary>
        public SaveOutline ToFcm()
        {
            var outline = new SaveOutline
            {
                OutlineControlCode = IsBezier ? SaveOutline.Types.LineType.Bezier : SaveOutline.Types.LineType.Line
            };
            foreach (var segment in SegmentList)
            {
                if (segment is Bezier bezier)
                {
                    outline.LineOrBezier.Add(new Fcmcore.SegmentLineOrBezier
                    {
                        Bezier = new Fcmcore.SegmentBezier
                        {
                            Control1X = FcmxUtil.ToInt(bezier.ControlPoint1.X),
                            Control1Y = FcmxUtil.ToInt(bezier.ControlPoint1.Y),
                            Control2X = FcmxUtil.ToInt(bezier.ControlPoint2.X),
                            Control2Y = FcmxUtil.ToInt(bezier.ControlPoint2.Y),
                            EndX = FcmxUtil.ToInt(bezier.EndPoint.X),
                            EndY = FcmxUtil.ToInt(bezier.EndPoint.Y)
                        }
                    });
                }
                else
                {
                    outline.LineOrBezier.Add(new Fcmcore.SegmentLineOrBezier
                    {
                        Line = new Fcmcore.SegmentLine { EndX = FcmxUtil.ToInt(segment.EndPoint.X), EndY = FcmxUtil.ToInt(segment.EndPoint.Y) }
                    });
                }
            }
            return outline;
        }

        /// <summary>
        /// The run mapped by the transform.
        /// </summary>
        public FcmxOutline Convert(AffineTransform affineTransform)
        {
            return new FcmxOutline(SegmentList.Select(segment => segment.Convert(affineTransform)).ToList(), affineTransform.Convert(Start));
        }
    }
}
