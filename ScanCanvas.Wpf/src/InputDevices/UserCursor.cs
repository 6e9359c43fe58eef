using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ScanCanvas.Canvas;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// 名前付きのWPFカーソルの登録簿です。Names are keyed by ToString(), so an enum value and its
    /// name string address the same entry.
    /// </summary>
    public class UserCursor : IUserCursor
    {
        Dictionary<string, Cursor> mUserCursors = new Dictionary<string, Cursor>();

        /// <summary>
        /// A PanelWrapper is unwrapped to its Container.
        /// </summary>
        private static FrameworkElement AsElement(object target)
        {
            if (target is PanelWrapper wrapper)
            {
                return wrapper.Container;
            }
            return target as FrameworkElement;
        }

        /// <summary>
        /// 要素にカーソルを割り当てます。A CursorTypes value that is not registered uses the
        /// system cursor of that shape. Returns false and changes nothing when the target is not an
        /// element or there is no such cursor.
        /// </summary>
        public bool Assign<T>(T name, object target, bool force = false)
        {
            var element = AsElement(target);
            var cursor = MouseDevice.ToCursor(name);
            if (element == null || cursor == null)
            {
                return false;
            }
            element.Cursor = cursor;
            return true;
        }

        /// <summary>
        /// 要素のカーソルを親から継ぐ状態に戻します。
        /// </summary>
        public void Unassign(object target)
        {
            AsElement(target)?.ClearValue(FrameworkElement.CursorProperty);
        }

        public bool Registered<T>(T name)
        {
            return mUserCursors.ContainsKey(name.ToString());
        }

        /// <summary>
        /// The first registration wins. Duplicate names and objects that are not a Cursor are
        /// rejected with false.
        /// </summary>
        public bool Register<T>(T name, object cursor)
        {
            if (cursor is Cursor c && !Registered(name))
            {
                mUserCursors.Add(name.ToString(), c);
                return true;
            }
            return false;
        }

        public bool Unregister<T>(T name)
        {
            return mUserCursors.Remove(name.ToString());
        }

        /// <summary>
        /// カーソルを今のカーソルにします。As with Assign, an unregistered CursorTypes value shows
        /// the system cursor of that shape; any other unregistered name shows the arrow.
        /// </summary>
        public void SetGlobal<T>(T name)
        {
            if (MouseDevice.ToCursor(name) is Cursor cursor)
            {
                Mouse.SetCursor(cursor);
            }
            else
            {
                Global.InputDevices.Mouse.Cursor = CursorTypes.Arrow;
            }
        }

        /// <summary>
        /// Returns null for an unregistered name.
        /// </summary>
        public object GetCursor<T>(T name)
        {
            mUserCursors.TryGetValue(name.ToString(), out var cursor);
            return cursor;
        }
    }
}
