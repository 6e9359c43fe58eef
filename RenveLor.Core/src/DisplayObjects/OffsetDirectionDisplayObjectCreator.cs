/*
 * Turns each OffsetDirection value into the label and icon used when choosing which way an offset
 * runs.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Figure;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class OffsetDirectionDisplayObjectCreator : PropertyDisplayObjectCreator<OffsetDirection>
    {
        protected override string GetDisplayName(OffsetDirection modelValue)
        {
            // Only Outward is tested explicitly; any other value is shown as inward.
            return modelValue == OffsetDirection.Outward ? Resources.SELECTION_OFFSET_DIRECTION_OUTWORD : Resources.SELECTION_OFFSET_DIRECTION_INWORD;
        }

        protected override string GetImagePath(OffsetDirection modelValue)
        {
            var imageService = CDI.Resolve<IImagePathService>();
            // Mirrors the label's test, so an unexpected value gets the inward icon as well as the
            // inward label.
            var offsetDirection = modelValue == OffsetDirection.Outward ? ImageResourceTypes.Offset_Direction_OutWard : ImageResourceTypes.Offset_Direction_InWard;
            return imageService.GetImagePath(offsetDirection);
        }
    }
}
