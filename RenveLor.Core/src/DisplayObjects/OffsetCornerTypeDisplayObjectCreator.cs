/*
 * Turns each OffsetCornerType value into the label and icon used when choosing an offset's corner
 * style.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Figure;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class OffsetCornerTypeDisplayObjectCreator : PropertyDisplayObjectCreator<OffsetCornerType>
    {
        protected override string GetDisplayName(OffsetCornerType modelValue)
        {
            // Round gets the round label; every other value, not only Bevel, falls to the bevel
            // label.
            return modelValue == OffsetCornerType.Round ? Resources.SELECTION_CORNER_TYPE_ROUND : Resources.SELECTION_CORNER_TYPE_BEVEL;
        }

        protected override string GetImagePath(OffsetCornerType modelValue)
        {
            var imageService = CDI.Resolve<IImagePathService>();
            // Uses the same two-way test as the label, so label and icon always agree.
            var cornerType = modelValue == OffsetCornerType.Round ? ImageResourceTypes.Offset_Corner_Round : ImageResourceTypes.Offset_Corner_Bevel;
            return imageService.GetImagePath(cornerType);
        }
    }
}
