/*
 * Registers named NSCursors and applies them to views or globally. Generic overloads key every
 * entry by name.ToString(), so an enum value such as CursorTypes.Crosshair is stored under
 * "Crosshair". CursorToCursorType can later parse that name back into a type. Names are unique:
 * registering an existing name fails until it is unregistered.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using ScanCanvas.Canvas;

namespace ScanCanvas.InputDevices
{
    public class UserCursor : IUserCursor
    {
        Dictionary<string, NSCursor> mUserCursors;

        public UserCursor()
        {
            mUserCursors = new Dictionary<string, NSCursor>();
        }

        /// <summary>
        /// A PanelWrapper is unwrapped to its container; any other target must itself implement
        /// ICursorView.
        /// </summary>
        private ICursorView AsView(object target)
        {
            PanelWrapper wrapper = target as PanelWrapper;
            if (wrapper != null)
            {
                return wrapper.Container as ICursorView;
            }
            return target as ICursorView;
        }

        public bool Assign<T>(T name, object target, bool force = false)
        {
            // Forwards with the name's string form only.
            return Assign(name.ToString(), target);
        }

        public bool Assign(string name, object target)
        {
            ICursorView view = AsView(target);
            if (view != null && mUserCursors.ContainsKey(name))
            {
                // Only succeeds when the target resolves to a cursor view and the name is
                // registered; otherwise nothing is changed and false is returned.
                view.SetCursor(mUserCursors[name], null);
                return true;
            }
            return false;
        }

        public void Unassign(object target)
        {
            AsView(target)?.ResetCursor();
        }

        public bool Registered<T>(T name)
        {
            return Registered(name.ToString());
        }

        public bool Registered(string name)
        {
            return mUserCursors.ContainsKey(name);
        }

        public bool Register<T>(T name, object cursor)
        {
            return Register(name.ToString(), cursor);
        }

        public bool Register(string name, object cursor)
        {
            NSCursor c = cursor as NSCursor;
            // Rejects objects that are not NSCursor and names already in use, returning false
            // without replacing the existing entry.
            if (c != null && !Registered(name))
            {
                mUserCursors.Add(name, c);
                return true;
            }
            return false;
        }

        public bool Unregister<T>(T name)
        {
            return Unregister(name.ToString());
        }

        public bool Unregister(string name)
        {
            return mUserCursors.Remove(name);
        }

        public void SetGlobal<T>(T name)
        {
            SetGlobal(name.ToString());
        }

        public void SetGlobal(string name)
        {
            NSCursor cursor = GetCursor(name);
            if (cursor == null)
            {
                /// when no user cursor is registered, fall back to the arrow cursor
                Global.InputDevices.Mouse.Cursor = CursorTypes.Arrow;
            }
            else
            {
                MouseDevice.RawCursor = cursor;
            }
        }

        public object GetCursor<T>(T name)
        {
            return GetCursor(name.ToString());
        }

        public NSCursor GetCursor(string name)
        {
            if (!Registered(name))
            {
                return null;
            }
            return mUserCursors[name];
        }

        internal string CursorToName(NSCursor cursor)
        {
            foreach (var kv in mUserCursors)
            {
                // Matches by reference and returns the first registered name for that cursor, or
                // an empty string when none matches.
                if (kv.Value == cursor)
                {
                    return kv.Key;
                }
            }
            return "";
        }

        public CursorTypes? CursorToCursorType(NSCursor cursor)
        {
            CursorTypes type = CursorTypes.None;
            // Enum.TryParse also accepts numeric strings, so a cursor registered under a name like
            // "2" maps to that numeric value; an empty name fails and yields null.
            if (Enum.TryParse(CursorToName(cursor), out type))
            {
                return type;
            }
            return null;
        }
    }
}
