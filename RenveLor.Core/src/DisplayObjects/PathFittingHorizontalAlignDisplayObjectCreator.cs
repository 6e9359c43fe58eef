/*
 * Turns each AlignPosition value into the tooltip text and icon for horizontal alignment in path
 * fitting.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Text;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class PathFittingHorizontalAlignDisplayObjectCreator : PropertyDisplayObjectCreator<AlignPosition>
    {
        protected override string GetDisplayName(AlignPosition modelValue)
        {
            // Left, Center, Right and Distribute each get their own tooltip. Any other value gets
            // the generic horizontal-alignment tooltip instead of an error.
            switch (modelValue)
            {
                case AlignPosition.Left:
                    return Resources.TOOLTIP_HORIZONTAL_ALIGNMENT_LEFT;
                case AlignPosition.Center:
                    return Resources.TOOLTIP_HORIZONTAL_ALIGNMENT_CENTER;
                case AlignPosition.Right:
                    return Resources.TOOLTIP_HORIZONTAL_ALIGNMENT_RIGHT;
                case AlignPosition.Distribute:
                    return Resources.TOOLTIP_HORIZONTAL_ALIGNMENT_DISTRIBUTE;
                default:
                    return Resources.TOOLTIP_HORIZONTAL_ALIGNMENT;
            }
        }

        /// <summary>
        /// Resolves the image service on each call rather than keeping a reference.
        /// </summary>
        protected override string GetImagePath(AlignPosition modelValue)
        {
            var imageService = CDI.Resolve<IImagePathService>();
            ImageResourceTypes imageType;
            switch (modelValue)
            {
                case AlignPosition.Left:
                    imageType = ImageResourceTypes.PathFitting_Horizontal_Left;
                    break;
                case AlignPosition.Center:
                    imageType = ImageResourceTypes.PathFitting_Horizontal_Center;
                    break;
                case AlignPosition.Right:
                    imageType = ImageResourceTypes.PathFitting_Horizontal_Right;
                    break;
                case AlignPosition.Distribute:
                    imageType = ImageResourceTypes.PathFitting_Horizontal_Distribute;
                    break;
                // Unlisted values map to ImageResourceTypes.None, which is passed to the image
                // service like any other type. The path it yields for None depends on that
                // service.
                default:
                    imageType = ImageResourceTypes.None;
                    break;
            }
            return imageService.GetImagePath(imageType);
        }
    }
}
