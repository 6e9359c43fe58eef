/*
 * Base for per-type factories: a subclass supplies the naming rules as overrides and gets single
 * wrappers or whole observable collections, by default one wrapper per member of an enum T.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TORMENEX.Core.DisplayObject
{
    public abstract class PropertyDisplayObjectCreator<T>
    {
        protected abstract string GetDisplayName(T modelValue);

        /// <summary>
        /// Create hands this method to every wrapper, so reading DisplayDescription (and ImagePath
        /// below) throws unless a subclass overrides it.
        /// </summary>
        protected virtual string GetDisplayDescription(T modelValue)
        {
            throw new NotImplementedException();
        }

        protected virtual string GetImagePath(T modelValue)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Going through object lets a value of T be cast to any other type; a mismatch throws
        /// InvalidCastException.
        /// </summary>
        protected Type Cast<Type>(T genericValue) => (Type)(object)genericValue;

        public PropertyDisplayObject<T> Create(T modelValue)
        {
            return new PropertyDisplayObject<T>(GetDisplayName, modelValue, GetImagePath, GetDisplayDescription);
        }

        public ObservableCollection<PropertyDisplayObject<T>> CreatePropertyObservableCollection(IEnumerable<T> modelValueCollection)
        {
            return new ObservableCollection<PropertyDisplayObject<T>>(modelValueCollection.Select(Create));
        }

        private ObservableCollection<PropertyDisplayObject<T>> CreatePropertyObservableCollection(Type type)
        {
            // Enum.GetValues throws ArgumentException unless the type is an enum, so this default
            // works only when T is one.
            return CreatePropertyObservableCollection(Enum.GetValues(type).OfType<T>());
        }

        /// <summary>
        /// Virtual so a subclass can supply its own list instead of every enum member.
        /// </summary>
        public virtual ObservableCollection<PropertyDisplayObject<T>> CreatePropertyObservableCollection()
        {
            return CreatePropertyObservableCollection(typeof(T));
        }

    }
}
