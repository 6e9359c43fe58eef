/*
 * Scroll request codes whose values 0 through 8 match the Win32 horizontal scroll-bar SB_
 * constants.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views.Behavior {
    public enum ScrollBarParam {
        SB_LINELEFT = 0,
        SB_LINERIGHT = 1,
        SB_PAGELEFT = 2,
        SB_PAGERIGHT = 3,
        SB_THUMBPOSITION = 4,
        SB_THUMBTRACK = 5,
        SB_LEFT = 6,
        SB_RIGHT = 7,
        SB_ENDSCROLL = 8,
    }
}
