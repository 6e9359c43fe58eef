/*
 * Saves and restores the current selection as the list of selected object ids plus the selection
 * group's rotation angle. ToXml reads both from the selection manager, and FromXml turns them back
 * into an immutable snapshot.
 */
using Fcmxcore;
using ScanCanvas.Selection;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    public class FcmxEditorSelectionSection
    {
        public List<int/*ObjectID*/> SelectedObjectIdList { get; }
        public double Angle { get; }

        FcmxEditorSelectionSection(List<int> selectedObjectIDList, double angle)
        {
            SelectedObjectIdList = selectedObjectIDList;
            Angle = angle;
        }

        /// <summary>
        /// xml化
        /// </summary>
        public static EditorSelectionSection ToXml(ISelectionManager manager)
        {
            // The collection initializer adds the Id of every selected item to the XML Id list, in
            // the order the selection manager lists them.
            return new EditorSelectionSection
            {
                Angle = manager.SelectionGroup.Angle,
                Id = { manager.Items.Select(p => p.Id) },
            };
        }

        /// <summary>
        /// 復元
        /// </summary>
        public static FcmxEditorSelectionSection FromXml(EditorSelectionSection selection)
        {
            // A missing Id list is read as an empty list, so later code can loop over the ids
            // without a null check.
            return new FcmxEditorSelectionSection(
                selectedObjectIDList: selection.Id != null ? selection.Id.ToList() : new List<int>(),
                angle: selection.Angle);
        }
    }
}
