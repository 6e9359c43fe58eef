/*
 * Names the weeding box types from localized resources and offers recursive, external offset and
 * fixed size as choices. The name mapping checks EXTERNAL_OFFSET and FIXED_SIZE explicitly.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Resources.Strings;
using ScanCanvas.Figure;
using System.Collections.ObjectModel;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class WeedingBoxTypeDisplayObjectCreator : PropertyDisplayObjectCreator<ScanCanvas.Figure.WeedBoxType>
    {
        protected override string GetDisplayName(ScanCanvas.Figure.WeedBoxType modelValue)
        {
            // Any value other than EXTERNAL_OFFSET or FIXED_SIZE, RECURSIVE included, gets the
            // SELECTION_WEEDING_RECRUSIVE label.
            return modelValue == ScanCanvas.Figure.WeedBoxType.EXTERNAL_OFFSET
                    ? Resources.SELECTION_WEEDING_BOX_TYPE_OFFSET
                    : (modelValue == ScanCanvas.Figure.WeedBoxType.FIXED_SIZE
                            ? Resources.SELECTION_WEEDING_BOX_TYPE_FIXED_SIZE
                            : Resources.SELECTION_WEEDING_RECRUSIVE);
        }

        public override ObservableCollection<PropertyDisplayObject<ScanCanvas.Figure.WeedBoxType>> CreatePropertyObservableCollection()
        {
            // RECURSIVE is listed first, so it comes first among the choices passed to the base,
            // even though it is the fall-through case when names are chosen.
            ScanCanvas.Figure.WeedBoxType[] unitArray
                    = {
                WeedBoxType.RECURSIVE,
                WeedBoxType.EXTERNAL_OFFSET,
                WeedBoxType.FIXED_SIZE
            };
            return base.CreatePropertyObservableCollection(unitArray);
        }
    }
}
