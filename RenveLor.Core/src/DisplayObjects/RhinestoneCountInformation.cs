namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// One row of the rhinestone count dialog: a stone size and how many stones of it the
    /// selection holds.
    /// </summary>
    public class RhinestoneCountInformation
    {
        /// <param name="stoneSize">SS value of the stones</param>
        /// <param name="unit">unit label shown after the count</param>
        public RhinestoneCountInformation(int stoneSize, string unit)
        {
            StoneSize = "SS" + stoneSize;
            Unit = unit;
        }

        /// <summary>
        /// Stone size as shown, "SS" and the SS value.
        /// </summary>
        public string StoneSize { get; }

        /// <summary>
        /// Number of stones of this size.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// Unit label of the count.
        /// </summary>
        public string Unit { get; }
    }
}
