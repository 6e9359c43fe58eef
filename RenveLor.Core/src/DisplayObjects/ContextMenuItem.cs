/*
 * Context menu entry model with two shapes: a named item bound to a command with an empty child
 * collection, or a separator built by the parameterless constructor.
 */
using System.Collections.ObjectModel;
using TORMENEX.Core.Interface;
using System.Windows.Input;

namespace RenveLor.Core.DisplayObjects
{
    public class ContextMenuItem : IContextMenuItemContext
    {
        public ContextMenuItem(string name, ICommand command)
        {
            this.DisplayName = name;
            this.Command = command;
            this.IsSeparator = false;
            this.Children = new ObservableCollection<IContextMenuItemContext>();
        }

        /// <summary>
        /// The separator form has an empty name, no command and a null Children, so code that walks
        /// submenus must check for null.
        /// </summary>
        public ContextMenuItem()
        {
            this.DisplayName = "";
            this.Command = null;
            this.IsSeparator = true;
            this.Children = null;
        }

        public ICommand Command { get; set; }
        public string DisplayName { get; set; }

        /// <summary>
        /// Always reports true, and any assigned value is discarded.
        /// </summary>
        public bool Visibility
        {
            get => true;
            set
            {
            }
        }

        public bool IsSeparator { get; set; }
        public ObservableCollection<IContextMenuItemContext> Children { get; set; }

        /// <summary>
        /// Unchecked by default. Subclasses such as AttributeContextMenuItem override it.
        /// </summary>
        public virtual bool IsChecked => false;
    }
}
