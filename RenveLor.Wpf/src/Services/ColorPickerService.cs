/*
 * Opens a modal color picker seeded with an initial ARGB value. It reports whether the user
 * confirmed, and returns the chosen value through the out parameter.
 */
using RenveLor.Core.Services;
using RenveLor.Wpf.Views;
using System;
using System.Linq;
using System.Windows;

namespace RenveLor.Wpf.Services
{
    class ColorPickerService : IColorPickerService
    {
        public bool ShowColorPicker(out UInt32 valueARGB, UInt32 initalARGB)
        {
            // Out parameters must be assigned on every path, so a cancelled dialog leaves 0 here.
            valueARGB = 0;

            var pickerWindow = new ColorPickerWindow(initalARGB);

            // The owner stays null when no window is active.
            pickerWindow.Owner = Application.Current.Windows.OfType<Window>()
                                            .SingleOrDefault((Window w) => { return w.IsActive; });

            // A null dialog result counts as cancel.
            if (pickerWindow.ShowDialog().GetValueOrDefault())
            {
                valueARGB = pickerWindow.SelectedColorValue;
                return true;
            }

            return false;
        }
    }
}
