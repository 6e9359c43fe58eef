/*
 * Describes one context menu entry: its label, command, visibility, separator flag, nested child
 * entries and a read-only checked state.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace TORMENEX.Core.Interface
{
    public interface IContextMenuItemContext
    {
        string DisplayName { get; set; }

        ICommand Command { get; set; }

        bool Visibility { get; set; }

        bool IsSeparator { get; set; }

        ObservableCollection<IContextMenuItemContext> Children { get; set; }

        bool IsChecked { get; }
    }
}
