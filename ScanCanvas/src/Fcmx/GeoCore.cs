/*
 * Provides 2D vector helpers and cubic Bézier tools that work on four control points. Curves are
 * split by de Casteljau interpolation, cut down to a sub-range of the parameter, and measured or
 * walked by arc length through recursive halving until each piece is flat enough to be treated as
 * its chord. The length and parameter searches share the same flatness test, so for equal inputs
 * they cut the curve into the same leaf pieces in the same left-to-right order. All point
 * interpolation goes through geoGetPointOnLineByParam, which writes into a DoublePoint the caller
 * supplies.
 */
using System;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    public static class GeoCore
    {
        /// <summary>
        /// Default flatness tolerance, used by the length and parameter searches whenever the
        /// caller passes zero or a negative maximum distance.
        /// </summary>
        public const double BEZIER_STRAIGHT_LINE_THRESHOLD = 0.5;
        /// <summary>
        /// Tolerance for equality tests on coordinates, squared lengths and parameter ends;
        /// comparisons against it are strict.
        /// </summary>
        public const double COMPUTE_ERROR = 0.00001;

        public static double GEO_DOT_PRODUCT1(double V1x, double V1y, double V2x, double V2y) { return V1x * V2x + V1y * V2y; }
        public static double GEO_DOT_PRODUCT3(DoublePoint P1, DoublePoint P2, DoublePoint Q1, DoublePoint Q2) { return GEO_DOT_PRODUCT1(P2.X - P1.X, P2.Y - P1.Y, Q2.X - Q1.X, Q2.Y - Q1.Y); }

        /// <summary>
        /// Two-dimensional cross product: the signed area of the parallelogram spanned by the two
        /// vectors, positive when V2 turns counter-clockwise from V1 in a y-up frame. E.g. (4,0)
        /// and (1,3) give 4*3 - 0*1 = 12.
        /// </summary>
        public static double GEO_AREA_SPAN1(double V1x, double V1y, double V2x, double V2y) { return V1x * V2y - V1y * V2x; }
        public static double GEO_AREA_SPAN3(DoublePoint P1, DoublePoint P2, DoublePoint Q1, DoublePoint Q2) { return GEO_AREA_SPAN1(P2.X - P1.X, P2.Y - P1.Y, Q2.X - Q1.X, Q2.Y - Q1.Y); }

        public static double GEO_POINT_DISTANCE(DoublePoint P1, DoublePoint P2) { return Math.Sqrt((P2.X - P1.X) * (P2.X - P1.X) + (P2.Y - P1.Y) * (P2.Y - P1.Y)); }

        /// <summary>
        /// Both coordinate differences must be under COMPUTE_ERROR, so points differing by exactly
        /// that much count as different.
        /// </summary>
        public static bool geoIsPointEqual(DoublePoint P1, DoublePoint P2)
        {
            if (Math.Abs(P2.X - P1.X) < COMPUTE_ERROR & Math.Abs(P2.Y - P1.Y) < COMPUTE_ERROR) return true;
            return false;
        }
        /// <summary>
        /// Linear interpolation: dPos 0 gives P1, 1 gives P2, and values outside 0..1 extrapolate
        /// along the line.
        /// </summary>
        public static void geoGetPointOnLineByParam(DoublePoint P1, DoublePoint P2, double dPos, ref DoublePoint PO)
        {
            PO.X = (float)((1.0 - dPos) * P1.X + dPos * P2.X);
            PO.Y = (float)((1.0 - dPos) * P1.Y + dPos * P2.Y);
        }

        /// <summary>
        /// Distance from P to the infinite line through P1 and P2, as the absolute cross product
        /// divided by the base length; e.g. P1 (0,0), P2 (4,0), P (1,3) gives 12 / 4 = 3. When P1
        /// and P2 nearly coincide it falls back to the distance from P to P1.
        /// </summary>
        public static double geoGetPPDDist(DoublePoint P1, DoublePoint P2, DoublePoint P)
        {
            double dMagP1P2 = GEO_POINT_DISTANCE(P1, P2);
            if (dMagP1P2 < COMPUTE_ERROR) return GEO_POINT_DISTANCE(P1, P);
            double dArea = GEO_AREA_SPAN3(P1, P2, P1, P);
            if (dArea < 0) return -dArea / dMagP1P2;
            return dArea / dMagP1P2;
        }
        /// <summary>
        /// Projects P onto the segment: dU is the position of the foot of the perpendicular along
        /// Q1 to Q2, and values outside 0..1 clamp to the nearer end. E.g. Q1 (0,0), Q2 (4,0), P
        /// (6,1): dU = 24 / 16 = 1.5, so the result is the distance to Q2, √5. A degenerate segment
        /// is measured from Q1.
        /// </summary>
        public static double geoGetLSeg2PointMinDistance(DoublePoint Q1, DoublePoint Q2, DoublePoint P)
        {
            double dNum = GEO_DOT_PRODUCT3(Q1, P, Q1, Q2);
            double dDenom = GEO_DOT_PRODUCT3(Q1, Q2, Q1, Q2);
            if (Math.Abs(dDenom) < COMPUTE_ERROR) return GEO_POINT_DISTANCE(P, Q1);
            double dU = dNum / dDenom;
            if (dU < 0) return GEO_POINT_DISTANCE(P, Q1);
            if (dU > 1) return GEO_POINT_DISTANCE(P, Q2);
            return geoGetPPDDist(Q1, Q2, P);
        }
        /// <summary>
        /// True when P lies within distance d of the segment, inclusive. The segment's bounding
        /// box, grown by d on every side, is tested first as a cheap rejection; then the exact
        /// distance from geoGetLSeg2PointMinDistance decides.
        /// </summary>
        public static bool geoChkPointOnLSeg(DoublePoint Q1, DoublePoint Q2, DoublePoint P, double d)
        {
            // Orders the x bounds so the box test works whichever way the segment runs; the y test
            // below does the same.
            if (Q1.X < Q2.X)
            {
                if (P.X < (Q1.X - d)) return false;
                if (P.X > (Q2.X + d)) return false;
            }
            else
            {
                if (P.X < (Q2.X - d)) return false;
                if (P.X > (Q1.X + d)) return false;
            }

            if (Q1.Y < Q2.Y)
            {
                if (P.Y < (Q1.Y - d)) return false;
                if (P.Y > (Q2.Y + d)) return false;
            }
            else
            {
                if (P.Y < (Q2.Y - d)) return false;
                if (P.Y > (Q1.Y + d)) return false;
            }

            if (d < geoGetLSeg2PointMinDistance(Q1, Q2, P)) return false;
            return true;
        }

        /// <summary>
        /// Splits the curve at dT with de Casteljau's construction: BP0, BPA1, BPA2, BPD are the
        /// control points of the left piece, BPD, BPB1, BPB2, BP3 those of the right, and BPD is
        /// the curve point at dT. E.g. (0,0), (0,4), (4,4), (4,0) at 0.5 gives BPA1 (0,2), BPA2
        /// (1,3), BPD (2,3), BPB1 (3,3), BPB2 (4,2).
        /// </summary>
        public static void geoDivideBezier(DoublePoint BP0, DoublePoint BP1, DoublePoint BP2, DoublePoint BP3, double dT,
                                           ref DoublePoint BPA1, ref DoublePoint BPA2, ref DoublePoint BPD, ref DoublePoint BPB1, ref DoublePoint BPB2)
        {
            // Point on the middle control leg, needed only to build the second interpolation
            // level.
            DoublePoint BP12;

            BP12 = new DoublePoint();
            geoGetPointOnLineByParam(BP0, BP1, dT, ref BPA1);
            geoGetPointOnLineByParam(BP1, BP2, dT, ref BP12);
            geoGetPointOnLineByParam(BP2, BP3, dT, ref BPB2);
            geoGetPointOnLineByParam(BPA1, BP12, dT, ref BPA2);
            geoGetPointOnLineByParam(BP12, BPB2, dT, ref BPB1);
            geoGetPointOnLineByParam(BPA2, BPB1, dT, ref BPD);
        }

        /// <summary>
        /// Overwrites Bez in place with the control points of the piece from 0 to dT; Bez[0] is
        /// kept and Bez[3] ends up as the curve point at dT. The inner loop runs downward so Bez[j
        /// - 1] still holds the previous level's value when Bez[j] is replaced.
        /// </summary>
        public static void geoBezierLeftPortion(double dT, DoublePoint[] Bez)
        {
            for (int i = 1; i < 4; i++)
            {
                for (int j = 3; j > i - 1; j--) geoGetPointOnLineByParam(Bez[j - 1], Bez[j], dT, ref Bez[j]);
            }
        }
        /// <summary>
        /// Overwrites Bez in place with the control points of the piece from dT to 1; Bez[3] is
        /// kept. The inner loop runs upward so Bez[j + 1] still holds the previous level's value
        /// when Bez[j] is replaced.
        /// </summary>
        public static void geoBezierRightPortion(double dT, DoublePoint[] Bez)
        {
            for (int i = 1; i < 4; i++)
            {
                for (int j = 0; j < 4 - i; j++) geoGetPointOnLineByParam(Bez[j], Bez[j + 1], dT, ref Bez[j]);
            }
        }

        public static void geoBezierPortionBezier(double[] I, DoublePoint[] Bez)
        {
            if (Math.Abs(I[0]) < COMPUTE_ERROR)
            {
                if (Math.Abs(I[1] - 1.0) < COMPUTE_ERROR) return;
                geoBezierLeftPortion(I[1], Bez); return;
            }
            geoBezierRightPortion(I[0], Bez); if (Math.Abs(I[1] - 1.0) < COMPUTE_ERROR) return;
            // After the right cut, the remaining piece maps [I[0], 1] onto [0, 1], so the end is
            // remapped; e.g. I = {0.2, 0.6} cuts at (0.6 - 0.2) / 0.8 = 0.5.
            geoBezierLeftPortion((I[1] - I[0]) / (1.0 - I[0]), Bez);
        }

        /// <summary>
        /// Approximates arc length. If both inner control points lie within dMaxDistance of the
        /// chord line, the chord length is returned; otherwise the curve is halved and both halves
        /// are measured recursively. A smaller dMaxDistance gives more pieces and a closer result.
        /// </summary>
        public static double geoGetBezierLength2(DoublePoint BP0, DoublePoint BP1, DoublePoint BP2, DoublePoint BP3, double dMaxDistance)
        {
            double dDistA1, dDistB1, dChordLength;
            DoublePoint BPA1, BPA2, BPD, BPB1, BPB2;
            BPA1 = new DoublePoint();
            BPA2 = new DoublePoint();
            BPD = new DoublePoint();
            BPB1 = new DoublePoint();
            BPB2 = new DoublePoint();

            if (dMaxDistance <= 0) dMaxDistance = BEZIER_STRAIGHT_LINE_THRESHOLD;
            dChordLength = GEO_POINT_DISTANCE(BP0, BP3);
            // When the ends nearly meet, the chord line is ill-defined, so flatness is judged by
            // how far each inner control point sits from its neighbouring end point.
            if (dChordLength > 0.01)
            {
                dDistA1 = Math.Abs(GEO_AREA_SPAN3(BP0, BP3, BP0, BP1)) / dChordLength;
                dDistB1 = Math.Abs(GEO_AREA_SPAN3(BP0, BP3, BP0, BP2)) / dChordLength;
            }
            else
            {
                dDistA1 = GEO_POINT_DISTANCE(BP0, BP1);
                dDistB1 = GEO_POINT_DISTANCE(BP3, BP2);
            }
            if (dDistA1 < dMaxDistance & dDistB1 < dMaxDistance) return dChordLength;
            geoDivideBezier(BP0, BP1, BP2, BP3, 0.5, ref BPA1, ref BPA2, ref BPD, ref BPB1, ref BPB2);
            double dLen1 = geoGetBezierLength2(BP0, BPA1, BPA2, BPD, dMaxDistance);
            double dLen2 = geoGetBezierLength2(BPD, BPB1, BPB2, BP3, dMaxDistance);
            return dLen1 + dLen2;
        }

        /// <summary>
        /// Walks the same leaf pieces as geoGetBezierLength2, left to right, carrying the length
        /// measured so far in dSumLen and the parameter covered so far in dSumPos; a leaf at depth
        /// nDepth spans 0.5^nDepth of the parameter. Returns true once the leaf containing length
        /// dLen is reached, writing the parameter to dPos, and false while the target lies further
        /// on.
        /// </summary>
        private static bool GetBezierParamCore(DoublePoint BP0, DoublePoint BP1, DoublePoint BP2, DoublePoint BP3, int nDepth, double dMaxDistance,
                                        ref double dSumLen, ref double dSumPos, double dLen, ref double dPos)
        {
            double dDistA1, dDistB1, dChordLength;
            DoublePoint BPA1, BPA2, BPD, BPB1, BPB2;
            BPA1 = new DoublePoint();
            BPA2 = new DoublePoint();
            BPD = new DoublePoint();
            BPB1 = new DoublePoint();
            BPB2 = new DoublePoint();

            if (dMaxDistance <= 0) dMaxDistance = BEZIER_STRAIGHT_LINE_THRESHOLD;
            dChordLength = GEO_POINT_DISTANCE(BP0, BP3);
            if (dChordLength > 0.01)
            {
                dDistA1 = Math.Abs(GEO_AREA_SPAN3(BP0, BP3, BP0, BP1)) / dChordLength;
                dDistB1 = Math.Abs(GEO_AREA_SPAN3(BP0, BP3, BP0, BP2)) / dChordLength;
            }
            else
            {
                dDistA1 = GEO_POINT_DISTANCE(BP0, BP1);
                dDistB1 = GEO_POINT_DISTANCE(BP3, BP2);
            }
            if (dDistA1 < dMaxDistance & dDistB1 < dMaxDistance)
            {
                if ((dSumLen + dChordLength) >= dLen)
                {
                    // Interpolates linearly inside the leaf. E.g. two depth-1 leaves of chord 2
                    // and dLen 3: the first adds 2 and 0.5, and the second gives 0.5 + 0.5 * (3 -
                    // 2) / 2 = 0.75.
                    dPos = dSumPos + Math.Pow(0.5, nDepth) * (dLen - dSumLen) / dChordLength;
                    return true;
                }
                dSumLen += dChordLength;
                dSumPos += Math.Pow(0.5, nDepth);
                return false;
            }
            geoDivideBezier(BP0, BP1, BP2, BP3, 0.5, ref BPA1, ref BPA2, ref BPD, ref BPB1, ref BPB2);
            // The left half must be visited first so the accumulated length follows the order
            // along the curve.
            if (GetBezierParamCore(BP0, BPA1, BPA2, BPD, nDepth + 1, dMaxDistance, ref dSumLen, ref dSumPos, dLen, ref dPos)) return true;
            if (GetBezierParamCore(BPD, BPB1, BPB2, BP3, nDepth + 1, dMaxDistance, ref dSumLen, ref dSumPos, dLen, ref dPos)) return true;
            return false;
        }

        /// <summary>
        /// Finds the parameter at which arc length dLen is reached from BP0, using the
        /// piecewise-chord approximation. Returns false and leaves dPos unchanged when dLen is
        /// longer than the approximated whole curve.
        /// </summary>
        public static bool geoGetBezierParam(DoublePoint BP0, DoublePoint BP1, DoublePoint BP2, DoublePoint BP3, double dMaxDistance, double dLen, ref double dPos)
        {
            double dSumLen = 0;
            double dSumPos = 0;
            return GetBezierParamCore(BP0, BP1, BP2, BP3, 0, dMaxDistance, ref dSumLen, ref dSumPos, dLen, ref dPos);
        }
    }
}
