using ScanCanvas.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// LinePatternService base.
    /// </summary>
    public abstract class LinePatternServiceBase : ILinePatternService
    {
        /// <summary>
        /// The dash pattern dictionary.
        /// </summary>
        private static Dictionary<LinePattern, double[]> dashPatternDictionary
            = new Dictionary<LinePattern, double[]> {
                { LinePattern.Line, MMToPixel(1, 0) },
                { LinePattern.DashedLine1_1,  MMToPixel(1, 1)},
                { LinePattern.DashedLine1_3,  MMToPixel(1, 3)},
                { LinePattern.DashedLine3_1,  MMToPixel(3, 1)},
                { LinePattern.DashedLine3_3,  MMToPixel(3, 3)},
                { LinePattern.DashedLine3_6,  MMToPixel(3, 6)},
                { LinePattern.DashedLine9_3,  MMToPixel(9, 3)},
                { LinePattern.DashedLine3_9,  MMToPixel(3, 9)},
            };

        /// <summary>
        /// Converts from pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        protected abstract object ConvertPatternToNative(double[] pattern);

        /// <summary>
        /// Gets the line pattern display info list.
        /// </summary>
        /// <returns>The line pattern display info list.</returns>
        public List<LinePatternDisplayInfo> GetLinePatternDisplayInfoList()
        {
          
            // Create list of LinePatternDisplayInfo from LinePattern. 
            return System.Enum.GetValues(typeof(LinePattern)).Cast<LinePattern>().Select(GetLinePatternDisplayInfo).ToList();
        }

      
     

        /// <summary>
        /// Converts millimeter values to pixels.
        /// </summary>
        /// <returns>The pixel values.</returns>
        /// <param name="values">Millimeter values.</param>
        private static double[] MMToPixel(params double[] values)
        {
            // Each millimetre value is converted separately, keeping the dash and gap order.
            return values.Select(UnitConverter.MMToPixel).ToArray();
        }

        /// <summary>
        /// Gets the line pattern display info.
        /// </summary>
        /// <returns>The line pattern display info.</returns>
        /// <param name="linePattern">Line pattern.</param>
        private LinePatternDisplayInfo GetLinePatternDisplayInfo(LinePattern linePattern)
        {
            // The Line pattern is the fallback. TryGetValue overwrites it with null when the key
            // is missing, so an enum value absent from the dictionary passes null to
            // ConvertPatternToNative.
            var pattern = MMToPixel(1, 0);

            // dashPatternDictionaryから、一致するパターン情報を取得してくる。
            // このメソッドが true を返した場合、pattern は linePattern に対応する。
            // たとえば linePattern が LinePattern.DashedLine1_1 とすると、 pattern には MMToPixel(1, 1) の値が代入される。
            dashPatternDictionary.TryGetValue(linePattern, out pattern);

          
            return new LinePatternDisplayInfo()
            {
                LinePattern = linePattern,
                DashPattern = ConvertPatternToNative(pattern)
            };
        }
    }
}
