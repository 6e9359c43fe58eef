/*
 * Combines the insertion contract with a name, editing and selection flags, change notification,
 * equality and a DropAction taking two item contexts.
 */
using TORMENEX.Core.Utils;

using System;
using System.ComponentModel;

namespace TORMENEX.Core.Interface
{
    public interface IListBoxItemContext :  IEquatable<IListBoxItemContext>,  IInsertableItemContext, INotifyPropertyChanged
    {
        string Name { get; set; }

        bool IsEditing { get; set; }

        bool IsSelected { get; set; }

        Action<IListBoxItemContext, IListBoxItemContext> DropAction { get; set; }
    }


}
