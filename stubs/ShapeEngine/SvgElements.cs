// Stand-in for the maker's shape engine (not in the repository), written from its callers in ScanCanvas
// and RenveLor.Core: the SVG elements the engine and the DXF converter hand back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ScanCanvas.Figure.UnionDivide
{
    /// <summary>
    /// Outcome of an engine call: bSuccess, and an error code such as "ErrS06" in message.
    /// </summary>
    public class SVGCommandHeader
    {
        public bool bSuccess;
        public string message;
    }

    /// <summary>
    /// An element of the engine's SVG output.
    /// </summary>
    public class SVGElement
    {
        /// <summary>
        /// This element, or for a group the elements under it, groups opened at every depth.
        /// </summary>
        public IEnumerable<SVGElement> ExpandGroup(Func<SVGGroupAttr, IEnumerable<SVGElement>> children)
        {
            if (this is SVGGroupAttr group)
            {
                return children(group).SelectMany(e => e.ExpandGroup(children));
            }
            return new[] { this };
        }
    }

    /// <summary>
    /// A group of elements.
    /// </summary>
    public class SVGGroupAttr : SVGElement
    {
        public List<SVGElement> elements = new List<SVGElement>();
    }

    /// <summary>
    /// A path: data d in SC units (1/100 mm) and the attributes the canvas's SVG reader takes.
    /// </summary>
    public class SVGPathAttr : SVGElement
    {
        public string d;
        public string stroke_width;
        public string stroke_color;
        public string fill_color;
        public int fcmline_type;
        public int fcm_dashtype;
        public string fcm_usescan;

        /// <summary>
        /// The path as an SVG element, with the fcm attributes the canvas's SVG reader reads.
        /// </summary>
        public string ToSVGPathString()
        {
            return "<path d=\"" + d + "\""
                + (stroke_width != null ? " stroke-width=\"" + stroke_width + "\"" : "")
                + (stroke_color != null ? " stroke=\"" + stroke_color + "\"" : "")
                + (fill_color != null ? " fill=\"" + fill_color + "\"" : "")
                + " fcm-line-type=\"" + fcmline_type + "\""
                + (fcm_dashtype != 0 ? " data-fcm-dashtype=\"" + fcm_dashtype + "\"" : "")
                + (fcm_usescan != null ? " data-fcm-usescan=\"" + fcm_usescan + "\"" : "")
                + "/>";
        }
    }

    /// <summary>
    /// A placed stone or pierce mark: centre and radius in millimetres, stone size ss.
    /// </summary>
    public class SVGCircleAttr : SVGElement
    {
        public double cx;
        public double cy;
        public double r;
        public int ss;
        public bool piercing;

        /// <summary>
        /// The circle in SC units (1/100 mm); a pierce mark says piercing="true", a stone its ss.
        /// </summary>
        public string ToSVGCircleString()
        {
            return ToSVGCircleString(ShapeEngineC.SCPerMM);
        }

        /// <summary>
        /// The circle in pixels of 96 dpi, the unit the canvas's SVG import reads.
        /// </summary>
        public string ToSVGCircleStringWithDpi96Px()
        {
            return ToSVGCircleString(96 / 25.4);
        }

        private string ToSVGCircleString(double perMM)
        {
            return string.Format(CultureInfo.InvariantCulture, "<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" {3}/>",
                cx * perMM, cy * perMM, r * perMM, piercing ? "piercing=\"true\"" : "ss=\"" + ss + "\"");
        }
    }

    /// <summary>
    /// The paths of one operand of the native union/divide call (ScanCanvas UDPathsSet holds an array of
    /// them); nothing in the repository reads or writes its fields.
    /// </summary>
    public struct UDPaths
    {
    }
}
