/*
 * Builds shapes on a headless canvas, writes them out through FcmxFile as project XML or as
 * cut-file bytes, and checks what comes back. Project round trips read into a second Manager, so
 * anything found there came only through the XML. Cut-file output is parsed again with
 * FcmFile.Create. Describe flattens the selected layer into one string, so two states can be
 * compared for equality. The undo test clears HistoryManager after adding its form, so only the
 * steps it takes are undone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScanCanvas;
using ScanCanvas.Fcm;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using Tests.Headless;
using Xunit;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;

namespace Tests
{
    /// <summary>
    /// Projects (FCMX) and cut files (FCM) written from the canvas and read back into it, and the
    /// undo history that keeps its steps as projects.
    /// </summary>
    [Collection("ScanCanvas Global")]
    public class ScanCanvasFcmxTests
    {
        /// <summary>
        /// Adds the form through SCObjectImpl and returns the same instance, typed as the caller
        /// passed it, so a test can keep setting properties on it once it is on the canvas.
        /// </summary>
        static T Add<T>(Manager manager, T form) where T : IFreeForm
        {
            manager.SCObjectImpl.AddFreeFormToCanvas(form);
            return form;
        }

        /// <summary>
        /// One rectangular figure from x, y, w and h, added to the selected layer before it is
        /// returned.
        /// </summary>
        static IFreeForm Rect(Manager manager, double x, double y, double w, double h)
        {
            var figures = new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(x, y, w, h)) });
            return Add(manager, new FreeForm(manager, true, figures));
        }

        /// <summary>
        /// Only the top-level objects of the selected layer; group members are reached by Describe,
        /// not here.
        /// </summary>
        static IEnumerable<IScanCanvasObject> Items(Manager manager) => manager.LayerManager.Selected.Items.Items;

        /// <summary>
        /// Each object with its kind, id, place, angle and settings, members inside their group.
        /// </summary>
        static string Describe(IEnumerable<IScanCanvasObject> objects)
        {
            var text = new StringBuilder();
            foreach (var obj in objects)
            {
                // Angle is written for every object, groups included, so a turn shows even when
                // bounds do not.
                text.Append(obj.GetType().Name).Append(' ').Append(obj.Id).Append(' ').Append(obj.Angle).Append(' ');
                // A group is written as its members in brackets, by recursion, and adds no bounds
                // of its own.
                if (obj.AsGroup() is IGroup group)
                {
                    text.Append('[').Append(Describe(group.Items.Items)).Append(']');
                    continue;
                }
                // Anything that is not a group is taken as a free form; a missing text or stone
                // size appends nothing, because a null append adds no characters to a
                // StringBuilder.
                var form = obj.AsFreeForm();
                text.Append(form.ObjFrame.Bounds).Append(' ').Append(form.LineProp.CutDraw).Append(' ').Append(form.TextPath?.Text)
                    .Append(' ').Append((form as RhinestoneFreeForm)?.StoneSize).Append("; ");
            }
            return text.ToString();
        }

        [Fact]
        public void DashedLineIsCutAsItsDashes()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var area = manager.CanvasManager.WorkArea;
            Rect(manager, area.Left + 1000, area.Top + 1000, 3000, 3000).LineProp.Line = LineProperty.LineType.DashedLine3_3;

            // ToFcm(100) produces the cut-file bytes, and FcmFile.Create parses them again, so the
            // test sees the pieces as a reader of the file would.
            var file = FcmFile.Create(new FcmxFile(manager).ToFcm(100).Data);

            // 120 mm around, in 3 mm dashes 3 mm apart.
            var paths = file.CutData.PieceTable.Piece.Single().Paths;
            // Each dash is its own path in the single piece: 120 divided by a 6 mm period of dash
            // plus gap gives 20.
            Assert.Equal(20, paths.Count);
            Assert.All(paths, path => Assert.True(path.PathHeader.OpenOrClosePath));
        }

        [Fact]
        public void TextMadeOnTheMacIsSavedWithItsMacFont()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var text = new FreeForm(manager, true, new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(0, 0, 1, 1)) }));
            text.TextPath = new ScanCanvas.Text.TextPath("AB", "", null, null, 1000, 0, Unit.sc, "Helvetica", 0, 5) { Owner = text };
            // The 1-by-1 rectangle only gives the constructor a figure; UpdateTextObject builds
            // the text from its TextPath before the form is added.
            text.UpdateTextObject(false);
            Add(manager, text);

            var read = HeadlessDependencyInjectionService.CreateManager();
            // ToXml(true) serialises the first canvas, and FromXml rebuilds it on a fresh manager.
            new FcmxFile(read).FromXml(new FcmxFile(manager).ToXml(true), false);

            var path = Items(read).Single().AsFreeForm().TextPath;
            // Both the Mac OS type and the font name must survive the XML.
            Assert.Equal(ScanCanvas.Text.OsType.Mac, path.OsType);
            Assert.Equal("Helvetica", path.FontName);
        }

        [Fact]
        public void KaleidoscopeFillIsReadBackFromTheProject()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            // The paint's point, 1500,1500, is the middle of the 3000-square rectangle.
            Rect(manager, 0, 0, 3000, 3000).Fill = ScanCanvas.Figure.Paint.SvgKaleidoscopePaint.Create("<svg width=\"10\" height=\"10\"><rect width=\"5\" height=\"5\" fill=\"#FF0000\"/></svg>", new DoublePoint(1500, 1500));

            var read = HeadlessDependencyInjectionService.CreateManager();
            new FcmxFile(read).FromXml(new FcmxFile(manager).ToXml(true), false);

            // IsType fails unless the fill comes back as the same paint class; after that, its
            // location is compared exactly.
            var fill = Assert.IsType<ScanCanvas.Figure.Paint.SvgKaleidoscopePaint>(Items(read).Single().AsFreeForm().Fill);
            Assert.Equal(new DoublePoint(1500, 1500), fill.Location);
        }

        [Fact]
        public void UndoAndRedoOfAMoveAndOfADelete()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var id = Rect(manager, 1000, 1000, 2000, 1000).Id;
            // Looks the form up by id on each call, so the assertions follow whichever instance
            // the layer holds after each undo or redo.
            IScanCanvasObject Form() => manager.LayerManager.Selected.Items.Find(id);
            // History is cleared after the add, so the first undo reverses the move and not the
            // creation.
            manager.HistoryManager.Clear();

            manager.SelectionManager.SelectAndClear(Form());
            // Moves 500 to the right: undo brings Left back to 1000, and redo returns it to 1500.
            manager.SCObjectImpl.MoveBy(500, 0, Unit.sc);
            manager.HistoryManager.Undo();
            Assert.Equal(1000, Form().ObjFrame.Bounds.Left, 6);
            manager.HistoryManager.Redo();
            Assert.Equal(1500, Form().ObjFrame.Bounds.Left, 6);

            manager.SelectionManager.SelectAndClear(Form());
            manager.SCObjectImpl.Remove();
            Assert.Empty(Items(manager));
            manager.HistoryManager.Undo();
            // Undoing the delete restores the form at 1500, where the redone move left it.
            Assert.Equal(1500, Form().ObjFrame.Bounds.Left, 6);
            manager.HistoryManager.Redo();
            Assert.Empty(Items(manager));
            Assert.False(manager.HistoryManager.CanRedo);
        }

        [Fact]
        public void CutFileOfTooManyPiecesIsRefused()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var area = manager.CanvasManager.WorkArea;
            // Lays out 901 squares of 100 in a 30-column grid at a 200 pitch. For i = 900, i / 30
            // is 30 and i % 30 is 0, so the last square starts row 30 at column 0.
            for (var i = 0; i < 901; i++)
            {
                Rect(manager, area.Left + 100 + i % 30 * 200, area.Top + 100 + i / 30 * 200, 100, 100);
            }

            // A refused export still returns its piece count and error list.
            var result = new FcmxFile(manager).ToFcm(100);

            Assert.False(result.Success);
            Assert.Equal(901, result.PieceCount);
            Assert.Contains(FcmExportReturnValue.ErrorCode.ErrS04, result.Errors);
        }

        [Fact]
        public void UnreadableCutFileLeavesTheCanvasAlone()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            Rect(manager, 1000, 1000, 2000, 1000);
            // The layer is described before the read, so any change made by FromFcm would show as
            // a different string.
            var before = Describe(Items(manager));

            // These ASCII bytes do not parse as a cut file. Create flags a read error and leaves
            // CutData null rather than throwing.
            var file = FcmFile.Create(Encoding.ASCII.GetBytes("#XYZ not a cut file"));
            // FromFcm is still given the failed file, and the canvas must come out as it was.
            new FcmxFile(manager).FromFcm(file);

            Assert.True(file.IsReadError);
            Assert.Null(file.CutData);
            Assert.Equal(before, Describe(Items(manager)));
        }
    }
}
