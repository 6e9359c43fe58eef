/*
 * Where an image trace gets its input: a local file, scanned data or image data.
 */
namespace RenveLor.Core.ViewModels
{
    public enum ImageTraceSourceDataType
    {
        LOCAL_FILE,
        SCANNED_DATA,
        IMAGE_DATA,
    }
}
