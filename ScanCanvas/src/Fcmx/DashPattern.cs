namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// The dash and gap lengths a dashed line repeats, starting with a dash.
    /// </summary>
    public class DashPattern
    {
        /// <summary>
        /// Lengths in the order they repeat: dash, gap, dash, gap, ...
        /// </summary>
        public double[] m_Pattern;

        /// <summary>
        /// How many lengths of m_Pattern are used.
        /// </summary>
        public int m_nStroke;

        /// <summary>
        /// A pattern of the given lengths.
        /// </summary>
        public DashPattern(double[] pattern)
        {
            m_Pattern = pattern;
            m_nStroke = pattern.Length;
        }
    }
}
