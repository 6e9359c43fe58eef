/*
 * Serialises an image figure as base64 image data plus a six-value affine matrix, and rebuilds an
 * image figure from that message.
 */
using ProtoBuf;
using ScanCanvas.Figure;
using Fcmxcore;

namespace ScanCanvas.Fcmx
{
    public class FcmxImageElement
    {
        public IFreeForm FreeForm { get; private set; }

        public FcmxImageElement(IFreeForm freeForm)
        {
            FreeForm = freeForm;
        }

        public static ImageElement ToXml(IFreeForm freeForm)
        {
            // matrix取得
            var matrix = freeForm.Figure.GetMatrixValue();

            return new ImageElement
            {
                Base64Image = freeForm.Figure.Base64Image,
                Matrix = new MatrixTransform
                {
                    M11 = matrix.Item1,
                    M12 = matrix.Item2,
                    M21 = matrix.Item3,
                    M22 = matrix.Item4,
                    OffsetX = matrix.Item5,
                    OffsetY = matrix.Item6
                },
                DpiAware = true
            };
        }

        public static IFreeForm FromXml(ImageElement image, IManager manager)
        {
            // The figure is built from the base64 data first, then given the stored matrix along
            // with the file's DpiAware flag.
            var imageFigure = new FreeFormBuilder(FigureType.image, image.Base64Image).Build(manager, true);

            imageFigure.Figure.SetMatrixTransform(
                    image.Matrix.M11,
                    image.Matrix.M12,
                    image.Matrix.M21,
                    image.Matrix.M22,
                    image.Matrix.OffsetX,
                    image.Matrix.OffsetY,
                    image.DpiAware);

            return imageFigure;
        }
    }
}
