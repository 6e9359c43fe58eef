/*
 * Cuts each segment of a path into separate open segments, one per dash, following a repeating
 * pattern of dash and gap lengths. DividePathByDashPattern hands each segment to
 * DivideIntoSegmentsByDashPattern. That method walks the segment piece by piece, measuring
 * straight pieces by point distance and curved ones by Bezier length, and records where each dash
 * or gap boundary falls as a line index plus a parameter. Each finished dash is built by
 * MakeOneStrokePath, which trims the first and last pieces and copies the whole pieces between
 * them. A piece is made of one line's end point and the next line's two control points and end
 * point. IsStraightLineSeg decides whether a curved piece is handled as straight.
 */
using System.Collections.Generic;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// Holds no state, and each call uses only its arguments, so the pattern phase starts over at
    /// the first dash for every segment.
    /// </summary>
    public class DashedLineMaker
    {
        /// <summary>
        /// Replace every segment of the path with the dashes made by the dash pattern.
        /// </summary>
        /// <param name="dashPattern">Dash info</param>
        /// <param name="Path">Path to divide</param>

        public void DividePathByDashPattern(DashPattern dashPattern, ref FPath Path)
        {
            // Collects the dashes of all segments in path order. A segment too short to yield any
            // dash adds nothing, so it disappears from the path.
            List<FSegment> DivSegs_List = new List<FSegment>();

            for (int index = 0; index < Path.m_SegmentArrayList.Count; ++index)
            {
                FSegment curSegment = Path.m_SegmentArrayList[index];

                DivideIntoSegmentsByDashPattern(
                    curSegment,
                    dashPattern,
                    ref DivSegs_List
                );
            }

            // Replaces the list on the path object itself. The original segments are gone, and
            // every remaining segment is an open dash.
            Path.m_SegmentArrayList = DivSegs_List;
        }

        /// <summary>
        /// Check P1 P2 P3 P4 are composed of straight line segments or not
        /// </summary>
        private static bool IsStraightLineSeg(DoublePoint P1, DoublePoint P2, DoublePoint P3, DoublePoint P4)
        {
            // Same points : Start element = PrevCtrl
            // Same points : End element = EndCtrl
            if (GeoCore.geoIsPointEqual(P1, P2) == true && GeoCore.geoIsPointEqual(P3, P4) == true)
            {
                // Both control points sit on their end points, so the cubic has no bend.
                return true;
            }
            // Every point is on one straight line
            else if (!GeoCore.geoIsPointEqual(P1, P4) &&
                     GeoCore.geoChkPointOnLSeg(P1, P4, P2, 0.5) == true && GeoCore.geoChkPointOnLSeg(P1, P4, P3, 0.5) == true)
            {
                // Reached only when the ends differ and geoChkPointOnLSeg, with tolerance 0.5,
                // puts both control points on the chord P1 to P4. A piece whose ends meet counts
                // as straight only through the first test.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Make one-stroke path running from the start position to the end position on the original segment.
        /// </summary>
        /// <param name="OrgSeg">Original segment.</param>
        /// <param name="iDivPosIndexS">Line index of the start position.</param>
        /// <param name="dDivPosParamS">t value of the start position.</param>
        /// <param name="iDivPosIndexE">Line index of the end position.</param>
        /// <param name="dDivPosParamE">t value of the end position.</param>
        /// <returns>One-stroke path.</returns>
        private FSegment MakeOneStrokePath(FSegment OrgSeg, int iDivPosIndexS, double dDivPosParamS, int iDivPosIndexE, double dDivPosParamE)
        {
            // The result starts with a type 0 line that only carries the start point, in the same
            // layout as the input, where each piece takes its start from the previous line's end
            // point.
            FSegment outSeg = new FSegment();

            outSeg.m_FLineArrayList = new List<FLine>();

            // Scratch cubic reused for each trimmed piece: index 0 is the start, 1 and 2 are the
            // control points, 3 is the end. Straight pieces leave 1 and 2 at zero.
            DoublePoint[] subBezier = new DoublePoint[4];

            for (int i = 0; i < 4; ++i)
            {
                subBezier[i] = new DoublePoint();
            }

            // Start and end fall on the same piece, so the dash is one trimmed piece. Both indexes
            // name the line before the piece, so index + 1 must exist in the list.
            if (iDivPosIndexS == iDivPosIndexE)
            {
                var s = OrgSeg.m_FLineArrayList[iDivPosIndexS];
                var e = OrgSeg.m_FLineArrayList[iDivPosIndexS + 1];
                var P1 = s.m_EndFPoint;
                var P2 = e.m_PrevCtrlFPoint;
                var P3 = e.m_EndCtrlFPoint;
                var P4 = e.m_EndFPoint;


                short LType;

                // If start element or end element is straight line
                if ((e.m_nLineType == 0) ||
                    IsStraightLineSeg(P1, P2, P3, P4) == true)
                {
                    // Straight case: both ends are placed on the chord by their parameters, so P1
                    // (0,0), P4 (10,0) and parameters 0.2 and 0.6 give (2,0) and (6,0). A curve
                    // that IsStraightLineSeg accepts is flattened to its chord here, and its
                    // control points are dropped.
                    GeoCore.geoGetPointOnLineByParam(P1, P4, dDivPosParamS, ref subBezier[0]);
                    subBezier[1].X = 0.0;
                    subBezier[1].Y = 0.0;

                    GeoCore.geoGetPointOnLineByParam(P1, P4, dDivPosParamE, ref subBezier[3]);
                    subBezier[2].X = 0.0;
                    subBezier[2].Y = 0.0;

                    LType = 0;
                }
                else
                {
                    // Curve case: the four points are loaded and then rewritten in place by
                    // geoBezierPortionBezier for the two parameters, so subBezier[0] and
                    // subBezier[3] become the dash ends.
                    double[] t = new double[2] { dDivPosParamS, dDivPosParamE };

                    subBezier[0].X = P1.X;
                    subBezier[0].Y = P1.Y;
                    subBezier[1].X = P2.X;
                    subBezier[1].Y = P2.Y;
                    subBezier[2].X = P3.X;
                    subBezier[2].Y = P3.Y;
                    subBezier[3].X = P4.X;
                    subBezier[3].Y = P4.Y;

                    GeoCore.geoBezierPortionBezier(t, subBezier);

                    LType = 1;
                }


                // l1 carries only the start point, with zero control points and type 0, in the
                // same form as the first line of a segment.
                var l1 = new FLine();

                l1.m_PrevCtrlFPoint = new DoublePoint();
                l1.m_EndCtrlFPoint = new DoublePoint();
                l1.m_EndFPoint = new DoublePoint();
                l1.m_PrevCtrlFPoint.X = l1.m_PrevCtrlFPoint.Y = 0;
                l1.m_EndCtrlFPoint.X = l1.m_EndCtrlFPoint.Y = 0;
                l1.m_EndFPoint.X = subBezier[0].X;
                l1.m_EndFPoint.Y = subBezier[0].Y;
                l1.m_nLineType = 0;

                // l2 is the trimmed piece itself, straight or curved according to LType.
                var l2 = new FLine();

                l2.m_PrevCtrlFPoint = new DoublePoint();
                l2.m_EndCtrlFPoint = new DoublePoint();
                l2.m_EndFPoint = new DoublePoint();
                l2.m_PrevCtrlFPoint.X = subBezier[1].X;
                l2.m_PrevCtrlFPoint.Y = subBezier[1].Y;
                l2.m_EndCtrlFPoint.X = subBezier[2].X;
                l2.m_EndCtrlFPoint.Y = subBezier[2].Y;
                l2.m_EndFPoint.X = subBezier[3].X;
                l2.m_EndFPoint.Y = subBezier[3].Y;
                l2.m_nLineType = LType;

                outSeg.m_FLineArrayList.Add(l1);
                outSeg.m_FLineArrayList.Add(l2);
            }
            else
            {
                // The dash spans several pieces. The head runs from dDivPosParamS to the end of
                // the first piece, whole pieces follow, and the tail runs from the start of the
                // last piece to dDivPosParamE.
                FLine curLine, nextLine;
                DoublePoint P1, P2, P3, P4;
                short LType;


                // Make head-fragment of one-stroke path
                curLine = OrgSeg.m_FLineArrayList[iDivPosIndexS];
                nextLine = OrgSeg.m_FLineArrayList[iDivPosIndexS + 1];

                P1 = curLine.m_EndFPoint;
                P2 = nextLine.m_PrevCtrlFPoint;
                P3 = nextLine.m_EndCtrlFPoint;
                P4 = nextLine.m_EndFPoint;


                // If start element or end element is straight line
                if ((nextLine.m_nLineType == 0) ||
                    IsStraightLineSeg(P1, P2, P3, P4) == true)
                {
                    // Straight head: only the start moves, and the end stays at P4.
                    GeoCore.geoGetPointOnLineByParam(P1, P4, dDivPosParamS, ref subBezier[0]);
                    subBezier[1].X = 0.0;
                    subBezier[1].Y = 0.0;
                    subBezier[2].X = 0.0;
                    subBezier[2].Y = 0.0;
                    subBezier[3].X = P4.X;
                    subBezier[3].Y = P4.Y;

                    LType = 0;
                }
                else
                {
                    subBezier[0].X = P1.X;
                    subBezier[0].Y = P1.Y;
                    subBezier[1].X = P2.X;
                    subBezier[1].Y = P2.Y;
                    subBezier[2].X = P3.X;
                    subBezier[2].Y = P3.Y;
                    subBezier[3].X = P4.X;
                    subBezier[3].Y = P4.Y;

                    // Curved head: geoBezierRightPortion rewrites subBezier in place from
                    // dDivPosParamS on, and the result's end becomes the head's end.
                    GeoCore.geoBezierRightPortion(dDivPosParamS, subBezier);

                    LType = 1;
                }

                var l1 = new FLine();

                l1.m_PrevCtrlFPoint = new DoublePoint();
                l1.m_EndCtrlFPoint = new DoublePoint();
                l1.m_EndFPoint = new DoublePoint();
                l1.m_PrevCtrlFPoint.X = l1.m_PrevCtrlFPoint.Y = 0;
                l1.m_EndCtrlFPoint.X = l1.m_EndCtrlFPoint.Y = 0;
                l1.m_EndFPoint.X = subBezier[0].X;
                l1.m_EndFPoint.Y = subBezier[0].Y;
                l1.m_nLineType = 0;

                var l2 = new FLine();

                l2.m_PrevCtrlFPoint = new DoublePoint();
                l2.m_EndCtrlFPoint = new DoublePoint();
                l2.m_EndFPoint = new DoublePoint();
                l2.m_PrevCtrlFPoint.X = subBezier[1].X;
                l2.m_PrevCtrlFPoint.Y = subBezier[1].Y;
                l2.m_EndCtrlFPoint.X = subBezier[2].X;
                l2.m_EndCtrlFPoint.Y = subBezier[2].Y;
                l2.m_EndFPoint.X = subBezier[3].X;
                l2.m_EndFPoint.Y = subBezier[3].Y;
                l2.m_nLineType = LType;

                outSeg.m_FLineArrayList.Add(l1);
                outSeg.m_FLineArrayList.Add(l2);

                // Copy intermediate lines
                for (int i = iDivPosIndexS + 1; i < iDivPosIndexE; i++)
                {
                    // Pieces strictly between the head and the tail are copied whole. Each takes
                    // its start from the line added before it, so only the control points and the
                    // end are copied.
                    curLine = OrgSeg.m_FLineArrayList[i];
                    nextLine = OrgSeg.m_FLineArrayList[i + 1];

                    P1 = curLine.m_EndFPoint;
                    P2 = nextLine.m_PrevCtrlFPoint;
                    P3 = nextLine.m_EndCtrlFPoint;
                    P4 = nextLine.m_EndFPoint;

                    // If start element or end element is straight line
                    if ((nextLine.m_nLineType == 0) ||
                        IsStraightLineSeg(P1, P2, P3, P4) == true)
                    {
                        LType = 0;
                    }
                    else
                    {
                        LType = 1;
                    }

                    var l = new FLine();

                    l.m_PrevCtrlFPoint = new DoublePoint();
                    l.m_EndCtrlFPoint = new DoublePoint();
                    l.m_EndFPoint = new DoublePoint();

                    // A middle piece judged straight gets zero control points, so a curve that
                    // IsStraightLineSeg accepts loses its controls here too.
                    if (LType == 0)
                    {
                        l.m_PrevCtrlFPoint.X = 0.0;
                        l.m_PrevCtrlFPoint.Y = 0.0;
                        l.m_EndCtrlFPoint.X = 0.0;
                        l.m_EndCtrlFPoint.Y = 0.0;
                    }
                    else
                    {
                        l.m_PrevCtrlFPoint.X = nextLine.m_PrevCtrlFPoint.X;
                        l.m_PrevCtrlFPoint.Y = nextLine.m_PrevCtrlFPoint.Y;
                        l.m_EndCtrlFPoint.X = nextLine.m_EndCtrlFPoint.X;
                        l.m_EndCtrlFPoint.Y = nextLine.m_EndCtrlFPoint.Y;
                    }

                    l.m_EndFPoint.X = nextLine.m_EndFPoint.X;
                    l.m_EndFPoint.Y = nextLine.m_EndFPoint.Y;
                    l.m_nLineType = LType;

                    outSeg.m_FLineArrayList.Add(l);
                }


                // Make tail fraction of path
                curLine = OrgSeg.m_FLineArrayList[iDivPosIndexE];
                nextLine = OrgSeg.m_FLineArrayList[iDivPosIndexE + 1];

                P1 = curLine.m_EndFPoint;
                P2 = nextLine.m_PrevCtrlFPoint;
                P3 = nextLine.m_EndCtrlFPoint;
                P4 = nextLine.m_EndFPoint;

                // If start element or end element is straight line
                if ((nextLine.m_nLineType == 0) ||
                    IsStraightLineSeg(P1, P2, P3, P4) == true)
                {
                    // Straight tail: the start stays at P1, and only the end moves to
                    // dDivPosParamE.
                    GeoCore.geoGetPointOnLineByParam(P1, P4, dDivPosParamE, ref subBezier[3]);
                    subBezier[0].X = P1.X;
                    subBezier[0].Y = P1.Y;
                    subBezier[1].X = 0.0;
                    subBezier[1].Y = 0.0;
                    subBezier[2].X = 0.0;
                    subBezier[2].Y = 0.0;

                    LType = 0;
                }
                else
                {
                    subBezier[0].X = P1.X;
                    subBezier[0].Y = P1.Y;
                    subBezier[1].X = P2.X;
                    subBezier[1].Y = P2.Y;
                    subBezier[2].X = P3.X;
                    subBezier[2].Y = P3.Y;
                    subBezier[3].X = P4.X;
                    subBezier[3].Y = P4.Y;

                    // Curved tail: geoBezierLeftPortion rewrites subBezier in place up to
                    // dDivPosParamE.
                    GeoCore.geoBezierLeftPortion(dDivPosParamE, subBezier);

                    LType = 1;
                }


                // No start line here, because the tail begins where the previously added line
                // ended.
                var l3 = new FLine();

                l3.m_PrevCtrlFPoint = new DoublePoint();
                l3.m_EndCtrlFPoint = new DoublePoint();
                l3.m_EndFPoint = new DoublePoint();
                l3.m_PrevCtrlFPoint.X = subBezier[1].X;
                l3.m_PrevCtrlFPoint.Y = subBezier[1].Y;
                l3.m_EndCtrlFPoint.X = subBezier[2].X;
                l3.m_EndCtrlFPoint.Y = subBezier[2].Y;
                l3.m_EndFPoint.X = subBezier[3].X;
                l3.m_EndFPoint.Y = subBezier[3].Y;
                l3.m_nLineType = LType;

                outSeg.m_FLineArrayList.Add(l3);
            }

            // Every dash is marked open, whether or not the source segment was closed.
            outSeg.m_bOpen = true;

            return outSeg;
        }

        /// <summary>
        /// Make dash pattern path from one segment by one-stroke path.
        /// </summary>
        /// <param name="OrgSeg">One SegmentOriginal</param>
        /// <param name="dashPattern">Dash info</param>
        /// <param name="DivSegs">Divided segment list</param>
        private void DivideIntoSegmentsByDashPattern(FSegment OrgSeg, DashPattern dashPattern, ref List<FSegment> DivSegs)
        {
            // The pattern index starts at 0 for each segment, so every segment begins with a dash
            // of length m_Pattern[0].
            var d = dashPattern;
            int i = 0;

            // Start and end of the dash being drawn, as a line index and a parameter. The start is
            // index 0 with parameter 0, so the first dash begins at the segment start. Both become
            // -1 once a dash is emitted, and the start is set again when a gap ends.
            int iSegJoiningIndexS = 0;
            int iSegJoiningIndexE = -1;

            double dStarthanded_param = 0;
            double dEndhanded_param = 0;

            // dLineStartLength is the arc length at the last dash or gap boundary, and
            // dLineEndLength is the arc length at the start of the current piece. Both grow from 0
            // along the whole segment.
            double dLineStartLength = 0;  // 始点迄の長さ
            double dLineEndLength = 0;    // 終点迄の長さ

            int iPatternData = 0;

            // i names the line whose end point starts the piece, so the loop stops one short of
            // the list end. A segment of fewer than two lines has no pieces and gives no dashes.
            for (i = 0; (i + 1) < OrgSeg.m_FLineArrayList.Count; i++)
            {
                FLine cur_Line, next_Line;
                DoublePoint P1, P2, P3, P4;


                cur_Line = OrgSeg.m_FLineArrayList[i];
                next_Line = OrgSeg.m_FLineArrayList[i + 1];

                P1 = cur_Line.m_EndFPoint;
                P2 = next_Line.m_PrevCtrlFPoint;
                P3 = next_Line.m_EndCtrlFPoint;
                P4 = next_Line.m_EndFPoint;

                var boolStraightLine = false;
                var dCurLineLength = 0.0;

                // If start element or end element is straight line
                if ((next_Line.m_nLineType == 0) ||
                    IsStraightLineSeg(P1, P2, P3, P4) == true)
                {
                    boolStraightLine = true;

                    // Straight pieces are measured by chord length. Curves are measured by
                    // geoGetBezierLength2, with the same 0.5 that geoGetBezierParam receives
                    // below.
                    dCurLineLength = GeoCore.GEO_POINT_DISTANCE(P1, P4);
                }
                else
                {
                    boolStraightLine = false;
                    dCurLineLength = GeoCore.geoGetBezierLength2(P1, P2, P3, P4, 0.5);
                }

                while (true)
                {
                    // A zero m_nStroke makes this modulus throw DivideByZeroException.
                    double pattern = d.m_Pattern[iPatternData % d.m_nStroke];

                    // Stop when the next boundary lies past the end of this piece; it carries over
                    // to a later piece. A boundary exactly at the piece end is still handled here,
                    // with a parameter of 1.
                    if ((dLineStartLength + pattern) > (dLineEndLength + dCurLineLength))
                        break;

                    // Even indexes end a dash and odd ones end a gap. iPatternData runs modulo 2 *
                    // m_nStroke, so with an odd count such as lengths 5, 3, 2 the roles alternate:
                    // dash 5, gap 3, dash 2, gap 5, dash 3, gap 2.
                    if ((iPatternData % 2) == 0)
                    {
                        // Pen-Down
                        iSegJoiningIndexE = i;

                        if (boolStraightLine)
                        {
                            // The parameter is the distance into this piece over the piece length.
                            // With 10 before the piece, a boundary at 25 and a piece 20 long, it
                            // is 15 / 20 = 0.75.
                            dEndhanded_param = (dLineStartLength + pattern - dLineEndLength) / dCurLineLength;
                        }
                        else
                        {
                            // On a curve, geoGetBezierParam turns the distance into the piece into
                            // a parameter.
                            GeoCore.geoGetBezierParam(
                                P1, P2, P3, P4,
                                0.5,
                                (dLineStartLength + pattern - dLineEndLength),
                                ref dEndhanded_param
                            );
                        }

                        var div_segA = MakeOneStrokePath(OrgSeg, iSegJoiningIndexS, dStarthanded_param, iSegJoiningIndexE, dEndhanded_param);
                        DivSegs.Add(div_segA);

                        // Both indexes go to -1, so no dash is open until the next gap ends.
                        iSegJoiningIndexS = iSegJoiningIndexE = -1;
                    }
                    else
                    {
                        // Pen-Up
                        iSegJoiningIndexS = i;

                        if (boolStraightLine)
                        {
                            dStarthanded_param = (dLineStartLength + pattern - dLineEndLength) / dCurLineLength;
                        }
                        else
                        {
                            GeoCore.geoGetBezierParam(
                                P1, P2, P3, P4,
                                0.5,
                                (dLineStartLength + pattern - dLineEndLength),
                                ref dStarthanded_param
                            );
                        }
                    }

                    dLineStartLength += pattern;
                    iPatternData = (iPatternData + 1) % (2 * d.m_nStroke);
                }

                dLineEndLength += dCurLineLength;
            }

            // After the last piece, a dash still open is drawn to the segment end only if at least
            // 100 of length remain; a shorter remainder is dropped. A segment 120 long with a
            // first dash of 150 becomes one dash over the whole segment, while one 80 long
            // vanishes.
            if (iSegJoiningIndexS != -1 && iSegJoiningIndexE == -1 && dLineEndLength - dLineStartLength >= 100)
            {
                dEndhanded_param = 1;
                // Count - 2 is the index of the last piece, and parameter 1 is its end point.
                iSegJoiningIndexE = OrgSeg.m_FLineArrayList.Count - 2;
                var div_segA = MakeOneStrokePath(OrgSeg, iSegJoiningIndexS, dStarthanded_param, iSegJoiningIndexE, dEndhanded_param);
                DivSegs.Add(div_segA);
            }
        }
    }
}
