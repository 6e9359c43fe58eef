/*
 * Extension methods on IManager that put new content onto the canvas. SVG content is built into
 * free forms, images are read and sized from pixels and DPI into SC units, and SVG or DXF shapes
 * are added to the work area. Most adders place their objects in
 * manager.EditModeManager.EditMode.Group, so new content lands inside whatever group is being
 * edited. AddDefaultContent does its steps in a fixed order: it ends text editing, checks the
 * nesting depth, then builds and adds the content inside a HistoryProhibitManager scope, and
 * finally selects or groups the result and optionally moves it.
 */
using TORMENEX.Core.Utils;
using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Group;
using ScanCanvas.Structures;
using System.Linq;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.PathData;

namespace RenveLor.Core.Models
{
    public static class ManagerImplementer
    {
        /// <summary>
        /// Starts at 1 and adds one for each group in the chain that begins at the edit-mode group
        /// and follows FindGroup until it returns null. With no edit group the result is 1; an edit
        /// group whose FindGroup returns null gives 2, and so on.
        /// </summary>
        public static int GetSelectedItemHierarchy(this IManager manager)
        {
            int hierarchyCount = 1;
            IGroup group = manager.EditModeManager.EditMode.Group;
            while (group != null)
            {
                hierarchyCount++;
                group = manager.GroupManager.FindGroup(group);
            }
            return hierarchyCount;
        }

        public static void AddDefaultContent(this IManager manager, ObjectData objectData, DoublePoint? point = null)
        {
            manager.TextObjectCanvasManager.EndTextEdit();
            manager.SelectionImpl.CheckSpecialGroup();

            // intentionally put before MoveBy, just to match Carft AI behavior.
            if(manager.GetSelectedItemHierarchy() >= 4)
            {
                // At a depth of 4 or more, the SVG is parsed only to count its path data. If it
                // has more than one path, error E90003 is shown and nothing is added; a single
                // path continues normally.
                var scObjects = SvgParser.ParseXml(objectData.SvgData, manager);
                if(scObjects.PathDataList.Count > 1)
                {
                    CDI.Resolve<IMessageDialogService>().ShowError(ErrorCode.E90003, GoogleAnalyticsConsts.GACategory_PC_Main);
                    return;
                }
            }

            // Every step from building through the final move runs inside this
            // HistoryProhibitManager scope on the history manager. The scope ends when the using
            // block exits, including on the early paths.
            using (new HistoryProhibitManager(manager.HistoryManager))
            {
                // The build result exposes two arrays, FreeForms and ScanCanvasObjects. Which
                // branch runs below depends on whether their lengths match.
                var freeFormBuildResult = FreeFormBuilder.BuildFromSvg(manager, objectData.SvgData, true);
                foreach(var ff in freeFormBuildResult.FreeForms)
                {
                    // Categories 7 and 9 mark every built free form as Draw instead of its parsed
                    // cut/draw type.
                    if(isDrawContents(objectData.ObjectCategoryId))
                    {
                        ff.LineProp.CutDraw = ScanCanvas.Figure.LineProperty.CutDrawType.Draw;
                    }
                }
                // When the lengths differ, the built objects are added by type through
                // AddContentsToCanvasWorkarea. The selection is then replaced with exactly those
                // objects.
                if (freeFormBuildResult.ScanCanvasObjects.Length != freeFormBuildResult.FreeForms.Length)
                {
                    AddContentsToCanvasWorkarea(manager, freeFormBuildResult.ScanCanvasObjects);

                    // CRAFT-25015 Contents被圈选后会出现背景白板图片
                    manager.ClearSelection();
                    // Selection always follows the same sequence: clear, select, Update, then
                    // SetSelectionStatus. The single-object branch below repeats it.
                    manager.SelectionManager.Select(freeFormBuildResult.ScanCanvasObjects);
                    manager.SelectionManager.Update();
                    manager.SelectionImpl.SetSelectionStatus();
                }
                else
                {
                    // When the lengths match, the free forms go into the edit group. Two or more
                    // are merged with FastGrouping, which is given an empty name, and a single one
                    // is just selected.
                    manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(freeFormBuildResult.FreeForms, manager.EditModeManager.EditMode.Group);
                    //For Group
                    if (freeFormBuildResult.FreeForms.Length > 1)
                    {
                        // Category 5 makes the new group a Sticker group; every other category
                        // uses FastGrouping's default type.
                        if (objectData.ObjectCategoryId == 5)
                        {
                            manager.GroupImpl.FastGrouping("", true, freeFormBuildResult.FreeForms.ToList<IScanCanvasObject>(), ScanCanvas.Group.GroupType.Sticker);
                        }
                        else
                        {
                            manager.GroupImpl.FastGrouping("", true, freeFormBuildResult.FreeForms.ToList<IScanCanvasObject>());
                        }
                    }
                    //For single object
                    else
                    {
                        manager.ClearSelection();
                        manager.SelectionManager.Select(freeFormBuildResult.FreeForms);
                        manager.SelectionManager.Update();
                        manager.SelectionImpl.SetSelectionStatus();
                    }
                }

                //Move to center
                if (point.HasValue)
                {
                    // This runs last, after the new content has been added and selected or
                    // grouped. Without a point, the content stays where the build placed it.
                    var p = point.Value;
                    manager.SCObjectImpl.MoveByCentralCoordinate(p.X, p.Y);
                }
            }
        }

        /// <summary>
        /// Returns true only for category ids 7 and 9.
        /// </summary>
        private static bool isDrawContents(int categoryId)
        {
            if(categoryId == 9
                || categoryId == 7)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Builds an ImageFigure free form from the base64 data and stretches it to width × height,
        /// anchored at the top-left. It then moves it to (x, y) in the given unit and adds it to
        /// the edit group.
        /// </summary>
        public static IFreeForm AddImageElement(this IManager manager, string base64Image, double x, double y, double width, double height, ScanCanvas.Geometry.UnitConverter.Unit unit)
        {
            IFreeForm image = new FreeFormBuilder(FigureType.ImageFigure, base64Image).Build(manager, true);
            image.StretchBySize(width, height, PointPosition.TopLeft, unit);
            image.Move(x, y, unit);
            manager.CanvasManager.AddFreeForm(image, manager.EditModeManager.EditMode.Group);
            return image;
        }

        /// <summary>
        /// Converts the bytes to base64 for the string overload. The unit defaults to SC.
        /// </summary>
        public static IFreeForm AddImageElement(this IManager manager, byte[] image, double x, double y, double width, double height, ScanCanvas.Geometry.UnitConverter.Unit unit= ScanCanvas.Geometry.UnitConverter.Unit.SC)
        {
            return AddImageElement(manager, System.Convert.ToBase64String(image), x, y, width, height, unit);
        }

        /// <summary>
        /// Places the image at CanvasManager.OriginForAdd, using the SC default unit.
        /// </summary>
        public static IFreeForm AddImageElement(this IManager manager, string imagePath)
        {
            var addedPosition = manager.CanvasManager.OriginForAdd;
            return AddImageElement(manager, imagePath, addedPosition.X, addedPosition.Y);
        }

        /// <summary>
        /// Returns null and adds nothing when the file bytes can't be read. Otherwise the pixel
        /// size becomes SC per axis with each axis's own DPI, and x and y are converted from the
        /// given unit to SC. The byte overload is then called with its SC default.
        /// </summary>
        public static IFreeForm AddImageElement(this IManager manager, string imagePath, double x, double y, ScanCanvas.Geometry.UnitConverter.Unit unit= ScanCanvas.Geometry.UnitConverter.Unit.SC)
        {
            var imageService = MvvmCross.Mvx.IoCProvider.Resolve<IImageService>();
            byte[]? imageByte = imageService.ReadImageByteData(imagePath);
            if (imageByte == null)
            {
                return null;
            }
            (var size, Dpi dpi) = imageService.GetImageSizeAndDpi(imageByte);
            double width = ScanCanvas.Geometry.UnitConverter.PixelToSC(size.W, dpi.HorizontalDpi);
            double height = ScanCanvas.Geometry.UnitConverter.PixelToSC(size.H, dpi.VerticalDpi);
            return AddImageElement(manager, imageByte, ScanCanvas.Geometry.UnitConverter.ToSC(x, unit), ScanCanvas.Geometry.UnitConverter.ToSC(y, unit), width, height);
        }

        /// <summary>
        /// Adds each free form on its own to the work area at offset (x, y) in the edit group, and
        /// adds each group through AddGroupToCanvas. Objects that are neither are skipped.
        /// </summary>
        public static void AddContentsToCanvasWorkarea(this IManager manager, IScanCanvasObject[] scanCanvasObjects, double x = 0, double y = 0)
        {
            var group = manager.EditModeManager.EditMode.Group;
            foreach(var o in scanCanvasObjects)
            {
                if(o is IFreeForm)
                {
                    manager.CanvasManager.AddFreeFormToWorkArea(new IFreeForm[] { o as IFreeForm }, group, x, y);
                }
                if(o is IGroup)
                {
                    // If the edit group is null or isn't a container, groups go into the currently
                    // selected layer instead.
                    var container = group as IBaseSCObjectContainer ?? manager.LayerManager.Selected;
                    manager.SCObjectImpl.AddGroupToCanvas(container, o as IGroup, x, y);
                }
            }
        }

        public static void AddContentsSVGToCanvasWorkarea(this IManager manager, IScanCanvasObject[] scanCanvasObjects)
        {
            // baseLine is OriginForAdd minus the work area's top-left. For example, an origin of
            // (120, 80) and a top-left of (20, 30) give (100, 50), so each object is added at the
            // default offset and then moved by (-100, -50).
            var baseLine = manager.CanvasManager.OriginForAdd;
            baseLine.SubXY(manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft);

            AddContentsToCanvasWorkarea(manager, scanCanvasObjects);

            foreach(var o in scanCanvasObjects)
            {
                o.MoveBy(-baseLine.X, -baseLine.Y);
            }
        }

        /// <summary>
        /// Same shift as AddContentsSVGToCanvasWorkarea, but it only takes free forms and adds them
        /// through SCObjectImpl first.
        /// </summary>
        public static void AddSVGToCanvasWorkarea(this IManager manager, IFreeForm[] freeForms)
        {
            manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(freeForms, manager.EditModeManager.EditMode.Group);

            var baseLine = manager.CanvasManager.OriginForAdd;
            baseLine.SubXY(manager.CanvasManager.CanvasBack.WorkAreaFromCanvasOrigin.TopLeft);

            foreach(var ff in freeForms)
            {
                ff.MoveBy(-baseLine.X, -baseLine.Y);
            }
        }

        /// <summary>
        /// Adds the shapes of a DXF import to the edit group's work area where the import placed
        /// them (already scaled about the work area's top-left).
        /// </summary>
        public static void AddDXFToCanvasWorkarea(this IManager manager, IFreeForm[] freeForms)
        {
            // Unlike the SVG adders, no shift relative to OriginForAdd is applied afterward.
            manager.SCObjectImpl.AddFreeFormToCanvasWorkArea(freeForms, manager.EditModeManager.EditMode.Group);
        }
    }
}
