/*
 * File formats the program tells apart; Unknown is declared first, so it is value 0 and the
 * default.
 */
namespace RenveLor.Core.Models
{
    public enum FileType
    {
        Unknown,
        Bmp,
        Jpeg,
        Tiff,
        Png,
        Gif,
        Xps,
        Pdf,
        Pdfa,
        Msword,
        Excel,
        Powerpoint,
        Text,
        Exe,
        Rtf,
        Fcm,
        Fcmx,
        Svg,
        Dxf,
        Zip
    }
}
