/*
 * Lets a view set a cursor, optionally over a rectangle, reset it, or change it temporarily.
 */
using System;
using AppKit;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    internal interface ICursorView
    {
        void SetCursor(NSCursor cursor, Structures.Rect rect = null);
        void ResetCursor();
        IDisposable ChangeCursorTemporary();
    }
}
