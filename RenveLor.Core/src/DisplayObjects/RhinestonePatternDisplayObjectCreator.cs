/*
 * Supplies the name, description and image path for each rhinestone arrangement pattern to the
 * PropertyDisplayObjectCreator base, which turns them into display objects. Each override switches
 * on the pattern. The five named patterns each get their own entry, and any other value falls to
 * the default branch with the "none" label and the Rhinestone_None image. Names come from
 * localized string resources. Image paths come from an IImagePathService that is resolved through
 * Models.CDI each time one is requested.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using ScanCanvas.Rhinestone;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class RhinestonePatternDisplayObjectCreator : PropertyDisplayObjectCreator<RhinestoneManager.ArrangementPatterns>
    {
        protected override string GetDisplayName(RhinestoneManager.ArrangementPatterns modelValue)
        {
            // AlongLine, LatticeFill, ContourFill, CircularFill and FitFill map to their own title
            // resources. Any other value gets the none title.
            switch (modelValue)
            {
                case RhinestoneManager.ArrangementPatterns.AlongLine:      return Resources.LABEL_RHINESTONE_ALONG_LINE_TITLE;
                case RhinestoneManager.ArrangementPatterns.LatticeFill:    return Resources.LABEL_RHINESTONE_LATTICE_FILL_TITLE;
                case RhinestoneManager.ArrangementPatterns.ContourFill:    return Resources.LABEL_RHINESTONE_CONTOUR_FILL_TITLE;
                case RhinestoneManager.ArrangementPatterns.CircularFill:   return Resources.LABEL_RHINESTONE_CIRCULAR_FILL_TITLE;
                case RhinestoneManager.ArrangementPatterns.FitFill:        return Resources.LABEL_RHINESTONE_FIT_FILL_TITLE;
                default:                                                    return Resources.LABEL_RHINESTONE_NONE_TITLE;
            }
        }

        protected override string GetDisplayDescription(RhinestoneManager.ArrangementPatterns modelValue)
        {
            // Every branch, the default included, returns the same empty text, so no pattern has a
            // description.
            switch (modelValue)
            {
                case RhinestoneManager.ArrangementPatterns.AlongLine:      return "";
                case RhinestoneManager.ArrangementPatterns.LatticeFill:    return "";
                case RhinestoneManager.ArrangementPatterns.ContourFill:    return "";
                case RhinestoneManager.ArrangementPatterns.CircularFill:   return "";
                case RhinestoneManager.ArrangementPatterns.FitFill:        return "";
                default:                                                    return "";
            }
        }

        protected override string GetImagePath(RhinestoneManager.ArrangementPatterns modelValue)
        {
            // The service is resolved on every call rather than stored, so each image lookup goes
            // through Models.CDI again.
            var service = Models.CDI.Resolve<IImagePathService>();
            switch (modelValue)
            {
                case RhinestoneManager.ArrangementPatterns.AlongLine:      return service.GetImagePath(ImageResourceTypes.Rhinestone_AlongLine);
                case RhinestoneManager.ArrangementPatterns.LatticeFill:    return service.GetImagePath(ImageResourceTypes.Rhinestone_LatticeFill);
                case RhinestoneManager.ArrangementPatterns.ContourFill:    return service.GetImagePath(ImageResourceTypes.Rhinestone_ContourFill);
                case RhinestoneManager.ArrangementPatterns.CircularFill:   return service.GetImagePath(ImageResourceTypes.Rhinestone_CircularFill);
                case RhinestoneManager.ArrangementPatterns.FitFill:        return service.GetImagePath(ImageResourceTypes.Rhinestone_FitFill);
                // Values outside the five listed patterns use the Rhinestone_None image, matching
                // the none label in GetDisplayName.
                default: return service.GetImagePath(ImageResourceTypes.Rhinestone_None);
            }
        }
    }
}
