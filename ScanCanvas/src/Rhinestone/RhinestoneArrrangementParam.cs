/*
 * Holds the settings for one arrangement of stones, with defaults for a new one. The copy
 * constructor copies every one of the sixteen settable values, so a copy can be changed without
 * touching the source. Pattern and StoneDiameter are computed on each read from ArrangeType and
 * RhinestoneSizeSS.
 */
using ScanCanvas.Figure.UnionDivide;

namespace ScanCanvas.Rhinestone
{
    /// <summary>
    /// How the stones of an order-made rhinestone group are arranged. Lengths are in SC units and
    /// angles in degrees.
    /// </summary>
    public class RhinestoneArrrangementParam : IRhinestoneArrangement
    {
        public RhinestoneArrrangementParam()
        {
        }

        /// <summary>
        /// A copy of the other parameters.
        /// </summary>
        public RhinestoneArrrangementParam(RhinestoneArrrangementParam other)
        {
            // Copies all sixteen settable properties; any new one must be added here too, or
            // copies fall back to its default.
            ArrangeType = other.ArrangeType;
            RhinestoneSizeSS = other.RhinestoneSizeSS;
            AlongLineSpacing = other.AlongLineSpacing;
            LatticeFillXSpacing = other.LatticeFillXSpacing;
            LatticeFillYSpacing = other.LatticeFillYSpacing;
            LatticeFillDirAngle = other.LatticeFillDirAngle;
            LatticeFillSlantAngle = other.LatticeFillSlantAngle;
            ContFillXSpacing = other.ContFillXSpacing;
            ContFillYSpacing = other.ContFillYSpacing;
            CircleFillSpacing = other.CircleFillSpacing;
            CircleFillStartAngle = other.CircleFillStartAngle;
            CircleFillStep = other.CircleFillStep;
            FitFillXSpacing = other.FitFillXSpacing;
            FitFillYSpacing = other.FitFillYSpacing;
            FitFillDirAngle = other.FitFillDirAngle;
            PierceSpacing = other.PierceSpacing;
        }

        /// <summary>
        /// With None no arrangement type is chosen; the spacings default to 50 SC, the angles to 0
        /// except the slant of 90, and CircleFillStep to 6.
        /// </summary>
        public RhinestoneManager.ArrangementPatterns ArrangeType { get; set; } = RhinestoneManager.ArrangementPatterns.None;

        public int RhinestoneSizeSS { get; set; } = RhinestoneManager.DefaultRhinestoneSSSize;

        public double AlongLineSpacing { get; set; } = 50;

        public double LatticeFillXSpacing { get; set; } = 50;

        public double LatticeFillYSpacing { get; set; } = 50;

        public double LatticeFillDirAngle { get; set; }

        public double LatticeFillSlantAngle { get; set; } = 90;

        public double ContFillXSpacing { get; set; } = 50;

        public double ContFillYSpacing { get; set; } = 50;

        public double CircleFillSpacing { get; set; } = 50;

        public double CircleFillStartAngle { get; set; }

        public int CircleFillStep { get; set; } = 6;

        public double FitFillXSpacing { get; set; } = 50;

        public double FitFillYSpacing { get; set; } = 50;

        public double FitFillDirAngle { get; set; }

        public double PierceSpacing { get; set; }

        /// <summary>
        /// A plain enum cast, so the two enums must share their numeric values.
        /// </summary>
        public RhinestoneArrangePattern Pattern => (RhinestoneArrangePattern)ArrangeType;

        /// <summary>
        /// Diameter of the circle cut for one stone of <see cref="RhinestoneSizeSS"/>.
        /// </summary>
        public double StoneDiameter => RhinestoneManager.Instance.GetRhinestoneDiameter(RhinestoneSizeSS);
    }
}
