/*
 * Format reported through IImageService.GetImageInfo's ref parameter; NG_TYPE is declared last.
 */
namespace RenveLor.Core.Services
{
    public enum ImageType       
    {
        BMP,
        JPEG,
        PNG,
        GIF,
        NG_TYPE
    }
}
