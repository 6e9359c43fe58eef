/*
 * Looks up the display wrapper for an untyped value, such as one coming from a binding.
 */
using System.Collections.ObjectModel;

namespace TORMENEX.Core.DisplayObject
{
    public static class PropertyDisplayObjectExtension
    {
        public static PropertyDisplayObject<T> GetDisplayObject<T>(this ObservableCollection<PropertyDisplayObject<T>> collection, object modelValue)
        {
            // A null or differently typed value fails this test, so the method returns null
            // instead of throwing.
            if (modelValue is T)
            {
                return PropertyDisplayObject<T>.SearchObjectFromCollection(collection, (T)modelValue);
            }
            return null;

        }

    }
}
