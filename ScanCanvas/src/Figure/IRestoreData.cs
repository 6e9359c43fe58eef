using System;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// A free form's geometry and image placement kept for undoing a change.
    /// </summary>
    public interface IRestoreData
    {
        PathSegmentCollections Figures { get; }

        /// <summary>
        /// The image placement matrix: M11, M12, M21, M22, OffsetX, OffsetY.
        /// </summary>
        Tuple<double, double, double, double, double, double> Matrix { get; }
    }
}
