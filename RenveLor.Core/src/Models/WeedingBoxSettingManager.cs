/*
 * Process-wide store of weeding box settings, created on first access. The four sizes are kept
 * internally in SC units and pass through UnitManager on every read and write, so callers work in
 * the unit that UnitManager converts to. The weed type and the two flags are stored exactly as
 * given.
 */
using ScanCanvas.Figure;
using ScanCanvas;

namespace RenveLor.Core.Models
{
    internal class WeedingBoxSettingManager
    {
        private static WeedingBoxSettingManager instance;
        /// <summary>
        /// Built on first access by the private constructor, so the defaults apply until a setter
        /// changes them.
        /// </summary>
        public static WeedingBoxSettingManager Instance => instance ?? (instance = new WeedingBoxSettingManager());

        /// <summary>
        /// Defaults in SC units: 300 for both spacings and 5080 for both lengths.
        /// </summary>
        public const double DEFAULT_SPACING_SC = 300.0;
        public const double DEFAULT_OBJECT_SPACING_SC = 300.0;
        public const double DEFAULT_LENGTH_SC = 5080.0;

        /// <summary>
        /// These fields hold SC units. The public properties read and write them only through
        /// UnitManager conversions.
        /// </summary>
        private double? horizontalLength;
        private double? verticalLength;
        private double? externalOffsetSpacing;
        private double? recursiveObjectSpacing;

        /// <summary>
        /// Reading converts from SC with ConvertUnitFromSC and writing converts back with
        /// ConvertUnitToSC, so the backing field stays in SC units. The other three sizes follow
        /// the same pattern.
        /// </summary>
        public double? HorizontalLength {
            get {
                return UnitManager.Instance.ConvertUnitFromSC(horizontalLength);
            }

            set{
                horizontalLength = UnitManager.Instance.ConvertUnitToSC(value);
            }
        }

        public double? VerticalLength {
            get {
                return UnitManager.Instance.ConvertUnitFromSC(verticalLength);
            }

            set {
                verticalLength = UnitManager.Instance.ConvertUnitToSC(value);
            }
        }

        public double? ExternalOffsetSpacing
        {
            get
            {
                return UnitManager.Instance.ConvertUnitFromSC(externalOffsetSpacing);
            }

            set
            {
                externalOffsetSpacing = UnitManager.Instance.ConvertUnitToSC(value);
            }
        }

        public double? RecursiveObjectSpacing
        {
            get
            {
                return UnitManager.Instance.ConvertUnitFromSC(recursiveObjectSpacing);
            }

            set
            {
                recursiveObjectSpacing = UnitManager.Instance.ConvertUnitToSC(value);
            }
        }


        public WeedBoxType WeedType { get; set; }
        public bool KeepAspectRatio { get; set; }
        public bool GroupAsSingleObject { get; set; }

        /// <summary>
        /// Initial state: both lengths are 5080 SC, both spacings are 300 SC, the weed type is
        /// recursive, the aspect ratio is kept, and objects are not grouped as one.
        /// </summary>
        private WeedingBoxSettingManager()
        {
            this.horizontalLength = WeedingBoxSettingManager.DEFAULT_LENGTH_SC;
            this.verticalLength = WeedingBoxSettingManager.DEFAULT_LENGTH_SC;
            this.externalOffsetSpacing = WeedingBoxSettingManager.DEFAULT_SPACING_SC;
            this.recursiveObjectSpacing = WeedingBoxSettingManager.DEFAULT_OBJECT_SPACING_SC;
            this.WeedType = WeedBoxType.RECURSIVE;
            this.KeepAspectRatio = true;
            this.GroupAsSingleObject = false;
        }
    }
}
