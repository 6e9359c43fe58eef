/*
 * Turns each OffsetSelectedOriginalLine value into the label and icon for what happens to the
 * original line after an offset: delete it, set it to draw, or leave it.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Figure;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class OffsetOriginalLineDisplayObjectCreator : PropertyDisplayObjectCreator<OffsetSelectedOriginalLine>
    {
        protected override string GetDisplayName(OffsetSelectedOriginalLine modelValue)
        {
            // Del and Draw are matched explicitly; every other value, whatever its name, is shown
            // as leave.
            switch (modelValue)
            {
                case OffsetSelectedOriginalLine.Del:
                    return Resources.SELECTION_SELECTED_ORIGINAL_LINE_DELETE;
                case OffsetSelectedOriginalLine.Draw:
                    return Resources.SELECTION_SELECTED_ORIGINAL_LINE_SET_TO_DRAW;
                default:
                    return Resources.SELECTION_SELECTED_ORIGINAL_LINE_LEAVE;
            }
        }

        protected override string GetImagePath(OffsetSelectedOriginalLine modelValue)
        {
            var imageService = CDI.Resolve<IImagePathService>();
            ImageResourceTypes imageType;
            // Follows the same cases as GetDisplayName, so every value gets a matching label and
            // icon, with the leave pair as the fallback.
            switch (modelValue)
            {
                case OffsetSelectedOriginalLine.Del:
                    imageType = ImageResourceTypes.Offset_Line_Delete;
                    break;
                case OffsetSelectedOriginalLine.Draw:
                    imageType = ImageResourceTypes.Offset_Line_Draw;
                    break;
                default:
                    imageType = ImageResourceTypes.Offset_Line_Leave;
                    break;
            }
            return imageService.GetImagePath(imageType);
        }
    }
}
