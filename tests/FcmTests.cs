using System.Text;
using System.Xml.Linq;
using FCM.Core;
using Fcmxcore;
using Google.Protobuf;
using SaveFcmData = Fcmcore.SaveFcmData;
using Xunit;
using SavePath = Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection;

namespace Tests
{
    /// <summary>
    /// The cut file (.fcm) and project (FCMX) conversions of FCM.Core, over the managed stand-in for the
    /// native FCM library.
    /// </summary>
    public class FcmTests
    {
        public FcmTests()
        {
            FcmDllImplementer.Instance = new ManagedFcmLibrary();
        }

        [Fact]
        public void SaveFcmThenFromFcmKeepsPiecesPathsSegmentsAndToolFlags()
        {
            var line = new SavePath
            {
                Line = new SavePath.Types.Line(),
                CutDrawType = SavePath.Types.CutDrawType.Cutdraw,
                IsOpen = true,
                IsPerforating = true,
                LineSegment = new SavePath.Types.LineSegmentSection { StartPointCoordinatesX = 10, StartPointCoordinatesY = -20 },
            };
            var outline = new SavePath.Types.LineSegmentSection.Types.Outline { OutlineControlCode = SavePath.Types.LineSegmentSection.Types.Outline.Types.LineType.Bezier };
            outline.LineOrBezier.Add(new Fcmcore.SegmentLineOrBezier { Line = new Fcmcore.SegmentLine { EndX = 30, EndY = 40 } });
            outline.LineOrBezier.Add(new Fcmcore.SegmentLineOrBezier { Bezier = new Fcmcore.SegmentBezier { Control1X = 1, Control1Y = 2, Control2X = 3, Control2Y = 4, EndX = 5, EndY = 6 } });
            line.LineSegment.OutlineList.Add(outline);
            var stones = new SavePath
            {
                Rhinestone = new SavePath.Types.Rhinestone(),
                CutDrawType = SavePath.Types.CutDrawType.Emboss,
                IsEmboss = true,
                NeedAdjustPosition = true,
                RhinestoneSegment = new SavePath.Types.RhineStoneSegmentSection { Radius = 7 },
            };
            stones.RhinestoneSegment.Point.Add(new SavePath.Types.RhineStoneSegmentSection.Types.Point { X = 8, Y = 9 });
            var piece = new SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection { Width = 100, Height = 50, A11 = 1.5f, A23 = -2f };
            piece.PathHeaderSection.Add(line);
            piece.PathHeaderSection.Add(stones);
            var save = new SaveFcmData
            {
                FileHeader = new SaveFcmData.Types.FileHeaderSection { FormatIdentifier = "#RCM", StorageMachineModelId = "1APP", FileType = 1, ThumbnailBytes = ByteString.CopyFrom(1, 2, 3) },
                CutDataHeader = new SaveFcmData.Types.CutDataHeaderSection { CuttingMatId = 4, CutAreaWidth = 29667, AlignMark4Y = 12 },
                PieceTableHeader = new SaveFcmData.Types.PieceTableHeaderSection(),
            };
            save.PieceTableHeader.PieceHeaderSection.Add(piece);

            var bytes = FcmData.SaveFCM(save);
            var load = FcmData.FromFCM(bytes);

            Assert.Equal("#RCM", Encoding.ASCII.GetString(bytes, 0, 4));
            Assert.Equal(("#RCM", "1APP", 1u, save.FileHeader.ThumbnailBytes), (load.FileHeader.FormatIdentifier, load.FileHeader.StorageMachineModelId, load.FileHeader.FileType, load.FileHeader.ThumbnailBytes));
            Assert.Equal((4u, 29667u, 12), (load.CutDataHeader.CuttingMatId, load.CutDataHeader.CutAreaWidth, load.CutDataHeader.AlignMark4Y));
            var loadPiece = Assert.Single(load.PieceTableHeader.PieceHeaderSection);
            Assert.Equal((100, 50, 1.5f, -2f), (loadPiece.PieceWidthBeforeAffineTransformation, loadPiece.PieceHeightBeforeAffineTransformation, loadPiece.AffineTransformationMatrixA11, loadPiece.AffineTransformationMatrixA23));
            Assert.Equal(2, loadPiece.PathHeaderSection.Count);
            var loadLine = loadPiece.PathHeaderSection[0];
            Assert.Equal((true, true, true, true, false), (loadLine.PathToCut, loadLine.PathToDraw, loadLine.OpenOrClosePath, loadLine.IsPerforating, loadLine.Rhinestone));
            Assert.Equal((10, -20), (loadLine.LineSegment.StartPointCoordinatesX, loadLine.LineSegment.StartPointCoordinatesY));
            var loadOutline = Assert.Single(loadLine.LineSegment.OutlineList);
            Assert.True(loadOutline.IsBezier && !loadOutline.IsLine);
            Assert.Equal(outline.LineOrBezier, loadOutline.LineOrBezier);
            var loadStones = loadPiece.PathHeaderSection[1];
            Assert.Equal((false, true, true, true, true), (loadStones.PathToCut, loadStones.PathToDraw, loadStones.IsEmboss, loadStones.CorrectionByScannerCorrectionValue, loadStones.Rhinestone));
            Assert.Equal((7u, 1u), (loadStones.RhinestoneSegment.Radius, loadStones.RhinestoneSegment.Count));
            Assert.Equal((8, 9), (loadStones.RhinestoneSegment.Point[0].X, loadStones.RhinestoneSegment.Point[0].Y));
        }

        [Fact]
        public void FromFcmOfBytesThatAreNoCutFileGivesAnEmptyMessage()
        {
            var valid = FcmData.SaveFCM(new SaveFcmData { FileHeader = new SaveFcmData.Types.FileHeaderSection { FormatIdentifier = "#FCM" } });

            Assert.Null(FcmData.FromFCM(Encoding.ASCII.GetBytes("#FCMX is a project file")).FileHeader);
            Assert.Null(FcmData.FromFCM(valid.Take(valid.Length - 1).ToArray()).FileHeader);
            Assert.Equal("#FCM", FcmData.FromFCM(valid).FileHeader.FormatIdentifier);
        }

        [Fact]
        public void FcmxToXmlThenFromXmlKeepsTheDataAndNamesTheMatNodes()
        {
            var piece = new PieceSection
            {
                PieceHeader = new OriginalPieceHeaderSection { GroupId = 3, CutDraw = OriginalPieceHeaderSection.Types.CutDrawType.Draw, StrokeColor = -1, RotationAngle = 12.25 },
                Path = new PieceSection.Types.OriginalPathSectionList(),
            };
            var path = new OriginalPathSection { LineSegment = new LineSegmentSection { Closed = true, StartPointCoordinatesX = 0.1 } };
            path.LineSegment.Outline.Add(new Outline { LineOrBezier = { new SegmentLineOrBezier { Line = new SegmentLine { X = 1, Y = 2 } }, new SegmentLineOrBezier { Line = new SegmentLine() } } });
            piece.Path.Paths.Add(path);
            var layer = new LayerDataSection { Name = "Layer 1", LayerId = 1, PieceTable = new PieceTable() };
            layer.PieceTable.Pieces.Add(piece);
            layer.PieceTable.Pieces.Add(new PieceSection { Image = new ImageElement { Base64Image = "AAEC" } });
            var data = new FcmxData
            {
                FileHeader = new FileHeaderSection { FileVersion = "0100", ThumbnailImage = "<img>" },
                CutData = new CutDataSection { CutDataHeaderSection = new CutDataHeaderSection { CuttingMatId = 5, CuttingAreaWidth = 304.8, CuttingAreaHeight = 609.6 }, LayerSection = new LayerSection() },
                Editor = new EditorSection { Selection = new EditorSelectionSection { Id = { 0, 4 } } },
            };
            data.CutData.LayerSection.Layer.Add(layer);

            var xml = FCMXData.ToXml(data);
            var mat = XElement.Parse(xml).Descendants("CutDataHeaderSection").Single();

            Assert.Equal(data, FCMXData.FromXml(xml));
            Assert.Equal(("5", "304.8", "609.6"), (mat.Element("CuttingMatID").Value, mat.Element("CuttingAreaWidth").Value, mat.Element("CuttingAreaHeight").Value));
        }
    }
}
