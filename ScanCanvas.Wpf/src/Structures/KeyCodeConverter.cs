using System;
using System.Windows.Input;

namespace ScanCanvas.Structures
{
    /// <summary>
    /// WPFのキーをアプリ共通の SCKey に変換します。
    /// </summary>
    public static class KeyCodeConverter
    {
        /// <summary>
        /// Most keys map by the same name (NumLock regardless of case). The keys WPF names twice are
        /// mapped by hand, because Key.ToString may give the other name (Oem1 for OemSemicolon,
        /// Prior for PageUp), and so are the WPF names that differ; keys the app does not know give
        /// SCKey.None.
        /// </summary>
        public static SCKey ToSCKey(Key key)
        {
            switch (key)
            {
                case Key.Return:
                    return SCKey.Enter;
                case Key.CapsLock:
                    return SCKey.Capslock;
                case Key.PageUp:
                    return SCKey.PageUp;
                case Key.PageDown:
                    return SCKey.PageDown;
                case Key.OemSemicolon:
                    return SCKey.OemSemicolon;
                case Key.OemOpenBrackets:
                    return SCKey.OemOpenBrackets;
                case Key.OemCloseBrackets:
                    return SCKey.OemCloseBrackets;
                case Key.OemPipe:
                case Key.OemBackslash:
                    return SCKey.Backslash;
                case Key.OemPeriod:
                    return SCKey.Period;
                case Key.OemQuotes:
                    return SCKey.Quote;
                case Key.OemTilde:
                    return SCKey.Tilde;
                default:
                    return Enum.TryParse(key.ToString(), true, out SCKey result) ? result : SCKey.None;
            }
        }
    }
}
