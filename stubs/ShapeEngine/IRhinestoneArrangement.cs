// Stand-in for the maker's shape engine (not in the repository), written from its callers in ScanCanvas
// (Figure/FreeFormRhinestoneBuilder.cs, Rhinestone/RhinestoneManager.cs) and the FCMX schema's
// RhinestoneArrrangementParam: what the engine reads of an arrangement. The engine cannot see ScanCanvas,
// so ScanCanvas's RhinestoneArrrangementParam implements this interface.
namespace ScanCanvas.Figure.UnionDivide
{
    /// <summary>
    /// The arrangement patterns, in the order of ScanCanvas RhinestoneManager.ArrangementPatterns and the
    /// FCMX schema.
    /// </summary>
    public enum RhinestoneArrangePattern
    {
        None,
        AlongLine,
        LatticeFill,
        ContourFill,
        CircularFill,
        FitFill,
        Pierce
    }

    /// <summary>
    /// How stones are arranged. Lengths are in SC units (1/100 mm) and spacings are the gaps left
    /// between neighbouring stones; angles are in degrees.
    /// </summary>
    public interface IRhinestoneArrangement
    {
        RhinestoneArrangePattern Pattern { get; }

        /// <summary>
        /// Stone size (SS) the placed circles carry.
        /// </summary>
        int RhinestoneSizeSS { get; }

        /// <summary>
        /// Diameter of the circle cut for one stone, clearance included.
        /// </summary>
        double StoneDiameter { get; }

        double AlongLineSpacing { get; }

        double LatticeFillXSpacing { get; }

        double LatticeFillYSpacing { get; }

        /// <summary>
        /// Direction of the lattice rows.
        /// </summary>
        double LatticeFillDirAngle { get; }

        /// <summary>
        /// Angle between the rows and the lattice columns; 90 gives a square lattice.
        /// </summary>
        double LatticeFillSlantAngle { get; }

        /// <summary>
        /// Gap between stones along one contour.
        /// </summary>
        double ContFillXSpacing { get; }

        /// <summary>
        /// Gap between neighbouring contours.
        /// </summary>
        double ContFillYSpacing { get; }

        double CircleFillSpacing { get; }

        double CircleFillStartAngle { get; }

        /// <summary>
        /// Stones added per ring going outward (ring k holds at most k times this many); 0 or less
        /// fills each ring.
        /// </summary>
        int CircleFillStep { get; }

        double FitFillXSpacing { get; }

        double FitFillYSpacing { get; }

        double FitFillDirAngle { get; }

        /// <summary>
        /// Distance between pierce marks along the outline.
        /// </summary>
        double PierceSpacing { get; }
    }
}
