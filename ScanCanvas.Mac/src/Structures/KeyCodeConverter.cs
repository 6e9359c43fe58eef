/*
 * Translates macOS virtual key codes into the program's own SCKey values with one switch, so later
 * key handling works with SCKey only. Each listed MacKeyCode member maps to the SCKey of the same
 * or nearly the same name, and two members fold into Enter. Any code not listed, including an int
 * that matches no MacKeyCode member, yields SCKey.None.
 */
namespace ScanCanvas.Structures
{
    public static class KeyCodeConverter
    {
        /// <summary>
        /// The cast to MacKeyCode accepts any int without checking, so a code with no named member
        /// reaches the default branch and comes back as SCKey.None instead of throwing.
        /// </summary>
        public static SCKey ToSCKey(int keyCode)
        {
            return ToSCKey((MacKeyCode) keyCode);
        }

        /// <summary>
        /// C# rejects two case labels with the same constant, so every MacKeyCode member named
        /// below has its own value. The cases are sorted by name, which has no effect on the
        /// result.
        /// </summary>
        public static SCKey ToSCKey(MacKeyCode keyCode)
        {
            switch (keyCode)
            {
                case MacKeyCode.A:
                    return SCKey.A;

                // Add keeps its own SCKey value and does not share one with any main-row key.
                case MacKeyCode.Add:
                    return SCKey.Add;

                case MacKeyCode.B:
                    return SCKey.B;

                case MacKeyCode.Backslash:
                    return SCKey.Backslash;

                case MacKeyCode.Backspace:
                    return SCKey.Backspace;

                case MacKeyCode.C:
                    return SCKey.C;

                case MacKeyCode.Capslock:
                    return SCKey.Capslock;

                case MacKeyCode.Comma:
                    return SCKey.Comma;

                case MacKeyCode.Currency:
                    return SCKey.Currency;

                case MacKeyCode.D:
                    return SCKey.D;

                // D0 through D9 map to the SCKey digits of the same name, kept apart from NumPad0
                // through NumPad9 further down.
                case MacKeyCode.D0:
                    return SCKey.D0;

                case MacKeyCode.D1:
                    return SCKey.D1;

                case MacKeyCode.D2:
                    return SCKey.D2;

                case MacKeyCode.D3:
                    return SCKey.D3;

                case MacKeyCode.D4:
                    return SCKey.D4;

                case MacKeyCode.D5:
                    return SCKey.D5;

                case MacKeyCode.D6:
                    return SCKey.D6;

                case MacKeyCode.D7:
                    return SCKey.D7;

                case MacKeyCode.D8:
                    return SCKey.D8;

                case MacKeyCode.D9:
                    return SCKey.D9;

                case MacKeyCode.Decimal:
                    return SCKey.Decimal;

                // Del is renamed on the way and becomes SCKey.Delete, while Backspace above stays
                // a separate SCKey.Backspace.
                case MacKeyCode.Del:
                    return SCKey.Delete;

                case MacKeyCode.Divide:
                    return SCKey.Divide;

                case MacKeyCode.Down:
                    return SCKey.Down;

                case MacKeyCode.E:
                    return SCKey.E;

                case MacKeyCode.End:
                    return SCKey.End;

                case MacKeyCode.Escape:
                    return SCKey.Escape;

                case MacKeyCode.F:
                    return SCKey.F;

                // Function keys run from F1 to F20. The cases appear in name order (F1, F10, F11,
                // …), but each maps to the same-numbered SCKey, so F10 gives SCKey.F10, not F2.
                case MacKeyCode.F1:
                    return SCKey.F1;

                case MacKeyCode.F10:
                    return SCKey.F10;

                case MacKeyCode.F11:
                    return SCKey.F11;

                case MacKeyCode.F12:
                    return SCKey.F12;

                case MacKeyCode.F13:
                    return SCKey.F13;

                case MacKeyCode.F14:
                    return SCKey.F14;

                case MacKeyCode.F15:
                    return SCKey.F15;

                case MacKeyCode.F16:
                    return SCKey.F16;

                case MacKeyCode.F17:
                    return SCKey.F17;

                case MacKeyCode.F18:
                    return SCKey.F18;

                case MacKeyCode.F19:
                    return SCKey.F19;

                case MacKeyCode.F2:
                    return SCKey.F2;

                case MacKeyCode.F20:
                    return SCKey.F20;

                case MacKeyCode.F3:
                    return SCKey.F3;

                case MacKeyCode.F4:
                    return SCKey.F4;

                case MacKeyCode.F5:
                    return SCKey.F5;

                case MacKeyCode.F6:
                    return SCKey.F6;

                case MacKeyCode.F7:
                    return SCKey.F7;

                case MacKeyCode.F8:
                    return SCKey.F8;

                case MacKeyCode.F9:
                    return SCKey.F9;

                case MacKeyCode.G:
                    return SCKey.G;

                case MacKeyCode.H:
                    return SCKey.H;

                case MacKeyCode.Home:
                    return SCKey.Home;

                case MacKeyCode.I:
                    return SCKey.I;

                // Ins becomes SCKey.Insert, one of the few cases whose name differs between the
                // two enums.
                case MacKeyCode.Ins:
                    return SCKey.Insert;

                case MacKeyCode.J:
                    return SCKey.J;

                case MacKeyCode.K:
                    return SCKey.K;

                case MacKeyCode.L:
                    return SCKey.L;

                case MacKeyCode.Left:
                    return SCKey.Left;

                case MacKeyCode.Leftbracket:
                    return SCKey.Leftbracket;

                case MacKeyCode.M:
                    return SCKey.M;

                case MacKeyCode.Minus:
                    return SCKey.Minus;

                case MacKeyCode.N:
                    return SCKey.N;

                // Keypad digits keep their own NumPad values, so a caller can tell keypad 5 from
                // top-row 5 (D5).
                case MacKeyCode.NumPad0:
                    return SCKey.NumPad0;

                case MacKeyCode.NumPad1:
                    return SCKey.NumPad1;

                case MacKeyCode.NumPad2:
                    return SCKey.NumPad2;

                case MacKeyCode.NumPad3:
                    return SCKey.NumPad3;

                case MacKeyCode.NumPad4:
                    return SCKey.NumPad4;

                case MacKeyCode.NumPad5:
                    return SCKey.NumPad5;

                case MacKeyCode.NumPad6:
                    return SCKey.NumPad6;

                case MacKeyCode.NumPad7:
                    return SCKey.NumPad7;

                case MacKeyCode.NumPad8:
                    return SCKey.NumPad8;

                case MacKeyCode.NumPad9:
                    return SCKey.NumPad9;

                // Keypad Enter folds into SCKey.Enter, the same value Return yields below, so
                // after conversion the two keys cannot be told apart.
                case MacKeyCode.NumPadEnter:
                    return SCKey.Enter;

                case MacKeyCode.Numlock:
                    return SCKey.Numlock;

                case MacKeyCode.O:
                    return SCKey.O;

                case MacKeyCode.P:
                    return SCKey.P;

                // PadSub and Padmult become SCKey.Subtract and SCKey.Multiply. The main-row Minus
                // stays SCKey.Minus, so the keypad minus and the main-row minus remain distinct.
                case MacKeyCode.PadSub:
                    return SCKey.Subtract;

                case MacKeyCode.Padmult:
                    return SCKey.Multiply;

                case MacKeyCode.PageDown:
                    return SCKey.PageDown;

                case MacKeyCode.PageUp:
                    return SCKey.PageUp;

                case MacKeyCode.Period:
                    return SCKey.Period;

                case MacKeyCode.Q:
                    return SCKey.Q;

                case MacKeyCode.Quote:
                    return SCKey.Quote;

                case MacKeyCode.R:
                    return SCKey.R;

                // Return also maps to Enter; see NumPadEnter above.
                case MacKeyCode.Return:
                    return SCKey.Enter;

                case MacKeyCode.Right:
                    return SCKey.Right;

                case MacKeyCode.Rightbracket:
                    return SCKey.Rightbracket;

                case MacKeyCode.S:
                    return SCKey.S;

                case MacKeyCode.Semicolon:
                    return SCKey.Semicolon;

                case MacKeyCode.Space:
                    return SCKey.Space;

                case MacKeyCode.T:
                    return SCKey.T;

                case MacKeyCode.Tab:
                    return SCKey.Tab;

                case MacKeyCode.Tilde:
                    return SCKey.Tilde;

                case MacKeyCode.U:
                    return SCKey.U;

                case MacKeyCode.Up:
                    return SCKey.Up;

                case MacKeyCode.V:
                    return SCKey.V;

                // VolumeDown and VolumeUp pass through as SCKey values of their own.
                case MacKeyCode.VolumeDown:
                    return SCKey.VolumeDown;

                case MacKeyCode.VolumeUp:
                    return SCKey.VolumeUp;

                case MacKeyCode.W:
                    return SCKey.W;

                case MacKeyCode.X:
                    return SCKey.X;

                case MacKeyCode.Y:
                    return SCKey.Y;

                case MacKeyCode.Z:
                    return SCKey.Z;

                // Any MacKeyCode member not listed above, and any int cast to a value with no
                // member, ends here as SCKey.None. Callers should therefore treat None as an
                // unrecognised key, not as an error.
                default:
                {
                    return SCKey.None;
                }
            }
        }


    }
}
