/*
 * Holds one scanned image as raw bytes with its pixel size, resolution and offsets. It is built
 * from a base64 string, directly or through ConvertFromScanDataJson.
 */
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using MvvmCross;
using System;

namespace RenveLor.Core.Models
{
    public class ScanData
    {
        public byte[] ByteData { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Dpi Dpi { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        public string ImageName { get; set; }

        public ScanData(string base64data, int dpi, int width, int height, int offsetX, int offsetY)
        {
            ByteData = GetBinDataFromBase64(base64data);
            // One dpi value is used for both axes.
            Dpi = new Dpi(dpi, dpi);
            Width = width;
            Height = height;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public static ScanData ConvertFromScanDataJson(ScanDataJson data)
        {
            return new ScanData(data.ScanData, data.Dpi, data.Width, data.Height, data.OffsetX, data.OffsetY);
        }

        private byte[] GetBinDataFromBase64(string base64str)
        {
            // ex) "data:image/bmp;base64,"
            var head = ";base64,";
            // Example: for data:image/bmp;base64,Qk0= the marker sits at index 14, so decoding
            // starts at 14 + 8 = 22; without the marker the whole string is decoded.
            var index = base64str.IndexOf(head);
            var ext = index == -1 ? 0 : index + head.Length; // Not include external head comment.
            // Convert.FromBase64String throws FormatException when the remaining text is not valid
            // base64.
            return Convert.FromBase64String(base64str.Substring(ext));
        }
    }
}
