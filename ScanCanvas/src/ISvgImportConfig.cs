/*
 * Decides, per font family, whether SVG import may create a text object.
 */
namespace ScanCanvas
{
    public interface ISvgImportConfig
    {
        bool CanCreateTextObject(string fontFamily);
    }
}
