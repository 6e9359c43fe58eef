// Part of the stand-in for the native library "FCM": the .fcm file layout, this stand-in's own,
// laid out from the SaveFcmData fields and read back into LoadFcmData.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Fcmcore;
using Google.Protobuf;
using Save = Fcmcore.SaveFcmData.Types;
using SavePiece = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection;
using SavePath = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;
using Load = Fcmcore.LoadFcmData.Types;
using LoadPiece = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection;
using LoadPath = Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;

namespace FCM.Core
{
    /// <summary>
    /// Little-endian: the 4-byte file id (#FCM, #RCM or #VCM), the file header, the cut data header,
    /// then each piece with its paths. A list is its count followed by its items, a path carries its
    /// CutDrawType, a byte of flags and the field number of its segment section, and a segment the
    /// field number of its line or bezier.
    /// </summary>
    internal static class FcmFileLayout
    {
        private static readonly string[] FileIds = { "#FCM", "#RCM", "#VCM" };

        internal static byte[] Write(SaveFcmData data)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                var file = data.FileHeader ?? new Save.FileHeaderSection();
                w.Write(Encoding.ASCII.GetBytes(file.FormatIdentifier.PadRight(4).Substring(0, 4)));
                w.Write(file.StorageMachineModelId);
                w.Write(file.SaveMachineVer);
                w.Write(file.FileType);
                w.Write(file.ThumbnailBlockSizeWidth);
                w.Write(file.ThumbnailBlockSizeHeight);
                w.Write(file.ThumbnailBytes.Length);
                w.Write(file.ThumbnailBytes.Span);

                var cut = data.CutDataHeader ?? new Save.CutDataHeaderSection();
                w.Write(cut.CuttingMatId);
                w.Write(cut.CutAreaWidth);
                w.Write(cut.CutAreaHeight);
                w.Write(cut.AlignMarkNeeded);
                w.Write(cut.AlignFlag);
                w.Write(cut.AlignMarkCount);
                foreach (var value in new[] { cut.AlignMark1X, cut.AlignMark1Y, cut.AlignMark2X, cut.AlignMark2Y, cut.AlignMark3X, cut.AlignMark3Y, cut.AlignMark4X, cut.AlignMark4Y })
                {
                    w.Write(value);
                }

                var pieces = data.PieceTableHeader?.PieceHeaderSection ?? new();
                w.Write(pieces.Count);
                foreach (var piece in pieces)
                {
                    WritePiece(w, piece);
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Returns null when the bytes do not start with a known file id or end too soon.
        /// </summary>
        internal static LoadFcmData Read(byte[] src, int length)
        {
            var id = Encoding.ASCII.GetString(src, 0, Math.Min(4, length));
            if (!FileIds.Contains(id))
            {
                return null;
            }
            try
            {
                using var r = new BinaryReader(new MemoryStream(src, 4, length - 4));
                var data = new LoadFcmData
                {
                    FileHeader = new Load.FileHeaderSection
                    {
                        FormatIdentifier = id,
                        StorageMachineModelId = r.ReadString(),
                        SaveMachineVer = r.ReadUInt32(),
                        FileType = r.ReadUInt32(),
                        ThumbnailBlockSizeWidth = r.ReadInt32(),
                        ThumbnailBlockSizeHeight = r.ReadInt32(),
                        ThumbnailBytes = ByteString.CopyFrom(ReadBytes(r, r.ReadInt32())),
                    },
                    CutDataHeader = new Load.CutDataHeaderSection
                    {
                        CuttingMatId = r.ReadUInt32(),
                        CutAreaWidth = r.ReadUInt32(),
                        CutAreaHeight = r.ReadUInt32(),
                        AlignMarkNeeded = r.ReadBoolean(),
                        AlignFlag = r.ReadUInt32(),
                        AlignMarkCount = r.ReadUInt32(),
                        AlignMark1X = r.ReadInt32(),
                        AlignMark1Y = r.ReadInt32(),
                        AlignMark2X = r.ReadInt32(),
                        AlignMark2Y = r.ReadInt32(),
                        AlignMark3X = r.ReadInt32(),
                        AlignMark3Y = r.ReadInt32(),
                        AlignMark4X = r.ReadInt32(),
                        AlignMark4Y = r.ReadInt32(),
                    },
                    PieceTableHeader = new Load.PieceTableHeaderSection(),
                };
                for (var count = r.ReadInt32(); count > 0; count--)
                {
                    data.PieceTableHeader.PieceHeaderSection.Add(ReadPiece(r));
                }
                return data;
            }
            catch (Exception e) when (e is EndOfStreamException or InvalidDataException or ArgumentException)
            {
                return null;
            }
        }

        private static void WritePiece(BinaryWriter w, SavePiece piece)
        {
            w.Write(piece.Width);
            w.Write(piece.Height);
            foreach (var value in new[] { piece.A11, piece.A21, piece.A12, piece.A22, piece.A13, piece.A23 })
            {
                w.Write(value);
            }
            w.Write(piece.IsRollFeeder);
            w.Write(piece.PathHeaderSection.Count);
            foreach (var path in piece.PathHeaderSection)
            {
                w.Write((byte)path.CutDrawType);
                w.Write((byte)((path.IsOpen ? 1 : 0) | (path.PaintTheFaceWhenDrawing ? 2 : 0) | (path.NeedAdjustPosition ? 4 : 0)
                    | (path.IsPerforating ? 8 : 0) | (path.IsEmboss ? 16 : 0) | (path.IsFoil ? 32 : 0) | (path.IsOnlyForDraw ? 64 : 0)
                    | (path.LineTypeCase == SavePath.LineTypeOneofCase.Rhinestone ? 128 : 0)));
                w.Write((byte)path.SegmentSectionCase);
                if (path.LineSegment != null)
                {
                    w.Write(path.LineSegment.Closed);
                    w.Write(path.LineSegment.StartPointCoordinatesX);
                    w.Write(path.LineSegment.StartPointCoordinatesY);
                    w.Write(path.LineSegment.OutlineList.Count);
                    foreach (var outline in path.LineSegment.OutlineList)
                    {
                        w.Write((byte)outline.OutlineControlCode);
                        w.Write(outline.LineOrBezier.Count);
                        foreach (var segment in outline.LineOrBezier)
                        {
                            w.Write((byte)segment.SegmentCase);
                            var values = segment.Line != null ? new[] { segment.Line.EndX, segment.Line.EndY }
                                : segment.Bezier != null ? new[] { segment.Bezier.Control1X, segment.Bezier.Control1Y, segment.Bezier.Control2X, segment.Bezier.Control2Y, segment.Bezier.EndX, segment.Bezier.EndY }
                                : Array.Empty<int>();
                            foreach (var value in values)
                            {
                                w.Write(value);
                            }
                        }
                    }
                }
                else if (path.RhinestoneSegment != null)
                {
                    w.Write(path.RhinestoneSegment.Radius);
                    w.Write(path.RhinestoneSegment.Point.Count);
                    foreach (var point in path.RhinestoneSegment.Point)
                    {
                        w.Write(point.X);
                        w.Write(point.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Each LoadFcmData field takes its SaveFcmData counterpart: the CutDrawType becomes the cut and
        /// draw flags, IsOpen OpenOrClosePath, NeedAdjustPosition CorrectionByScannerCorrectionValue and
        /// the outline's control code IsLine or IsBezier. IsRollFeeder and Closed have none and are skipped.
        /// </summary>
        private static LoadPiece ReadPiece(BinaryReader r)
        {
            var piece = new LoadPiece
            {
                PieceWidthBeforeAffineTransformation = r.ReadInt32(),
                PieceHeightBeforeAffineTransformation = r.ReadInt32(),
                AffineTransformationMatrixA11 = r.ReadSingle(),
                AffineTransformationMatrixA21 = r.ReadSingle(),
                AffineTransformationMatrixA12 = r.ReadSingle(),
                AffineTransformationMatrixA22 = r.ReadSingle(),
                AffineTransformationMatrixA13 = r.ReadSingle(),
                AffineTransformationMatrixA23 = r.ReadSingle(),
            };
            r.ReadBoolean();
            for (var count = r.ReadInt32(); count > 0; count--)
            {
                var type = (SavePath.Types.CutDrawType)r.ReadByte();
                var flags = r.ReadByte();
                var path = new LoadPath
                {
                    PathToCut = type is SavePath.Types.CutDrawType.Cut or SavePath.Types.CutDrawType.Cutdraw or SavePath.Types.CutDrawType.Perforating,
                    PathToDraw = type is SavePath.Types.CutDrawType.Draw or SavePath.Types.CutDrawType.Cutdraw or SavePath.Types.CutDrawType.Emboss or SavePath.Types.CutDrawType.Foil,
                    OpenOrClosePath = (flags & 1) != 0,
                    PaintTheFaceWhenDrawing = (flags & 2) != 0,
                    CorrectionByScannerCorrectionValue = (flags & 4) != 0,
                    IsPerforating = (flags & 8) != 0,
                    IsEmboss = (flags & 16) != 0,
                    IsFoil = (flags & 32) != 0,
                    IsOnlyForDraw = (flags & 64) != 0,
                    Rhinestone = (flags & 128) != 0,
                };
                switch ((SavePath.SegmentSectionOneofCase)r.ReadByte())
                {
                    case SavePath.SegmentSectionOneofCase.LineSegment:
                        r.ReadBoolean();
                        path.LineSegment = new LoadPath.Types.LineSegmentSection { StartPointCoordinatesX = r.ReadInt32(), StartPointCoordinatesY = r.ReadInt32() };
                        for (var outlines = r.ReadInt32(); outlines > 0; outlines--)
                        {
                            var code = (SavePath.Types.LineSegmentSection.Types.Outline.Types.LineType)r.ReadByte();
                            var outline = new LoadPath.Types.LineSegmentSection.Types.Outline
                            {
                                IsLine = code == SavePath.Types.LineSegmentSection.Types.Outline.Types.LineType.Line,
                                IsBezier = code == SavePath.Types.LineSegmentSection.Types.Outline.Types.LineType.Bezier,
                            };
                            for (var segments = r.ReadInt32(); segments > 0; segments--)
                            {
                                outline.LineOrBezier.Add(ReadSegment(r));
                            }
                            path.LineSegment.OutlineList.Add(outline);
                        }
                        break;
                    case SavePath.SegmentSectionOneofCase.RhinestoneSegment:
                        path.RhinestoneSegment = new LoadPath.Types.RhineStoneSegmentSection { Radius = r.ReadUInt32() };
                        path.RhinestoneSegment.Count = (uint)r.ReadInt32();
                        for (var points = path.RhinestoneSegment.Count; points > 0; points--)
                        {
                            path.RhinestoneSegment.Point.Add(new LoadPath.Types.RhineStoneSegmentSection.Types.Point { X = r.ReadInt32(), Y = r.ReadInt32() });
                        }
                        break;
                    case SavePath.SegmentSectionOneofCase.None:
                        break;
                    default:
                        throw new InvalidDataException();
                }
                piece.PathHeaderSection.Add(path);
            }
            return piece;
        }

        private static SegmentLineOrBezier ReadSegment(BinaryReader r) => (SegmentLineOrBezier.SegmentOneofCase)r.ReadByte() switch
        {
            SegmentLineOrBezier.SegmentOneofCase.None => new SegmentLineOrBezier(),
            SegmentLineOrBezier.SegmentOneofCase.Line => new SegmentLineOrBezier { Line = new SegmentLine { EndX = r.ReadInt32(), EndY = r.ReadInt32() } },
            SegmentLineOrBezier.SegmentOneofCase.Bezier => new SegmentLineOrBezier
            {
                Bezier = new SegmentBezier { Control1X = r.ReadInt32(), Control1Y = r.ReadInt32(), Control2X = r.ReadInt32(), Control2Y = r.ReadInt32(), EndX = r.ReadInt32(), EndY = r.ReadInt32() },
            },
            _ => throw new InvalidDataException(),
        };

        private static byte[] ReadBytes(BinaryReader r, int count)
        {
            var bytes = r.ReadBytes(count);
            return bytes.Length == count ? bytes : throw new EndOfStreamException();
        }
    }
}
