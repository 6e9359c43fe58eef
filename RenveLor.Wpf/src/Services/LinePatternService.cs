/*
 * Turns a dash pattern of doubles into a WPF DoubleCollection as the native pattern object.
 */
using RenveLor.Core.Services;
using System.Windows.Media;

namespace RenveLor.Wpf.Services
{
    public class LinePatternService :LinePatternServiceBase
    {
        protected override object ConvertPatternToNative(double[] pattern)
        {
            return new DoubleCollection(pattern);
        }
    }
}
