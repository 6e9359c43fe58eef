namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// Scanned image the server returns: Base64 data (with or without a "data:...;base64," head),
    /// its size in pixels, resolution and offset.
    /// </summary>
    public class ScanDataJson
    {
        public string ScanData { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Dpi { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
    }
}
