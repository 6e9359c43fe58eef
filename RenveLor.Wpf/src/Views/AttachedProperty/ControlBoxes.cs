/*
 * Window control buttons as bit flags, combinable with bitwise OR; None means no buttons.
 */
using System;
using System.Windows;

namespace RenveLor.Wpf.Views.AttachedProperty {
    [Flags]
    public enum ControlBoxes {
        None            = 0x00000000, // 0x00
        Maximize        = 0x00000001, // 0x01
        Minimize        = 0x00000002, // 0x02
        Control         = 0x00000004, // 0x04
    };
}
