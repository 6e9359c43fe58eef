/*
 * Turns a TextPath into a GlyphCollection for a given system font name.
 */
namespace ScanCanvas
{
    using ScanCanvas.Text;

    public interface ITextGeometryCreator
    {
        string GeometryFontName { get; }

        GlyphCollection CreateGeometryString(TextPath textPath, string sysFontName);
    }
}
