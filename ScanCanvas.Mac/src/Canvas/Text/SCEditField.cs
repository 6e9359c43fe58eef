// SCEditField.cs
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace ScanCanvas.Canvas.Text
{
    /// <summary>
    /// Wraps a single-line NSTextField added to a parent view; it starts hidden and read-only until
    /// Show, and its width follows its text.
    /// </summary>
    public class SCEditField
    {
        public event EventHandler TextChanged;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;

        public string Text 
        { 
            get => textField.StringValue;
            set {
                textField.StringValue = value;
                // Resizing here keeps the frame width fitted to text set through this property,
                // not only to typed text.
                ChangeTextFieldWidth();
            }
        }

        public CGRect Frame => textField.Frame;

        public bool Hidden => textField.Hidden;

        private NSTextField textField;

        public SCEditField(NSView parentView)
        {
            textField = new NSTextField();
            textField.UsesSingleLineMode = true;
            textField.Hidden = true;
            textField.Editable = false;
            parentView.AddSubview(textField);

            textField.Changed += TextField_Changed;
            // Editing end is reported as LostFocus, with the text field rather than this wrapper
            // as sender.
            textField.EditingEnded += (object sender, EventArgs e) => {
                LostFocus?.Invoke(sender, EventArgs.Empty);
            };
        }

        private void TextField_Changed(object sender, EventArgs e)
        {
            // タブの取り込み・半角スペースへの置き換え
            textField.StringValue = textField.StringValue.Replace('\t', ' ');
            // テキストが入力される度に枠の大きさを変える
            ChangeTextFieldWidth();
            // 親のコントローラーにイベントを伝播する
            TextChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Width is the measured text width plus 10 points of padding, never below 150: text
        /// measuring 200 gives 210, text measuring 100 gives 150. Height follows the field's
        /// intrinsic content height.
        /// </summary>
        private void ChangeTextFieldWidth()
        {
            var controlWidth = (nfloat)150;
            var controlPadding = (nfloat)10;
            var textWidth = FontUtils.GetFontWidth(textField.StringValue, textField.Font);
            double fontWidth = Math.Max(controlWidth, textWidth + controlPadding);
            var fontHeight = textField.IntrinsicContentSize.Height;
            textField.SetFrameSize(new CGSize(fontWidth, fontHeight));
        }

        public void Show(double x, double y)
        {
            this.SetFrameOrigin(x, y);
            textField.Hidden = false;
            textField.Editable = true;
            // Show asks the field to take keyboard focus, so typing goes to it at once; GotFocus is
            // raised once the window has made the field its first responder.
            if (textField.Window?.MakeFirstResponder(textField) == true)
            {
                // Unlike LostFocus, GotFocus is raised with this wrapper as sender, and only when
                // the window accepted the field as first responder.
                GotFocus?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetFrameOrigin(double x, double y)
        {
            textField.SetFrameOrigin(new CGPoint(x, y));
        }

        public void Hide()
        {
            textField.Hidden = true;
        }

        /// <summary>
        /// Detaches the text-change handler and removes the field from its parent view.
        /// </summary>
        public void Destroy()
        {
            textField.Changed -= TextField_Changed;
            textField.RemoveFromSuperview();
        }
    }
}
