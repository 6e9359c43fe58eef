/*
 * Clamps a double into a closed range with an extension method.
 */
namespace TORMENEX.Core.Utils
{
    public static class ValidationManager
    {
        /// <summary>
        /// The maximum comes first: 5.0.ValidateRange(3, 0) gives 3 and -1.0 gives 0; NaN fails
        /// both tests and comes back unchanged.
        /// </summary>
        public static double ValidateRange(this double value, double maxValue, double minValue)
        {
            // valueの値がmin以上, max以下であることを保障する

            if (value < minValue)
            {
                return minValue;
            }
            else if (value > maxValue)
            {
                return maxValue;
            }
            return value;
        }
    }

}
