/*
 * Holds one dialog button's title, its press action and a style key string. The constructor maps
 * ButtonStyle.Postive to the positive key and any other style to the normal key. IsPositiveButton
 * compares the stored key against the positive key.
 */
using System;

namespace RenveLor.Core.Services
{
    public class MessageDialogButton
    {
        // ボタン装飾に利用
        private const string PositiveButtonStyle = "PositiveTextButtonStyle";
        private const string NormalButtonStyle = "NormalTextButtonStyle";
        public string Title { get; }
        public Action PressedAction { get; }
        public string Style { get; }
        public MessageDialogButton(string title, Action action, ButtonStyle style = ButtonStyle.Normal)
        {
            Title = title;
            PressedAction = action;
            Style = (style == ButtonStyle.Postive) ? PositiveButtonStyle : NormalButtonStyle;
        }

        public bool IsPositiveButton()
        {
            return this.Style == PositiveButtonStyle;
        }

    }
}
