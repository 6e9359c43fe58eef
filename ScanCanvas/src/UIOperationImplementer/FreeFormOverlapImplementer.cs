/*
 * Combines the selected shapes by weld, divide, overlap removal, subtraction or cropping, and puts
 * the results on the canvas. Each public method passes the current selection to the matching
 * FreeFormCombiner call and hands the result to Execute. Execute adds the resulting freeforms to
 * the group being edited, removes the source objects and selects the results, all inside one
 * history-prohibited span. A failed result is returned unchanged, and the canvas is not touched.
 */
using ScanCanvas.Figure;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.UIOperationImplementer
{
    public class FreeFormOverlapImplementer
    {
        private IManager manager;

        public FreeFormOverlapImplementer(IManager manager)
        {
            this.manager = manager;
        }

        public FreeFormCombinerResult Weld()
        {
            return Execute(FreeFormCombiner.Weld(manager, manager.SelectionManager.Items));
        }

        public FreeFormCombinerResult Divide()
        {
            return Execute(FreeFormCombiner.Divide(manager, manager.SelectionManager.Items));
        }

        public FreeFormCombinerResult RemoveOverlapped()
        {
            return Execute(FreeFormCombiner.RemoveOverlap(manager, manager.SelectionManager.Items));
        }

        public FreeFormCombinerResult Subtract()
        {
            return Execute(FreeFormCombiner.Subtract(manager, manager.SelectionManager.Items));
        }

        public FreeFormCombinerResult Crop()
        {
            return Execute(FreeFormCombiner.Crop(manager, manager.SelectionManager.Items));
        }

        private FreeFormCombinerResult Execute(FreeFormCombinerResult result)
        {
            if (!result.Success)
            {
                return result;
            }

            manager.HistoryManager.Prohibit();
            try
            {
                IGroup group = manager.EditModeManager.EditMode.Group;
                foreach (IFreeForm item in result.Target)
                {
                    // Targets are added before the sources are removed, and they are selected
                    // last.
                    manager.SCObjectImpl.AddFreeFormToCanvas(item, group);
                }

                RemovePathObject(manager, result.Source);
                manager.SelectionImpl.Selects(result.Target.ToList<IScanCanvasObject>());
            }
            finally
            {
                manager.HistoryManager.Unprohibit();
            }

            return result;
        }

        private static void RemovePathObject(IManager manager, IEnumerable<IScanCanvasObject> objects)
        {
            // Groups among the sources are expanded through their items, so the freeforms inside
            // them are what gets removed.
            IEnumerable<IScanCanvasObject> src = objects.SelectMany((IScanCanvasObject o) => o.ExpandGroup((IGroup g) => g.Items.Items));
            // ToList fixes the sorted order before any removal starts; each freeform is selected
            // for editing just before it is removed.
            foreach (IFreeForm item in FreeFormOrderUtility.GetSortedFreeForms(manager, src).ToList())
            {
                manager.SelectionManager.SelectAndEdit(item);
                item.Remove();
            }
        }
    }
}
