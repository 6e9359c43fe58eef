/*
 * Wraps a model value with caller-supplied functions that turn it into a display name, an image
 * path and a description, each worked out again from the current value on every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TORMENEX.Core.DisplayObject
{
    public class PropertyDisplayObject<T>
    {
        private Func<T, string> getDisplayName;
        private Func<T, string> getImagePath;
        private Func<T, string> getDisplayDescription;

        /// <summary>
        /// A missing function yields an empty string, and because ModelValue is passed in on each
        /// read, setting it changes all three texts at once.
        /// </summary>
        public string DisplayName => getDisplayName?.Invoke(ModelValue) ?? "";
        public string ImagePath => getImagePath?.Invoke(ModelValue) ?? "";
        public string DisplayDescription => getDisplayDescription?.Invoke(ModelValue) ?? "";
        public T ModelValue { get; set; }

        public PropertyDisplayObject(Func<T, string> getDisplayName, T modelValue, Func<T, string> getImagePath = null, Func<T, string> getDisplayDescription = null)
        {
            this.getDisplayName = getDisplayName;
            this.getImagePath = getImagePath;
            this.getDisplayDescription = getDisplayDescription;
            this.ModelValue = modelValue;
        }

        /// <summary>
        /// Hashing follows the wrapped value, but Equals is not overridden, so equality between
        /// wrappers stays by reference.
        /// </summary>
        public override int GetHashCode() => ModelValue.GetHashCode();
        public override string ToString() => DisplayName;

        /// <summary>
        /// Returns the first wrapper whose value matches by static Equals, which also pairs two
        /// nulls, or null when none matches.
        /// </summary>
        public static PropertyDisplayObject<T> SearchObjectFromCollection(ObservableCollection<PropertyDisplayObject<T>> collection, T modelValue)
        {
            // Compares each wrapper's model value with the value looked for.
            return collection.FirstOrDefault(e => Equals(e.ModelValue, modelValue));
        }
    }
}
