/*
 * Holds one fixed set of held modifier keys (Shift, Control, Alt, command), read from a keyboard
 * device or built directly, with value equality over all four flags so combinations can be
 * compared or used in hash-based collections.
 */
using System;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// 修飾キーの組み合わせです。Two combinations are equal when the same keys are held.
    /// </summary>
    public sealed class ModifierKeyCombination : IEquatable<ModifierKeyCombination>
    {
        /// <param name="shift">Shiftキー</param>
        /// <param name="control">Ctrlキー</param>
        /// <param name="alt">Altキー(Mac:optionキー)</param>
        /// <param name="command">commandキー</param>
        public ModifierKeyCombination(bool shift, bool control, bool alt, bool command)
        {
            Shift = shift;
            Control = control;
            Alt = alt;
            Command = command;
        }

        /// <summary>
        /// Shiftキーを含むかを取得します。
        /// </summary>
        public bool Shift { get; }

        /// <summary>
        /// Ctrlキーを含むかを取得します。
        /// </summary>
        public bool Control { get; }

        /// <summary>
        /// Altキーを含むかを取得します。
        /// </summary>
        public bool Alt { get; }

        /// <summary>
        /// commandキーを含むかを取得します。
        /// </summary>
        public bool Command { get; }

        /// <summary>
        /// キーボードで今押されている修飾キーの組み合わせを作ります。キーボードがない場合は何も押されていない組み合わせです。
        /// </summary>
        public static ModifierKeyCombination Create(IKeyboardDevice keyboard)
        {
            if (keyboard == null)
            {
                // A null keyboard gives the all-false combination instead of throwing, so callers
                // need no null check.
                return new ModifierKeyCombination(false, false, false, false);
            }
            // Each flag is read once, so the result is a snapshot that later key changes do not
            // alter; Control comes from the keyboard's Control, not RawControl.
            return new ModifierKeyCombination(keyboard.Shift, keyboard.Control, keyboard.Alt, keyboard.Command);
        }

        /// <inheritdoc/>
        public bool Equals(ModifierKeyCombination other)
        {
            // A null other is unequal; otherwise all four flags must match.
            return other != null && Shift == other.Shift && Control == other.Control && Alt == other.Alt && Command == other.Command;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // The as-cast turns any other type into null, which the typed Equals treats as
            // unequal.
            return Equals(obj as ModifierKeyCombination);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Each flag gets its own bit, giving 0 to 15, e.g. Shift and Alt give 1|4 = 5, so
            // distinct combinations never share a hash.
            return (Shift ? 1 : 0) | (Control ? 2 : 0) | (Alt ? 4 : 0) | (Command ? 8 : 0);
        }
    }
}
