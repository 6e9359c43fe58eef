/*
 * Turns each FittingDirection value into a tooltip string from the string resources and an icon
 * path from the image path service, so the choices for which way text fitted along a path runs can
 * be shown with a label and picture.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Text;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    /// <summary>
    /// Supplies the label and icon for the direction along the path that fitted text follows.
    /// </summary>
    public class PathFittingDirectionDisplayObjectCreator : PropertyDisplayObjectCreator<FittingDirection>
    {
        protected override string GetDisplayName(FittingDirection modelValue)
        {
            switch (modelValue)
            {
                case FittingDirection.StartToEnd:
                    return Resources.TOOLTIP_START_TO_END;
                case FittingDirection.EndToStart:
                    return Resources.TOOLTIP_END_TO_START;
                default:
                    // Any other direction value gets the generic path direction label and the None
                    // image type.
                    return Resources.TOOLTIP_PATH_DIRECTION;
            }
        }

        protected override string GetImagePath(FittingDirection modelValue)
        {
            // The image path service is resolved from the container on every call, not kept in a
            // field.
            var imageService = CDI.Resolve<IImagePathService>();
            ImageResourceTypes imageType;
            // This switch and the one in GetDisplayName must list the same directions, or one
            // direction gets a specific label with the None icon, or the reverse.
            switch (modelValue)
            {
                case FittingDirection.StartToEnd:
                    imageType = ImageResourceTypes.PathFitting_Direction_StartToEnd;
                    break;
                case FittingDirection.EndToStart:
                    imageType = ImageResourceTypes.PathFitting_Direction_EndToStart;
                    break;
                default:
                    imageType = ImageResourceTypes.None;
                    break;
            }
            return imageService.GetImagePath(imageType);
        }
    }
}
