// Stand-in for the maker's shape engine (not in the repository), written from its caller
// RenveLor.Core Models/ImageTraceManager.cs: image tracing. The traced paths are in pixels of the image
// (FreeFormImageTraceBuilder builds shapes from them); previews are PNG files of the image's size.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Clipper2Lib;
using SkiaSharp;

namespace ScanCanvas.Figure.UnionDivide
{
    public partial class ShapeEngineC
    {
        /// <summary>
        /// m_type of the outline trace: one shape round everything that is not background.
        /// </summary>
        private const int OutlineTrace = 1;

        /// <summary>
        /// Smallest area, in square pixels, of a traced contour; smaller specks are dropped.
        /// </summary>
        private const double MinContourArea = 4;

        // Colour and outline trace (NIT): the image file, the traced rectangle in pixels, the
        // number of colours, the trace type and whether the background colour is left out.
        public byte[] m_imageFileBin;
        public int m_imageByteNum;
        public int m_input_w;
        public int m_input_h;
        public int m_mask_x;
        public int m_mask_y;
        public int m_mask_w;
        public int m_mask_h;
        public float m_image_hdpi;
        public float m_image_vdpi;
        public int m_cluster_count;
        public int m_type;
        public bool m_IsRemoveBG;

        // Cut-out trace (EIT): the image file, the smoothing level (1 smooths most, 3 least) and
        // the mask file the user painted (add strokes magenta, delete strokes green, on black).
        public byte[] m_FOTImageFileBin;
        public int m_FOTImageFileBinLength;
        public int m_FOTImageWidth;
        public int m_FOTImageHeight;
        public float m_FOTimage_hdpi;
        public float m_FOTimage_vdpi;
        public int m_FOTSmoothParam;
        public byte[] m_FOTMaskFileBin;
        public int m_FOTMaskFileBinLength;

        private float[] m_FOTPointX;
        private float[] m_FOTPointY;

        /// <summary>
        /// Sets the polygon, in image pixels, that the cut-out looks for its subject in.
        /// </summary>
        public void InitFOTBasicMaskPoints(ref float[] pointX, ref float[] pointY)
        {
            m_FOTPointX = pointX;
            m_FOTPointY = pointY;
        }

        /// <summary>
        /// The image with the traced rectangle in its colours (each pixel in the mean colour of its
        /// cluster; for the outline trace black on white; a left-out background transparent).
        /// False with the exception when the image cannot be read or the rectangle misses it.
        /// </summary>
        public bool ImageTracePreviewInterFace(out byte[] previewImage, bool isPreview, bool isPng, out Exception errLog)
        {
            previewImage = null;
            try
            {
                using (var bitmap = Decode(m_imageFileBin))
                {
                    var pixels = bitmap.Pixels;
                    var labels = Cluster(pixels, bitmap.Width, bitmap.Height, isPng, out var colours, out var background);
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        if (labels[i] >= 0)
                        {
                            var removed = labels[i] == background && (m_IsRemoveBG || m_type == OutlineTrace);
                            pixels[i] = removed ? SKColors.Transparent : m_type == OutlineTrace ? SKColors.Black : colours[labels[i]];
                        }
                        else if (labels[i] == -2)
                        {
                            pixels[i] = SKColors.Transparent;
                        }
                    }
                    previewImage = Encode(pixels, bitmap.Width, bitmap.Height);
                }
                errLog = null;
                return true;
            }
            catch (Exception e)
            {
                errLog = e;
                return false;
            }
        }

        /// <summary>
        /// Traces the rectangle: the pixels are split into m_cluster_count brightness clusters and the
        /// background is the cluster most found along the rectangle's edge (transparent pixels of a
        /// PNG are background too). The outline trace gives one path round all the rest, holes left
        /// out; the colour trace one path per cluster, darkest first, holes kept, the background's
        /// only when it is not removed. False without an exception when nothing is traced.
        /// </summary>
        public bool ImageTraceInterFace(ref List<SVGPathAttr> elems, bool isPreview, bool isPng, out Exception errLog)
        {
            try
            {
                using (var bitmap = Decode(m_imageFileBin))
                {
                    var labels = Cluster(bitmap.Pixels, bitmap.Width, bitmap.Height, isPng, out var colours, out var background);
                    var traced = new List<SVGPathAttr>();
                    if (m_type == OutlineTrace)
                    {
                        AddPath(traced, Trace(labels.Select(l => l >= 0 && l != background).ToArray(), bitmap.Width, bitmap.Height, 1, true));
                    }
                    else
                    {
                        for (int cluster = 0; cluster < colours.Length; cluster++)
                        {
                            if (cluster != background || !m_IsRemoveBG)
                            {
                                AddPath(traced, Trace(labels.Select(l => l == cluster).ToArray(), bitmap.Width, bitmap.Height, 1, false));
                            }
                        }
                    }
                    elems.AddRange(traced);
                    errLog = null;
                    return traced.Count > 0;
                }
            }
            catch (Exception e)
            {
                errLog = e;
                return false;
            }
        }

        /// <summary>
        /// Cut-out preview without a painted mask: see EnhanceImageTraceAdvancePreviewInterFace.
        /// </summary>
        public bool EnhanceImageTracePreviewInterFace(out byte[] previewImage, bool isDonut, out bool isGraphCutRes, out Exception errLog)
        {
            return CutOutPreview(out previewImage, null, out isGraphCutRes, out errLog);
        }

        /// <summary>
        /// The image with what the cut-out keeps in full colour and the rest faded. When it keeps
        /// nothing the result is false with isGraphCutRes set and the image unchanged.
        /// </summary>
        public bool EnhanceImageTraceAdvancePreviewInterFace(out byte[] previewImage, bool isDonut, out bool isGraphCutRes, out Exception errLog)
        {
            return CutOutPreview(out previewImage, m_FOTMaskFileBin, out isGraphCutRes, out errLog);
        }

        /// <summary>
        /// Traces the cut-out as one path: outer contours only, or with its holes for the hollow
        /// (donut) cut-out, simplified by the smoothing level. When it keeps nothing, elems gets the
        /// polygon itself and the result is false with isGraphCutRes set.
        /// </summary>
        public bool EnhanceImageTraceInterFace(ref List<SVGPathAttr> elems, byte[] maskData, bool isDonut, out bool isGraphCutRes, out Exception errLog)
        {
            isGraphCutRes = false;
            try
            {
                using (var bitmap = Decode(m_FOTImageFileBin))
                {
                    var kept = CutOut(bitmap, m_FOTMaskFileBin ?? maskData);
                    var epsilon = m_FOTSmoothParam == 1 ? 2 : m_FOTSmoothParam == 3 ? 0.5 : 1;
                    var traced = new List<SVGPathAttr>();
                    AddPath(traced, Trace(kept, bitmap.Width, bitmap.Height, epsilon, !isDonut));
                    errLog = null;
                    if (traced.Count == 0)
                    {
                        isGraphCutRes = true;
                        AddPath(traced, new PathsD { new PathD(m_FOTPointX.Select((x, i) => new PointD(x, m_FOTPointY[i]))) });
                    }
                    elems.AddRange(traced);
                    return !isGraphCutRes;
                }
            }
            catch (Exception e)
            {
                errLog = e;
                return false;
            }
        }

        private bool CutOutPreview(out byte[] previewImage, byte[] maskFile, out bool isGraphCutRes, out Exception errLog)
        {
            previewImage = null;
            isGraphCutRes = false;
            try
            {
                using (var bitmap = Decode(m_FOTImageFileBin))
                {
                    var kept = CutOut(bitmap, maskFile);
                    var pixels = bitmap.Pixels;
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        if (!kept[i])
                        {
                            pixels[i] = pixels[i].WithAlpha((byte)(pixels[i].Alpha / 4));
                        }
                    }
                    isGraphCutRes = !kept.Contains(true);
                    previewImage = isGraphCutRes ? m_FOTImageFileBin : Encode(pixels, bitmap.Width, bitmap.Height);
                }
                errLog = null;
                return !isGraphCutRes;
            }
            catch (Exception e)
            {
                errLog = e;
                return false;
            }
        }

        private static SKBitmap Decode(byte[] file)
        {
            return SKBitmap.Decode(file) ?? throw new InvalidDataException("The image file cannot be read.");
        }

        private static byte[] Encode(SKColor[] pixels, int width, int height)
        {
            using (var bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
            {
                bitmap.Pixels = pixels;
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return data.ToArray();
                }
            }
        }

        private static double Brightness(SKColor colour)
        {
            return 0.299 * colour.Red + 0.587 * colour.Green + 0.114 * colour.Blue;
        }

        /// <summary>
        /// The cluster of each pixel of the traced rectangle, 0 darkest (k-means on brightness,
        /// m_cluster_count clusters, 2 to 20); -1 outside the rectangle, -2 for a transparent PNG pixel.
        /// Gives the clusters' mean colours and the background cluster.
        /// </summary>
        private int[] Cluster(SKColor[] pixels, int width, int height, bool isPng, out SKColor[] colours, out int background)
        {
            int left = Math.Max(0, m_mask_x), top = Math.Max(0, m_mask_y);
            int right = Math.Min(width, m_mask_x + m_mask_w), bottom = Math.Min(height, m_mask_y + m_mask_h);
            if (right <= left || bottom <= top)
            {
                throw new ArgumentOutOfRangeException(nameof(m_mask_w));
            }
            var labels = Enumerable.Repeat(-1, pixels.Length).ToArray();
            var histogram = new long[256];
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    var i = y * width + x;
                    if (isPng && pixels[i].Alpha < 128)
                    {
                        labels[i] = -2;
                    }
                    else
                    {
                        histogram[(int)Brightness(pixels[i])]++;
                    }
                }
            }

            var count = Math.Clamp(m_cluster_count, 2, 20);
            var centres = Enumerable.Range(0, count).Select(c => 255.0 * (c + 0.5) / count).ToArray();
            var nearest = new int[256];
            for (int round = 0; round < 50; round++)
            {
                for (int b = 0; b < 256; b++)
                {
                    nearest[b] = Enumerable.Range(0, count).OrderBy(c => Math.Abs(centres[c] - b)).First();
                }
                var moved = false;
                for (int c = 0; c < count; c++)
                {
                    var weight = Enumerable.Range(0, 256).Where(b => nearest[b] == c).Sum(b => histogram[b]);
                    if (weight > 0)
                    {
                        var centre = Enumerable.Range(0, 256).Where(b => nearest[b] == c).Sum(b => (double)b * histogram[b]) / weight;
                        moved |= Math.Abs(centre - centres[c]) > 1e-6;
                        centres[c] = centre;
                    }
                }
                if (!moved)
                {
                    break;
                }
            }

            var sums = new double[count, 4];
            var edgeCounts = new int[count];
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    var i = y * width + x;
                    if (labels[i] == -2)
                    {
                        continue;
                    }
                    var c = labels[i] = nearest[(int)Brightness(pixels[i])];
                    sums[c, 0] += pixels[i].Red;
                    sums[c, 1] += pixels[i].Green;
                    sums[c, 2] += pixels[i].Blue;
                    sums[c, 3]++;
                    if (x == left || y == top || x == right - 1 || y == bottom - 1)
                    {
                        edgeCounts[c]++;
                    }
                }
            }
            colours = Enumerable.Range(0, count).Select(c => sums[c, 3] == 0 ? SKColors.Transparent
                : new SKColor((byte)(sums[c, 0] / sums[c, 3]), (byte)(sums[c, 1] / sums[c, 3]), (byte)(sums[c, 2] / sums[c, 3]))).ToArray();
            // With no opaque pixel on the edge the brightest cluster is the background.
            background = edgeCounts.Max() > 0 ? Array.IndexOf(edgeCounts, edgeCounts.Max()) : count - 1;
            return labels;
        }

        /// <summary>
        /// The pixels the cut-out keeps: inside the polygon and unlike the colour along the
        /// polygon's edge (the mean colour of the polygon's edge pixels, more than twice their
        /// spread and at least 48 away), then the painted mask (scaled to the image) added
        /// (magenta) and taken away (green). Transparent pixels are never kept.
        /// </summary>
        private bool[] CutOut(SKBitmap bitmap, byte[] maskFile)
        {
            int width = bitmap.Width, height = bitmap.Height;
            if (m_FOTPointX == null || m_FOTPointY == null || m_FOTPointX.Length < 3 || m_FOTPointX.Length != m_FOTPointY.Length)
            {
                throw new ArgumentException("The cut-out needs a polygon of three or more points.");
            }
            var polygon = new PathD(m_FOTPointX.Select((x, i) => new PointD(x, m_FOTPointY[i])));
            var inside = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    inside[y * width + x] = Clipper.PointInPolygon(new PointD(x + 0.5, y + 0.5), polygon) != PointInPolygonResult.IsOutside;
                }
            }

            var pixels = bitmap.Pixels;
            var edge = Enumerable.Range(0, pixels.Length).Where(i => inside[i] && (i % width == 0 || i % width == width - 1
                || i < width || i >= pixels.Length - width || !inside[i - 1] || !inside[i + 1] || !inside[i - width] || !inside[i + width])).ToList();
            var kept = new bool[pixels.Length];
            if (edge.Count > 0)
            {
                double red = edge.Average(i => (double)pixels[i].Red), green = edge.Average(i => (double)pixels[i].Green), blue = edge.Average(i => (double)pixels[i].Blue);
                Func<SKColor, double> distance = c => Math.Sqrt((c.Red - red) * (c.Red - red) + (c.Green - green) * (c.Green - green) + (c.Blue - blue) * (c.Blue - blue));
                var spread = Math.Sqrt(edge.Average(i => distance(pixels[i]) * distance(pixels[i])));
                var threshold = Math.Max(48, 2 * spread);
                for (int i = 0; i < pixels.Length; i++)
                {
                    kept[i] = inside[i] && pixels[i].Alpha >= 128 && distance(pixels[i]) > threshold;
                }
            }

            if (maskFile != null && maskFile.Length > 0)
            {
                using (var mask = Decode(maskFile))
                {
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            var paint = mask.GetPixel(x * mask.Width / width, y * mask.Height / height);
                            if (paint.Red > 128 && paint.Blue > 128 && paint.Green < 128)
                            {
                                kept[y * width + x] = pixels[y * width + x].Alpha >= 128;
                            }
                            else if (paint.Green > 128 && paint.Red < 128 && paint.Blue < 128)
                            {
                                kept[y * width + x] = false;
                            }
                        }
                    }
                }
            }
            return kept;
        }

        /// <summary>
        /// Adds one path holding the contours, unless there are none.
        /// </summary>
        private static void AddPath(List<SVGPathAttr> elems, PathsD contours)
        {
            if (contours.Count > 0)
            {
                elems.Add(new SVGPathAttr()
                {
                    d = string.Concat(contours.Select(path => "M" + string.Join(" L", path.Select(p =>
                        string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###}", p.x, p.y))) + " Z "))
                });
            }
        }

        /// <summary>
        /// The closed contours round the set pixels, in pixels: each runs through the middles of
        /// the pixel edges between set and unset pixels (pixels touching only at a corner are apart),
        /// outer contours clockwise on screen and holes the other way; then simplified by
        /// Douglas-Peucker to within epsilon. Contours of less than MinContourArea are dropped, and
        /// holes too when outerOnly is set.
        /// </summary>
        private static PathsD Trace(bool[] set, int width, int height, double epsilon, bool outerOnly)
        {
            // Directed edges with the set pixel on their right: 0 right, 1 down, 2 left, 3 up.
            int[] stepX = { 1, 0, -1, 0 }, stepY = { 0, 1, 0, -1 };
            var edges = new List<(int X, int Y, int Dir)>();
            var outgoing = new Dictionary<long, List<int>>();
            Func<int, int, bool> isSet = (x, y) => x >= 0 && y >= 0 && x < width && y < height && set[y * width + x];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (!set[y * width + x])
                    {
                        continue;
                    }
                    var sides = new[]
                    {
                        (Open: !isSet(x, y - 1), X: x, Y: y, Dir: 0),
                        (Open: !isSet(x + 1, y), X: x + 1, Y: y, Dir: 1),
                        (Open: !isSet(x, y + 1), X: x + 1, Y: y + 1, Dir: 2),
                        (Open: !isSet(x - 1, y), X: x, Y: y + 1, Dir: 3)
                    };
                    foreach (var side in sides.Where(s => s.Open))
                    {
                        var key = (long)side.Y * (width + 1) + side.X;
                        if (!outgoing.TryGetValue(key, out var list))
                        {
                            outgoing[key] = list = new List<int>();
                        }
                        list.Add(edges.Count);
                        edges.Add((side.X, side.Y, side.Dir));
                    }
                }
            }

            var contours = new PathsD();
            var used = new bool[edges.Count];
            for (int first = 0; first < edges.Count; first++)
            {
                if (used[first])
                {
                    continue;
                }
                var path = new PathD();
                for (int e = first; !used[e]; )
                {
                    used[e] = true;
                    var (x, y, dir) = edges[e];
                    path.Add(new PointD(x + stepX[dir] * 0.5, y + stepY[dir] * 0.5));
                    var next = outgoing[(long)(y + stepY[dir]) * (width + 1) + x + stepX[dir]];
                    // Where two contours touch at a corner, turn right: the pixels stay apart.
                    e = next.Count == 1 ? next[0] : next.First(n => edges[n].Dir == (dir + 1) % 4);
                }
                path = Clipper.RamerDouglasPeucker(path, epsilon);
                var area = Clipper.Area(path);
                if (path.Count >= 3 && Math.Abs(area) >= MinContourArea && (area > 0 || !outerOnly))
                {
                    contours.Add(path);
                }
            }
            return contours;
        }
    }
}
