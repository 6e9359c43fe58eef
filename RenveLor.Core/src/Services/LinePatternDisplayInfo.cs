namespace RenveLor.Core.Services
{
    /// <summary>
    /// The line pattern display info.
    /// </summary>
    public class LinePatternDisplayInfo
    {
        /// <summary>
        /// The line pattern. 
        /// </summary>
        public LinePattern LinePattern { get; set; }

        /// <summary>
        /// The dash pattern.
        /// </summary>
        public object DashPattern { get; set; }

    }
}
