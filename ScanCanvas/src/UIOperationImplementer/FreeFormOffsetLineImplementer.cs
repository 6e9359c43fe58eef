/*
 * Builds an offset outline for each selected free form and then applies the results to the canvas
 * as one undo step. The free forms are taken in the order FreeFormOrderUtility returns, and each
 * is built alone with a fresh FreeFormOffsetLineBuilder. Nothing on the canvas changes until every
 * build has succeeded. The originals are then deleted, switched to draw or left alone, and each
 * set of outlines is added and, when it has several pieces, grouped. The returned result flattens
 * every source and outline, in build order.
 */
using ScanCanvas.Figure;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.UIOperationImplementer
{
    public static class FreeFormOffsetLineImplementer
    {
        /// <summary>
        /// Each free form is offset separately; if any one fails, that failure is returned before
        /// the canvas changes.
        /// </summary>
        public static FreeFormOffsetLineResult CreateOffsetLine(IManager manager, double spacing, OffsetDirection offsetDirection, bool offsetOuteronly, OffsetSelectedOriginalLine selectedOriginalLine, OffsetCornerType offsetCornerType, FreeFormOffsetLineParams freeFormOffsetLineParams)
        {
            // Each pair links the sources one build reports to the outlines it produced, and pairs
            // are held until all builds succeed.
            List<KeyValuePair<IFreeForm[], IFreeForm[]>> pairs = new List<KeyValuePair<IFreeForm[], IFreeForm[]>>();
            IEnumerable<IFreeForm> sortedFreeForms = FreeFormOrderUtility.GetSortedFreeForms(manager, manager.SelectionManager.Items);
            foreach (IFreeForm item in sortedFreeForms)
            {
                // A one-element array makes the builder offset this free form on its own, apart
                // from the other selected ones.
                FreeFormOffsetLineResult freeFormOffsetLineResult = new FreeFormOffsetLineBuilder(manager).Build(new IScanCanvasObject[1] { item }, spacing, offsetDirection, offsetOuteronly, offsetCornerType, freeFormOffsetLineParams);
                if (!freeFormOffsetLineResult.Success)
                {
                    // Pairs from earlier successful builds are discarded here; history was never
                    // suspended, so there is nothing to restore.
                    return freeFormOffsetLineResult;
                }
                pairs.Add(new KeyValuePair<IFreeForm[], IFreeForm[]>(freeFormOffsetLineResult.Source.ToArray(), freeFormOffsetLineResult.Target.ToArray()));
            }
            // Every original change and every added outline goes into one undo step.
            manager.HistoryManager.Prohibit();
            try
            {
                // Runs before the outlines are added, because AddFreeForm clears the selection
                // that deletion reads.
                ChangeOriginalFreeForm(manager, selectedOriginalLine, sortedFreeForms);
                foreach (KeyValuePair<IFreeForm[], IFreeForm[]> pair in pairs)
                {
                    AddFreeForm(manager, pair.Key, pair.Value);
                }
            }
            finally
            {
                manager.HistoryManager.Unprohibit();
            }
            // The keys and values are flattened in pair order, so sources and outlines line up
            // build by build.
            return new FreeFormOffsetLineResult(Enumerable.SelectMany(pairs, (KeyValuePair<IFreeForm[], IFreeForm[]> keyValue) => keyValue.Key), Enumerable.SelectMany(pairs, (KeyValuePair<IFreeForm[], IFreeForm[]> keyValue) => keyValue.Value));
        }

        private static void ChangeOriginalFreeForm(IManager manager, OffsetSelectedOriginalLine selectedOriginalLine, IEnumerable<IFreeForm> freeForms)
        {
            // Any other enum value leaves the originals unchanged.
            switch (selectedOriginalLine)
            {
                case OffsetSelectedOriginalLine.Del:
                    {
                        // Del removes whatever is currently selected, which may include selected
                        // objects that are not free forms.
                        foreach (IScanCanvasObject item in manager.SelectionManager.Items)
                        {
                            manager.SelectionManager.RemoveObject(item);
                        }
                        break;
                    }
                case OffsetSelectedOriginalLine.Draw:
                    {
                        foreach (IFreeForm freeForm in freeForms)
                        {
                            // Originals are kept but switched to draw instead of cut.
                            freeForm.LineProp.CutDraw = LineProperty.CutDrawType.Draw;
                        }
                        break;
                    }
            }
        }

        private static void AddFreeForm(IManager manager, IFreeForm[] source, IFreeForm[] target)
        {
            // The selection is cleared before each pair's outlines are added.
            manager.ClearSelection();
            foreach (IFreeForm freeForm in target)
            {
                manager.SCObjectImpl.AddFreeFormToCanvas(freeForm, null, fireSelectionManagerEvent: true);
            }
            // An outline of several pieces is grouped so it moves as one object.
            if (target.Length > 1)
            {
                // The group is created empty and then filled with the outline pieces in target
                // order.
                IGroup group = manager.GroupManager.Create("", false, true);
                foreach (IFreeForm freeForm2 in target)
                {
                    group.Add(freeForm2);
                }
            }
        }
    }
}
