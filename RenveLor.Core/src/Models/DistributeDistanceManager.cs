/*
 * Holds one distribute distance. It is stored in SC units and converted through UnitManager on
 * every read and write, so callers see and set the value in whatever unit UnitManager converts to
 * and from.
 */
using ScanCanvas.Geometry;

namespace RenveLor.Core.Models
{
    internal class DistributeDistanceManager
    {
        private static DistributeDistanceManager instance;

        private const double DEFAULT_DISTRIBUTE_DISTANCE_SC = 2540;
        /// <summary>
        /// Always held in SC units; starts at DEFAULT_DISTRIBUTE_DISTANCE_SC.
        /// </summary>
        private double? distributeDistance;

        public static DistributeDistanceManager Instance
        {
            get { return instance ?? (instance = new DistributeDistanceManager()); }
        }

        private DistributeDistanceManager()
        {
            distributeDistance = DEFAULT_DISTRIBUTE_DISTANCE_SC;
        }

        public double? DistributeDistance
        {
            // Converts the stored SC value on each read instead of caching the converted result.
            get { return UnitManager.Instance.ConvertUnitFromSC(distributeDistance); }
            // The incoming value is converted to SC before it is stored.
            set { distributeDistance = UnitManager.Instance.ConvertUnitToSC(value); }
        }
    }
}
