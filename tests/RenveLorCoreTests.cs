/*
 * Drives the app's view models end to end on a headless canvas. Each test loads a canvas or a
 * whole main window through CoreServices, adds rectangles or imports files, runs commands, dialogs
 * and synthetic mouse or key events, then checks the top-level objects of the selected layer. The
 * dialog, message, USB, support and colour-picker services are doubles: their Answers dictionaries
 * script replies by call name, and their Calls lists record what was asked for. Several tests
 * clear the Answers they set before returning, because the shared collection runs these tests one
 * after another on common global state.
 */
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Models;
using RenveLor.Core.ViewModels;
using ScanCanvas;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using Tests.Doubles;
using Tests.Headless;
using Xunit;

namespace Tests
{
    /// <summary>
    /// RenveLor.Core's view models and models on the headless canvas, the bindable commands and the
    /// mapping of engine export codes to the app's error codes.
    /// </summary>
    [Collection("ScanCanvas Global")]
    public class RenveLorCoreTests : IDisposable
    {
        /// <summary>
        /// Leaves the shared file state unedited, so a later close (sign-out, exit) does not ask to
        /// save the test canvases.
        /// </summary>
        public void Dispose() => FileStateManager.Instance.SetFileState(true, null);

        /// <summary>
        /// The width is 100 mm and the viewBox is 100 units, so one user unit is 1 mm and the path
        /// is a 50 by 50 mm square. Importing it gives exactly one shape.
        /// </summary>
        const string Square = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"100mm\" viewBox=\"0 0 100 100\"><path d=\"M10 10 H60 V60 H10 Z\"/></svg>";

        /// <summary>
        /// The name is a GUID in "N" format (32 hex digits, no hyphens) plus the extension, so
        /// names never clash between tests. The file is written only when text is given. With null
        /// no file exists, which is how RefusedProjectLeavesTheOpenDesignAndOpenStillWorks gets a
        /// missing path.
        /// </summary>
        static string TempFile(string ext, string text = null)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Returns the top-level objects of the selected layer, copied into an array. A group
        /// counts as one item, and later changes to the canvas do not alter an array already taken.
        /// </summary>
        static IScanCanvasObject[] Items(Manager manager) => manager.LayerManager.Selected.Items.Items.ToArray();

        /// <summary>
        /// Builds a single rectangular path at x, y with size w by h in canvas units and adds it
        /// centred on its own middle. For example, (1000, 1000, 1000, 1000) is placed at (1500,
        /// 1500).
        /// </summary>
        static IFreeForm AddRect(Manager manager, double x, double y, double w, double h)
        {
            var form = new FreeForm(manager, true, new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(x, y, w, h)) }));
            manager.CanvasManager.AddFreeForm(form, x + w / 2, y + h / 2, null, true);
            return form;
        }

        /// <summary>
        /// These are the bounds every size and position assertion reads.
        /// </summary>
        static Rect Bounds(IScanCanvasObject o) => o.ObjFrame.Bounds;

        /// <summary>
        /// Canvas and root positions are set to the same point, so handlers that read either
        /// coordinate see one location.
        /// </summary>
        static SCMouseEventArgs At(DoublePoint p) => new SCMouseEventArgs(ScanCanvas.InputDevices.MouseButton.Left) { CanvasPosition = p, RootPosition = p };

        /// <summary>A click on the shape, or on a shape of the group, as the canvas passes it on.</summary>
        static void Click(CanvasViewModel vm, IScanCanvasObject o)
        {
            // For a group, the press goes to its first free form, which selects the whole group.
            // The press lands at the centre of the shape's bounds, and EndDrag on the top canvas
            // then finishes it, as releasing the mouse would.
            var form = o as IFreeForm ?? o.AsGroup().Items.Items.OfType<IFreeForm>().First();
            ((HeadlessFigure)form.Figure).RaiseMouseLeftButtonDown(At(Bounds(form).CenterPoint));
            ((HeadlessTopCanvas)vm.CanvasManager.CanvasManager.CanvasTop).EndDrag();
        }

        /// <summary>A selection box dragged over the empty canvas.</summary>
        static void DragBox(CanvasViewModel vm, double left, double top, double right, double bottom)
        {
            // One press, one move and one release on the root panel make a rubber-band selection
            // from (left, top) to (right, bottom). Only shapes inside that box are selected.
            var root = (HeadlessPanel)vm.CanvasManager.CanvasManager.CanvasRoot;
            root.RaiseMouseLeftButtonDown(At(new DoublePoint(left, top)));
            root.RaiseMouseMove(At(new DoublePoint(right, bottom)));
            root.RaiseMouseLeftButtonUp(At(new DoublePoint(right, bottom)));
        }

        [Fact]
        public void ClickDragBoxAndSelectAllOnTheCanvasReachThePanels()
        {
            var vm = CoreServices.LoadedCanvas();
            var a = AddRect(vm.CanvasManager, 1000, 1000, 1000, 1000);
            var b = AddRect(vm.CanvasManager, 3000, 1000, 1000, 1000);
            var edit = new EditViewModel(vm);

            // The box runs from 500 to 2500, so it holds a (1000 to 2000) but not b, which starts
            // at 3000.
            DragBox(vm, 500, 500, 2500, 2500);
            Assert.Same(a, Assert.Single(vm.LayerTreeCollection.SelectedItems).ScanCanvasObject);
            Click(vm, b);
            Assert.Same(b, Assert.Single(vm.LayerTreeCollection.SelectedItems).ScanCanvasObject);
            // With a single object selected there is nothing to group.
            Assert.False(vm.LayerTreeViewModel.GroupCommand.Executable);
            vm.LayerTreeViewModel.SelectAllCommand.Execute(null);
            // Select all puts both shapes in the selection, which enables grouping and the weld
            // pathfinder.
            Assert.True(vm.LayerTreeViewModel.GroupCommand.Executable);
            Assert.True(edit.PathfinderCommand.CanExecute(PathfinderKind.Weld));
        }

        [Fact]
        public void EditPanelMovesResizesRotatesFlipsAlignsAndDistributes()
        {
            var vm = CoreServices.LoadedCanvas();
            var manager = vm.CanvasManager;
            // The tops are 1000, 1500 and 2000, so a is the highest. The gaps between the shapes
            // start at 1000 and 4000.
            var a = AddRect(manager, 1000, 1000, 1000, 1000);
            var b = AddRect(manager, 3000, 1500, 1000, 1000);
            var c = AddRect(manager, 8000, 2000, 1000, 1000);
            var edit = new EditViewModel(vm);

            vm.LayerTreeViewModel.SelectAllCommand.Execute(null);
            // The top is read from a before aligning. Aligning to the top leaves a where it is and
            // raises b and c to it, to 3 decimal places.
            var top = Bounds(a).Top;
            edit.AlignCommand.Execute(AlignmentPosition.Top);
            Assert.All(new[] { a, b, c }, o => Assert.Equal(top, Bounds(o).Top, 3));
            edit.DistributeCommand.Execute(AlignmentPosition.Horizontal);
            // After distributing horizontally, the two gaps must be equal even though they started
            // at 1000 and 4000.
            Assert.Equal(Bounds(b).Left - Bounds(a).Right, Bounds(c).Left - Bounds(b).Right, 3);

            Click(vm, a);
            // Clicking a leaves it alone in the selection, so the edit panel values refer to it
            // only. Doubling StretchX takes its width from 1000 to 2000.
            edit.MoveX = edit.MoveX + 10;
            edit.StretchX = edit.StretchX * 2;
            Assert.Equal(2000, Bounds(a).Width, 1);
            edit.RotateAngle = 90;
            // The angle is read with any group rotation included.
            Assert.Equal(90, a.GetAngleWithGroup(), 3);
            edit.FlipCommand.Execute(FlipDirection.Horizontal);
            // A horizontal flip mirrors 90 degrees to -90 or 270. Adding 360 and taking the
            // remainder maps both to 270, for example -90 + 360 = 270 and 270 + 360 = 630, whose
            // remainder is 270.
            Assert.Equal(270, (a.GetAngleWithGroup() + 360) % 360, 3);
        }

        /// <summary>
        /// Two 2000-unit squares that overlap on a 1000 by 1000 corner: a spans 1000 to 3000 and b
        /// spans 2000 to 4000. Both are selected on return.
        /// </summary>
        static (CanvasViewModel, IFreeForm, IFreeForm) TwoSelected()
        {
            var vm = CoreServices.LoadedCanvas();
            var a = AddRect(vm.CanvasManager, 1000, 1000, 2000, 2000);
            var b = AddRect(vm.CanvasManager, 2000, 2000, 2000, 2000);
            vm.LayerTreeViewModel.SelectAllCommand.Execute(null);
            return (vm, a, b);
        }

        /// <summary>
        /// Presses the first of the dialog's common buttons, which these tests use as OK. Cancel is
        /// the second button, as the DXF test shows.
        /// </summary>
        static void Press(List<RenveLor.Core.DisplayObjects.BaseDialogButton> buttons) => buttons[0].BaseDialogButtonPressedAction();

        [Fact]
        public void WeldJoinsTheTwoSelectedShapesIntoOne()
        {
            var (vm, _, _) = TwoSelected();

            new EditViewModel(vm).PathfinderCommand.Execute(PathfinderKind.Weld);

            // Weld leaves one object covering both squares. Its width is the union span from 1000
            // to 4000, which is 3000.
            var welded = Assert.Single(Items(vm.CanvasManager));
            Assert.Equal(3000, Bounds(welded).Width, 1);
        }

        [Fact]
        public void OffsetDialogOkAddsTheOffsetLineAndCloses()
        {
            var (vm, a, _) = TwoSelected();
            // Only a stays selected. The offset is 5 outward, with the first corner type and the
            // first original-line option.
            Click(vm, a);
            var dialog = new OffsetDialogViewModel(vm, CDI.Resolve<RenveLor.Core.Services.IBaseDialogService>()) { Spacing = 5 };
            dialog.SelectedOffsetDirection = dialog.OffsetDirectionCollection.First(d => d.ModelValue == OffsetDirection.Outward);
            dialog.SelectedCornerType = dialog.CornerTypeCollection[0];
            dialog.SelectedOriginalLine = dialog.OriginalLineCollection[0];

            Press(dialog.CommonButtonList);

            // More than the two squares means the offset line was added. The recorded Dismiss
            // shows that the dialog closed itself after OK.
            Assert.True(Items(vm.CanvasManager).Length > 2);
            Assert.Contains("Dismiss", CoreServices.Dialogs.Calls);
        }

        [Fact]
        public void LayerTreeGroupsLocksHidesReordersAndCutsAndPastes()
        {
            var (vm, _, _) = TwoSelected();
            var tree = vm.LayerTreeViewModel;

            // Sending to the back and then grouping must leave one top-level object, and that
            // object must be a group.
            tree.ArrangeSendToBackCommand.Execute(null);
            tree.GroupCommand.Execute(null);
            var group = Assert.Single(Items(vm.CanvasManager));
            Assert.IsAssignableFrom<IGroup>(group);

            // Cut empties the layer and paste brings back one object. The paste is read again
            // because the pasted group is a new object.
            tree.CutCommand.Execute(null);
            Assert.Empty(Items(vm.CanvasManager));
            tree.PasteCommand.Execute(null);
            group = Assert.Single(Items(vm.CanvasManager));

            // The group is clicked again before each layer command, so the command acts on the
            // selection.
            Click(vm, group);
            tree.LockSelectedLayerCommand.Execute(null);
            Assert.True(group.Locked);
            tree.UnlockAllLayerCommand.Execute(null);
            Assert.False(group.Locked);
            Click(vm, group);
            tree.HideSelectedLayerCommand.Execute(null);
            Assert.False(group.Visible);
        }

        [Fact]
        public void GroupAndAttachMakeRowsOfTheirKindThatHoldTheMembersAndAFifthLevelIsRefused()
        {
            var vm = CoreServices.LoadedCanvas();
            var tree = vm.LayerTreeViewModel;
            // Five 1000-unit squares in a row, at x = 1000, 3000, 5000, 7000 and 9000, all at y =
            // 1000.
            for (int i = 0; i < 5; i++) AddRect(vm.CanvasManager, 1000 + 2000 * i, 1000, 1000, 1000);
            ErrorCode? error = null;
            // The ShowError answer keeps the error code it is given, so the refusal at the end can
            // be checked.
            CoreServices.Messages.Answers["ShowError"] = a => error = (ErrorCode)a[0];
            var attachTold = false;
            // Records whether the attach command reported a change in whether it can run, which a
            // bound button would need.
            tree.AttachCommand.CanExecuteChanged += (s, e) => attachTold = true;

            // A right edge of 4500 holds the first two squares (1000 to 2000 and 3000 to 4000).
            DragBox(vm, 500, 500, 4500, 2500);
            Assert.True(attachTold && tree.AttachCommand.CanExecute());
            tree.AttachCommand.Execute(null);
            Assert.Equal(LayerTypes.Attach, Assert.Single(vm.LayerTreeCollection.SelectedItems).LayerType);
            tree.UnattachCommand.Execute(null);
            // Unattach returns the row count to the five separate squares.
            Assert.Equal(5, vm.LayerTreeCollection.Count);
            // The box's right edge is 2500 + 2000 * i, which gives 4500, 6500 and 8500. Each box
            // takes the previous group plus one more square, so every pass nests the last group
            // one level deeper.
            for (int i = 1; i < 4; i++)
            {
                DragBox(vm, 500, 500, 2500 + 2000 * i, 2500);
                tree.GroupCommand.Execute(null);
                Assert.Equal(LayerTypes.Group, Assert.Single(vm.LayerTreeCollection.SelectedItems).LayerType);
                Assert.True(tree.UngroupCommand.Executable);
            }
            // Three nested groups push the deepest row to hierarchy 4.
            Assert.Equal(4, vm.LayerTreeCollection.GetAllItemList().Max(row => row.Hierarchy));
            // A right edge of 10500 holds everything. Grouping it again would add a fifth level,
            // which is refused and reported as E90003 through ShowError.
            DragBox(vm, 500, 500, 10500, 2500);
            tree.GroupCommand.Execute(null);

            Assert.Equal(ErrorCode.E90003, error);
            CoreServices.Messages.Answers.Clear();
        }

        [Fact]
        public void ZoomCommandsStayInTheCanvasLimitsAndTheUnitSettingConverts()
        {
            var main = CoreServices.LoadedMain();
            var toolbar = main.ToolBarViewModelInstance;
            var cm = main.CanvasViewModelInstance.CanvasManager.CanvasManager;
            var root = (HeadlessPanel)cm.CanvasRoot;
            // The right-button event reuses the left event's positions, so both zoom clicks hit
            // the same point, (5000, 5000).
            var left = At(new DoublePoint(5000, 5000));
            var right = new SCMouseEventArgs(ScanCanvas.InputDevices.MouseButton.Right) { CanvasPosition = left.CanvasPosition, RootPosition = left.RootPosition };

            // The zoom tool is active, so a plain click on the root zooms in toward ZoomValue. 900
            // percent ends at 1000, and ZoomIn can no longer run at that level.
            toolbar.ZoomCommand.Execute(null);
            toolbar.ZoomValue = 900;
            root.RaiseMouseLeftButtonDown(left);
            root.RaiseMouseLeftButtonUp(left);
            Assert.Equal(1000, cm.ScalePercent, 6);
            Assert.False(toolbar.ZoomInCommand.CanExecute());
            toolbar.ZoomValue = 15;
            // A right click zooms out toward 15 percent, and the test expects it held at 10.
            // ZoomIn from 10 then steps to 20.
            root.RaiseMouseRightButtonDown(right);
            root.RaiseMouseRightButtonUp(right);
            Assert.Equal(10, cm.ScalePercent, 6);
            toolbar.ZoomInCommand.Execute(null);
            Assert.Equal(20, cm.ScalePercent, 6);

            // After switching to inches, one inch converts to 2540 canvas units, since one canvas
            // unit is a hundredth of a millimetre and 25.4 mm times 100 gives 2540.
            main.ControlViewModelInstance.EditAreaViewModelInstance.ChangeUnitCommand.Execute(ScanCanvas.Geometry.UnitConverter.Unit.inch);
            Assert.Equal(2540, UnitManager.Instance.ConvertUnitToSC(1.0), 6);
            // Millimetres are restored because the other tests read sizes in mm.
            main.ControlViewModelInstance.EditAreaViewModelInstance.ChangeUnitCommand.Execute(ScanCanvas.Geometry.UnitConverter.Unit.mm);
        }

        [Fact]
        public void FitToSelectionAndToAllContentFitTheShapeToTheView()
        {
            var main = CoreServices.LoadedMain();
            var toolbar = main.ToolBarViewModelInstance;
            var canvas = main.CanvasViewModelInstance.CanvasManager.CanvasManager;
            // 40 mm is 4000 canvas units, so a screen height of 800 implies a scale of 800 / 4000
            // = 0.2.
            var square = AddRect(main.CanvasViewModelInstance.CanvasManager, 1000, 1000, ScanCanvas.Geometry.UnitConverter.MMToSC(40), ScanCanvas.Geometry.UnitConverter.MMToSC(40));

            toolbar.FitToSelectionCommand.Execute(null);
            Assert.Equal(800, Bounds(square).Height * canvas.Scale, 3);
            // Fit to screen changes the scale first, so fit to all content has to bring it back to
            // the same 800.
            toolbar.FitToScreenCommand.Execute(null);
            toolbar.FitToAllContentCommand.Execute(null);
            Assert.Equal(800, Bounds(square).Height * canvas.Scale, 3);
        }

        /// <summary>
        /// The DXF setting dialog is answered with millimetres at numer/denom and OK.
        /// </summary>
        static void AnswerDxfSettingInMm(double numer, double denom)
        {
            // When the import opens the DXF setting dialog, the answer picks millimetres, sets the
            // ratio and presses OK. Returning null stands for the window's result.
            CoreServices.Dialogs.Answers["ShowWindow"] = a =>
            {
                var dialog = (DxfSettingDialogViewModel)a[0];
                dialog.SelectedUnit = dialog.UnitDisplayCollection.First(u => u.ModelValue == ScanCanvas.Geometry.UnitConverter.Unit.mm);
                (dialog.Numer, dialog.Denom) = (numer, denom);
                Press(dialog.CommonButtonList);
                return null;
            };
        }

        [Fact]
        public void ImportedDxfTakesTheScaleOfItsSettingDialogAndCancelImportsNothing()
        {
            var vm = CoreServices.LoadedCanvas();
            // A single LINE from (0, 0) to (100, 0) in the ENTITIES section of a minimal DXF.
            var dxf = "0\nSECTION\n2\nENTITIES\n0\nLINE\n8\n0\n10\n0\n20\n0\n11\n100\n21\n0\n0\nENDSEC\n0\nEOF\n";
            AnswerDxfSettingInMm(1, 2);

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".dxf", dxf)));
            var line = Assert.Single(Items(vm.CanvasManager));
            Assert.Equal(50, UnitManager.Instance.ConvertUnitFromSC(Bounds(line).Width), 1);

            // The second import presses the dialog's second button, which cancels it, so the layer
            // still holds only the first line.
            CoreServices.Dialogs.Answers["ShowWindow"] = a => { ((DxfSettingDialogViewModel)a[0]).CommonButtonList[1].BaseDialogButtonPressedAction(); return null; };
            ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".dxf", dxf));
            Assert.Single(Items(vm.CanvasManager));
            CoreServices.Dialogs.Answers.Clear();
        }

        /// <summary>
        /// Entities whose shapes, all together, span width by height drawing units, imported at 1 mm
        /// a unit.
        /// </summary>
        [Theory]
        // A closed multiline, offset 10 outward all round.
        [InlineData("0\nMLINE\n2\nS\n71\n2\n11\n0\n21\n0\n11\n100\n21\n0\n11\n100\n21\n50\n11\n0\n21\n50\n0\nENDSEC\n0\nSECTION\n2\nOBJECTS\n0\nMLINESTYLE\n2\nS\n49\n10\n", 120, 70)]
        // Two multilines of one style.
        [InlineData("0\nMLINE\n2\nS\n11\n0\n21\n0\n11\n100\n21\n0\n0\nMLINE\n2\nS\n11\n0\n21\n50\n11\n100\n21\n50\n0\nENDSEC\n0\nSECTION\n2\nOBJECTS\n0\nMLINESTYLE\n2\nS\n49\n0\n", 100, 50)]
        // A fit-curve arc turning counter-clockwise through its middle vertex.
        [InlineData("0\nPOLYLINE\n70\n2\n0\nVERTEX\n10\n100\n20\n0\n0\nVERTEX\n10\n60\n20\n80\n70\n1\n0\nVERTEX\n10\n0\n20\n100\n0\nSEQEND\n", 100, 100)]
        // Two spline-fit polylines, each through its own three vertices.
        [InlineData("0\nPOLYLINE\n70\n4\n0\nVERTEX\n10\n0\n20\n0\n0\nVERTEX\n10\n10\n20\n10\n0\nVERTEX\n10\n20\n20\n0\n0\nSEQEND\n0\nPOLYLINE\n70\n4\n0\nVERTEX\n10\n100\n20\n0\n0\nVERTEX\n10\n110\n20\n10\n0\nVERTEX\n10\n120\n20\n0\n0\nSEQEND\n", 120, 10)]
        // A bulge of more than half a circle, notched into a rectangle.
        [InlineData("0\nLWPOLYLINE\n70\n1\n10\n0\n20\n0\n10\n40\n20\n0\n42\n-2\n10\n60\n20\n0\n10\n100\n20\n0\n10\n100\n20\n100\n10\n0\n20\n100\n", 100, 100)]
        // A spline through three fit points leaving the first along +X, and one ending along -X.
        [InlineData("0\nSPLINE\n11\n0\n21\n0\n11\n50\n21\n50\n11\n100\n21\n0\n12\n1\n22\n0\n", 100, 50)]
        [InlineData("0\nSPLINE\n11\n100\n21\n0\n11\n50\n21\n50\n11\n0\n21\n0\n13\n-1\n23\n0\n", 100, 50)]
        // A spline through two fit points with a start tangent.
        [InlineData("0\nSPLINE\n11\n0\n21\n0\n11\n100\n21\n50\n12\n1\n22\n0\n", 100, 50)]
        public void ImportedDxfEntitiesSpanTheirDrawnOutline(string entities, double width, double height)
        {
            var vm = CoreServices.LoadedCanvas();
            // A 1 to 1 ratio in millimetres makes one drawing unit 1 mm, so the expected spans
            // read directly in mm.
            AnswerDxfSettingInMm(1, 1);

            // Each case's entities are wrapped in a complete ENTITIES section and end of file.
            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".dxf", "0\nSECTION\n2\nENTITIES\n" + entities + "0\nENDSEC\n0\nEOF\n")));
            // Unions all the imported bounds. Aggregate without a seed throws on an empty
            // sequence, so an import that adds nothing also fails here.
            var bounds = Items(vm.CanvasManager).Select(Bounds).Aggregate(Rect.Union);
            Assert.Equal(width, UnitManager.Instance.ConvertUnitFromSC(bounds.Width), 1);
            Assert.Equal(height, UnitManager.Instance.ConvertUnitFromSC(bounds.Height), 1);
            CoreServices.Dialogs.Answers.Clear();
        }

        /// <summary>
        /// An SVG with no shapes and a truncated SVG both give E11006. A DXF with an empty ENTITIES
        /// section and text that is not DXF both give E11010.
        /// </summary>
        [Theory]
        [InlineData(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\"></svg>", ErrorCode.E11006)]
        [InlineData(".svg", "<svg xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M10 10 H60", ErrorCode.E11006)]
        [InlineData(".dxf", "0\nSECTION\n2\nENTITIES\n0\nENDSEC\n0\nEOF\n", ErrorCode.E11010)]
        [InlineData(".dxf", "a shopping list", ErrorCode.E11010)]
        public void ImportWithNothingToAddSaysWhy(string extension, string text, ErrorCode error)
        {
            var vm = CoreServices.LoadedCanvas();
            var shown = new List<object>();
            // Collects every error code shown, so the test can check that exactly one message,
            // with the expected code, appeared.
            CoreServices.Messages.Answers["ShowError"] = a => { shown.Add(a[0]); return null; };

            Assert.False(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(extension, text)));

            Assert.Empty(Items(vm.CanvasManager));
            Assert.Equal(new object[] { error }, shown);
            CoreServices.Messages.Answers.Clear();
        }

        [Fact]
        public void ImportedSvgEllipseKeepsItsRadiiAndCentre()
        {
            var vm = CoreServices.LoadedCanvas();
            // The width is 200 mm and the viewBox is 200 units, so one user unit is 1 mm. The 1 by
            // 1 rect fixes the import's top-left at 0, 0.
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200mm\" height=\"100mm\" viewBox=\"0 0 200 100\"><rect width=\"1\" height=\"1\"/><ellipse cx=\"140\" cy=\"30\" rx=\"15\" ry=\"5\"/></svg>";

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", svg)));

            // The import puts the top-left of what it brings (here the 1 mm square at 0,0) on the work area's.
            var ellipse = Items(vm.CanvasManager).Select(Bounds).MaxBy(b => b.Width);
            var area = vm.CanvasManager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin;
            // The radii are 15 and 5 mm, so the ellipse's bounds are 30 by 10 mm, which is 3000 by
            // 1000 canvas units. The centre (140, 30) mm becomes (14000, 3000) from the work
            // area's corner.
            Assert.Equal((3000, 1000), (Math.Round(ellipse.Width), Math.Round(ellipse.Height)));
            Assert.Equal((14000, 3000), (Math.Round(ellipse.CenterX - area.X), Math.Round(ellipse.CenterY - area.Y)));
        }

        [Fact]
        public void ImportedSvgLineWithoutX1AndY1StartsAtTheOrigin()
        {
            var vm = CoreServices.LoadedCanvas();
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"100mm\" viewBox=\"0 0 100 100\"><line x2=\"50\" y2=\"20\" stroke=\"black\"/></svg>";

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", svg)));

            // x1 and y1 are 0 by default, so the line runs from the origin to (50, 20) mm.
            var line = Bounds(Assert.Single(Items(vm.CanvasManager)));
            Assert.Equal((5000, 2000), (Math.Round(line.Width), Math.Round(line.Height)));
        }

        [Fact]
        public void ImportedSvgWithDashArrayNoneCutsASolidLine()
        {
            var vm = CoreServices.LoadedCanvas();
            // A dash array of none must give a solid line type, not a dashed one.
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"100mm\" viewBox=\"0 0 100 100\"><path d=\"M10 10 H60 V60 H10 Z\" stroke=\"black\" stroke-dasharray=\"none\"/></svg>";

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", svg)));

            Assert.Equal(LineProperty.LineType.Line, Assert.Single(Items(vm.CanvasManager)).AsFreeForm().LineProp.Line);
        }

        [Fact]
        public void ImportedArcWithOneZeroRadiusIsAStraightEdge()
        {
            var vm = CoreServices.LoadedCanvas();
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"100mm\" viewBox=\"0 0 100 100\"><path d=\"M10 10 H60 A0 20 0 0 1 60 40 Z\"/></svg>";

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", svg)));

            // The arc becomes the straight edge down to (60, 40), and the close goes on from there:
            // a 50 by 30 mm triangle whose every edge starts where the one before it ends.
            var form = Assert.Single(Items(vm.CanvasManager)).AsFreeForm();
            Assert.Equal((5000, 3000), (Math.Round(Bounds(form).Width), Math.Round(Bounds(form).Height)));
            // Cast throws if any item is not a Line, so this also checks that the zero-radius arc
            // became a straight segment.
            var edges = Assert.Single(form.Figure.Figures.Figures).Items.Cast<Line>().ToList();
            Assert.Equal(3, edges.Count);
            // Zip pairs each edge with the next one, so every end point must equal the following
            // start point.
            Assert.All(edges.Zip(edges.Skip(1)), pair => Assert.Equal(pair.First.EndPoint, pair.Second.StartPoint));
        }

        [Fact]
        public void ImportedShapeFilledWithAPatternHoldingAnEmptyGroupKeepsItsPatternFill()
        {
            var vm = CoreServices.LoadedCanvas();
            // The pattern holds an empty group and one rect. The test expects the fill to stay a
            // pattern with only the rect as its child.
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"100mm\" viewBox=\"0 0 100 100\"><defs><pattern id=\"p\" width=\"10\" height=\"10\" patternUnits=\"userSpaceOnUse\"><g/><rect width=\"5\" height=\"5\" fill=\"red\"/></pattern></defs><rect x=\"10\" y=\"10\" width=\"50\" height=\"50\" fill=\"url(#p)\"/></svg>";

            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", svg)));

            var fill = Assert.IsType<ScanCanvas.Figure.Paint.SvgPatternPaint>(Assert.Single(Items(vm.CanvasManager)).AsFreeForm().Fill);
            Assert.Single(fill.Children);
        }

        [Fact]
        public void ExportedFcmImportsBackAsTheSameShape()
        {
            var vm = CoreServices.LoadedCanvas();
            var area = vm.CanvasManager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin;
            // A 5000-unit square centred on the work area, with its width kept to compare after
            // the round trip.
            var width = Bounds(AddRect(vm.CanvasManager, area.CenterX - 2500, area.CenterY - 2500, 5000, 5000)).Width;

            // Saving must report no export errors before its bytes are written to a temporary .fcm
            // file.
            var export = FcmManager.Instance.SaveFcmData(vm.CanvasManager);
            Assert.Empty(export.Errors);
            var path = TempFile(".fcm");
            File.WriteAllBytes(path, export.Data);
            var other = CoreServices.LoadedCanvas();

            // Imported into a second canvas, the single shape must have the same width to 0
            // decimal places.
            Assert.True(ImportManager.Instance.ImportFile(other.CanvasManager, path));
            Assert.Equal(width, Bounds(Assert.Single(Items(other.CanvasManager))).Width, 0);
        }

        [Fact]
        public void RefusedUsbTransferShowsTheMessageOfItsCode()
        {
            // Only the services are set up; this test needs no loaded canvas.
            CoreServices.Init();
            // The USB service refuses empty data, as the WPF UsbTransferService does.
            CoreServices.Usb.Answers["TransferFcmFile"] = a => RenveLor.Core.Services.TransferStatus.InvalidInputData;
            // The error dialog shows the message of its code, as the WPF MessageDialogService does.
            string shown = null;
            CoreServices.Messages.Answers["ShowError"] = a => shown = CanvasWorkspaceError.GetMessage((ErrorCode)a[0]);

            // An empty byte array is sent over USB, and the scripted USB answer refuses it as
            // invalid input.
            new ExportFcmDialogViewModel(CDI.Resolve<RenveLor.Core.Services.IBaseDialogService>(), new byte[0]).TransferUsbCommand.Execute(null);

            CoreServices.Messages.Answers.Clear();
            // The message shown must be the resource text for E01044.
            Assert.Equal(RenveLor.Resources.Strings.Resources.MESSAGE_BODY_E01044, shown);
        }

        [Fact]
        public void LicensedFeaturesStayOffWhileTheirFlagsAreOff()
        {
            var (vm, _, _) = TwoSelected();
            var support = CoreServices.Support;
            // The support service reports roll feeder support, yet the weeding box control, the
            // roll feeder tiling size and the rhinestone mode must all stay off.
            support.Answers["IsRollFeederSupported"] = x => true;

            Assert.False(new EditViewModel(vm).ShouldEnableForWeedingBox);
            var tiling = new TilingSettingDialogViewModel(CDI.Resolve<RenveLor.Core.Services.IBaseDialogService>(), vm);
            Assert.DoesNotContain(tiling.TilingSizeCollection, t => t.ModelValue == CanvasAreaType.RollFeeder);
            support.Answers["IsRhinestoneSupported"] = x => true;
            Assert.False(RenveLor.Core.DisplayObjects.ObjectModeDisplayObject.GetObjectModeCollection().Single(m => m.Type == RenveLor.Core.DisplayObjects.ObjectTypes.Rhinestone).IsActivated);
            support.Answers.Clear();
        }

        [Fact]
        public void FloatedPanelHandsTheSelectionPastTheUnactivatedRhinestonePanel()
        {
            PropertyViewModelBase properties = null;
            // LoadedCanvas calls the callback with the canvas it creates, so the property panel is
            // built on the same canvas as vm.
            var vm = CoreServices.LoadedCanvas(c => properties = new PropertyViewModelBase(c));
            CoreServices.Support.Answers["IsRhinestoneSupported"] = x => true;
            var control = new ControlViewModel(CDI.Resolve<RenveLor.Core.Services.IDockFloatWindowService>(), vm, properties);
            control.SelectedControlModeIndex = 1;

            // Floating the panel must leave the Layer mode selected.
            control.FloatCommand.Execute(null);

            Assert.Equal(RenveLor.Core.DisplayObjects.ControlModeTypes.Layer, control.SelectedControlModeItem.Type);
            CoreServices.Support.Answers.Clear();
        }

        [Fact]
        public void LanguageDialogOkStoresTheChosenLanguage()
        {
            CoreServices.Init();
            // The culture is fixed before the language setting is read, so the starting language
            // does not depend on the machine running the tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            LanguageManager.InitLanguageSettingAsync().Wait();
            var dialog = new LanguageSettingDialogViewModel(CDI.Resolve<RenveLor.Core.Services.IBaseDialogService>());
            dialog.SelectedLanguage = dialog.LanguageSettingCollection.First(l => l.ModelValue == "de");

            // OK stores German, and the final call sets English again for the other tests.
            Press(dialog.CommonButtonList);

            Assert.Equal("de", LanguageManager.GetCurrentLanguage());
            LanguageManager.SetLanguage("en");
        }

        [Fact]
        public void ShapeChosenFromTheLibraryIsAddedToTheCanvas()
        {
            var vm = CoreServices.LoadedCanvas();
            var library = new ObjectViewModel(CDI.Resolve<RenveLor.Core.Services.IDockFloatWindowService>(), vm);
            // Takes the first shape of the first subcategory of the first category in the library.
            var shape = library.ObjectCategoryCollection[0].SubCategories[0].ObjectDatas[0];

            library.ItemSelectedCommand.Execute(shape);

            Assert.NotEmpty(Items(vm.CanvasManager));
        }

        [Fact]
        public void PropertyPanelSetsTheFillColourAndTheLineThickness()
        {
            PropertyViewModelBase properties = null;
            var vm = CoreServices.LoadedCanvas(c => properties = new PropertyViewModelBase(c));
            var form = AddRect(vm.CanvasManager, 1000, 1000, 2000, 2000);
            Click(vm, form);
            // The colour-picker answer writes the chosen colour into the first argument and
            // returns true, as a confirmed pick.
            CoreServices.ColorPicker.Answers["ShowColorPicker"] = a => { a[0] = 0xFF00FF00u; return true; };

            properties.FillColorPickCommand.Execute(null);
            // A thickness of 2.4 is read back as 2, to 6 decimal places.
            properties.LineThicknessValue = 2.4;

            Assert.Equal(0xFF00FF00L, properties.CurrentFillColor);
            Assert.Equal(2, properties.LineThicknessValue.Value, 6);
            CoreServices.ColorPicker.Answers.Clear();
        }

        [Fact]
        public void TextLetterSpacingIsRoundedAndAppliedToTheSelectedText()
        {
            PropertyViewModelBase properties = null;
            var vm = CoreServices.LoadedCanvas(c => properties = new PropertyViewModelBase(c));
            // A free form from a 1 by 1 rectangle path is given the text "AB" in sc units.
            // UpdateTextObject then rebuilds its outline from the text before it is added at
            // (5000, 5000).
            var text = new FreeForm(vm.CanvasManager, true, new PathSegmentCollections(new[] { PathSegmentCollection.FromRect(new Rect(0, 0, 1, 1)) }));
            text.TextPath = new ScanCanvas.Text.TextPath("AB", "Sans", ScanCanvas.Text.WinFontStyles.Normal, ScanCanvas.Text.WinFontWeights.Normal, 1000, 0, ScanCanvas.Geometry.UnitConverter.Unit.sc) { Owner = text };
            text.UpdateTextObject(false);
            vm.CanvasManager.CanvasManager.AddFreeForm(text, 5000, 5000, null, true);
            var width = Bounds(text).Width;
            Click(vm, text);

            // A letter spacing of 2.4 is rounded to 2, and the wider spacing must make the text's
            // bounds wider than before.
            properties.TextObjectFunc.LetterSpacing = 2.4;

            Assert.Equal(2, properties.TextObjectFunc.LetterSpacing);
            Assert.True(Bounds(text).Width > width);
        }

        [Fact]
        public void TextTypedOnTheCanvasIsAddedAndADoubleClickOpensItAgain()
        {
            var main = CoreServices.LoadedMain();
            var manager = main.CanvasViewModelInstance.CanvasManager;
            var layer = (HeadlessTextCanvas)manager.CanvasManager.CanvasText;

            // Key T, as the window's key handler receives it, switches to the text tool.
            main.ViewPreviewKeyDownHandler(null, new SCKeyEventArgs(SCKey.T, true, false, false, false, false));
            // Releasing the mouse on the text layer at (3000, 3000) opens a new text for typing.
            layer.RaiseMouseLeftButtonUp(At(new DoublePoint(3000, 3000)));
            layer.Type("AB C");
            var text = Assert.Single(Items(manager)).AsFreeForm();
            Assert.Equal("AB C", text.TextPath.Text);

            ((HeadlessFigure)text.Figure).RaiseMouseDoubleClick(At(Bounds(text).CenterPoint));
            layer.Type("ABC");
            Assert.Equal("ABC", Assert.Single(Items(manager)).AsFreeForm().TextPath.Text);
        }

        [Fact]
        public void ImportedSvgLandsOnTheCanvasAndUndoRedoFollowTheHistory()
        {
            var vm = CoreServices.LoadedCanvas();

            // The imported square must be undone and redone as a single history step.
            Assert.True(ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", Square)));
            Assert.Single(Items(vm.CanvasManager));

            vm.UndoCommand.Execute(null);
            Assert.Empty(Items(vm.CanvasManager));
            vm.RedoCommand.Execute(null);
            Assert.Single(Items(vm.CanvasManager));
        }

        [Fact]
        public void RhinestonePatternChosenForAShapeIsOneUndoStep()
        {
            RhinestoneViewModel rhinestone = null;
            var vm = CoreServices.LoadedCanvas(c => rhinestone = new RhinestoneViewModel(c));
            var form = AddRect(vm.CanvasManager, 1000, 1000, 2000, 2000);
            Click(vm, form);

            // The along-line arrangement fills the clicked rectangle with rhinestones.
            rhinestone.ArrangePatternSelectedCommand.Execute(rhinestone.ArrangePatternCollection.First(p => p.ModelValue == ScanCanvas.Rhinestone.RhinestoneManager.ArrangementPatterns.AlongLine));
            Assert.NotEmpty(ScanCanvas.Rhinestone.RhinestoneManager.AllRhinestoneFreeFormsInLayer(vm.CanvasManager.LayerManager.Selected));

            // One undo removes every rhinestone and leaves only the rectangle, so the arrangement
            // was a single step.
            vm.UndoCommand.Execute(null);
            Assert.Empty(ScanCanvas.Rhinestone.RhinestoneManager.AllRhinestoneFreeFormsInLayer(vm.CanvasManager.LayerManager.Selected));
            Assert.Single(Items(vm.CanvasManager));
        }

        [Fact]
        public void UndoWhileATextIsOpenForEditingGoesBackToTheStepBeforeIt()
        {
            var main = CoreServices.LoadedMain();
            var vm = main.CanvasViewModelInstance;
            var manager = vm.CanvasManager;
            var layer = (HeadlessTextCanvas)manager.CanvasManager.CanvasText;
            main.ViewPreviewKeyDownHandler(null, new SCKeyEventArgs(SCKey.T, true, false, false, false, false));
            layer.RaiseMouseLeftButtonUp(At(new DoublePoint(3000, 3000)));
            layer.Type("AB");
            var text = Assert.Single(Items(manager)).AsFreeForm();

            ((HeadlessFigure)text.Figure).RaiseMouseDoubleClick(At(Bounds(text).CenterPoint));
            vm.UndoCommand.Execute(null);
            Assert.Empty(Items(manager));
        }

        [Fact]
        public void SavedProjectOpensWithItsShapes()
        {
            var vm = CoreServices.LoadedCanvas();
            ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", Square));
            var path = TempFile(".cwprj");

            // Saves the design as a project and loads it into a second canvas, which must then
            // hold the one shape.
            Assert.True(FcmxManager.Instance.SaveFile(vm.CanvasManager, path));
            var other = CoreServices.LoadedCanvas();

            Assert.Equal(FcmxManager.FileLoadError.None, FcmxManager.Instance.LoadFile(other.CanvasManager, path));
            Assert.Single(Items(other.CanvasManager));
        }

        [Fact]
        public void RefusedProjectLeavesTheOpenDesignAndOpenStillWorks()
        {
            var vm = CoreServices.LoadedCanvas();
            ImportManager.Instance.ImportFile(vm.CanvasManager, TempFile(".svg", Square));
            var project = TempFile(".cwprj");
            FcmxManager.Instance.SaveFile(vm.CanvasManager, project);

            // A file that is not there, and one that holds no project.
            Assert.Equal(FcmxManager.FileLoadError.FailedToLoadFile, FcmxManager.Instance.LoadFile(vm.CanvasManager, TempFile(".cwprj")));
            // The second file is XML but not a project, so it fails like a missing file.
            Assert.Equal(FcmxManager.FileLoadError.FailedToLoadFile, FcmxManager.Instance.LoadFile(vm.CanvasManager, TempFile(".cwprj", "<note><to>Tove</to></note>")));

            // Both failed loads leave the open design untouched.
            Assert.Single(Items(vm.CanvasManager));
            // Loading the real project into the same canvas still leaves one shape, so a load
            // replaces the design rather than adding to it.
            Assert.Equal(FcmxManager.FileLoadError.None, FcmxManager.Instance.LoadFile(vm.CanvasManager, project));
            Assert.Single(Items(vm.CanvasManager));
        }

        [Fact]
        public void ImportOverTheSizeLimitIsRefusedWithItsMessage()
        {
            var vm = CoreServices.LoadedCanvas();
            // The spaces alone are MaxImportFileSize long, so the whole file exceeds the limit by
            // the length of Square.
            var path = TempFile(".svg", Square + new string(' ', ImportManager.MaxImportFileSize));

            Assert.False(ImportManager.Instance.ImportFile(vm.CanvasManager, path));
            Assert.Empty(Items(vm.CanvasManager));
            Assert.Contains("ShowError", CoreServices.Messages.Calls);
        }

        [Fact]
        public void BindableCommandNotifiesHandlersAddedAfterItWasBuilt()
        {
            var allowed = false;
            // The command is built before any handler is attached, and it can execute only while
            // allowed is true.
            var command = new PropertyBindableCommand(() => { }, () => allowed);
            var changed = new List<string>();
            command.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            allowed = true;
            // Raising the change must send PropertyChanged for Executable exactly once to the
            // handler added later.
            command.RaiseCanExecuteChanged();

            Assert.True(command.Executable);
            Assert.Equal(new[] { "Executable" }, changed);
        }

        [Fact]
        public void ExportCodesMapToAppErrorsAndRedundantWarningsToNone()
        {
            // Engine export codes map to the app's own error codes.
            Assert.Equal(ErrorCode.E10001, CanvasWorkspaceError.GetError(FcmExportReturnValue.ErrorCode.ErrS01));
            // Perforation lines on a roll feeder mat have their own message.
            Assert.Equal(ErrorCode.E95003, CanvasWorkspaceError.GetError(FcmExportReturnValue.ErrorCode.ErrS05));
            // An export failure without a code of its own still gets a message.
            Assert.Equal(ErrorCode.E10005, CanvasWorkspaceError.GetError(FcmExportReturnValue.ErrorCode.ErrS99));
            // Engine warnings map to notice codes, except where they duplicate an error. A
            // duplicating warning maps to Unknown, so it shows nothing.
            Assert.Equal(ErrorCode.N10001, CanvasWorkspaceError.GetError(FcmExportReturnValue.WarningCode.WarS01));
            // Out-of-area objects are reported as an error, so their warning shows nothing.
            Assert.Equal(ErrorCode.Unknown, CanvasWorkspaceError.GetError(FcmExportReturnValue.WarningCode.WarS05));
        }
    }
}
