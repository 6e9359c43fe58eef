/*
 * Supplies the names, descriptions and images for the image-trace methods and builds the list of
 * methods offered. Each mapping checks for OUTLINE_OPTION and COLOR_OPTION explicitly and treats
 * every other value as EIT. Outline and color are always offered. EIT is added last, and only when
 * the support service reports it as supported and CanvasAccessUtil.ActivatedEIT is set.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources.Strings;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class TraceProcTypeDisplayObjectCreator : PropertyDisplayObjectCreator<ImageTraceManager.TraceProcType>
    {
        protected override string GetDisplayName(ImageTraceManager.TraceProcType modelValue)
        {
            // Any value other than OUTLINE_OPTION or COLOR_OPTION gets the EIT title.
            return modelValue == ImageTraceManager.TraceProcType.OUTLINE_OPTION
                    ? Resources.LABEL_IMAGE_TRACE_METHOD_OUTLINE_TITLE
                    : (modelValue == ImageTraceManager.TraceProcType.COLOR_OPTION
                            ? Resources.LABEL_IMAGE_TRACE_METHOD_COLOR_TITLE
                            : Resources.LABEL_IMAGE_TRACE_METHOD_EIT_TITLE);
        }

        protected override string GetDisplayDescription(ImageTraceManager.TraceProcType modelValue)
        {
            return modelValue == ImageTraceManager.TraceProcType.OUTLINE_OPTION
                    ? Resources.LABEL_IMAGE_TRACE_METHOD_OUTLINE_BODY
                    : (modelValue == ImageTraceManager.TraceProcType.COLOR_OPTION
                            ? Resources.LABEL_IMAGE_TRACE_METHOD_COLOR_BODY
                            : Resources.LABEL_IMAGE_TRACE_METHOD_EIT_BODY);
        }

        protected override string GetImagePath(ImageTraceManager.TraceProcType modelValue)
        {
            // The service is resolved on each call, and any value that is not outline or color
            // gets the ImageTrace_EIT image.
            var service = Models.CDI.Resolve<IImagePathService>();
            return modelValue == ImageTraceManager.TraceProcType.OUTLINE_OPTION
                  ? service.GetImagePath(ImageResourceTypes.ImageTrace_Outline)
                  : (modelValue == ImageTraceManager.TraceProcType.COLOR_OPTION
                          ? service.GetImagePath(ImageResourceTypes.ImageTrace_Color)
                          : service.GetImagePath(ImageResourceTypes.ImageTrace_EIT));
        }

        public override ObservableCollection<PropertyDisplayObject<ImageTraceManager.TraceProcType>> CreatePropertyObservableCollection()
        {
            var unitArray = new List<ImageTraceManager.TraceProcType>
                {
                    ImageTraceManager.TraceProcType.OUTLINE_OPTION,
                    ImageTraceManager.TraceProcType.COLOR_OPTION,
                };
            // Both conditions must hold. Because of short-circuit evaluation, ActivatedEIT is not
            // read when EIT is unsupported.
            if (Models.CDI.Resolve<ISupportFunctionService>().IsEITSupported()
                && CanvasAccessUtil.ActivatedEIT)
            {
                unitArray.Add(ImageTraceManager.TraceProcType.EIT_OPTION);
            }
            return base.CreatePropertyObservableCollection(unitArray);
        }
    }
}
