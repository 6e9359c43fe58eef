/*
 * Supplies the display name for each CanvasAreaType value from the shared CanvasAreaSizeManager
 * instance. Unlike the direction creator, it overrides no image path.
 */
using TORMENEX.Core.DisplayObject;
using RenveLor.Core.Models;

namespace RenveLor.Core.DisplayObjects
{
    public class CanvasAreaTypeDisplayObjectCreator : PropertyDisplayObjectCreator<CanvasAreaType>
    {
        protected override string GetDisplayName(CanvasAreaType modelValue)
        {
            return CanvasAreaSizeManager.Instance.GetAreaTypeDisplayString(modelValue);
        }

    }
}
