/*
 * Drives a Manager from the headless dependency injection service through selection, grouping,
 * ordering, the clipboard, shape combining, weeding, tiling, arranging, text fitting, element
 * editing, rotation, cut-area checks, zoom, messages and drawing tools. Each test then checks the
 * layer or the canvas. Shapes enter through AddRect, which passes the rectangle's centre to
 * AddFreeForm, so bounds stay where the figure was drawn. Mouse input is built by At and delivered
 * through the headless canvas, panel and element types, with drags finished by EndDrag. Arrange
 * tests block on ExecuteDone with a timeout and read their results from Global.ArrangeManager.
 */
using System.Linq;
using System.Threading;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Messages;
using ScanCanvas.Selection;
using ScanCanvas.Structures;
using ScanCanvas.Text;
using ScanCanvas.Tool;
using ScanCanvas.UIOperationImplementer;
using Tests.Headless;
using Xunit;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;

namespace Tests
{
    /// <summary>
    /// The engine's Manager on the headless canvas, driven the way the view models drive it.
    /// </summary>
    [Collection("ScanCanvas Global")]
    public class ScanCanvasManagerTests
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so each test gets its own Manager
        /// through this initializer.
        /// </summary>
        readonly Manager mManager = HeadlessDependencyInjectionService.CreateManager();

        /// <summary>
        /// One rectangular figure in SC units, wrapped in the collection that FreeForm takes.
        /// </summary>
        static PathSegmentCollections RectFigures(double x, double y, double w, double h)
        {
            return new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(x, y, w, h)) });
        }

        /// <summary>
        /// A rectangle in SC units, added to the selected layer with its centre at its own centre.
        /// </summary>
        IFreeForm AddRect(double x, double y, double w, double h)
        {
            var form = new FreeForm(mManager, true, RectFigures(x, y, w, h));
            // AddFreeForm places the form by its centre. For 1000,1000,2000,1000 that is
            // 2000,1500, which leaves the bounds at 1000,1000 as drawn.
            mManager.AddFreeForm(form, x + w / 2, y + h / 2, Unit.sc, null);
            return form;
        }

        /// <summary>
        /// Copied to an array, so each assertion compares a snapshot rather than a live sequence
        /// that later calls would change.
        /// </summary>
        IScanCanvasObject[] LayerItems => mManager.LayerManager.Selected.Items.Items.ToArray();

        /// <summary>
        /// A left-button event with the same point as canvas and root position, so handlers reading
        /// either one see the same place.
        /// </summary>
        static SCMouseEventArgs At(double x, double y) => new SCMouseEventArgs(ScanCanvas.InputDevices.MouseButton.Left) { CanvasPosition = new DoublePoint(x, y), RootPosition = new DoublePoint(x, y) };

        [Fact]
        public void AddedFormsAndTextAreInTheLayerAndOnTheCanvas()
        {
            var rect = AddRect(1000, 1000, 2000, 1000);
            var text = new FreeForm(mManager, true, RectFigures(0, 0, 1, 1));
            text.TextPath = new TextPath("AB", "Sans", WinFontStyles.Normal, WinFontWeights.Normal, 1000, 0, Unit.sc) { Owner = text };
            // Builds the text from its TextPath in place of the 1-by-1 figure, which gives the
            // 1300 width checked below.
            text.UpdateTextObject(false);
            mManager.AddFreeForm(text, 5000, 5000, Unit.sc, null);

            // Both sides are ordered by id, so the layer's own order does not affect the
            // comparison.
            Assert.Equal(new IScanCanvasObject[] { rect, text }.OrderBy(o => o.Id), LayerItems.OrderBy(o => o.Id));
            Assert.Contains(rect.Figure, mManager.CanvasManager.Items);
            Assert.True(text.IsTextObject);
            // Two box glyphs of 600 advancing 700 each.
            Assert.Equal(1300, text.ObjFrame.Bounds.Width, 3);
        }

        [Fact]
        public void SelectAllClearAndTheLockedObject()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var b = AddRect(2000, 0, 1000, 1000);
            var locked = AddRect(4000, 0, 1000, 1000);
            locked.Locked = true;
            // Locking happens after the adds, and the selection is cleared, so the checks start
            // with nothing selected.
            mManager.SelectionManager.Clear();

            // Select refuses the locked form and returns false. SelectAll skips it too, leaving 2
            // of the 3 forms as a multi-selection.
            Assert.False(mManager.SelectionManager.Select(locked));
            mManager.SelectionManager.SelectAll();
            Assert.Equal(2, mManager.SelectionManager.Count);
            Assert.Equal(SelectionState.MultiSelection, mManager.SelectionManager.SelectionState);
            // ClearSelection empties the selection and also removes the selection frame.
            mManager.ClearSelection();
            Assert.Equal(0, mManager.SelectionManager.Count);
            Assert.Null(mManager.SelectionManager.SelectionFrame);
        }

        [Fact]
        public void ClickSelectsShiftClickTogglesAndAFrameSelectsWhatItEncloses()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var b = AddRect(2000, 0, 1000, 1000);
            mManager.ClearSelection();
            var tool = mManager.ToolManager.GetTool<ToolSelect>();
            var keyboard = HeadlessInputDevices.Instance.HeadlessKeyboard;

            // A plain press on a selects it alone. EndDrag then finishes the drag the press began
            // on the top canvas, before the next press.
            tool.ObjectMouseLeftButtonDown(a, At(500, 500));
            Assert.Equal(new[] { a }, mManager.SelectionManager.Items);
            ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).EndDrag();
            keyboard.Shift = true;
            // With Shift held, pressing b adds it and pressing a again removes a, leaving only b.
            // The finally block releases Shift even if a call throws, because the keyboard is the
            // shared HeadlessInputDevices instance.
            try
            {
                tool.ObjectMouseLeftButtonDown(b, At(2500, 500));
                ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).EndDrag();
                tool.ObjectMouseLeftButtonDown(a, At(500, 500));
            }
            finally
            {
                keyboard.Shift = false;
            }
            Assert.Equal(new[] { b }, mManager.SelectionManager.Items);

            var root = (HeadlessPanel)mManager.CanvasManager.CanvasRoot;
            // A frame drawn on the root from -100,-100 to 1500,1500 encloses a (0 to 1000) but not
            // b (2000 to 3000), so only a stays selected.
            root.RaiseMouseLeftButtonDown(At(-100, -100));
            root.RaiseMouseMove(At(1500, 1500));
            root.RaiseMouseLeftButtonUp(At(1500, 1500));
            Assert.Equal(new[] { a }, mManager.SelectionManager.Items);
        }

        [Fact]
        public void GroupingAndUngroupingTwoForms()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var b = AddRect(2000, 0, 1000, 1000);
            mManager.SelectionManager.Select(a, b);

            // Grouping takes the two selected forms and leaves one group object in the layer in
            // their place.
            var group = mManager.GroupImpl.Grouping("g", false);

            Assert.Equal(new IScanCanvasObject[] { group }, LayerItems);
            Assert.Equal(2, group.Items.Count);
            mManager.GroupImpl.Ungrouping();
            // After ungrouping, the two members are back in the layer on their own.
            Assert.Equal(2, LayerItems.Length);
        }

        [Fact]
        public void GroupMovesRotatesAndStretchesItsMembersAndACloneStaysApart()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var b = AddRect(2000, 0, 1000, 1000);
            mManager.SelectionManager.Select(a, b);
            var group = mManager.GroupImpl.Grouping("g", false);

            // The group spans from a's left at 0 to b's right at 3000. Moving it by 500,200 takes
            // b from 2000,0 to 2500,200.
            group.MoveBy(500, 200);
            Assert.Equal((500d, 200d, 3000d), (group.ObjFrame.Bounds.Left, group.ObjFrame.Bounds.Top, group.ObjFrame.Bounds.Width));
            Assert.Equal((2500d, 200d), (b.ObjFrame.Bounds.Left, b.ObjFrame.Bounds.Top));
            // Stretching by 2 across from the top-left keeps the left edge at 500. Width 3000
            // becomes 6000, and b's left becomes 500 + 2 × 2000 = 4500.
            group.StretchByRate(2, 1, PointPosition.TopLeft);
            Assert.Equal(6000, group.ObjFrame.Bounds.Width, 6);
            Assert.Equal(4500, b.ObjFrame.Bounds.Left, 6);
            // Turning 90 degrees makes the 6000 width the height of the rotated bounds.
            group.Rotate(90);
            Assert.Equal(6000, group.ObjFrame.RotatedBounds.Rect.Height, 6);

            // The clone is moved 10000 away while a stays at 500, so moving the copy does not move
            // the original.
            var copy = a.Clone(mManager, false);
            copy.MoveBy(10000, 0);
            Assert.Equal(500, a.ObjFrame.Bounds.Left, 6);
            mManager.GroupImpl.Ungrouping();
            Assert.Contains(a, LayerItems);
            Assert.Contains(b, LayerItems);
        }

        [Fact]
        public void GroupingNeedsTwoSelectedObjects()
        {
            var a = AddRect(0, 0, 1000, 1000);
            mManager.SelectionManager.SelectAndClear(a);
            // With one object selected, Grouping returns null and makes no group.
            Assert.Null(mManager.GroupImpl.Grouping("g", false));
        }

        [Fact]
        public void BringToFrontAndSendToBack()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var b = AddRect(500, 500, 1000, 1000);
            // Reads the z-index of each object's canvas figure.
            int Z(IScanCanvasObject o) => o.GetFigure().ZIndex;

            mManager.SelectionManager.SelectAndClear(a);
            mManager.ObjectZIndexImpl.BringToFront();
            Assert.True(Z(a) > Z(b));
            mManager.ObjectZIndexImpl.SendToBack();
            Assert.True(Z(a) < Z(b));
        }

        [Fact]
        public void CopyPasteDuplicateAndDelete()
        {
            var a = AddRect(0, 0, 1000, 1000);
            mManager.SelectionManager.SelectAndClear(a);

            mManager.Clipboard.Copy();
            // Paste adds the copied form, making 2. Duplicate adds one more from the current
            // selection, making 3.
            mManager.Clipboard.Paste();
            Assert.Equal(2, LayerItems.Length);
            mManager.Clipboard.Duplicate();
            Assert.Equal(3, LayerItems.Length);
            Assert.True(mManager.SCObjectImpl.Remove());
            Assert.Equal(2, LayerItems.Length);
            // Nothing is selected after the first Remove, so a second Remove returns false and
            // Duplicate adds nothing.
            Assert.False(mManager.SCObjectImpl.Remove());
            mManager.Clipboard.Duplicate();
            Assert.Equal(2, LayerItems.Length);
        }

        [Fact]
        public void DivideAndSubtractTwoOverlappingSquaresButCropNeedsAnImage()
        {
            FreeFormCombinerResult Run(System.Func<FreeFormOverlapImplementer, FreeFormCombinerResult> op)
            {
                mManager.CreateNew("Layer");
                var a = AddRect(0, 0, 2000, 2000);
                // a covers 0 to 2000 and b covers 1000 to 3000 on both axes, so they overlap in
                // the square from 1000 to 2000.
                var b = AddRect(1000, 1000, 2000, 2000);
                mManager.SelectionManager.Clear();
                mManager.SelectionManager.Select(a, b);
                return op(new FreeFormOverlapImplementer(mManager));
            }
            // The union of the bounds of every result form.
            Rect Bounds(FreeFormCombinerResult r) => r.Target.Select(f => f.ObjFrame.Bounds).Aggregate(Rect.Union);

            // Divide gives three pieces: a's own part, the shared square and b's own part.
            Assert.Equal(3, Run(o => o.Divide()).Target.Count());
            // The result's bounds are a's 0,0,2000,2000, because removing the overlapping corner
            // does not shrink the box.
            Assert.Equal(new Rect(0, 0, 2000, 2000).ToString(), Bounds(Run(o => o.Subtract())).ToString());
            // Crop of these two rectangles returns error ErrS22 rather than a result.
            Assert.Equal(FreeFormCombinerError.ErrS22, Run(o => o.Crop()).Error);
        }

        [Fact]
        public void WeldKeepsTheHoleOfAnIslandInsideAHole()
        {
            // Four nested squares, each 1000 inside the last on every side; the second and fourth
            // are built with FromRect's extra true argument.
            var rings = new FreeForm(mManager, true, new PathSegmentCollections(new[]
            {
                PathSegmentCollection.FromRect(new Rect(0, 0, 8000, 8000)),
                PathSegmentCollection.FromRect(new Rect(1000, 1000, 6000, 6000), true),
                PathSegmentCollection.FromRect(new Rect(2000, 2000, 4000, 4000)),
                PathSegmentCollection.FromRect(new Rect(3000, 3000, 2000, 2000), true),
            }));
            // Centre 4000,4000 is the middle of the 8000 square, which keeps it at 0,0.
            mManager.AddFreeForm(rings, 4000, 4000, Unit.sc, null);
            mManager.SelectionManager.SelectAndClear(rings);

            var welded = Assert.Single(new FreeFormOverlapImplementer(mManager).Weld().Target);

            // Welding this one form must keep all four figures, including the innermost.
            Assert.Equal(4, welded.Figure.Figures.Figures.Count);
        }

        [Fact]
        public void WeedingBoxAroundAShape()
        {
            var a = AddRect(1000, 1000, 1000, 1000);
            mManager.SelectionManager.SelectAndClear(a);
            // An external offset of 500 around the 1000 square at 1000,1000 gives a box from 500
            // to 2500, so bounds of 500,500,2000,2000.
            var setting = new WeedBoxSetting { Type = WeedBoxType.EXTERNAL_OFFSET, OffsetSpacing = 500 };

            Assert.True(FreeFormWeedBoxImplementer.CreateWeedBox(mManager, setting, new FreeFormWeedBoxParams { Name = "box" }));

            // CreateWeedBox leaves one group in the layer holding the shape and its box; the box
            // is the member that is not a.
            var group = Assert.Single(LayerItems).AsGroup();
            var box = group.Items.Items.OfType<IFreeForm>().Single(f => f != a);
            Assert.Equal(new Rect(500, 500, 2000, 2000).ToString(), box.ObjFrame.Bounds.ToString());
        }

        [Fact]
        public void TilingCutsAShapeLargerThanTheMatIntoPiecesInside()
        {
            var work = mManager.CanvasManager.WorkArea;
            // The shape starts at the work area's corner, is one and a half times as wide and half
            // as high, so it runs past the right edge.
            var big = AddRect(work.Left, work.Top, work.Width * 1.5, work.Height / 2);
            var tile = new Rect(work.Left, work.Top, work.Width, work.Height);

            // TilingCreator is disposed when the using block ends, so the pieces are read while it
            // is still alive.
            using (new ScanCanvas.Tiling.TilingCreator(mManager, new[] { big }.ToList(), tile, null))
            {
                var pieces = mManager.GetAllObjectsOnLayer<IFreeForm>().ToList();
                Assert.NotEmpty(pieces);
                Assert.All(pieces, p => Assert.True(work.Contains(p.ObjFrame.RotatedBounds.Rect, 1)));
            }
        }

        [Fact]
        public void ArrangePutsEveryShapeOnAMat()
        {
            AddRect(0, 0, 5000, 5000);
            AddRect(10000, 10000, 5000, 5000);
            // Arrange may finish after it returns, so the test waits up to 10000 ms for
            // ExecuteDone; a false Wait means it never finished.
            var done = new ManualResetEventSlim();
            var impl = new ArrangeImplementer();
            impl.ExecuteDone += (s, e) => done.Set();

            impl.Arrange(mManager, new Rect(0, 0, 12000, 6000));

            Assert.True(done.Wait(10000));
            // Results sit in the static Global.ArrangeManager, and the class's xUnit collection
            // keeps its tests from running in parallel with others in that collection.
            var mats = Global.ArrangeManager.Mats;
            // Both 5000 squares fit on 12000 by 6000 mats, so the mats together hold two objects
            // and no failures.
            Assert.Equal(2, mats.Sum(m => m.Objects.Count));
            Assert.All(mats, m => Assert.Empty(m.Faileds));
        }

        [Fact]
        public void ArrangeEndsWhenAShapeIsLargerThanTheMat()
        {
            AddRect(0, 0, 5000, 5000);
            // The 20000-wide shape cannot fit the 12000-wide mat. Arrangement ends with one placed
            // object, and the big form is the single failure on the last mat.
            var big = AddRect(10000, 0, 20000, 5000);
            var done = new ManualResetEventSlim();
            var impl = new ArrangeImplementer();
            impl.ExecuteDone += (s, e) => done.Set();

            impl.Arrange(mManager, new Rect(0, 0, 12000, 6000));

            Assert.True(done.Wait(10000));
            Assert.Equal(1, Global.ArrangeManager.Mats.Sum(m => m.Objects.Count));
            Assert.Equal(big, Global.ArrangeManager.Mats.Last().Faileds.Single().Infos.Single().FreeForm);
        }

        [Fact]
        public void ArrangedShapesDoNotOverlapOnAMatJustWideEnough()
        {
            AddRect(0, 0, 5050, 5050);
            AddRect(10000, 10000, 5050, 5050);
            var done = new ManualResetEventSlim();
            var impl = new ArrangeImplementer();
            impl.ExecuteDone += (s, e) => done.Set();

            // Two 5050 squares on a 5100-wide mat have only 50 of width to spare, so they can only
            // be placed one above the other in the 12000 height.
            impl.Arrange(mManager, new Rect(0, 0, 5100, 12000));

            Assert.True(done.Wait(10000));
            // Each placed form becomes a rectangle from its arranged position and the size of its
            // bounds.
            var placed = Global.ArrangeManager.Mats.SelectMany(m => m.Objects).SelectMany(o => o.FreeForms)
                .Select(i => new Rect(i.Position.X, i.Position.Y, i.Bounds.Width, i.Bounds.Height)).ToArray();
            Assert.Equal(2, placed.Length);
            Assert.False(placed[0].IntersectsWith(placed[1]));
        }

        [Fact]
        public void FittingTextToAPathGroupsThem()
        {
            var path = AddRect(0, 0, 5000, 2000);
            var text = new FreeForm(mManager, true, RectFigures(0, 0, 1, 1));
            text.TextPath = new TextPath("TEXT", "Sans", WinFontStyles.Normal, WinFontWeights.Normal, 500, 0, Unit.sc) { Owner = text };
            text.UpdateTextObject(false);
            mManager.AddFreeForm(text, 6000, 1000, Unit.sc, null);

            // Fitting the text to the path leaves one PathFittingGroup in the layer in place of
            // both. With the arguments swapped, the first one is not a text form and null comes
            // back.
            var group = mManager.TextObjectImpl.CreatePathFitting(text, path);

            Assert.IsType<PathFittingGroup>(Assert.Single(LayerItems));
            Assert.Same(text, group.TextFreeForm);
            Assert.Null(mManager.TextObjectImpl.CreatePathFitting(path, text));
        }

        [Fact]
        public void ElementEditorMovesAPointAndAddsOneOnTheOutline()
        {
            var a = AddRect(0, 0, 1000, 1000);
            mManager.ClearSelection();
            mManager.ElementManager.Select(a, true);
            var frame = (HeadlessElementFrame)mManager.ElementManager.ElementFrame;
            // The corner is found by matching each frame point's coordinate to 1000,1000.
            var corner = frame.Points.Single(p => p.Coordinate.X == 1000 && p.Coordinate.Y == 1000);

            ((HeadlessElementPoint)corner).Press(At(1000, 1000));
            ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).DragTo(1500, 1200);
            ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).EndDrag();

            // Dragging that corner to 1500,1200 while the other corners stay gives bounds of
            // 0,0,1500,1200.
            Assert.Equal(new Rect(0, 0, 1500, 1200).ToString(), a.ObjFrame.Bounds.ToString());
            // Pressing the outline at 0,500 on the left edge inserts a point and rebuilds the
            // frame, so the new count is read from the new ElementFrame.
            int before = frame.Points.Count;
            ((HeadlessElementLines)frame.Line).Press(At(0, 500));
            var rebuilt = (HeadlessElementFrame)mManager.ElementManager.ElementFrame;
            Assert.Equal(before + 1, rebuilt.Points.Count);
            Assert.Equal(SelectionState.ElementSelection, mManager.SelectionManager.SelectionState);
        }

        [Fact]
        public void RotationHandleTurnsTheSelection()
        {
            var a = AddRect(0, 0, 1000, 1000);
            mManager.SelectionManager.SelectAndClear(a);

            // The drag starts at 1000,500, the middle of a's right edge, and ends at 500,1000, the
            // middle of its bottom edge; about the centre 500,500 that is a turn of 90 degrees.
            mManager.DragDropManager.BeginDragRotationPoint(1000, 500, a);
            ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).DragTo(500, 1000);
            ((HeadlessTopCanvas)mManager.CanvasManager.CanvasTop).EndDrag();

            Assert.Equal(90, a.Angle, 6);
        }

        [Fact]
        public void CutAreaAndAlignMarkChecks()
        {
            var work = mManager.CanvasManager.WorkArea;
            var inside = AddRect(work.Left + 5000, work.Top + 5000, 1000, 1000);
            // This form starts 500 before the work area's right edge and is 1000 wide, so it
            // reaches 500 past it.
            var outside = AddRect(work.Right - 500, work.Top + 5000, 1000, 1000);
            var corner = AddRect(work.Left, work.Top, 500, 500);

            Assert.True(mManager.CheckCutArea(inside));
            Assert.False(mManager.CheckCutArea(outside));
            // The corner form passes while align marks are hidden and fails once they are shown,
            // while the inside form still passes.
            Assert.True(mManager.CheckAlignMark(corner));
            mManager.CanvasManager.AlignMarkVisible = true;
            Assert.False(mManager.CheckAlignMark(corner));
            Assert.True(mManager.CheckAlignMark(inside));
        }

        [Fact]
        public void ZoomStaysWithinItsLimitsAndToolsSwitch()
        {
            var changes = 0;
            // Counts Tool_Changed messages. Choosing ToolZoom twice sends only one, so switching
            // to the tool already in use sends nothing.
            mManager.MessageCenter.AddReceiver(m => changes++, (int)SCMessageType.Tool_Changed);

            // A scale of 100000 percent is clamped to MaxScalePercent.
            mManager.CanvasManager.ScalePercent = 100000;
            Assert.Equal(mManager.CanvasManager.MaxScalePercent, mManager.CanvasManager.ScalePercent, 6);
            mManager.ToolManager.ChangeTool<ToolZoom>();
            mManager.ToolManager.ChangeTool<ToolZoom>();
            Assert.False(mManager.ToolManager.ToolIsSelect);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void MessagesAreIgnoredUntilEveryIgnoreIsRemovedAndBundlesAreUnpacked()
        {
            var a = AddRect(0, 0, 1000, 1000);
            var got = 0;
            mManager.MessageCenter.AddReceiver(m => got++, (int)SCMessageType.SCObject_ChangeProperty);

            // Ignores are counted: after two AddIgnore calls, one RemoveIgnore still leaves the
            // type ignored, so neither send reaches the receiver.
            mManager.MessageCenter.AddIgnore((int)SCMessageType.SCObject_ChangeProperty);
            mManager.MessageCenter.AddIgnore((int)SCMessageType.SCObject_ChangeProperty);
            mManager.MessageCenter.Send(new SCObjectMessage_ChangeProperty(a, ChangePropOperation.Move));
            mManager.MessageCenter.RemoveIgnore((int)SCMessageType.SCObject_ChangeProperty);
            mManager.MessageCenter.Send(new SCObjectMessage_ChangeProperty(a, ChangePropOperation.Move));
            Assert.Equal(0, got);
            mManager.MessageCenter.RemoveIgnore((int)SCMessageType.SCObject_ChangeProperty);
            // The group message carries a list of objects, and the receiver for the single-object
            // type still gets one call for its one object.
            mManager.MessageCenter.Send(new SCObjectsInSameGroupMessage_ChangeProperty(new[] { a }, ChangePropOperation.Move));
            Assert.Equal(1, got);
        }

        [Fact]
        public void EraserPressedInsideARotatedShapeClearsItsFill()
        {
            var bar = AddRect(0, 0, 4000, 500);
            // A 4000 by 500 bar turned 90 degrees about its centre 2000,250 stands from x 1750 to
            // 2250 and y -1750 to 2250, so 2000,1500 is inside it now but below where it lay
            // before.
            bar.Rotate(90);
            bar.FillColor = 0xFFFF0000;
            // The eraser is registered with the tool manager before it can be chosen.
            mManager.ToolManager.RegistTool(new ToolEraser(mManager.ToolManager));
            mManager.ToolManager.ChangeTool<ToolEraser>();
            var root = (HeadlessPanel)mManager.CanvasManager.CanvasRoot;

            // Inside the upright bar, outside where it lay before the turn; the eraser cuts no outline.
            root.RaiseMouseLeftButtonDown(At(2000, 1500));
            root.RaiseMouseLeftButtonUp(At(2000, 1500));

            Assert.Equal(0, bar.FillColor);
        }

        [Fact]
        public void PathToolClosesOnTheFirstPointAndFreeHandDrawsAnOpenLine()
        {
            var root = (HeadlessPanel)mManager.CanvasManager.CanvasRoot;
            void Click(double x, double y)
            {
                root.RaiseMouseLeftButtonDown(At(x, y));
                root.RaiseMouseLeftButtonUp(At(x, y));
            }
            mManager.ToolManager.ChangeTool<ToolInputPath>();
            Click(0, 0);
            Click(2000, 0);
            Click(2000, 1000);
            // Clicking the first point again closes the figure, which holds three points, not
            // four.
            Click(0, 0);

            var triangle = Assert.Single(LayerItems) as IFreeForm;
            Assert.True(triangle.Figure.Figures.Figures[0].Closed);
            Assert.Equal(3, triangle.Figure.Figures.Figures[0].Count);

            // A free-hand press, two moves and a release at 8000,6000 make an open line. Its
            // bounds span 5000 to 8000 and 5000 to 6000, so the release point is part of it.
            mManager.ToolManager.ChangeTool<ToolInputFreeHand>();
            root.RaiseMouseLeftButtonDown(At(5000, 5000));
            root.RaiseMouseMove(At(6000, 5500));
            root.RaiseMouseMove(At(7000, 5000));
            root.RaiseMouseLeftButtonUp(At(8000, 6000));

            var line = LayerItems.OfType<IFreeForm>().Single(f => f != triangle);
            Assert.False(line.Figure.Figures.Figures[0].Closed);
            Assert.Equal(new Rect(5000, 5000, 3000, 1000).ToString(), line.ObjFrame.Bounds.ToString());
        }
    }
}
