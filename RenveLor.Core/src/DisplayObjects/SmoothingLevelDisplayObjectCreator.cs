/*
 * Gives the localized names of the three image-trace smoothing levels and offers those levels as
 * the choices built by the PropertyDisplayObjectCreator base.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;
using RenveLor.Resources.Strings;
using System.Collections.ObjectModel;

namespace RenveLor.Core.DisplayObjects
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public class SmoothingLevelDisplayObjectCreator : PropertyDisplayObjectCreator<ImageTraceManager.SmoothingLevel>
    {
        protected override string GetDisplayName(ImageTraceManager.SmoothingLevel modelValue)
        {
            switch (modelValue)
            {
                case ImageTraceManager.SmoothingLevel.LOW: return Resources.LABEL_IMAGE_TRACE_EIT_SMOOTHNESS_LOW;
                case ImageTraceManager.SmoothingLevel.MEDIUM: return Resources.LABEL_IMAGE_TRACE_EIT_SMOOTHNESS_MID;
                case ImageTraceManager.SmoothingLevel.HIGH: return Resources.LABEL_IMAGE_TRACE_EIT_SMOOTHNESS_HIGH;
            }
            // A value other than LOW, MEDIUM or HIGH gets an empty name.
            return "";
        }

        public override ObservableCollection<PropertyDisplayObject<ImageTraceManager.SmoothingLevel>> CreatePropertyObservableCollection()
        {
            // The choices are passed to the base in this order, LOW then MEDIUM then HIGH.
            ImageTraceManager.SmoothingLevel[] unitArray
                = {
                    ImageTraceManager.SmoothingLevel.LOW,
                    ImageTraceManager.SmoothingLevel.MEDIUM,
                    ImageTraceManager.SmoothingLevel.HIGH,
                  };
            return base.CreatePropertyObservableCollection(unitArray);
        }
    }
}
