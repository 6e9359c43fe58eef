/*
 * A singleton that holds the offset tool's options. Its defaults are a spacing of 500 SC, outward
 * direction, round corners, deleting the original line, and outer edge only. Spacing is stored in
 * SC and converted through UnitManager on every get and set, so callers see it in the current
 * display unit.
 */
using ScanCanvas.Figure;

namespace RenveLor.Core.Models
{
    class OffsetSettingManager
    {
        private static OffsetSettingManager instance;

        public const double DEFAULT_SPACING_SC = 500;
        private double? spacing;
        private OffsetDirection direction;
        private OffsetCornerType cornerType;
        private OffsetSelectedOriginalLine lineHandling;
        private bool onlyOuterEdge;

        public static OffsetSettingManager Instance
        {
            get
            {
                return instance ?? (instance = new OffsetSettingManager());
            }
        }

        private OffsetSettingManager()
        {
            this.spacing = DEFAULT_SPACING_SC;
            this.direction = OffsetDirection.Outward;
            this.cornerType = OffsetCornerType.Round;
            this.lineHandling = OffsetSelectedOriginalLine.Del;
            this.onlyOuterEdge = true;
        }

        /// <summary>
        /// The value is nullable and is converted in both directions.
        /// </summary>
        public double? Spacing
        {
            get { return UnitManager.Instance.ConvertUnitFromSC(spacing); }
            set { this.spacing = UnitManager.Instance.ConvertUnitToSC(value); }
        }
        public OffsetDirection Direction
        {
            get { return direction; }
            set { this.direction = value; }
        }
        public OffsetCornerType CornerType
        {
            get { return cornerType; }
            set { this.cornerType = value; }
        }
        public OffsetSelectedOriginalLine LineHandling
        {
            get { return lineHandling; }
            set { this.lineHandling = value; }
        }
        public bool OnlyOuterEdge
        {
            get { return onlyOuterEdge; }
            set { this.onlyOuterEdge = value; }
        }
    }
}
