/*
 * Holds one entry of a recent-files menu. The parameterless constructor makes a disabled separator
 * with no command, and the other makes a normal entry that is enabled unless told otherwise.
 */
using System.Windows.Input;

namespace RenveLor.Core.DisplayObjects
{
    public class RecentFilesMenuItem
    {
        public RecentFilesMenuItem(string name, string toolTip, ICommand command, bool isEnabled = true)
        {
            DisplayName = name;
            ToolTip = toolTip;
            Command = command;
            IsSeparator = false;
            IsEnabled = isEnabled;
        }

        public RecentFilesMenuItem()
        {
            // A separator gets an empty string rather than null, so its name is never null.
            DisplayName = string.Empty;
            ToolTip = null;
            Command = null;
            IsSeparator = true;
            IsEnabled = false;
        }

        public ICommand Command { get; set; }
        public string DisplayName { get; set; }
        public string ToolTip { get; set; }
        public bool IsSeparator { get; set; }
        public bool IsEnabled { get; set; }
    }
}
