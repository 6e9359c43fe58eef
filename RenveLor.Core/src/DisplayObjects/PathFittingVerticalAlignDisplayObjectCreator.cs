/*
 * Turns each GeometryPosition value into the tooltip text and icon for vertical alignment in path
 * fitting, and limits the offered choices to three positions.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using ScanCanvas.Text;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class PathFittingVerticalAlignDisplayObjectCreator : PropertyDisplayObjectCreator<GeometryPosition>
    {
        protected override string GetDisplayName(GeometryPosition modelValue)
        {
            // Bottom, Middle and Top each get their own tooltip; anything else gets the generic
            // vertical-alignment tooltip.
            switch (modelValue)
            {
                case GeometryPosition.Bottom:
                    return Resources.TOOLTIP_VERTICAL_ALIGNMENT_BOTTOM;
                case GeometryPosition.Middle:
                    return Resources.TOOLTIP_VERTICAL_ALIGNMENT_MIDDLE;
                case GeometryPosition.Top:
                    return Resources.TOOLTIP_VERTICAL_ALIGNMENT_TOP;
                default:
                    return Resources.TOOLTIP_VERTICAL_ALIGNMENT;
            }
        }

        protected override string GetImagePath(GeometryPosition modelValue)
        {
            var imageService = CDI.Resolve<IImagePathService>();
            ImageResourceTypes imageType;
            switch (modelValue)
            {
                case GeometryPosition.Bottom:
                    imageType = ImageResourceTypes.PathFitting_Vertical_Bottom;
                    break;
                case GeometryPosition.Middle:
                    imageType = ImageResourceTypes.PathFitting_Vertical_Middle;
                    break;
                case GeometryPosition.Top:
                    imageType = ImageResourceTypes.PathFitting_Vertical_Top;
                    break;
                // Any other value maps to ImageResourceTypes.None, and the image service decides
                // what that yields.
                default:
                    imageType = ImageResourceTypes.None;
                    break;
            }
            return imageService.GetImagePath(imageType);
        }

        /// <summary>
        /// Passes an explicit list instead of every enum value, so only Bottom, Middle and Top are
        /// offered, in that order. The fallback branches above then matter only for values supplied
        /// some other way.
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<PropertyDisplayObject<GeometryPosition>> CreatePropertyObservableCollection()
        {
            var positions = new[] { GeometryPosition.Bottom, GeometryPosition.Middle, GeometryPosition.Top };
            return base.CreatePropertyObservableCollection(positions);
        }
    }
}
