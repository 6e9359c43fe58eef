/*
 * Builds weed boxes around the selected objects and answers size questions about the selection.
 * CreateWeedBox sorts the selection by z-order and lets FreeFormWeedBoxBuilder produce, for each
 * set of source objects, the freeforms of its box. It then adds those freeforms, groups a
 * multi-part box, places the box just before the last source object in z-order, and groups box and
 * sources together. GetMaxExternalSize and WithinSize both measure each selected object by the
 * external bounds that FreeFormWeedBoxBuilder reports.
 */
using ScanCanvas.Figure;
using ScanCanvas.Structures;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.UIOperationImplementer
{
    public static class FreeFormWeedBoxImplementer
    {
        public static bool CreateWeedBox(IManager manager, WeedBoxSetting setting, FreeFormWeedBoxParams param)
        {
            // An empty selection returns false; otherwise the result is true, even when the
            // builder yields nothing.
            if (manager.SelectionManager.Items.Count == 0)
            {
                return false;
            }
            manager.HistoryManager.Prohibit();
            try
            {
                List<IScanCanvasObject> objects = manager.SelectionManager.Items.ToList();
                objects.Sort((IScanCanvasObject obj1, IScanCanvasObject obj2) => FreeFormOrderUtility.CompareZOrder(manager, obj1, obj2));
                // The selection is cleared first, because each pass below selects and groups its
                // own objects.
                manager.ClearSelection();
                foreach (KeyValuePair<IScanCanvasObject[], IFreeForm[]> item in new FreeFormWeedBoxBuilder(manager, param).Build(objects, setting))
                {
                    // The last source object in z-order is the anchor that places the box.
                    IScanCanvasObject anchor = item.Key.Last();
                    IFreeForm[] freeForms = item.Value;
                    manager.SCObjectImpl.AddFreeFormToCanvas(freeForms, manager.EditModeManager.EditMode.Group);
                    IScanCanvasObject weedBox = null;
                    if (freeForms.Length == 1)
                    {
                        weedBox = freeForms[0];
                    }
                    else
                    {
                        SelectionImplementer selectionImpl = manager.SelectionImpl;
                        IScanCanvasObject[] boxParts = freeForms;
                        selectionImpl.Select(boxParts);
                        // A box of several parts is selected and grouped under param.Name.
                        weedBox = manager.GroupImpl.Grouping(param.Name, false);
                    }
                    weedBox.Name = param.Name;
                    // With isInsertAfter false, the box goes just before the anchor in the
                    // anchor's parent.
                    manager.ObjectZIndexImpl.MoveTo(new IScanCanvasObject[1]
                    {
                        weedBox
                    }, anchor.Parent, anchor, isInsertAfter: false);
                    manager.SelectionImpl.Select(weedBox);
                    manager.SelectionImpl.Select(item.Key);
                    // The box and its sources are selected and grouped without a name, and the
                    // selection is cleared for the next pair.
                    manager.GroupImpl.Grouping("");
                    manager.ClearSelection();
                }
            }
            finally
            {
                // Any open group editor is closed, even when an exception ends the loop.
                manager.EditModeManager.EndGroupEditor();
                manager.HistoryManager.Unprohibit();
            }
            return true;
        }

        public static DoubleSize GetMaxExternalSize(IManager manager)
        {
            double maxWidth = 0.0;
            double maxHeight = 0.0;
            // Width and height maxima are tracked separately and can come from different objects:
            // 100x50 and 80x90 give 100x90, and an empty selection gives 0x0.
            foreach (IScanCanvasObject item in manager.SelectionManager.Items)
            {
                Rect externalBounds = FreeFormWeedBoxBuilder.GetExternalBounds(item);
                if (maxWidth < externalBounds.Width)
                {
                    maxWidth = externalBounds.Width;
                }
                if (maxHeight < externalBounds.Height)
                {
                    maxHeight = externalBounds.Height;
                }
            }
            return new DoubleSize(maxWidth, maxHeight);
        }

        public static bool WithinSize(IManager manager, double horizontalLength, double verticalLength, double epsilon)
        {
            bool result = true;
            foreach (IScanCanvasObject item in manager.SelectionManager.Items)
            {
                Rect externalBounds = FreeFormWeedBoxBuilder.GetExternalBounds(item);
                // Each object may exceed the given lengths by at most epsilon: a width of 100.05
                // against 100 with epsilon 0.1 passes. The loop stops at the first object that
                // fails, and an empty selection gives true.
                if (!(externalBounds.Width - horizontalLength <= epsilon) || !(externalBounds.Height - verticalLength <= epsilon))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
