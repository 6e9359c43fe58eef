/*
 * Supplies the display text and the image path for each CanvasAreaDirection value by asking the
 * shared CanvasAreaSizeManager instance, so direction labels and icons come from one place.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;

namespace RenveLor.Core.DisplayObjects
{
    public class CanvasAreaDirectionDisplayObjectCreator : PropertyDisplayObjectCreator<CanvasAreaDirection>
    {
        protected override string GetDisplayName(CanvasAreaDirection modelValue)
        {
            return CanvasAreaSizeManager.Instance.GetDirectionDisplayString(modelValue);
        }

        protected override string GetImagePath(CanvasAreaDirection modelValue)
        {
            return CanvasAreaSizeManager.Instance.GetDirectionImagePath(modelValue);
        }

    }
}
