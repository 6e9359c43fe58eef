/*
 * Carries fill, stroke, stroke width and an untyped Data value for one drawn path; the constructor
 * only stores them.
 */
namespace TORMENEX.Core.Model
{
    public class DrawingPath
    {
        public string Fill { get; set; }
        public string Stroke { get; set; }
        public double StrokeWidth { get; set; }
        public object Data { get; set; }
        public DrawingPath(string fill, string stroke, double strokeWidth, object data)
        {
            Fill = fill;
            Stroke = stroke;
            StrokeWidth = strokeWidth;
            Data = data;
        }

    }
}
