/*
 * Converts a DXF drawing read from a stream into SVG elements. The stream is parsed into a
 * CADImage, and a delegate visits each entity and turns LINE, CIRCLE, ARC, ELLIPSE, SPLINE,
 * LWPOLYLINE and POLYLINE geometry into FPiece objects; PieceArrayToSVG then writes them out as
 * path data. Each piece built here holds one FPath with one FSegment. That segment's first FLine
 * gives the start point, and each later FLine holds either just an end point or two Bezier handles
 * and an end point, made by the arc, bulge and spline helpers. A POLYLINE is spread over its
 * VERTEX entries and ended by SEQEND, so locals captured by the delegate and the m_PolylineSeg
 * field carry the polyline between those calls, and that entity order is required. MLINE entries
 * are only stored during the walk and become offset polylines afterwards, once the MLINESTYLE
 * objects holding their offsets are read, while TEXT, MTEXT, RAY, REGION, XLINE and IMAGEDEF
 * entries only flag a partial error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ScanCanvas.Figure.UnionDivide;
using DXFImport;

namespace ScanCanvas.Figure.Dxf
{
    /// <summary>
    /// Holds the pieces of one conversion together with the geometry helpers that build them; all
    /// angles handled here are radians, measured counter-clockwise from +X with Y pointing up.
    /// </summary>
    public class DXFConverter
    {
        /// <summary>
        /// Written to m_nLineType of polyline vertex lines that join their predecessor without a
        /// bulge or a three-point arc.
        /// </summary>
        private const int LINE_TYPE_STRAIGHT = 0;
        private const int LINE_TYPE_BEZIER = 1;
        /// <summary>
        /// Pieces produced by the last DXFConvert call, which resets this list at its start, and
        /// read by PieceArrayToSVG; entity handlers append in visiting order, and MLINE pieces come
        /// after all the others.
        /// </summary>
        public List<FPiece> m_FPieceArrayList;
        /// <summary>
        /// Segment of the polyline currently between a POLYLINE and its SEQEND: replaced at each
        /// POLYLINE, filled by VERTEX entries and, for spline-fit polylines, rebuilt at SEQEND
        /// before it is wrapped in a piece.
        /// </summary>
        public FSegment m_PolylineSeg;

        public DXFConverter()
        {
            m_FPieceArrayList = new List<FPiece>();
        }
        /// <summary>
        /// Approximates a full circle of radius R about CP with four quarter Bezier spans running
        /// counter-clockwise from the rightmost point: L1 is the start, L2 to L4 reach the top,
        /// left and bottom points, and L5 returns to L1's end point, so the segment is closed. With
        /// R = 10 at the origin, L2 has handles (10, 5.52) and (5.52, 10) and ends at (0, 10),
        /// since each handle is R·KAPPA long.
        /// </summary>
        private FSegment EllipseToBezier4Lines(FPoint CP, double R)
        {
            FLine L1, L2, L3, L4, L5;
            FSegment NewSegment = new FSegment();

            L1 = new FLine(new FPoint(CP.m_fX + R, CP.m_fY));
            L2 = new FLine(new FPoint(CP.m_fX + R, CP.m_fY + R * KAPPA), new FPoint(CP.m_fX + R * KAPPA, CP.m_fY + R), new FPoint(CP.m_fX, CP.m_fY + R));
            L3 = new FLine(new FPoint(CP.m_fX - R * KAPPA, CP.m_fY + R), new FPoint(CP.m_fX - R, CP.m_fY + R * KAPPA), new FPoint(CP.m_fX - R, CP.m_fY));
            L4 = new FLine(new FPoint(CP.m_fX - R, CP.m_fY - R * KAPPA), new FPoint(CP.m_fX - R * KAPPA, CP.m_fY - R), new FPoint(CP.m_fX, CP.m_fY - R));
            L5 = new FLine(new FPoint(CP.m_fX + R * KAPPA, CP.m_fY - R), new FPoint(CP.m_fX + R, CP.m_fY - R * KAPPA), L1.m_EndFPoint);

            NewSegment.m_bOpen = false;
            NewSegment.m_FLineArrayList = new List<FLine>();
            NewSegment.m_FLineArrayList.Add(L1);
            NewSegment.m_FLineArrayList.Add(L2);
            NewSegment.m_FLineArrayList.Add(L3);
            NewSegment.m_FLineArrayList.Add(L4);
            NewSegment.m_FLineArrayList.Add(L5);

            return NewSegment;
        }
        /// <summary>
        /// Returns the direction of (dX, dY) normalized to [0, 2π), because Atan2 yields (−π, π];
        /// for example (0, −1) gives −π/2 from Atan2 and 3π/2 here, while (0, 0) gives 0.
        /// </summary>
        private double Angle(double dX, double dY)
        {
            double dAngle;

            dAngle =Math.Atan2(dY, dX);
            if (dAngle < 0) return (dAngle + Math.PI * 2);
            return dAngle;
        }
        /// <summary>
        /// Builds one cubic span for an arc of radius dR about CP that starts at angle dAng1 and
        /// sweeps dAng2, which is negative for a clockwise arc. The span is laid out from angle 0,
        /// with handles of length dR·(4/3)·tan(dAng2/4) along the tangent at each end, and is then
        /// rotated by dAng1. The returned FLine holds only the two handles and the end point, so
        /// the start must already be the previous line's end. For dAng2 = π/2 the factor equals
        /// KAPPA. ArcToBezier keeps each span at or below a quarter turn, while the bulge and
        /// three-point arc callers pass their whole sweep.
        /// </summary>
        private FLine Arc2Bezier(double dR, FPoint CP, double dAng1, double dAng2)
        {
            double fPointDelta = 4d * Math.Tan(dAng2 / 4) / 3;
            double kReCos = Math.Cos(dAng2);
            double kReSin = Math.Sin(dAng2);
            FLine Line = new FLine(new FPoint(CP.m_fX + dR, CP.m_fY + dR * fPointDelta),
                                    new FPoint(CP.m_fX + dR * (kReCos + fPointDelta * kReSin), CP.m_fY + dR * (kReSin - fPointDelta * kReCos)),
                                    new FPoint(CP.m_fX + dR * kReCos, CP.m_fY + dR * kReSin));
            RotateCenter(CP, dAng1, Line);
            return Line;
        }
        /// <summary>
        /// Quarter-circle span from angle dAngle to dAngle + π/2 about CP, made by rotating the
        /// span that QuarterArc2Bezier lays out from angle 0.
        /// </summary>
        private FLine Arc1ToBezier(FPoint CP, double dR, double dAngle)
        {
            FLine NewLine;

            NewLine = QuarterArc2Bezier(dR, CP);
            RotateCenter(CP, dAngle, NewLine);
            return NewLine;
        }

        /// <summary>
        /// Quarter-circle span from (CP.x + dR, CP.y) counter-clockwise to (CP.x, CP.y + dR), with
        /// both handles dR·KAPPA long; like every span here, its start point is left to the
        /// previous line.
        /// </summary>
        private FLine QuarterArc2Bezier(double dR, FPoint CP)
        {
            FLine NewLine;
            double dPointData;

            dPointData = dR * KAPPA;
            NewLine = new FLine(new FPoint(CP.m_fX + dR, CP.m_fY + dPointData),
                                new FPoint(CP.m_fX + dPointData, CP.m_fY + dR),
                                new FPoint(CP.m_fX, CP.m_fY + dR));
            return NewLine;
        }

        /// <summary>
        /// Rotates the two handles and the end point of a span about CP by dAngle and writes them
        /// back to the line; the span's start lives in the previous line and must be rotated by the
        /// caller.
        /// </summary>
        private void RotateCenter(FPoint CP, double dAngle, FLine Line)
        {
            Line.m_PrevCtrlFPoint = RotateCenter(CP, dAngle, Line.m_PrevCtrlFPoint);
            Line.m_EndCtrlFPoint = RotateCenter(CP, dAngle, Line.m_EndCtrlFPoint);
            Line.m_EndFPoint = RotateCenter(CP, dAngle, Line.m_EndFPoint);
        }

        /// <summary>
        /// Rotates one point about CP by shifting CP to the origin, rotating and shifting back; for
        /// example, CP (1, 1), point (2, 1) and angle π/2 give (1, 2).
        /// </summary>
        private FPoint RotateCenter(FPoint CP, double dAngle, FPoint Point)
        {
            Point.m_fX -= CP.m_fX;
            Point.m_fY -= CP.m_fY;
            Point = Rotate(dAngle, Point);
            Point.m_fX += CP.m_fX;
            Point.m_fY += CP.m_fY;
            return Point;
        }

        /// <summary>
        /// Counter-clockwise rotation about the origin by dAng, returned as a new point.
        /// </summary>
        private FPoint Rotate(double dAng, FPoint P)
        {
            double x = P.m_fX;
            double y = P.m_fY;
            double kCos = Math.Cos(dAng);
            double kSin = Math.Sin(dAng);

            return new FPoint(kCos * x - kSin * y, kSin * x + kCos * y);
        }

        /// <summary>
        /// Builds a segment for an arc from dStartAngle counter-clockwise to dEndAngle. The first
        /// line is the start point, and the sweep is split into one leading partial span followed
        /// by whole quarter spans that end exactly at dEndAngle. Example: start 0 and end 2.0 give
        /// a range of 2.0, so one partial span of 2.0 − π/2 ≈ 0.43 from angle 0 and then one
        /// quarter span from 0.43 to 2.0.
        /// </summary>
        private FSegment ArcToBezier(FPoint Center, double dR, double dStartAngle, double dEndAngle)
        {
            FSegment OneFSegment = new FSegment();
            // An end angle below the start means the arc crosses angle 0, so a full turn is added:
            // start 5.5 and end 0.5 become 0.5 + 2π ≈ 6.78, a range of about 1.28. Equal angles
            // leave a range of 0 and a single zero-length span, not a full circle.
            if (dStartAngle > dEndAngle) dEndAngle = dEndAngle + Math.PI * 2;
            double dAngleRange = dEndAngle - dStartAngle;
            // The start point is placed at angle 0 and rotated to dStartAngle, the same frame
            // Arc2Bezier works in.
            FPoint StartPoint = new FPoint(Center.m_fX + dR, Center.m_fY);

            StartPoint = RotateCenter(Center, dStartAngle, StartPoint);

            // The first line holds only the start point, because the SVG writer turns a segment's
            // first line into a move-to.
            OneFSegment.m_FLineArrayList.Add(new FLine(StartPoint));
            OneFSegment.m_bOpen = true;
            // Each band of the range adds one more whole quarter span, and the leading partial
            // span takes what remains; below π/2 the partial span covers the whole arc.
            if (dAngleRange < Math.PI / 2)
                OneFSegment.m_FLineArrayList.Add(Arc2Bezier(dR, Center, dStartAngle, dAngleRange));
            else if (dAngleRange < Math.PI)
            {
                OneFSegment.m_FLineArrayList.Add(Arc2Bezier(dR, Center, dStartAngle, dAngleRange - Math.PI / 2));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI / 2));
            }
            else if (dAngleRange < Math.PI * 1.5)
            {
                OneFSegment.m_FLineArrayList.Add(Arc2Bezier(dR, Center, dStartAngle, dAngleRange - Math.PI));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI / 2));
            }
            else if (dAngleRange <= Math.PI * 2)
            {
                // A range of exactly 2π lands here with a partial span of π/2, so a full circle
                // stays an open segment whose last point meets its first.
                OneFSegment.m_FLineArrayList.Add(Arc2Bezier(dR, Center, dStartAngle, dAngleRange - Math.PI * 1.5));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI * 1.5));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI / 2));
            }
            else
            {
                // Ranges above 2π are drawn as one full turn of four quarter spans ending at
                // dEndAngle, and the segment is marked closed.
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI * 2));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI * 1.5));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI));
                OneFSegment.m_FLineArrayList.Add(Arc1ToBezier(Center, dR, dEndAngle - Math.PI / 2));
                OneFSegment.m_bOpen = false;
            }

            return OneFSegment;
        }
        /// <summary>
        /// Turns every piece in m_FPieceArrayList into SVG: each path becomes one path element
        /// whose d string joins all its segments, a piece with one path is emitted as that path
        /// alone, and larger pieces become a group. Pieces built by DXFConvert hold one path each,
        /// so its output is bare path elements. The method always returns 0.
        /// </summary>
        public int PieceArrayToSVG(out List<SVGElement> elems)
        {
            elems = new List<SVGElement>();

            foreach (FPiece OneFPiece in m_FPieceArrayList)
            {
                var group = new SVGGroupAttr();
                foreach (FPath OneFPath in OneFPiece.m_FPathArrayList)
                {
                    SVGPathAttr attr;
                    StringBuilder strBuilder = new StringBuilder();

                    // Every segment starts with its own move-to, so a path with several segments
                    // draws them as separate subpaths in one d string.
                    foreach (FSegment OneFSegment in OneFPath.m_SegmentArrayList)
                    {
                        for (int j = 0; j < OneFSegment.m_FLineArrayList.Count; j++)
                        {
                            FLine OneFLine = OneFSegment.m_FLineArrayList[j];

                            // Coordinates are scaled by 100 and Y is negated because SVG's Y axis
                            // points down. The FLine objects themselves are changed, so afterwards
                            // the pieces hold the scaled values, and each further call scales them
                            // again.
                            OneFLine.m_PrevCtrlFPoint.m_fX *= 100;
                            OneFLine.m_EndCtrlFPoint.m_fX *= 100;
                            OneFLine.m_EndFPoint.m_fX *= 100;
                            OneFLine.m_PrevCtrlFPoint.m_fY *= -100;
                            OneFLine.m_EndCtrlFPoint.m_fY *= -100;
                            OneFLine.m_EndFPoint.m_fY *= -100;

                            // The first line of a segment contributes only its end point, as a
                            // move-to; each later line is written through the FLine's own string
                            // form.
                            if (j == 0)
                                strBuilder.Append(string.Format("M{0} ", OneFLine.m_EndFPoint));
                            else
                                strBuilder.Append(OneFLine);
                        }

                        // A closed segment ends with z, which also draws the straight edge back to
                        // its move-to point; an open segment sets the whole path's fill to none,
                        // even when other segments in the path are closed.
                        if (OneFSegment.m_bOpen == false)
                        {
                            strBuilder.Append("z");
                        }
                        else
                            OneFPath.m_PathAtrb.m_strFillColor = "none";
                    }

                    attr = new SVGPathAttr();
                    attr.d = strBuilder.ToString();
                    attr.stroke_width = OneFPath.m_PathAtrb.m_dStrokeWidth.ToString();
                    attr.stroke_color = OneFPath.m_PathAtrb.m_strStrokeColor;
                    attr.fill_color = OneFPath.m_PathAtrb.m_strFillColor;
                    attr.fcmline_type = OneFPath.m_PathAtrb.m_nCutDraw;
                    attr.fcm_dashtype = OneFPath.m_PathAtrb.m_nDashType;
                    // The scan attribute is set only to the string true; otherwise it is left
                    // null.
                    attr.fcm_usescan = OneFPath.m_PathAtrb.m_bNeedAdjustScan ? "true" : null;

                    group.elements.Add(attr);
                }
                if (group.elements.Count == 1)
                    elems.Add(group.elements[0]);
                else
                    elems.Add(group);
            }
            return (0);
        }

        /// <summary>
        /// Handle length, as a fraction of the radius, of a cubic span that draws a quarter circle,
        /// about 0.5523; it equals 4/3·tan(π/8), the factor Arc2Bezier computes for a sweep of π/2.
        /// </summary>
        private static readonly double KAPPA = (Math.Sqrt(2) - 1) * 4 / 3;

        /// <summary>
        /// Parses the DXF stream, converts its entities to pieces and the pieces to SVG elements.
        /// It returns 1, with bSuccess false and message ErrS09, when no piece was built, and elems
        /// is then left empty. Otherwise it returns 0. A TEXT, MTEXT, RAY, REGION, XLINE or
        /// IMAGEDEF entry changes the message to ErrS08 while bSuccess stays true.
        /// </summary>
        public int DXFConvert(StreamReader sr, out SVGCommandHeader header, out List<SVGElement> elems)
        {
            header = new SVGCommandHeader();
            // Success with an empty message is the default; only the checks after the entity walk
            // change it.
            header.bSuccess = true;
            header.message = "";

            elems = new List<SVGElement>();

            // Pieces from an earlier call are discarded, so m_FPieceArrayList reflects this stream
            // alone.
            m_FPieceArrayList = new List<FPiece>();

            bool bPartErr = false;
            // ReadState is called once the section, its converter link and the stream are in
            // place; the entity walk below comes after it.
            CADImage cImage = new CADImage();

            cImage.FMain = new DXFSection();
            cImage.FMain.Converter = cImage;
            cImage.FStream = sr;
            cImage.FMain.Complex = true;
            cImage.FMain.ReadState();

            // State shared by successive delegate calls for one POLYLINE. bAfterPolyline is true
            // from POLYLINE to SEQEND and gates VERTEX handling. bPrevVertexBulge and fBulge carry
            // a vertex's bulge to the edge that leaves it. In fit-curve polylines, b3PointArc and
            // bCenterArcPoint mark that a vertex flagged 1 was seen, and f3PointArcCenterX/Y hold
            // that vertex as the middle point of a three-point arc.
            bool bAfterPolyline = false;
            bool bPrevVertexBulge = false;
            float fBulge = 0;
            bool b3PointArc = false;
            bool bCenterArcPoint = false;
            float f3PointArcCenterX = 0;
            float f3PointArcCenterY = 0;
            bool bPolylineSpline = false;
            // nSplineType and PolylineSplinePoints serve spline-fit polylines, whose curve is only
            // built at SEQEND.
            int nSplineType = 0;
            // This list is created once per call and cleared at each POLYLINE, so it holds the
            // points of the current spline polyline only.
            List<SFPoint> PolylineSplinePoints = new List<SFPoint>();
            // Dash flag of the current POLYLINE, applied when SEQEND wraps its segment in a path.
            bool bPLDashed = false;

            // MLINE data waits here until the MLINESTYLE objects that hold the offsets are read
            // after the walk.
            List<DXFMLineData> MLineDataArray = new List<DXFMLineData>();

            // The last polyline vertex that added a line; it starts the next bulge arc or
            // three-point arc.
            FPoint PrevVertexPoint = new FPoint();

            // The delegate runs once per entity in the order the iteration supplies, so the
            // POLYLINE, VERTEX and SEQEND branches depend on seeing those entries in sequence.
            cImage.FEntities.Invoke(delegate (DXFEntity DXF)
            {
                // A LINE becomes an open segment of two one-point lines: the start, then the end.
                if (DXF.strDXFEntityType == "LINE")
                {
                    DXFLineData data = ((DXFLine)DXF).GetLineData();
                    FLine Line1 = new FLine(data.StartPoint.ToFPoint());
                    FLine Line2 = new FLine(data.EndPoint.ToFPoint());
                    FSegment OneFSegment = new FSegment();

                    OneFSegment.m_bOpen = true;
                    OneFSegment.m_FLineArrayList.Add(Line1);
                    OneFSegment.m_FLineArrayList.Add(Line2);
                    FPath OneFPath = CreateFPath(data.bDashed);
                    OneFPath.m_SegmentArrayList.Add(OneFSegment);
                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);

                }
                else if (DXF.strDXFEntityType == "MLINE")
                {
                    DXFMLineData mline = ((DXFMLine)DXF).GetMLineData();
                    MLineDataArray.Add(mline);
                }
                else if (DXF.strDXFEntityType == "CIRCLE")
                {
                    DXFCircleData circle = ((DXFCircle)DXF).GetCircleData();
                    FPoint CP = circle.CenterPoint.ToFPoint();
                    // A circle becomes the closed four-span segment, with no separate start line.
                    FSegment Segment = EllipseToBezier4Lines(CP, circle.dRadius);
                    FPath OneFPath = CreateFPath(circle.bDashed);
                    OneFPath.m_SegmentArrayList.Add(Segment);
                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);
                }
                else if (DXF.strDXFEntityType == "ARC")
                {
                    DXFArcData arc = ((DXFArc)DXF).GetArcData();
                    FPoint CP = arc.CenterPoint.ToFPoint();
                    // ArcToBezier treats these angles as radians measured counter-clockwise.
                    FSegment Segment3 = ArcToBezier(CP, arc.dRadius, arc.dStartAngle, arc.dEndAngle);
                    FPath OneFPath = CreateFPath(arc.bDashed);
                    OneFPath.m_SegmentArrayList.Add(Segment3);
                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);
                }
                else if (DXF.strDXFEntityType == "ELLIPSE")
                {
                    DXFEllipseData ellipse = ((DXFEllipse)DXF).GetEllipseData();
                    FPoint CP = ellipse.CenterPoint.ToFPoint();
                    // The ellipse is built as an arc of radius fRadius about the origin; its Y
                    // values are then scaled by fRatio, it is moved to the center and finally it
                    // is rotated by fAngle about the center. Scaling must come before the move so
                    // that it acts about the center, and the rotation must come last so that the
                    // axes tilt with it. Because the angles are taken on the unscaled circle, they
                    // are parametric: angle t lands at (fRadius·cos t, fRadius·fRatio·sin t)
                    // before rotation.
                    FSegment Segment = ArcToBezier(new FPoint(0, 0), ellipse.fRadius, ellipse.fStartAngle, ellipse.fEndAngle);
                    foreach (FLine OneLine in Segment.m_FLineArrayList)
                    {
                        OneLine.m_PrevCtrlFPoint.m_fY *= ellipse.fRatio;
                        OneLine.m_EndCtrlFPoint.m_fY *= ellipse.fRatio;
                        OneLine.m_EndFPoint.m_fY *= ellipse.fRatio;
                        OneLine.m_PrevCtrlFPoint.m_fX += CP.m_fX;
                        OneLine.m_EndCtrlFPoint.m_fX += CP.m_fX;
                        OneLine.m_EndFPoint.m_fX += CP.m_fX;
                        OneLine.m_PrevCtrlFPoint.m_fY += CP.m_fY;
                        OneLine.m_EndCtrlFPoint.m_fY += CP.m_fY;
                        OneLine.m_EndFPoint.m_fY += CP.m_fY;
                    }

                    foreach (FLine OneLine in Segment.m_FLineArrayList)
                    {
                        RotateCenter(CP, ellipse.fAngle, OneLine);
                    }
                    FPath OneFPath = CreateFPath(ellipse.bDashed);
                    OneFPath.m_SegmentArrayList.Add(Segment);
                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);
                }
                else if (DXF.strDXFEntityType == "TEXT" || DXF.strDXFEntityType == "MTEXT")
                {
                    // Text is not converted; the flag only turns the final message into ErrS08.
                    bPartErr = true;
                }
                else if (DXF.strDXFEntityType == "SPLINE")
                {
                    DXFSplineData pData = ((DXFSpline)DXF).GetSplineData();

                    List<SFPoint> Vertex = pData.VertexPoints;
                    List<SFPoint> CtrlPoint = pData.CtrlPoints;

                    FPath OneFPath = CreateFPath(pData.bDashed);

                    // With fit points, a cubic spline is interpolated through them, periodic when
                    // Closed is set; without fit points, the control points are used directly as
                    // Bezier points.
                    if (Vertex.Count > 0)
                    {
                        FLine StartLine = new FLine(Vertex[0].ToFPoint());
                        FSegment FSegment = Spline3ToSegment(StartLine, Vertex, pData.Closed);
                        // For non-periodic splines, the tangent direction of the first and last
                        // Bezier handles is replaced with the stored start and end vectors, and
                        // the original handle lengths are kept. The start handle points along the
                        // start vector and the end handle back along the end vector, in the
                        // quadrant that Atan2 keeps. A vector with X = 0 leaves the handle unchanged.
                        if (pData.Periodic == false)
                        {
                            double dX, dY, dAngle;
                            dAngle = 0;
                            if (pData.StartVec.X != 0)
                            {
                                dAngle = Math.Atan2(pData.StartVec.Y, pData.StartVec.X);
                                // This indexes the second line, which two or more fit points
                                // give. With two it is a straight line, which draws no handle.
                                double dDist = Distance(FSegment.m_FLineArrayList[0].m_EndFPoint, FSegment.m_FLineArrayList[1].m_PrevCtrlFPoint);
                                dX = dDist * Math.Cos(dAngle);
                                dY = dDist * Math.Sin(dAngle);
                                FSegment.m_FLineArrayList[1].m_PrevCtrlFPoint.m_fX = FSegment.m_FLineArrayList[0].m_EndFPoint.m_fX + dX;
                                FSegment.m_FLineArrayList[1].m_PrevCtrlFPoint.m_fY = FSegment.m_FLineArrayList[0].m_EndFPoint.m_fY + dY;
                            }

                            dAngle = 0;
                            if (pData.EndVec.X != 0)
                            {
                                // Example: EndVec (1, 1) gives π/4; with the old handle 2 away
                                // from the end, the new handle sits at the end minus (1.41, 1.41),
                                // so the curve arrives moving along (1, 1).
                                dAngle = Math.Atan2(pData.EndVec.Y, pData.EndVec.X);
                                FLine OneLine = FSegment.m_FLineArrayList.Last();
                                double dDist = Distance(OneLine.m_EndFPoint, OneLine.m_EndCtrlFPoint);
                                dX = dDist * Math.Cos(dAngle);
                                dY = dDist * Math.Sin(dAngle);
                                OneLine.m_EndCtrlFPoint.m_fX = OneLine.m_EndFPoint.m_fX - dX;
                                OneLine.m_EndCtrlFPoint.m_fY = OneLine.m_EndFPoint.m_fY - dY;
                            }
                        }

                        OneFPath.m_SegmentArrayList.Add(FSegment);
                    }
                    else
                    {
                        FSegment FSegment = new FSegment();

                        FSegment.m_bOpen = !pData.Closed;
                        // Control point 0 is the start, and each following full triple forms one
                        // span; leftover points are dropped, so 6 control points give one span
                        // from points 1 to 3 and ignore 4 and 5, while 7 give two spans. An empty
                        // control list makes this index throw.
                        FSegment.m_FLineArrayList.Add(new FLine(CtrlPoint[0].ToFPoint()));

                        for (int i = 1; i + 2 < CtrlPoint.Count; i += 3)
                            FSegment.m_FLineArrayList.Add(new FLine(CtrlPoint[i].ToFPoint(), CtrlPoint[i + 1].ToFPoint(), CtrlPoint[i + 2].ToFPoint()));

                        OneFPath.m_SegmentArrayList.Add(FSegment);
                    }

                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);

                }
                else if (DXF.strDXFEntityType == "LWPOLYLINE")    //경량폴리라인
                {
                    DXFLWPolyLineData LWPolyLine = ((DXFLWPolyLine)DXF).GetLWPolyLineData();
                    FSegment FSegment = new FSegment();
                    FSegment.m_bOpen = true;
                    // fBulgeVal holds the bulge of the previous vertex, because a bulge shapes the
                    // edge leaving its vertex; StartPoint is read only from the second vertex on.
                    float fBulgeVal = 0;
                    FPoint StartPoint = default(FPoint);
                    for (int i = 0; i < LWPolyLine.nVertexCount; ++i)
                    {
                        FLine myLine;
                        myLine = new FLine(LWPolyLine.SFPoints[i].ToFPoint());
                        if (i > 0 && fBulgeVal != 0)
                        {

                            // Example: bulge 1 between (0, 0) and (2, 0) gives a half circle about
                            // (1, 0) passing (1, −1), below the chord.
                            myLine = GetBulgeLine(StartPoint, fBulgeVal, myLine.m_EndFPoint);
                        }
                        fBulgeVal = (float)LWPolyLine.Bulges[i];

                        FSegment.m_FLineArrayList.Add(myLine);
                        StartPoint = myLine.m_EndFPoint;
                    }
                    // For a closed polyline, only a bulged closing edge is added as a span; a
                    // straight closing edge is left to the closed flag, which the SVG writer turns
                    // into z. Example: three vertices with bulges 0, 0, 1 give two straight edges
                    // and then a half circle back to the first vertex.
                    if (LWPolyLine.bClosed && FSegment.m_FLineArrayList.Count > 0)
                    {
                        if (fBulgeVal != 0)
                        {

                            FLine myLine = GetBulgeLine(StartPoint, fBulgeVal, FSegment.m_FLineArrayList[0].m_EndFPoint);
                            FSegment.m_FLineArrayList.Add(myLine);
                        }
                        FSegment.m_bOpen = false;
                    }
                    FPath OneFPath = CreateFPath(LWPolyLine.bDashed);
                    OneFPath.m_SegmentArrayList.Add(FSegment);
                    FPiece OneFPiece = new FPiece();
                    OneFPiece.m_FPathArrayList.Add(OneFPath);
                    m_FPieceArrayList.Add(OneFPiece);

                }
                else if (DXF.strDXFEntityType == "POLYLINE")
                {
                    DXFPolyLineData PolyLine = ((DXFPolyLine)DXF).GetPolyLineData();
                    // Each POLYLINE starts a fresh segment and resets the flags that govern its
                    // vertices, so bulge and arc state from an earlier polyline is not applied to
                    // the new one.
                    m_PolylineSeg = new FSegment();
                    m_PolylineSeg.m_bOpen = !PolyLine.bClosed;
                    bAfterPolyline = true;
                    b3PointArc = PolyLine.bFitCurve;
                    bPolylineSpline = PolyLine.bFitSpline;
                    PolylineSplinePoints.Clear();
                    nSplineType = PolyLine.nSplineType;
                    bPLDashed = PolyLine.bDashed;
                    bCenterArcPoint = false;
                    bPrevVertexBulge = false;
                }
                else if (DXF.strDXFEntityType=="VERTEX")
                {
                    if (bAfterPolyline)
                    {
                        DXFVertexData Vertex = ((DXFVertex)DXF).GetVertexData();
                        if (bPolylineSpline)
                        {
                            // Spline-fit polylines only collect their vertex points here; the
                            // curve is built from them at SEQEND.
                            PolylineSplinePoints.Add(Vertex.Point);
                        }
                        else
                        {

                            FLine OneLine = new FLine(Vertex.Point.ToFPoint());
                            if (b3PointArc)
                            {
                                // A vertex flagged 1 is stored as the middle point of a
                                // three-point arc and adds no line, so PrevVertexPoint stays at
                                // the arc's start.
                                if (Vertex.nFlags==1)
                                {
                                    bCenterArcPoint = true;
                                    f3PointArcCenterX = Vertex.Point.X;
                                    f3PointArcCenterY = Vertex.Point.Y;
                                    return;
                                }
                                else if (bCenterArcPoint)
                                {
                                    FPoint CenterPoint = new FPoint(f3PointArcCenterX, f3PointArcCenterY);
                                    FLine NewLine;
                                    // The circle through the previous vertex, the stored middle
                                    // point and this vertex gives the arc; collinear points give
                                    // no circle, and the vertex is then joined straight.
                                    if (GetCircleFrom3Point(PrevVertexPoint, CenterPoint, OneLine.m_EndFPoint, out FPoint NewArcCenter, out double Radius))
                                    {
                                        double StAngle = Angle(PrevVertexPoint.m_fX - NewArcCenter.m_fX,
                                                        PrevVertexPoint.m_fY - NewArcCenter.m_fY);
                                        double EdAngle = Angle(OneLine.m_EndFPoint.m_fX - NewArcCenter.m_fX,
                                                    OneLine.m_EndFPoint.m_fY - NewArcCenter.m_fY);
                                        double Gap = EdAngle - StAngle;
                                        // Takes the clockwise sweep, which makes the gap negative.
                                        // Example: a start of 0.2 and an end of 1.0 give 1.0 −
                                        // (0.2 + 2π) ≈ −5.48.
                                        if (StAngle < EdAngle)
                                            Gap = EdAngle - (StAngle + Math.PI * 2);
                                        // Where the three points turn counter-clockwise, one full
                                        // turn makes the sweep counter-clockwise through the middle
                                        // point. In the example that gives 0.8.
                                        if ((CenterPoint.m_fX - PrevVertexPoint.m_fX) * (OneLine.m_EndFPoint.m_fY - PrevVertexPoint.m_fY) > (CenterPoint.m_fY - PrevVertexPoint.m_fY) * (OneLine.m_EndFPoint.m_fX - PrevVertexPoint.m_fX))
                                            Gap += Math.PI * 2;
                                        // The single span starts at the previous vertex's angle
                                        // about the new center and sweeps Gap, which may exceed a
                                        // quarter turn.
                                        NewLine = Arc2Bezier(Radius, NewArcCenter, StAngle, Gap);
                                        OneLine = NewLine;
                                    }
                                    else
                                    {
                                        OneLine.m_nLineType = LINE_TYPE_STRAIGHT;
                                    }
                                }
                            }
                            else
                            {
                                FLine NewLine;

                                // Outside fit-curve mode, a bulge stored on the previous vertex
                                // turns this edge into an arc, and this vertex's own bulge is kept
                                // for the next edge.
                                if (bPrevVertexBulge)
                                {
                                    NewLine = GetBulgeLine(PrevVertexPoint, fBulge, OneLine.m_EndFPoint);
                                    bPrevVertexBulge = false;
                                    OneLine = NewLine;
                                }
                                else
                                {
                                    OneLine.m_nLineType = LINE_TYPE_STRAIGHT;
                                }
                                if (Vertex.bBulge)
                                {
                                    bPrevVertexBulge = true;
                                    fBulge = Vertex.fBulge;
                                }
                            }
                            m_PolylineSeg.m_FLineArrayList.Add(OneLine);
                            // The vertex point itself is kept rather than the computed span end,
                            // so the next arc starts at the vertex.
                            PrevVertexPoint = Vertex.Point.ToFPoint();
                        }
                    }

                }
                else if (DXF.strDXFEntityType == "SEQEND")
                {
                    // For spline-fit polylines the collected points replace the segment: a type of
                    // 5 selects Spline2ToSegment's quadratic spans, and any other value selects
                    // the cubic interpolation. At least one vertex must have been collected, or
                    // the index below throws, and closing follows the flag set at POLYLINE.
                    if (bPolylineSpline)
                    {
                        List<SFPoint> SFPoints = PolylineSplinePoints;
                        FLine StartLine = new FLine(PolylineSplinePoints[0].ToFPoint());
                        if (nSplineType == 5)
                            m_PolylineSeg = Spline2ToSegment(StartLine, SFPoints, !m_PolylineSeg.m_bOpen);
                        else
                            m_PolylineSeg = Spline3ToSegment(StartLine, SFPoints, !m_PolylineSeg.m_bOpen);
                    }
                    if (bAfterPolyline)
                    {
                        // A closed polyline whose last vertex carries a bulge gets that arc back
                        // to the first point; a straight closing edge comes from z in the SVG
                        // instead.
                        if (!m_PolylineSeg.m_bOpen)
                        {
                            FPoint StartPoint = m_PolylineSeg.m_FLineArrayList[0].m_EndFPoint;
                            if (bPrevVertexBulge)
                            {
                                FLine NewLine = GetBulgeLine(PrevVertexPoint, fBulge, StartPoint);
                                m_PolylineSeg.m_FLineArrayList.Add(NewLine);
                            }
                        }
                        FPath OneFPath = CreateFPath(bPLDashed);
                        OneFPath.m_SegmentArrayList.Add(m_PolylineSeg);
                        FPiece OneFPiece = new FPiece();
                        OneFPiece.m_FPathArrayList.Add(OneFPath);
                        m_FPieceArrayList.Add(OneFPiece);
                    }
                    bPrevVertexBulge = false;
                    // Clearing bAfterPolyline makes any later VERTEX entry that has no POLYLINE
                    // before it be ignored.
                    bAfterPolyline = false;
                    b3PointArc = false;
                }
                else if (DXF.strDXFEntityType == "RAY" || DXF.strDXFEntityType == "REGION" || DXF.strDXFEntityType == "XLINE")
                {
                    // These entity types are skipped and flagged in the same way as text.
                    bPartErr = true;
                }
            }, DXFImport.CADIterate.In4Step);

            // MLINE offsets come from MLINESTYLE entries among the objects, so MLINE pieces are
            // built only here, after all other pieces; without FObjects, no MLINE produces a
            // piece.
            if (cImage.FObjects != null)
            {
                foreach (DXFEntity OneEntity in cImage.FObjects.Entities)
                {
                    if (OneEntity.strDXFEntityType == "MLINESTYLE")
                    {
                        DXFMLineStyleData NewData = ((DXFMLineStyle)OneEntity).GetMLineStyleData();
                        string strLineStyleName = NewData.strMLineStyleName;
                        // Every MLINE that uses a given style name is matched.
                        foreach (DXFMLineData LineData in MLineDataArray.Where(line => line.strMLineStyleName.ToUpper() == strLineStyleName.ToUpper()))
                        {
                            for (int i = 0; i < NewData.Offsets.Count; i++)
                            {
                                FSegment OneSegment = new FSegment() { m_bOpen = true };
                                OneSegment = DXFMakeOffset(LineData.SFPoints, NewData.Offsets[i], LineData.bClosed);
                                FPath OneFPath = CreateFPath(LineData.bDashed);
                                OneFPath.m_SegmentArrayList.Add(OneSegment);
                                FPiece OneFPiece = new FPiece();
                                OneFPiece.m_FPathArrayList.Add(OneFPath);
                                m_FPieceArrayList.Add(OneFPiece);
                            }
                        }
                    }
                    else if (OneEntity.strDXFEntityType == "IMAGEDEF")
                    {
                        // Image definitions produce no piece and only set the partial-error flag.
                        bPartErr = true;
                    }
                }
            }
            if (m_FPieceArrayList.Count == 0)
            {
                // With no piece built, the call fails with ErrS09, and elems stays the empty list
                // assigned above.
                header.bSuccess = false;
                header.message = "ErrS09";

                return (1);
            }

            if (PieceArrayToSVG(out elems) != 0)    // 마지막에 Piece를 SVG로 변환한다.
            {
                header.bSuccess = false;
                header.message = "ErrS09";
            }

            // 부분오류
            if (bPartErr)
            {
                // A partial error still counts as success; only the message changes to ErrS08,
                // replacing any earlier message.
                header.bSuccess = true;
                header.message = "ErrS08";
            }

            return (0);
        }
        /// <summary>
        /// Offsets a polyline by moving each edge fOffset along its right-hand normal. Neighbouring
        /// offset edges are joined at their intersection, and the midpoint of the two endpoints is
        /// used where the edges are parallel. A closed line also gets the edge from its last point
        /// back to its first, and joins that edge to its first.
        /// </summary>
        private FSegment DXFMakeOffset(List<SFPoint> OrgPoints, float fOffset, bool bClose)
        {
            FSegment LineSeg = new FSegment();
            FPoint CrossPoint;
            LineSeg.m_bOpen = !bClose;
            List<FPoint> OffsetPoints = new List<FPoint>();

            // OffsetPoints gets two entries per edge, its start at 2e and its end at 2e + 1. An
            // open line of n points has n − 1 edges and a closed one has n, the modulo wrapping
            // the last edge to point 0. An open line needs at least two points; otherwise
            // OffsetPoints stays empty and indexing [0] below throws.
            for (int j = 0; j < OrgPoints.Count - (bClose ? 0 : 1); j++)
            {
                FPoint PrevPoint = OrgPoints[j].ToFPoint();
                FPoint NextPoint = OrgPoints[(j + 1) % OrgPoints.Count].ToFPoint();
                MakeParallelStraight(PrevPoint, NextPoint, fOffset, out FPoint NewPointS, out FPoint NewPointE);
                OffsetPoints.Add(NewPointS);
                OffsetPoints.Add(NewPointE);

            }
            // Edges i and i + 1 meet where their offset lines cross, and both the end of i and the
            // start of i + 1 move there. Example: (0, 0), (10, 0), (10, 10) with offset 1 give the
            // lines y = −1 and x = 11, which cross at (11, −1), so the result is (0, −1), (11,
            // −1), (11, 10).
            for (int i = 0; i < OffsetPoints.Count / 2 - 1; i++)
            {
                if (GetCrossPoint(OffsetPoints[i * 2], OffsetPoints[i * 2 + 1], OffsetPoints[i * 2 + 2], OffsetPoints[i * 2 + 3]
                                                                                            , out CrossPoint) == false)
                {
                    // The fallback takes the midpoint of the end of edge i and the start of edge i
                    // + 1; these coincide when two collinear edges continue each other.
                    CrossPoint.m_fX = (OffsetPoints[i * 2 + 1].m_fX + OffsetPoints[(i + 1) * 2].m_fX) / 2;
                    CrossPoint.m_fY = (OffsetPoints[i * 2 + 1].m_fY + OffsetPoints[(i + 1) * 2].m_fY) / 2;
                }
                OffsetPoints[i * 2 + 1] = CrossPoint;
                OffsetPoints[(i + 1) * 2] = CrossPoint;
            }
            if (bClose)
            {
                if (!(GetCrossPoint(OffsetPoints[0], OffsetPoints[1], OffsetPoints[OffsetPoints.Count - 2], OffsetPoints[OffsetPoints.Count - 1]
                                                                                            , out CrossPoint)))
                {
                    // Parallel first and last edges fall back to the midpoint of the first start
                    // and the last end.
                    CrossPoint.m_fX = (OffsetPoints[0].m_fX + OffsetPoints[OffsetPoints.Count - 1].m_fX) / 2;
                    CrossPoint.m_fY = (OffsetPoints[0].m_fY + OffsetPoints[OffsetPoints.Count - 1].m_fY) / 2;
                }
                OffsetPoints[0] = CrossPoint;
                OffsetPoints[OffsetPoints.Count - 1] = CrossPoint;

            }

            // The result starts at the first edge's start and then lists each edge's end, so a
            // closed line finishes on the same point it starts from.
            LineSeg.m_FLineArrayList.Add(new FLine(OffsetPoints[0]));
            for (int i = 0; i < OffsetPoints.Count / 2; i++)
                LineSeg.m_FLineArrayList.Add(new FLine(OffsetPoints[i * 2 + 1]));

            return LineSeg;

        }
        /// <summary>
        /// Shifts a segment by fWidth along (dy, −dx)/length, the unit direction turned clockwise,
        /// which is the right-hand side when Y points up; a negative width shifts it left. Example:
        /// (0, 0) to (10, 0) with width 1 gives (0, −1) to (10, −1). Coincident endpoints make the
        /// length 0, and the division gives non-finite coordinates.
        /// </summary>
        private void MakeParallelStraight(FPoint LineS, FPoint LineE, float fWidth, out FPoint NewPointS, out FPoint NewPointE)
        {
            FPoint Point1, Point2;
            Point1 = LineS; Point2 = LineE;

            FPoint LinePercel = new FPoint(LineE.m_fX - LineS.m_fX, LineE.m_fY - LineS.m_fY);
            double dLen = Distance(LinePercel, new FPoint());
            LinePercel.m_fX /= dLen;
            LinePercel.m_fY /= dLen;
            FPoint PercelPoint = new FPoint(LinePercel.m_fY, -LinePercel.m_fX);

            NewPointS = new FPoint(Point1.m_fX + PercelPoint.m_fX * fWidth, Point1.m_fY + PercelPoint.m_fY * fWidth); ;
            NewPointE = new FPoint(Point2.m_fX + PercelPoint.m_fX * fWidth, Point2.m_fY + PercelPoint.m_fY * fWidth); ;
        }
        /// <summary>
        /// Builds the arc span for a polyline bulge, the tangent of a quarter of the arc's angle:
        /// the sweep is 4·atan(|bulge|), the radius follows from the chord, and the center lies on
        /// the chord's perpendicular bisector. Positive bulges sweep counter-clockwise and negative
        /// ones clockwise. Example: (0, 0) to (2, 0) with bulge 0.5 gives a sweep of about 1.855,
        /// radius 1.25 and center (1, 0.75); the span starts at angle 3.785, passes (1, −0.5) and
        /// ends at (2, 0).
        /// </summary>
        private FLine GetBulgeLine(FPoint StartPoint, float fBulge, FPoint EndPoint)
        {
            FLine NewLine;

            bool bMinus = (fBulge < 0);
            fBulge = Math.Abs(fBulge);
            double dAng = Math.Atan(fBulge);          // 바깥각 계산
            dAng *= 4; // 원호의 중심각은 바깥각의 4배
            double dDist = Distance(EndPoint, StartPoint);  // 인접점간 거리 계산.
            double dR = dDist / 2 / (Math.Sin(dAng / 2)); // 원점에서 인접점 까지 길이
            double dCenDist;            // 직선의 중점에서 원의 중점간의 거리...
            if (bMinus)
            {
                // The center lies √(R² − d²/4) from the chord midpoint; in the example that is
                // √(1.5625 − 1) = 0.75, made negative for a positive bulge.
                dCenDist = Math.Sqrt(dR * dR - dDist * dDist / 4);
                dAng = -dAng;
            }
            else
            {
                dCenDist = -Math.Sqrt(dR * dR - dDist * dDist / 4);
            }
            // More than half a circle (bulge above 1) puts the center beyond the chord, on the
            // arc's side.
            if (fBulge > 1)
                dCenDist = -dCenDist;

            FPoint CenterPoint;     // 원의 중점 
            // Moving dCenDist along (dy, −dx)/d from the midpoint places the center; in the
            // example that direction is (0, −1), and −0.75 along it lands on (1, 0.75).
            CenterPoint = new FPoint((StartPoint.m_fX + EndPoint.m_fX) / 2 + (EndPoint.m_fY - StartPoint.m_fY) * dCenDist / dDist,
                                     (StartPoint.m_fY + EndPoint.m_fY) / 2 - (EndPoint.m_fX - StartPoint.m_fX) * dCenDist / dDist);

            double dAng1;
            // The span starts at the start point's angle about the center, and the signed sweep in
            // dAng brings it to EndPoint.
            dAng1 = Angle(StartPoint.m_fX - CenterPoint.m_fX, StartPoint.m_fY - CenterPoint.m_fY);

            NewLine = Arc2Bezier(dR, CenterPoint, dAng1, dAng);


            return NewLine;
        }
        /// <summary>
        /// Finds the circle through three points as the crossing of two perpendicular bisectors;
        /// turning both ends of a chord 90° about its midpoint gives two points on that chord's
        /// bisector. It returns false, with radius 0, when the bisectors are parallel, as they are
        /// for collinear points. Example: (1, 0), (0, 1), (−1, 0) give the bisectors y = x and y =
        /// −x, so the center is (0, 0) and the radius 1.
        /// </summary>
        private bool GetCircleFrom3Point(FPoint StartFPoint, FPoint ArcCenterFPoint, FPoint EndFPoint, out FPoint CenterPoint, out double dRadius)
        {
            double R;
            FPoint MedPoint = new FPoint((StartFPoint.m_fX + ArcCenterFPoint.m_fX) / 2, (StartFPoint.m_fY + ArcCenterFPoint.m_fY) / 2);
            FPoint GradPoint1 = RotatePoint(MedPoint, StartFPoint, 90);
            FPoint GradPoint2 = RotatePoint(MedPoint, ArcCenterFPoint, 90);
            FPoint MedPoint2 = new FPoint((ArcCenterFPoint.m_fX + EndFPoint.m_fX) / 2, (ArcCenterFPoint.m_fY + EndFPoint.m_fY) / 2);
            FPoint GradPoint3 = RotatePoint(MedPoint2, ArcCenterFPoint, 90);
            FPoint GradPoint4 = RotatePoint(MedPoint2, EndFPoint, 90);

            bool bRes = GetCrossPoint(GradPoint1, GradPoint2, GradPoint3, GradPoint4, out CenterPoint);
            if (bRes)
                R = Distance(StartFPoint, CenterPoint);
            else
                R = 0;
            dRadius = R;
            return bRes;
        }
        /// <summary>
        /// Rotates Point about Center by 90, 180 or 270 degrees counter-clockwise by swapping and
        /// negating the offsets; any other value returns an unchanged copy of the position.
        /// </summary>
        private FPoint RotatePoint(FPoint Center, FPoint Point, int nDegree)
        {
            FPoint NewPoint = new FPoint();
            double fValueX = (Point.m_fX - Center.m_fX);//For Circle...
            double fValueY = (Point.m_fY - Center.m_fY);
            double fValueNewX = 0.0;
            double fValueNewY = 0.0;

            switch (nDegree)
            {
                case 90:
                    fValueNewX = -(fValueY);
                    fValueNewY = fValueX;
                    break;
                case 180:
                    fValueNewX = -(fValueX);
                    fValueNewY = -(fValueY);
                    break;
                case 270:
                    fValueNewX = fValueY;
                    fValueNewY = -(fValueX);
                    break;
                default:
                    fValueNewX = fValueX;
                    fValueNewY = fValueY;
                    break;
            }

            NewPoint.m_fX = Center.m_fX + fValueNewX;
            NewPoint.m_fY = Center.m_fY + fValueNewY;

            return NewPoint;
        }
        /// <summary>
        /// Intersects the infinite lines through P11–P12 and P21–P22. Each line is written as a·x +
        /// b·y + c = 0, with a = Δy, b = −Δx and c = −(x1·y2 − x2·y1), and the pair is solved by
        /// Cramer's rule; the Y denominator is the X one negated, which the leading −1 balances.
        /// Example: (0, −1)–(10, −1) and (11, 0)–(11, 10) cross at (11, −1).
        /// </summary>
        private bool GetCrossPoint(FPoint P11, FPoint P12, FPoint P21, FPoint P22, out FPoint CrossPoint)
        {
            CrossPoint = new FPoint(0, 0);
            double dYD1112 = P12.m_fY - P11.m_fY;
            double dYD1112X = -1 * (P12.m_fX - P11.m_fX);
            double dYD1112X_Y = -1 * (P11.m_fX * P12.m_fY - P12.m_fX * P11.m_fY);

            double dYD2122 = P22.m_fY - P21.m_fY;
            double dYD2122X = -1 * (P22.m_fX - P21.m_fX);
            double dYD2122XY = -1 * (P21.m_fX * P22.m_fY - P22.m_fX * P21.m_fY);

            // Only an exactly zero determinant, from parallel lines or a line given by two equal
            // points, returns false with CrossPoint left at (0, 0); nearly parallel lines return a
            // distant point.
            if (((dYD2122X * dYD1112 - dYD1112X * dYD2122)) == 0)
                return false;

            CrossPoint.m_fX = -1 * (dYD2122X * dYD1112X_Y - dYD1112X * dYD2122XY) / (dYD2122X * dYD1112 - dYD1112X * dYD2122);
            CrossPoint.m_fY = -1 * (dYD2122 * dYD1112X_Y - dYD1112 * dYD2122XY) / (dYD2122 * dYD1112X - dYD1112 * dYD2122X);

            return true;
        }

        /// <summary>
        /// Interpolates a cubic spline through the given points and builds a segment from the
        /// Bezier triples. The last handle pair ends on the final input point, or on the first
        /// input point when the spline is closed. With 2 points, a straight line to the second
        /// follows StartLine; with 1, only StartLine is returned.
        /// </summary>
        private FSegment Spline3ToSegment(FLine StartLine, List<SFPoint> SFPoints, bool bClose)
        {

            FSegment MySegment = new FSegment();
            MySegment.m_bOpen = !bClose;
            MySegment.m_FLineArrayList.Add(StartLine);
            List<SFPoint> BezierPoints;
            if (SplineToBezier(SFPoints, !bClose, out BezierPoints))
            {
                // BezierPoints holds three entries per span, namely its start and its two handles,
                // so i = 1, 4, 7 and so on pick a span's handles, and i + 2 is the next span's
                // start. The last span has no such entry and ends on the last input point, or on
                // the first when the spline is closed. Example: 4 open points give 9 entries and
                // three spans, the third ending on point 3.
                int i = 1;
                do
                {
                    if (i + 2 < BezierPoints.Count)
                    {
                        MySegment.m_FLineArrayList.Add(
                        new FLine(BezierPoints[i].ToFPoint(), BezierPoints[i + 1].ToFPoint(),
                                                            BezierPoints[i + 2].ToFPoint()));
                    }
                    else if (bClose)
                    {
                        MySegment.m_FLineArrayList.Add(
                        new FLine(BezierPoints[i].ToFPoint(), BezierPoints[i + 1].ToFPoint(),
                                                            SFPoints[0].ToFPoint()));
                    }
                    else
                    {
                        MySegment.m_FLineArrayList.Add(
                        new FLine(BezierPoints[i].ToFPoint(), BezierPoints[i + 1].ToFPoint(),
                                                            SFPoints.Last().ToFPoint()));
                    }
                    i += 3;
                }
                while (i < BezierPoints.Count);
            }
            else if (SFPoints.Count > 1)
            {
                // 실패했음~
                FLine LastLine = new FLine((SFPoints.Last().ToFPoint()));
                MySegment.m_FLineArrayList.Add(LastLine);
            }
            return MySegment;
        }
        /// <summary>
        /// Fewer than three points return false with a null list; otherwise the open or periodic
        /// second-derivative pass feeds the matching Bezier conversion.
        /// </summary>
        private bool SplineToBezier(List<SFPoint> pInPnt, bool isOpen, out List<SFPoint> pZPnt)
        {
            double[] M1, M2;

            if (pInPnt.Count < 3)
            {
                pZPnt = null;
                return false;
            }

            if (isOpen)
            {
                SplineNonPeriodicCalc2ndDeriveXY(pInPnt, out M1, out M2);
                return SplineOpenPathToBezierXY(pInPnt, M1, M2, out pZPnt);
            }
            else
            {
                SplinePeriodicCalc2ndDeriveXY(pInPnt, out M1, out M2);
                return SplineClosedPathToBezierXY(pInPnt, M1, M2, out pZPnt);
            }
        }
        /// <summary>
        /// Runs the solve once per axis on the differences between neighbouring points, with d[i] =
        /// p[i] − p[i − 1] and d[0] left at 0; the core overwrites d, so it is refilled before the
        /// Y pass.
        /// </summary>
        private static void SplineNonPeriodicCalc2ndDeriveXY(List<SFPoint> pPnt, out double[] z1, out double[] z2)
        {
            double[] d = new double[pPnt.Count];

            for (int i = 0; i < pPnt.Count - 1; i++)
            {
                d[i + 1] = pPnt[i + 1].X - pPnt[i].X;
            }
            SplineNonPeriodicCalc2ndDeriveXYCore(d, out z1);
            for (int i = 0; i < pPnt.Count - 1; i++)
            {
                d[i + 1] = pPnt[i + 1].Y - pPnt[i].Y;
            }
            SplineNonPeriodicCalc2ndDeriveXYCore(d, out z2);
        }

        /// <summary>
        /// Solves z[i − 1] + 4·z[i] + z[i + 1] = d[i + 1] − d[i] for the inner points, with z = 0
        /// at both ends, by forward elimination that reuses d for the pivots and then back
        /// substitution. z is one sixth of the second derivative of a spline whose parameter
        /// advances by 1 per point. Example: x values 0, 1, 3 give differences 1 and 2, so z[1] =
        /// (2 − 1)/4 = 0.25.
        /// </summary>
        private static void SplineNonPeriodicCalc2ndDeriveXYCore(double[] d, out double[] z)
        {
            int n = d.Length;

            z = new double[n];

            z[0] = 0;
            z[n - 1] = 0;
            z[1] = d[2] - d[1] - z[0];
            d[1] = 4;

            for (int i = 1; i < n - 2; i++)
            {
                double t = 1 / d[i];
                z[i + 1] = d[i + 2] - d[i + 1] - z[i] * t;
                d[i + 1] = 4 - t;
            }

            z[n - 2] = z[n - 2] - z[n - 1];

            for (int i = n - 2; i > 0; i--)
            {
                z[i] = (z[i] - z[i + 1]) / d[i];
            }
        }
        /// <summary>
        /// Converts each span from point k − 1 to point k into Bezier handles. With Δ the step
        /// between the points, the span's start slope is Δ − (2·M[k − 1] + M[k]), and the first
        /// handle sits a third of that slope past the start. The second handle sits a third of the
        /// end slope, Δ + M[k − 1] + 2·M[k], before the end. Each span adds its start and its two
        /// handles, cast to float; the end point is left to the next span or to the caller.
        /// Example: x values 0, 1, 3 with M = 0, 0.25, 0 put the first span's handles at 0.25 and
        /// 0.5.
        /// </summary>
        private static bool SplineOpenPathToBezierXY(List<SFPoint> pPnt, double[] M1, double[] M2, out List<SFPoint> pZPnt)
        {
            pZPnt = null;

            // M1, M2 must contain pPnt.Cont elements.

            int n = pPnt.Count;

            if (n < 3) return false;

            double a, b, c;
            List<SFPoint> Points = new List<SFPoint>();
            SFPoint P2 = new SFPoint();
            SFPoint P3 = new SFPoint();

            for (int k = 1; k < n; k++)
            {
                a = M1[k - 1] * 3;
                b = pPnt[k].X - pPnt[k - 1].X - (2 * M1[k - 1] + M1[k]);
                c = pPnt[k - 1].X;
                P2.X = (float)(b / 3 + c);
                P3.X = (float)(a / 3 + 2 * b / 3 + c);

                a = M2[k - 1] * 3;
                b = pPnt[k].Y - pPnt[k - 1].Y - (2 * M2[k - 1] + M2[k]);
                c = pPnt[k - 1].Y;
                P2.Y = (float)(b / 3 + c);
                P3.Y = (float)(a / 3 + 2 * b / 3 + c);

                Points.Add(pPnt[k - 1]);
                Points.Add(P2);
                Points.Add(P3);

            }
            pZPnt = Points;
            return true;
        }

        /// <summary>
        /// For a closed curve the differences wrap: d[i] = p[i + 1] − p[i], with p[n] taken as
        /// p[0], and d[n] repeats d[0] so that the core can form the equation at the point where
        /// the curve closes. The core overwrites d, so it is refilled before the Y pass.
        /// </summary>
        private static void SplinePeriodicCalc2ndDeriveXY(List<SFPoint> pPnt, out double[] z1, out double[] z2)
        {
            int n = pPnt.Count;
            double[] d = new double[n + 1];

            for (int i = 0; i < n; i++)
            {
                d[i] = pPnt[(i + 1) % n].X - pPnt[i].X;
            }
            d[n] = d[0];

            SplinePeriodicCalc2ndDeriveXYCore(d, n, out z1);

            for (int i = 0; i < n; i++)
            {
                d[i] = pPnt[(i + 1) % n].Y - pPnt[i].Y;
            }
            d[n] = d[0];

            SplinePeriodicCalc2ndDeriveXYCore(d, n, out z2);
        }

        /// <summary>
        /// Solves the cyclic form of the open system, where the first and last points are
        /// neighbours. z[i] = w[i] − w[i − 1] is the right-hand side for point i, with index n
        /// standing for point 0. w is then reused as a second column: 1 next to the wrap, 4 at n
        /// and 0 in between. Both columns go through the same elimination and back substitution; t
        /// = z[0]/w[0] then gives the value at point 0, stored in z[0] and z[n], and the others are
        /// corrected by w[i]·t. The n + 1 entries let callers read M[n].
        /// </summary>
        private static void SplinePeriodicCalc2ndDeriveXYCore(double[] w, int n, out double[] z)
        {
            double t;
            double[] b = new double[n + 1];
            z = new double[n + 1];

            for (int i = 1; i < n; i++)
            {
                b[i] = 4.0;
            }

            b[n] = 4.0;

            for (int i = 1; i <= n; i++)
            {
                z[i] = w[i] - w[i - 1];
            }

            w[1] = 1.0;
            w[n - 1] = 1.0;
            w[n] = b[n];

            for (int i = 2; i < n - 1; i++)
            {
                w[i] = 0.0;
            }

            for (int i = 1; i < n; i++)
            {
                t = 1.0 / b[i];
                z[i + 1] = z[i + 1] - z[i] * t;
                b[i + 1] = b[i + 1] - t;
                w[i + 1] = w[i + 1] - w[i] * t;
            }

            w[0] = w[n];
            z[0] = z[n];

            for (int i = n - 2; i >= 0; i--)
            {
                t = 1.0 / b[i + 1];
                z[i] = z[i] - z[i + 1] * t;
                w[i] = w[i] - w[i + 1] * t;
            }

            t = z[0] / w[0];
            z[0] = t;
            z[n] = t;
            for (int i = 1; i < n; i++)
            {
                z[i] = (z[i] - w[i] * t) / b[i];
            }
        }

        /// <summary>
        /// Uses the same span formulas as the open conversion, but over n spans: k % n makes the
        /// last span run from point n − 1 back to point 0, and M[n], equal to M[0], supplies its
        /// end value. It yields 3n entries and always returns true.
        /// </summary>
        private static bool SplineClosedPathToBezierXY(List<SFPoint> pPnt, double[] M1, double[] M2, out List<SFPoint> pZPnt)
        {
            // M1, M2 must contain pPnt.Cont elements.

            int n = pPnt.Count;
            List<SFPoint> Points = new List<SFPoint>();
            SFPoint P2 = new SFPoint();// 제어점
            SFPoint P3 = new SFPoint();// 제어점
            pZPnt = null;

            double a, b, c;

            for (int k = 1; k <= n; k++)
            {
                //새 점2의 Bezier값
                a = M1[k - 1] * 3;
                b = pPnt[k % n].X - pPnt[k - 1].X - (2 * M1[k - 1] + M1[k]);
                c = pPnt[k - 1].X;
                P2.X = (float)((b / 3 + c));
                P3.X = (float)(a / 3 + 2 * b / 3 + c);

                a = M2[k - 1] * 3;
                b = pPnt[k % n].Y - pPnt[k - 1].Y - (2 * M2[k - 1] + M2[k]);
                c = pPnt[k - 1].Y;
                P2.Y = (float)((b / 3 + c));
                P3.Y = (float)(a / 3 + 2 * b / 3 + c);

                Points.Add(pPnt[k - 1]);
                Points.Add(P2);
                Points.Add(P3);
            }
            pZPnt = Points;
            return true;
        }

        /// <summary>
        /// Turns quadratic spans into cubics by degree elevation. Even-index points are the
        /// quadratic control points, and each following odd-index point ends a span. The cubic
        /// handles lie two thirds of the way from the span start toward the control, and one third
        /// of the way from the control toward the end. Example: start (0, 0), control (3, 3) and
        /// end (6, 0) give handles (2, 2) and (4, 2). An even-index point with no odd partner after
        /// it adds nothing.
        /// </summary>
        private FSegment Spline2ToSegment(FLine StartLine, List<SFPoint> SFPoints, bool bClose)
        {
            //SPLINE2을 각 제어점 2개 추가하여 SPLINE3으로 만든다
            FSegment NewSegment = new FSegment();
            NewSegment.m_bOpen = !bClose;

            NewSegment.m_FLineArrayList.Add(StartLine);
            FPoint PrevPoint = StartLine.m_EndFPoint;
            FPoint ptWork = new FPoint();
            for (int i = 0; i < SFPoints.Count; i++)
            {

                if (i % 2 == 0)
                {
                    ptWork = SFPoints[i].ToFPoint();
                    continue;
                }
                else
                {
                    FPoint ptWork2 = SFPoints[i].ToFPoint();

                    FLine BezLine = new FLine(new FPoint(PrevPoint.m_fX + (ptWork.m_fX - PrevPoint.m_fX) / 3 * 2, PrevPoint.m_fY + (ptWork.m_fY - PrevPoint.m_fY) / 3 * 2),
                        new FPoint(ptWork.m_fX + (ptWork2.m_fX - ptWork.m_fX) * 1 / 3, ptWork.m_fY + (ptWork2.m_fY - ptWork.m_fY) * 1 / 3),
                        ptWork2);
                    NewSegment.m_FLineArrayList.Add(BezLine);
                    PrevPoint = ptWork2;

                }

            }
            NewSegment.m_bOpen = !bClose;
            return NewSegment;
        }

        private double Distance(FPoint p1, FPoint p2)
        {
            // 두 점사이 거리 계산 함수 
            return Math.Sqrt((p1.m_fX - p2.m_fX) * (p1.m_fX - p2.m_fX) + (p1.m_fY - p2.m_fY) * (p1.m_fY - p2.m_fY));
        }

        /// <summary>
        /// Each converted path starts with a black stroke of width 2, no fill and m_nCutDraw 3;
        /// only dashed entities also get DASHTYPE_DEFAULT, and otherwise m_nDashType keeps
        /// FPathAtrb's own initial value.
        /// </summary>
        private FPath CreateFPath(bool bDashed=false)
        {
            FPath OneFPath = new FPath();
            OneFPath.m_PathAtrb = new FPathAtrb()
            {
                m_strStrokeColor = "#000000",
                m_strFillColor = "none",
                m_nCutDraw = 3,        // Default Cut
                m_dStrokeWidth = 2
            };
            if (bDashed)
                OneFPath.m_PathAtrb.m_nDashType = DASHTYPE_DEFAULT;
            return OneFPath;
        }
        /// <summary>
        /// Dash type stored for dashed paths and written out as fcm_dashtype by PieceArrayToSVG.
        /// </summary>
        private static readonly int DASHTYPE_DEFAULT = 3;
    }
}
