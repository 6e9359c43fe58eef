/*
 * Converts an SVG path string into collections of line and cubic Bezier segments, one collection
 * per subpath. SvgPathBuilder first turns the string into segment objects. These are walked in
 * order while a ParsedInfo tracks the current subpath's start point, pen position and output, and
 * arcs are approximated by cubic Beziers after finding the ellipse centre from the endpoints. An
 * optional transform collection is applied to the finished result.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Figure.Svg.Pathing;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Structures;


namespace ScanCanvas.Figure.Svg
{
    public sealed class SvgPathSegmentParser
    {

        private SvgPathSegmentParser() { }

        public static PathSegmentCollections Parse(string svgPath, SvgTransformCollection transforms)
        {
            var list = SvgPathBuilder.Parse(svgPath);
            var coll = Parse(list);
            if (transforms != null)
            {
                coll = transforms.Apply(coll);
            }
            return coll;
        }


        /// <summary>
        /// Holds the subpath being built: its start point, kept for closing, and the pen position a
        /// closing line starts from.
        /// </summary>
        class ParsedInfo
        {
            internal DoublePoint StartPoint { get; }
            internal DoublePoint CurPoint { get; set; }
            internal PathSegmentCollection Coll { get; }

            internal ParsedInfo(DoublePoint p)
            {
                this.StartPoint = p;
                this.CurPoint = p;
                this.Coll = new PathSegmentCollection();
            }
        }

        internal static PathSegmentCollections Parse(SvgPathSegmentList svgList)
        {
            if (svgList == null)
            {
                throw new ArgumentNullException(nameof(svgList));
            }

            var ret = new List<PathSegmentCollection>();
            ParsedInfo curParsedInfo = null;

            foreach (var seg in svgList)
            {
                // A move starts a new subpath and adds its collection at once. Segments before the
                // first move, or after a close until the next move, are dropped because no subpath
                // is active.
                if (seg is SvgMoveToSegment moveTo)
                {
                    curParsedInfo = new ParsedInfo(moveTo.Start);
                    ret.Add(curParsedInfo.Coll);
                }
                else if (curParsedInfo != null)
                {
                    if (seg is SvgClosePathSegment)
                    {
                        // A line back to the start is added only when the pen is elsewhere, then
                        // the subpath ends.
                        if (curParsedInfo.CurPoint.X != curParsedInfo.StartPoint.X
                            || curParsedInfo.CurPoint.Y != curParsedInfo.StartPoint.Y)
                        {
                            curParsedInfo.Coll.Add(new Line(curParsedInfo.CurPoint, curParsedInfo.StartPoint));
                        }
                        curParsedInfo.Coll.Closed = true;
                        curParsedInfo = null;
                    }
                    else if (seg is SvgCubicCurveSegment curve)
                    {
                        curParsedInfo.Coll.Add(new Bezier(
                            curve.Start, curve.FirstControlPoint, curve.SecondControlPoint, curve.End));
                        curParsedInfo.CurPoint = curve.End;
                    }
                    else if (seg is SvgLineSegment line)
                    {
                        curParsedInfo.Coll.Add(new Line(line.Start, line.End));
                        curParsedInfo.CurPoint = line.End;
                    }
                    else if (seg is SvgQuadraticCurveSegment qCurve)
                    {
                        // A quadratic segment exposes two control points and is stored as a cubic
                        // Bezier, just like the cubic case.
                        curParsedInfo.Coll.Add(new Bezier(
                            qCurve.Start, qCurve.FirstControlPoint, qCurve.SecondControlPoint, qCurve.End));
                        curParsedInfo.CurPoint = qCurve.End;
                    }
                    else if (seg is SvgArcSegment arc)
                    {
                        AddToPath(curParsedInfo, arc);
                    }
                }
            }

            // Iterating backwards keeps unvisited indices valid while removing. Example: "M 0 0 M
            // 5 5 L 9 9" leaves an empty first subpath, which is removed here.
            for (var i = ret.Count - 1; i >= 0; i--)
            {
                if (ret[i].Count == 0)
                {
                    ret.RemoveAt(i);
                }
            }

            return new PathSegmentCollections(ret);
        }

        static void AddToPath(ParsedInfo info, SvgArcSegment seg)
        {
            // https://www.w3.org/TR/SVG/implnote.html#ArcImplementationNotes
            if (seg.Start.X == seg.End.X && seg.Start.Y == seg.End.Y)
            {   // F.6.2
                // An arc whose endpoints coincide adds nothing and leaves the pen where it was.
                return; // パスに追加しない
            }
            if (seg.RadiusX == 0 || seg.RadiusY == 0)
            {
                // A zero radius turns the arc into a straight line between its endpoints.
                info.Coll.Add(new Line(seg.Start.X, seg.Start.Y, seg.End.X, seg.End.Y));
                info.CurPoint = seg.End;
                return;
            }

            // x軸の傾き
            var sinF = Math.Sin(seg.Angle * (Math.PI / 180));
            var cosF = Math.Cos(seg.Angle * (Math.PI / 180));
            // F.6.5.1
            var x1dash = cosF * (seg.Start.X - seg.End.X) / 2 + sinF * (seg.Start.Y - seg.End.Y) / 2;
            // x1dash and y1dash are half the chord from end to start, rotated into the ellipse's
            // own axes.
            var y1dash = -sinF * (seg.Start.X - seg.End.X) / 2 + cosF * (seg.Start.Y - seg.End.Y) / 2;

            // F.6.6
            var lambda = seg.RadiusX * seg.RadiusX * seg.RadiusY * seg.RadiusY - ((seg.RadiusX) * (seg.RadiusX) * (y1dash) * (y1dash)) - ((seg.RadiusY) * (seg.RadiusY) * (x1dash) * (x1dash));

            // A negative lambda means the radii are too small to span the two endpoints.
            var rx = seg.RadiusX;
            var ry = seg.RadiusY;
            if (lambda < 0)
            {
                // F.6.6.3
                var m = (float)Math.Sqrt(1 - lambda / (seg.RadiusX * seg.RadiusX * seg.RadiusY * seg.RadiusY));
                // Both radii grow by the square root of x1dash²/rx² + y1dash²/ry², and lambda
                // becomes 0 so the centre sits on the chord midpoint. Example: start (0,0), end
                // (2,0), radii 0.5: x1dash is -1, lambda is -0.1875, the factor is 2 and both
                // radii become 1.
                rx *= m;
                ry *= m;
                lambda = 0;
            }


            // F.6.5.2
            double cda = seg.Size == SvgArcSize.Large && seg.Sweep == SvgArcSweep.Positive
                || seg.Size == SvgArcSize.Small && seg.Sweep == 0 ? -1 : +1;
            // cda is -1 when the large-arc choice matches the sweep direction and +1 otherwise,
            // choosing which of the two possible centres is used.
            var c =
                cda *
                Math.Sqrt(lambda / (seg.RadiusX * seg.RadiusX * y1dash * y1dash + seg.RadiusY * seg.RadiusY * x1dash * x1dash));

            // F.6.5.3
            var cxdash = c * rx * y1dash / ry;
            var cydash = -c * ry * x1dash / rx;

            // F.6.5.5
            var cx = (cosF * cxdash - sinF * cydash + (seg.Start.X + seg.End.X) / 2);
            // The centre is rotated back out of the ellipse's axes and shifted by the chord
            // midpoint.
            var cy = (sinF * cxdash + cosF * cydash + (seg.Start.Y + seg.End.Y) / 2);

            // F.6.5.5
            var startAngleRad = CalculateVectorAngle(1, 0, (x1dash - cxdash) / rx, (y1dash - cydash) / ry);

            // F.6.5.6
            var sweepAngleRad = CalculateVectorAngle(
                (x1dash - cxdash) / rx,
                (y1dash - cydash) / ry,
                (-x1dash - cxdash) / rx,
                (-y1dash - cydash) / ry);

            // CalculateVectorAngle returns a value in [0, 2π), so the sweep flag sets the
            // direction; with flag 0 a positive sweep becomes negative by one full turn.
            if (seg.Sweep == 0 && sweepAngleRad > 0)
            {
                sweepAngleRad -= 2 * Math.PI;
            }
            else if (seg.Sweep == SvgArcSweep.Positive && sweepAngleRad < 0)
            {
                sweepAngleRad += 2 * Math.PI;
            }

            // Bezier曲線を使って指定された円弧へ近似する
            var divisionCount = (int)Math.Ceiling(Math.Abs(sweepAngleRad / (Math.PI / 2)));
            // The arc is cut into pieces of at most a quarter turn, one cubic each; a sweep of π
            // gives 2 pieces of π/2.
            var curDeltaRad = sweepAngleRad / divisionCount;
            // k is the handle length per unit radius, equal to 4/3·tan(δ/4); for δ = π/2 it is
            // about 0.5523.
            var k = 8d / 3 * Math.Sin(curDeltaRad / 4) * Math.Sin(curDeltaRad / 4) / Math.Sin(curDeltaRad / 2);

            double ax = seg.Start.X, ay = seg.Start.Y;

            for (int curDivide = 0; curDivide < divisionCount; curDivide++)
            {
                var cosStart = Math.Cos(startAngleRad);
                var sinStart = Math.Sin(startAngleRad);
                var nextAngleRad = startAngleRad + curDeltaRad;
                var cosNext = Math.Cos(nextAngleRad);
                var sinNext = Math.Sin(nextAngleRad);

                var x2 = cosF * rx * cosNext - sinF * ry * sinNext + cx;
                var y2 = sinF * rx * cosNext + cosF * ry * sinNext + cy;
                // The first handle follows the ellipse tangent at the piece's start, and the
                // second points against the tangent at its end.
                var dx1 = k * (-cosF * rx * sinStart - sinF * ry * cosStart);
                var dy1 = k * (-sinF * rx * sinStart + cosF * ry * cosStart);
                var dx2 = k * (+cosF * rx * sinNext + sinF * ry * cosNext);
                var dy2 = k * (+sinF * rx * sinNext - cosF * ry * cosNext);

                // Each piece starts where the previous one ended, beginning at the arc's start;
                // the last end becomes the pen position.
                info.Coll.Add(new Bezier(ax, ay, ax + dx1, ay + dy1, x2 + dx2, y2 + dy2, x2, y2));

                startAngleRad = nextAngleRad;
                ax = (float)x2;
                ay = (float)y2;
            }
            info.CurPoint = new DoublePoint(ax, ay);
        }

        /// <summary>
        /// Angle from u to v in the positive direction, in [0, 2π). Example: u = (1, 0) and v = (0,
        /// -1) give atan2 values 0 and -π/2, so the result is 2π - π/2 = 3π/2.
        /// </summary>
        static double CalculateVectorAngle(double ux, double uy, double vx, double vy)
        {
            // http://www.w3.org/TR/SVG/implnote.html#ArcConversionCenterToEndpoint
            var start = Math.Atan2(uy, ux);
            var end = Math.Atan2(vy, vx);
            return end >= start
                ? end - start
                : (2 * Math.PI) - (start - end);
        }


    }
}
