using System;
using System.Globalization;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Svg.Pathing
{
    /// <summary>
    /// Reads the path data of an SVG d attribute into absolute segments.
    /// </summary>
    public static class SvgPathBuilder
    {
        /// <summary>
        /// Parses path data. Relative commands are made absolute, H and V become lines, S and T
        /// reflect the previous control point, and coordinate pairs after a moveto are lines.
        /// Null or blank data gives an empty list; malformed data throws FormatException.
        /// </summary>
        public static SvgPathSegmentList Parse(string path)
        {
            var list = new SvgPathSegmentList();
            var r = new Reader(path ?? "");
            var cmd = '\0';
            var cur = new DoublePoint();
            var start = new DoublePoint();
            DoublePoint? lastCubic = null;
            DoublePoint? lastQuad = null;
            while (r.SkipSeparators())
            {
                if (r.AtCommand)
                {
                    cmd = r.ReadChar();
                }
                else if (cmd == '\0')
                {
                    throw new FormatException("Command expected at the start or after a closepath.");
                }
                var rel = char.IsLower(cmd);
                DoublePoint Point(double x, double y) => rel ? new DoublePoint(cur.X + x, cur.Y + y) : new DoublePoint(x, y);
                DoublePoint? nextCubic = null;
                DoublePoint? nextQuad = null;
                switch (char.ToUpperInvariant(cmd))
                {
                    case 'Z':
                        list.Add(new SvgClosePathSegment(cur, start));
                        cur = start;
                        // Numbers cannot follow a closepath without a new command.
                        cmd = '\0';
                        break;
                    case 'M':
                        cur = start = Point(r.ReadNumber(), r.ReadNumber());
                        list.Add(new SvgMoveToSegment(cur));
                        // Further pairs after a moveto are lineto commands of the same kind.
                        cmd = rel ? 'l' : 'L';
                        break;
                    case 'L':
                        cur = AddLine(list, cur, Point(r.ReadNumber(), r.ReadNumber()));
                        break;
                    case 'H':
                        var x = r.ReadNumber();
                        cur = AddLine(list, cur, new DoublePoint(rel ? cur.X + x : x, cur.Y));
                        break;
                    case 'V':
                        var y = r.ReadNumber();
                        cur = AddLine(list, cur, new DoublePoint(cur.X, rel ? cur.Y + y : y));
                        break;
                    case 'C':
                    case 'S':
                        var c1 = char.ToUpperInvariant(cmd) == 'C'
                            ? Point(r.ReadNumber(), r.ReadNumber())
                            : Reflect(lastCubic, cur);
                        var c2 = Point(r.ReadNumber(), r.ReadNumber());
                        var end = Point(r.ReadNumber(), r.ReadNumber());
                        list.Add(new SvgCubicCurveSegment(cur, c1, c2, end));
                        nextCubic = c2;
                        cur = end;
                        break;
                    case 'Q':
                    case 'T':
                        var c = char.ToUpperInvariant(cmd) == 'Q'
                            ? Point(r.ReadNumber(), r.ReadNumber())
                            : Reflect(lastQuad, cur);
                        var qEnd = Point(r.ReadNumber(), r.ReadNumber());
                        list.Add(new SvgQuadraticCurveSegment(cur, c, qEnd));
                        nextQuad = c;
                        cur = qEnd;
                        break;
                    case 'A':
                        var rx = r.ReadNumber();
                        var ry = r.ReadNumber();
                        var angle = r.ReadNumber();
                        var size = r.ReadFlag() ? SvgArcSize.Large : SvgArcSize.Small;
                        var sweep = r.ReadFlag() ? SvgArcSweep.Positive : SvgArcSweep.Negative;
                        var aEnd = Point(r.ReadNumber(), r.ReadNumber());
                        list.Add(new SvgArcSegment(cur, (float)rx, (float)ry, (float)angle, size, sweep, aEnd));
                        cur = aEnd;
                        break;
                    default:
                        throw new FormatException("Unknown path command '" + cmd + "'.");
                }
                lastCubic = nextCubic;
                lastQuad = nextQuad;
            }
            return list;
        }

        private static DoublePoint AddLine(SvgPathSegmentList list, DoublePoint from, DoublePoint to)
        {
            list.Add(new SvgLineSegment(from, to));
            return to;
        }

        /// <summary>
        /// The previous control point mirrored through the current point, or the current point
        /// when the previous segment was not of the same kind.
        /// </summary>
        private static DoublePoint Reflect(DoublePoint? control, DoublePoint cur)
        {
            return control.HasValue ? new DoublePoint(2 * cur.X - control.Value.X, 2 * cur.Y - control.Value.Y) : cur;
        }

        /// <summary>
        /// Walks the characters of the path data.
        /// </summary>
        private class Reader
        {
            private readonly string mText;
            private int mPos;

            internal Reader(string text)
            {
                mText = text;
            }

            internal bool AtCommand => char.IsLetter(mText[mPos]) && mText[mPos] != 'e' && mText[mPos] != 'E';

            /// <summary>
            /// Skips white space and commas; false at the end of the data.
            /// </summary>
            internal bool SkipSeparators()
            {
                while (mPos < mText.Length && (char.IsWhiteSpace(mText[mPos]) || mText[mPos] == ','))
                {
                    mPos++;
                }
                return mPos < mText.Length;
            }

            internal char ReadChar()
            {
                return mText[mPos++];
            }

            /// <summary>
            /// Reads an arc flag, a single 0 or 1 that needs no separator after it.
            /// </summary>
            internal bool ReadFlag()
            {
                SkipSeparators();
                if (mPos >= mText.Length || (mText[mPos] != '0' && mText[mPos] != '1'))
                {
                    throw new FormatException("Arc flag expected at " + mPos + ".");
                }
                return mText[mPos++] == '1';
            }

            /// <summary>
            /// Reads a number such as "-1.5e3"; "1.5.5" reads as 1.5 then .5 and "1-2" as 1 then -2.
            /// </summary>
            internal double ReadNumber()
            {
                SkipSeparators();
                var begin = mPos;
                if (mPos < mText.Length && (mText[mPos] == '-' || mText[mPos] == '+'))
                {
                    mPos++;
                }
                var dot = false;
                while (mPos < mText.Length && (char.IsDigit(mText[mPos]) || (mText[mPos] == '.' && !dot)))
                {
                    dot |= mText[mPos] == '.';
                    mPos++;
                }
                if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E'))
                {
                    mPos++;
                    if (mPos < mText.Length && (mText[mPos] == '-' || mText[mPos] == '+'))
                    {
                        mPos++;
                    }
                    while (mPos < mText.Length && char.IsDigit(mText[mPos]))
                    {
                        mPos++;
                    }
                }
                if (!double.TryParse(mText.Substring(begin, mPos - begin), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                {
                    throw new FormatException("Number expected at " + begin + ".");
                }
                return value;
            }
        }
    }
}
