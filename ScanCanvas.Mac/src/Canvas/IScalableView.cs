/*
 * Describes a view whose scale can be read and set and whose frame can be resized.
 */
namespace ScanCanvas.Canvas
{
    public interface IScalableView
    {
        double Scale { get; set; }

        void SetFrameSize(CoreGraphics.CGSize newSize);
    }
}
