/*
 * Parses one comma-separated line of sticker template data into text placement, image category and
 * image size. It then loads the named sticker image and keeps it Base64-encoded.
 */
using System;
using RenveLor.Resources;
using System.Globalization;
using MvvmCross;
using ScanCanvas;

namespace RenveLor.Core.Models.Sticker
{
    public class StickerTemplateData
    {
        public string Filename { get; }
        public string Deftext { get; }
        public string Font { get; }
        public string Fontcolor { get; }
        public double Text_x { get; }
        public double Text_y { get; }
        public double Text_width { get; }
        public double Text_height { get; }
        public double Text_rotate { get; }

        public StickerCategory Image_category { get; }

        public double Image_width { get; }
        public double Image_height { get; }

        public string ImageData { get; private set; }

        /// <summary>
        /// The line needs at least twelve fields in the order assigned below, and no field may
        /// contain a comma. With fewer fields, IndexOutOfRangeException is thrown.
        /// </summary>
        public StickerTemplateData(string line)
        {
            // The invariant culture makes "12.5" parse as twelve and a half even where the local
            // decimal separator is a comma.
            var ci_us = System.Globalization.CultureInfo.InvariantCulture;
            var lineTokens = line.Split(',');

            this.Filename = lineTokens[0];
            this.Deftext = lineTokens[1];
            this.Font = lineTokens[2];
            this.Fontcolor = lineTokens[3];
            this.Text_x = Double.Parse(lineTokens[4], ci_us);
            this.Text_y = Double.Parse(lineTokens[5], ci_us);
            this.Text_width = Double.Parse(lineTokens[6], ci_us);
            this.Text_height = Double.Parse(lineTokens[7], ci_us);
            this.Text_rotate = Double.Parse(lineTokens[8], ci_us);
            // The first twelve characters of this field are dropped before conversion, and Frame
            // is passed to ToEnum as the fallback. A field shorter than twelve characters throws.
            this.Image_category = lineTokens[9].Substring(12).ToEnum<StickerCategory>(StickerCategory.Frame);
            this.Image_width = Double.Parse(lineTokens[10], ci_us);
            this.Image_height = Double.Parse(lineTokens[11], ci_us);

            // The image file is read at construction, so parsing each line also reads its image.
            this.ImageData = Convert.ToBase64String(ContentsLoader.GetStickerImageData(this.Filename));
        }

    }
}
