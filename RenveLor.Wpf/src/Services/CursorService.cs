/*
 * Turns cursor kinds into WPF cursors and registers them, either under a key chosen by the caller
 * or with a tool for one of its states. Kinds with a system equivalent use the built-in cursor.
 * The rest are converted from vector XAML resources each time they are requested, so registrations
 * made at different times hold separate cursor objects.
 */
using TORMENEX.Utils;
using RenveLor.Core.Services;
using RenveLor.Wpf.Views;
using ScanCanvas;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace RenveLor.Wpf.Services
{
    public class CursorService : ICursorService
    {
        /// <summary>
        /// The key can be of any type. It is passed unchanged, together with the resolved cursor,
        /// to Global.UserCursor.
        /// </summary>
        public void RegisterUserCursor<T>(T key, CursorKind cursorKind)
        {
            Global.UserCursor.Register(key, this.GetCursor(cursorKind));
        }

        /// <summary>
        /// The state number belongs to the tool. This method only resolves the cursor and hands
        /// both to the tool.
        /// </summary>
        public void RegisterToolModeCursor(IToolBase tool, int state, CursorKind cursorKind)
        {
            tool.RegistCursor(state, this.GetCursor(cursorKind));
        }

        /// <summary>
        /// Kinds served by built-in system cursors.
        /// </summary>
        private static readonly Dictionary<CursorKind, Cursor> defaultCursorDictionary = new Dictionary<CursorKind, Cursor>()
        {
            { CursorKind.Arrow, Cursors.Arrow },
            { CursorKind.InputText, Cursors.IBeam },
            { CursorKind.SizeNESW, Cursors.SizeNESW },
            { CursorKind.SizeNS, Cursors.SizeNS },
            { CursorKind.SizeNWSE, Cursors.SizeNWSE },
            { CursorKind.SizeWE, Cursors.SizeWE },
            { CursorKind.Wait, Cursors.Wait },
        };

        /// <summary>
        /// Kinds drawn from vector resources and converted to cursors.
        /// </summary>
        private static readonly Dictionary<CursorKind, Uri> customCursorDictionary =new Dictionary<CursorKind, Uri>()
        {
            {CursorKind.Select, new Uri("/Resources/Cursor/cur_select.xaml", UriKind.Relative)},
            {CursorKind.Move, new Uri("/Resources/Cursor/cur_select_move.xaml", UriKind.Relative)},
            {CursorKind.MovePoint, new Uri("/Resources/Cursor/cur_select_move_point.xaml", UriKind.Relative)},
            {CursorKind.AddPoint, new Uri("/Resources/Cursor/cur_path_add.xaml", UriKind.Relative)},
            {CursorKind.Rotate, new Uri("/Resources/Cursor/cur_rotate.xaml", UriKind.Relative)},
            {CursorKind.HandOpen, new Uri("/Resources/Cursor/cur_hand.xaml", UriKind.Relative)},
            {CursorKind.HandClose, new Uri("/Resources/Cursor/cur_hand_clicked.xaml", UriKind.Relative)},
            {CursorKind.ZoomPlus, new Uri("/Resources/Cursor/cur_zoom_in.xaml", UriKind.Relative)},
            {CursorKind.ZoomMinus, new Uri("/Resources/Cursor/cur_zoom_out.xaml", UriKind.Relative)},
            {CursorKind.InputPath, new Uri("/Resources/Cursor/cur_path.xaml", UriKind.Relative)},
            {CursorKind.InputFreehand, new Uri("/Resources/Cursor/cur_freehand.xaml", UriKind.Relative)},
            {CursorKind.InputRhinestone, new Uri("/Resources/Cursor/cur_path_rhinestone.xaml", UriKind.Relative)},
            {CursorKind.IncreaseStroke, new Uri("/Resources/Cursor/cur_stroke_increase.xaml", UriKind.Relative)},
            {CursorKind.ReduceStroke, new Uri("/Resources/Cursor/cur_stroke_reduce.xaml", UriKind.Relative)},
            {CursorKind.Erase, new Uri("/Resources/Cursor/cur_stroke_erase.xaml", UriKind.Relative)}
        };

        /// <summary>
        /// A kind in neither dictionary throws KeyNotFoundException.
        /// </summary>
        private Cursor GetCursor(CursorKind cursorKind)
        {
            // System cursors are checked first, so a kind added to both dictionaries would use the
            // built-in cursor.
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
