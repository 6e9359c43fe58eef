using System.Collections.Generic;
using System.Linq;
using System.Text;
using ScanCanvas;
using ScanCanvas.Fcm;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using ScanCanvas.UIOperationImplementer;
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
        public ScanCanvasFcmxTests()
        {
            FCM.Core.FcmDllImplementer.Instance = new FCM.Core.ManagedFcmLibrary();
        }

        static T Add<T>(Manager manager, T form) where T : IFreeForm
        {
            manager.SCObjectImpl.AddFreeFormToCanvas(form);
            return form;
        }

        static IFreeForm Rect(Manager manager, double x, double y, double w, double h)
        {
            var figures = new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(x, y, w, h)) });
            return Add(manager, new FreeForm(manager, true, figures));
        }

        static IFreeForm Stone(Manager manager, double x, double y)
        {
            var figures = new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(x, y, 360, 360)) });
            return Add(manager, new RhinestoneFreeForm(manager, true, figures, 10));
        }

        static IFreeForm Curve(Manager manager, double x, double y)
        {
            var start = new DoublePoint(x, y);
            var end = new DoublePoint(x + 3000, y);
            var figure = new PathSegmentCollection(new IFreeFormSegment[]
            {
                new Bezier(start, new DoublePoint(x + 1000, y - 1500), new DoublePoint(x + 2000, y + 1500), end),
                new Line(end, start)
            }, true);
            return Add(manager, new FreeForm(manager, true, new PathSegmentCollections(new[] { figure })));
        }

        static IEnumerable<IScanCanvasObject> Items(Manager manager) => manager.LayerManager.Selected.Items.Items;

        /// <summary>
        /// Each object with its kind, id, place, angle and settings, members inside their group.
        /// </summary>
        static string Describe(IEnumerable<IScanCanvasObject> objects)
        {
            var text = new StringBuilder();
            foreach (var obj in objects)
            {
                text.Append(obj.GetType().Name).Append(' ').Append(obj.Id).Append(' ').Append(obj.Angle).Append(' ');
                if (obj.AsGroup() is IGroup group)
                {
                    text.Append('[').Append(Describe(group.Items.Items)).Append(']');
                    continue;
                }
                var form = obj.AsFreeForm();
                text.Append(form.ObjFrame.Bounds).Append(' ').Append(form.LineProp.CutDraw).Append(' ').Append(form.TextPath?.Text)
                    .Append(' ').Append((form as RhinestoneFreeForm)?.StoneSize).Append("; ");
            }
            return text.ToString();
        }

        [Fact]
        public void ProjectSavedAndOpenedAgainHoldsTheSameCanvas()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            Rect(manager, 1000, 1000, 2000, 1000);
            var curve = Curve(manager, 4000, 2000);
            curve.LineProp.CutDraw = LineProperty.CutDrawType.Draw;
            curve.Angle = 30;
            manager.SelectionManager.Select(Rect(manager, 1000, 4000, 1000, 1000), Rect(manager, 3000, 4000, 1000, 1000));
            manager.GroupImpl.Grouping("g", false);
            var text = Add(manager, new FreeForm(manager, true, new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(0, 0, 1, 1)) })));
            text.TextPath = new TextPath("AB", "Sans", WinFontStyles.Normal, WinFontWeights.Normal, 1000, 0, Unit.sc) { Owner = text };
            text.UpdateTextObject(false);
            manager.SelectionManager.Clear();
            manager.SelectionManager.Select(Stone(manager, 6000, 6000), Stone(manager, 7000, 6000));
            var stones = manager.GroupImpl.Grouping("r", false, GroupType.RhinestoneGroup_ReadyMade);
            manager.SelectionManager.Clear();
            var implementer = new FcmxImplementer();

            Assert.True(implementer.SaveToText(manager, "label", "design", "author", "(c)", out var saved));
            var opened = HeadlessDependencyInjectionService.CreateManager();
            Assert.True(implementer.LoadFromText(opened, saved, out var label, out _, out var author, out _));

            Assert.Equal(("label", "author"), (label, author));
            Assert.Equal(Describe(Items(manager)), Describe(Items(opened)));
            Assert.IsType<ReadyMadeRhinestoneGroup>(opened.GroupManager.Find(stones.Id));
            Assert.Equal("AB", Items(opened).OfType<IFreeForm>().Single(f => f.IsTextObject).TextPath.Text);
            implementer.SaveToText(opened, "label", "design", "author", "(c)", out var savedAgain);
            Assert.Equal(saved, savedAgain);
        }

        [Fact]
        public void CutFileExportedAndImportedGivesTheSameOutlinesAndFlags()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var area = manager.CanvasManager.WorkArea;
            Rect(manager, area.Left + 1000, area.Top + 1000, 2000, 1000);
            Curve(manager, area.Left + 1000, area.Top + 5000).LineProp.CutDraw = LineProperty.CutDrawType.Draw;
            Stone(manager, area.Left + 6000, area.Top + 1000);

            var result = new FcmxFile(manager).ToFcm(100);
            Assert.True(result.Success);
            Assert.Equal(3, result.PieceCount);
            var file = FcmFile.Create(result.Data);
            Assert.False(file.IsReadError);
            Assert.True(file.IncludeRhinestone);
            var imported = HeadlessDependencyInjectionService.CreateManager();
            new FcmxFile(imported).FromFcm(file);

            string Outlines(Manager m) => string.Join("; ", Items(m).OfType<IFreeForm>()
                .Select(f => (f.ObjFrame.Bounds.Left, f.ObjFrame.Bounds.Top, f.ObjFrame.Bounds.Width, f.ObjFrame.Bounds.Height, f.LineProp.CutDraw, f.IsRhinestone))
                .Select(o => $"{o.Left:0},{o.Top:0},{o.Width:0},{o.Height:0} {o.CutDraw} {o.IsRhinestone}").OrderBy(s => s));
            Assert.Equal(Outlines(manager), Outlines(imported));
        }

        [Fact]
        public void DashedLineIsCutAsItsDashes()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var area = manager.CanvasManager.WorkArea;
            Rect(manager, area.Left + 1000, area.Top + 1000, 3000, 3000).LineProp.Line = LineProperty.LineType.DashedLine3_3;

            var file = FcmFile.Create(new FcmxFile(manager).ToFcm(100).Data);

            // 120 mm around, in 3 mm dashes 3 mm apart.
            var paths = file.CutData.PieceTable.Piece.Single().Paths;
            Assert.Equal(20, paths.Count);
            Assert.All(paths, path => Assert.True(path.PathHeader.OpenOrClosePath));
        }

        [Fact]
        public void UndoAndRedoOfAMoveAndOfADelete()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var id = Rect(manager, 1000, 1000, 2000, 1000).Id;
            IScanCanvasObject Form() => manager.LayerManager.Selected.Items.Find(id);
            manager.HistoryManager.Clear();

            manager.SelectionManager.SelectAndClear(Form());
            manager.SCObjectImpl.MoveBy(500, 0, Unit.sc);
            manager.HistoryManager.Undo();
            Assert.Equal(1000, Form().ObjFrame.Bounds.Left, 6);
            manager.HistoryManager.Redo();
            Assert.Equal(1500, Form().ObjFrame.Bounds.Left, 6);

            manager.SelectionManager.SelectAndClear(Form());
            manager.SCObjectImpl.Remove();
            Assert.Empty(Items(manager));
            manager.HistoryManager.Undo();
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
            for (var i = 0; i < 901; i++)
            {
                Rect(manager, area.Left + 100 + i % 30 * 200, area.Top + 100 + i / 30 * 200, 100, 100);
            }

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
            var before = Describe(Items(manager));

            var file = FcmFile.Create(Encoding.ASCII.GetBytes("#XYZ not a cut file"));
            new FcmxFile(manager).FromFcm(file);

            Assert.True(file.IsReadError);
            Assert.Null(file.CutData);
            Assert.Equal(before, Describe(Items(manager)));
        }
    }
}
