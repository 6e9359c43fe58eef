using ScanCanvas.Fcmxcore;
using ScanCanvas.Selection;
using System.Collections.Generic;
using System.Linq;

namespace ScanCanvas.Fcmx
{
    /// <summary>
    /// Selected object ids and the selection rotation, kept so the selection can be restored after
    /// loading.
    /// </summary>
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
            return new EditorSelectionSection
            {
                Angle = manager.SelectionGroup.Angle,
                Ids = manager.Items.Select(p => p.Id).ToArray(),
            };
        }

        /// <summary>
        /// 復元
        /// </summary>
        public static FcmxEditorSelectionSection FromXml(EditorSelectionSection selection)
        {
            return new FcmxEditorSelectionSection(
                selectedObjectIDList: selection.Ids != null ? selection.Ids.ToList() : new List<int>(),
                angle: selection.Angle);
        }
    }
}
