// Stand-in for the maker's shape engine (not in the repository), written from its callers in ScanCanvas
// (Figure/Dxf/DXFConverter.cs, Fcmx/DashedLineMaker.cs, Fcmx/FcmxDashedLineMaker.cs, the offset and
// rhinestone builders): the path model the engine reads and writes. It sits in namespace ScanCanvas,
// the one namespace every caller sees (DashedLineMaker does not import ScanCanvas.Figure.UnionDivide).
using System.Collections.Generic;
using System.Globalization;

namespace ScanCanvas
{
    /// <summary>
    /// Kind of an FLine: L_TYPE is a straight line to its end point, C_TYPE a cubic Bezier.
    /// </summary>
    public enum LineTypeEnum
    {
        L_TYPE = 0,
        C_TYPE = 1
    }

    /// <summary>
    /// A point of the engine, in millimetres. A struct, so a point copied into two lines is two
    /// points: scaling one in place never moves the other.
    /// </summary>
    public struct FPoint
    {
        public double m_fX;
        public double m_fY;

        public FPoint(double x, double y)
        {
            m_fX = x;
            m_fY = y;
        }

        /// <summary>
        /// Same value as m_fX, under the name DashedLineMaker uses.
        /// </summary>
        public double X { get => m_fX; set => m_fX = value; }

        /// <summary>
        /// Same value as m_fY, under the name DashedLineMaker uses.
        /// </summary>
        public double Y { get => m_fY; set => m_fY = value; }

        /// <summary>
        /// "x,y" in invariant culture to four decimals, the form SVG path data takes.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.####},{1:0.####}", m_fX, m_fY);
        }
    }

    /// <summary>
    /// One step of a segment: the line or cubic Bezier that ends at m_EndFPoint. The first FLine of a
    /// segment carries only the start point.
    /// </summary>
    public class FLine
    {
        public FPoint m_PrevCtrlFPoint;
        public FPoint m_EndCtrlFPoint;
        public FPoint m_EndFPoint;
        public int m_nLineType;

        public FLine()
        {
        }

        /// <summary>
        /// A straight line to endPoint (or, first in a segment, the start point).
        /// </summary>
        public FLine(FPoint endPoint)
        {
            m_nLineType = (int)LineTypeEnum.L_TYPE;
            m_EndFPoint = endPoint;
        }

        /// <summary>
        /// A cubic Bezier through the two control points to endPoint.
        /// </summary>
        public FLine(FPoint prevCtrlPoint, FPoint endCtrlPoint, FPoint endPoint)
        {
            m_nLineType = (int)LineTypeEnum.C_TYPE;
            m_PrevCtrlFPoint = prevCtrlPoint;
            m_EndCtrlFPoint = endCtrlPoint;
            m_EndFPoint = endPoint;
        }

        /// <summary>
        /// The SVG path command of this step: "Lx,y " or "Cx1,y1 x2,y2 x,y ".
        /// </summary>
        public override string ToString()
        {
            if (m_nLineType == (int)LineTypeEnum.L_TYPE)
            {
                return "L" + m_EndFPoint + " ";
            }
            return "C" + m_PrevCtrlFPoint + " " + m_EndCtrlFPoint + " " + m_EndFPoint + " ";
        }
    }

    /// <summary>
    /// One figure: its lines, open or closed.
    /// </summary>
    public class FSegment
    {
        public List<FLine> m_FLineArrayList = new List<FLine>();
        public bool m_bOpen;
    }

    /// <summary>
    /// Drawing attributes of a path, in the values the SVG output carries.
    /// </summary>
    public class FPathAtrb
    {
        public string m_strStrokeColor;
        public string m_strFillColor;
        public int m_nCutDraw;
        public double m_dStrokeWidth;
        public int m_nDashType;
        public bool m_bNeedAdjustScan;
    }

    /// <summary>
    /// A path: its figures and their attributes.
    /// </summary>
    public class FPath
    {
        public List<FSegment> m_SegmentArrayList = new List<FSegment>();
        public FPathAtrb m_PathAtrb = new FPathAtrb();
    }

    /// <summary>
    /// A piece: the paths of one shape.
    /// </summary>
    public class FPiece
    {
        public List<FPath> m_FPathArrayList = new List<FPath>();
    }
}
