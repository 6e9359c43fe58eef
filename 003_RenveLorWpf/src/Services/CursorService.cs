using TORMENEX.Utils;
using RenveLor.Core.Services;
using RenveLor.Wpf.Views;
using ScanCanvas;
using ScanCanvas.Global.InputDevices;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Mouse = ScanCanvas.Global.InputDevices.Mouse;

namespace RenveLor.Wpf.Services
{
    public class CursorService : ICursorService
    {
        public void RegisterUserCursor<T>(T key, CursorKind cursorKind)
        {
            Mouse.UserCursor.Register(key, this.GetCursor(cursorKind));
        }

        public void RegisterToolModeCursor(IToolBase tool, int state, CursorKind cursorKind)
        {
            tool.RegistCursor(state, this.GetCursor(cursorKind));
        }

        /// <summary>
        /// Kinds served by built-in system cursors.
        /// </summary>
        private static readonly Dictionary<CursorKind, Cursor> defaultCursorDictionary = new Dictionary<CursorKind, Cursor>()
        {
            { CursorKind.Normal, Cursors.Arrow },
            { CursorKind.Text, Cursors.IBeam },
            { CursorKind.ReverseDiagonalLineSizeFrame, Cursors.SizeNESW },
            { CursorKind.VerticalLineSizeFrame, Cursors.SizeNS },
            { CursorKind.DiagonalLineSizeFrame, Cursors.SizeNWSE },
            { CursorKind.HolizontalLineSizeFrame, Cursors.SizeWE },
            { CursorKind.Block, Cursors.Wait },
        };

        /// <summary>
        /// Kinds drawn from vector resources and converted to cursors.
        /// </summary>
        private static readonly Dictionary<CursorKind, Uri> customCursorDictionary =new Dictionary<CursorKind, Uri>()
        {
            {CursorKind.NormalSelect, new Uri("/Resources/Cursor/cur_select.xaml", UriKind.Relative)},
            {CursorKind.Direct, new Uri("/Resources/Cursor/cur_select_move.xaml", UriKind.Relative)},
            {CursorKind.DirectPoint, new Uri("/Resources/Cursor/cur_select_move_point.xaml", UriKind.Relative)},
            {CursorKind.BezierPathAddPoint, new Uri("/Resources/Cursor/cur_path_add.xaml", UriKind.Relative)},
            {CursorKind.Rotate, new Uri("/Resources/Cursor/cur_rotate.xaml", UriKind.Relative)},
            {CursorKind.HandDrag, new Uri("/Resources/Cursor/cur_hand.xaml", UriKind.Relative)},
            {CursorKind.HandDragClicked, new Uri("/Resources/Cursor/cur_hand_clicked.xaml", UriKind.Relative)},
            {CursorKind.Magnify, new Uri("/Resources/Cursor/cur_zoom_in.xaml", UriKind.Relative)},
            {CursorKind.Reduce, new Uri("/Resources/Cursor/cur_zoom_out.xaml", UriKind.Relative)},
            {CursorKind.BezierPath, new Uri("/Resources/Cursor/cur_path.xaml", UriKind.Relative)},
            {CursorKind.Hand, new Uri("/Resources/Cursor/cur_freehand.xaml", UriKind.Relative)},
            {CursorKind.RhinestonePath, new Uri("/Resources/Cursor/cur_path_rhinestone.xaml", UriKind.Relative)},
            {CursorKind.StrokeIncrease, new Uri("/Resources/Cursor/cur_stroke_increase.xaml", UriKind.Relative)},
            {CursorKind.StrokeReduce, new Uri("/Resources/Cursor/cur_stroke_reduce.xaml", UriKind.Relative)},
            {CursorKind.StrokeErase, new Uri("/Resources/Cursor/cur_stroke_erase.xaml", UriKind.Relative)}
        };

        /// <summary>
        /// A kind in neither dictionary throws KeyNotFoundException.
        /// </summary>
        private Cursor GetCursor(CursorKind cursorKind)
        {
            if (defaultCursorDictionary.ContainsKey(cursorKind))
            {
                return defaultCursorDictionary[cursorKind];
            }
            else
            {
                return this.GetCustomCursor(cursorKind);
            }
        }

        private Cursor GetCustomCursor(CursorKind cursorKind)
        {
            // The cursor is converted on every call, not cached.
            return VectorToCursorConverter.Convert(this.GetCursorUri(cursorKind));
        }

        private Uri GetCursorUri(CursorKind cursorKind)
        {
            return customCursorDictionary[cursorKind];
        }
    }
}
