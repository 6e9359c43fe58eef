/*
 * Holds an integer X and Y coordinate read from child elements X and Y of an XML container, and
 * converts it to a DoublePoint.
 */
using System.Xml.Linq;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    public class FcmxCoordinateData
    {
        public int X { get; }
        public int Y { get; }

        public FcmxCoordinateData(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// A missing element makes the int cast throw ArgumentNullException.
        /// </summary>
        public static FcmxCoordinateData FromXml(XContainer element)
        {
            return new FcmxCoordinateData(
                (int)element.Element("X"),
                (int)element.Element("Y")
            );
        }

        public DoublePoint ToDoublePoint()
        {
            return new DoublePoint(X, Y);
        }
    }

}
