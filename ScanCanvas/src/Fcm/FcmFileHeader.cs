using System.Text;
using Google.Protobuf;
using Fcmcore;

namespace ScanCanvas.Fcm
{
    /// <summary>
    /// The header of a cut file: its names and the size of its thumbnail in blocks.
    /// </summary>
    public class FcmFileHeader
    {
        internal FcmFileHeader(LoadFcmData.Types.FileHeaderSection header)
        {
            ShortName = ToText(header.ShortName);
            DesignName = ToText(header.LongName);
            Author = ToText(header.AutherName);
            Copyright = ToText(header.Copyright);
            ThumbnailBlockCountW = header.ThumbnailBlockSizeWidth;
            ThumbnailBlockCountH = header.ThumbnailBlockSizeHeight;
        }

        /// <summary>
        /// The short name of the design.
        /// </summary>
        public string ShortName { get; }

        /// <summary>
        /// The long name of the design.
        /// </summary>
        public string DesignName { get; }

        /// <summary>
        /// The author's name.
        /// </summary>
        public string Author { get; }

        /// <summary>
        /// The copyright notice.
        /// </summary>
        public string Copyright { get; }

        /// <summary>
        /// The thumbnail's width in blocks.
        /// </summary>
        public int ThumbnailBlockCountW { get; }

        /// <summary>
        /// The thumbnail's height in blocks.
        /// </summary>
        public int ThumbnailBlockCountH { get; }

        /// <summary>
        /// The names are UTF-8 text, padded with NUL characters that are dropped here.
        /// </summary>
        private static string ToText(ByteString bytes)
        {
            return Encoding.UTF8.GetString(bytes.ToByteArray()).TrimEnd('\0');
        }
    }
}
