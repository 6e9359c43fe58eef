using System;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 選択枠の表示に使う計算です。
    /// </summary>
    public static class UISelectionFrameUtils
    {
        /// <summary>
        /// Direction of each handle from the frame's centre, in degrees clockwise from the
        /// positive x axis (y grows downwards).
        /// </summary>
        static double HandleDirection(PointPosition position)
        {
            switch (position)
            {
                case PointPosition.CenterRight: return 0;
                case PointPosition.BottomRight: return 45;
                case PointPosition.BottomCenter: return 90;
                case PointPosition.BottomLeft: return 135;
                case PointPosition.CenterLeft: return 180;
                case PointPosition.TopLeft: return 225;
                case PointPosition.TopCenter: return 270;
                default: return 315;
            }
        }

        /// <summary>
        /// The resize cursor for a handle of a frame turned by angle: the handle's direction is
        /// turned with the frame and rounded to the nearest 45 degrees; e.g. the right-centre
        /// handle of a frame turned by 90 degrees gets the vertical cursor.
        /// </summary>
        public static CursorTypes GetSelectionPointCursor(double angle, PointPosition position)
        {
            var direction = HandleDirection(position) + angle;
            var step = (int)Math.Round(direction / 45);
            switch (((step % 4) + 4) % 4)
            {
                case 0: return CursorTypes.SizeWE;
                case 1: return CursorTypes.SizeNWSE;
                case 2: return CursorTypes.SizeNS;
                default: return CursorTypes.SizeNESW;
            }
        }
    }
}
