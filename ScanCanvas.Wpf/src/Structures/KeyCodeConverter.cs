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
        /// Most keys map by the same name (CapsLock and NumLock regardless of case); the WPF names
        /// that differ are mapped by hand, and keys the app does not know give SCKey.None.
        /// </summary>
        public static SCKey ToSCKey(Key key)
        {
            switch (key)
            {
                case Key.Return:
                    return SCKey.Enter;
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
