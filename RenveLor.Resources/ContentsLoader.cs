using System.IO;
using System.Reflection;

namespace RenveLor.Resources
{
    /// <summary>
    /// Reads the object libraries, sticker templates and licence text embedded under Contents/.
    /// </summary>
    public static class ContentsLoader
    {
        private const string Prefix = "RenveLor.Resources.Contents.";

        /// <summary>Shape library (JSON).</summary>
        public static string GetShapesJsonString() => ReadString("shape.json");

        /// <summary>Border library (JSON).</summary>
        public static string GetBordersJsonString() => ReadString("border.json");

        /// <summary>Logo library (JSON).</summary>
        public static string GetLogosJsonString() => ReadString("logo.json");

        /// <summary>Rhinestone library (JSON).</summary>
        public static string GetRhinestoneJsonString() => ReadString("rhinestone.json");

        /// <summary>Stamp library (JSON).</summary>
        public static string GetStampJsonString() => ReadString("stamp.json");

        /// <summary>Line embossing library (JSON).</summary>
        public static string GetLineEmbossingJsonString() => ReadString("lineembossing.json");

        /// <summary>Region embossing library (JSON).</summary>
        public static string GetRegionEmbossingJsonString() => ReadString("regionembossing.json");

        /// <summary>Foiling library (JSON).</summary>
        public static string GetFoilingJsonString() => ReadString("foiling.json");

        /// <summary>Roll feeder library (JSON).</summary>
        public static string GetRollFeederJsonString() => ReadString("rollfeeder.json");

        /// <summary>Perforating library (JSON).</summary>
        public static string GetPerforatingJsonString() => ReadString("perforating.json");

        /// <summary>Vinyl blade library (JSON).</summary>
        public static string GetVinylBladeJsonString() => ReadString("vinylblade.json");

        /// <summary>
        /// SVG text of one library object: <paramref name="type"/> is the lower-case library name
        /// (e.g. "shape"), <paramref name="fileName"/> the object's SvgFileName.
        /// </summary>
        public static string GetContentSvgData(string type, string fileName) => ReadString(type + "." + fileName);

        /// <summary>Sticker templates (CSV, header line first).</summary>
        public static string GetStickerCsvString() => ReadString("sticker.StickerTemplate.csv");

        /// <summary>Image bytes of the sticker template file <paramref name="fileName"/>.</summary>
        public static byte[] GetStickerImageData(string fileName)
        {
            using (var stream = Open("sticker." + fileName))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>Licence text of the open-source packages used.</summary>
        public static string GetLicenseString() => ReadString("License.txt");

        private static string ReadString(string name)
        {
            using (var reader = new StreamReader(Open(name)))
            {
                return reader.ReadToEnd();
            }
        }

        private static Stream Open(string name) =>
            typeof(ContentsLoader).Assembly.GetManifestResourceStream(Prefix + name)
            ?? throw new FileNotFoundException("No embedded content " + name, name);
    }
}
