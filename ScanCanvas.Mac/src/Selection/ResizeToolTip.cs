/*
 * Shows a small layer-backed box of text lines beside the mouse pointer inside the canvas
 * container. Each line is an NSTextField bound to a Func<string>, so AddText registers a text
 * source rather than fixed text, and every Show or Update calls each source again before the box
 * is resized and moved. Show attaches the box to Canvas.Container, Update only re-lays out a box
 * that is already attached, Remove detaches it, and Clear drops the lines. Show and Update do
 * nothing while IsVisible is false, so callers set IsVisible first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using ScanCanvas.Global;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 拡大縮小時にポインターの近くに表示されるツールチップです。
    /// </summary>
    internal class ResizeToolTip : ScanCanvas.Selection.IResizeToolTip
    {
        /// <summary>
        /// Container whose Container view hosts the tooltip and whose coordinate space
        /// ToolTipLocation converts the pointer into.
        /// </summary>
        private readonly Canvas.CanvasContainer Canvas;
        /// <summary>
        /// Outer box that carries the background colour; it is the view added to and removed from
        /// the canvas.
        /// </summary>
        private readonly NSView View;
        private NSStackView ToolTip;
        /// <summary>
        /// Maps each text field to the delegate that produces its text; the delegate is kept
        /// instead of a string so each refresh shows current values.
        /// </summary>
        private readonly Dictionary<NSTextField, Func<string>> texts;
        /// <summary>
        /// Padding on every side: ToolTip sits at (Margin, Margin) inside View, and ToolTipSize
        /// adds Margin twice to both width and height.
        /// </summary>
        private readonly double Margin = 8;

        /// <summary>
        /// Colours are kept as long and turned into NSColor through ToNSColor wherever they are
        /// applied.
        /// </summary>
        private long background = 0xFFFFD966;
        private long foreground = 0xFFFFFFFF;

        public ResizeToolTip(Canvas.CanvasContainer canvas)
        {
            Canvas = canvas;
            texts = new Dictionary<NSTextField, Func<string>>();

            // WantsLayer must be true before View.Layer is used below, because AppKit creates the
            // backing layer only for layer-backed views.
            View = new NSView()
            {
                WantsLayer = true
            };
            View.Layer.BackgroundColor = Background.ToNSColor().CGColor;


            // Vertical stack centred on X with 4 points between lines. Its frame starts empty and
            // only its origin matters, since ToolTipSize measures the arranged text fields
            // instead.
            ToolTip = new NSStackView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Alignment = NSLayoutAttribute.CenterX,
                Spacing = 4,
                Frame = new CGRect(Margin, Margin, 0, 0)
            };
            View.AddSubview(ToolTip);
        }

        #region プロパティ -------------------------------------------------------------------------

        /// <summary>
        /// 背景色。
        /// </summary>
        public long Background
        {
            get { return background; }
            // Stores the value and repaints the layer at once, so the change shows even while the
            // box is on screen.
            set
            {
                background = value;
                View.Layer.BackgroundColor = Background.ToNSColor().CGColor;
            }
        }

        /// <summary>
        /// 前景色。
        /// </summary>
        public long Foreground
        {
            get { return foreground; }
            // Recolours every text field already added; fields added later take the colour in
            // AddText.
            set
            {
                foreground = value;
                foreach (var text in texts)
                {
                    text.Key.TextColor = Foreground.ToNSColor();
                }
            }
        }

        /// <summary>
        /// ツールチップが表示中かどうか。
        /// </summary>
        public bool IsVisible { get; set; }

        #endregion -----------------------------------------------------------------------------------


        #region 表示用メソッド ---------------------------------------------------------------------

        /// <summary>
        /// ツールチップに文字列を追加します。
        /// </summary>
        /// <param name="text"></param>
        public void AddText(Func<string> text)
        {
            // Borderless, read-only, non-selectable label with no background of its own, so the
            // View layer colour shows through.
            var textBlock = new NSTextField()
            {
                Bordered = false,
                Editable = false,
                Selectable = false,
                DrawsBackground =false,
                TextColor = Foreground.ToNSColor()
            };

            // UpdateText runs before the field joins the stack, so the field already holds sized
            // text. It also re-evaluates the delegates of all earlier fields.
            texts.Add(textBlock, text);
            UpdateText();
            ToolTip.AddView(textBlock, NSStackViewGravity.Bottom);
        }

        /// <summary>
        /// Calls each delegate and then SizeToFit on its field, which keeps the bounds read by
        /// ToolTipSize in step with the text.
        /// </summary>
        private void UpdateText()
        {
            foreach (var text in texts)
            {
                text.Key.StringValue = text.Value();
                text.Key.SizeToFit();
            }
        }

        #endregion --------------------------------------------------------------------------------------


        #region ツールチップのコントロール --------------------------------------------------------

        /// <summary>
        /// すべてのテキストを削除します。
        /// </summary>
        public void Clear()
        {
            // Removes the fields from the stack and forgets their delegates. The outer View stays
            // attached, so Remove is still needed to take the box off the canvas.
            foreach (var text in texts)
            {
                ToolTip.RemoveView(text.Key);
            }
            texts.Clear();
        }

        /// <summary>
        /// ツールチップを削除します。
        /// </summary>
        public void Remove()
        {
            View.RemoveFromSuperview();
        }

        /// <summary>
        /// ツールチップを表示します。
        /// </summary>
        public void Show()
        {
            // The View is added before its frame is set. The frame is recomputed from the pointer
            // and the freshly sized text on each call.
            if (IsVisible)
            {
                UpdateText();
                this.Canvas.Container.AddSubview(this.View);
                View.Frame = new CGRect(ToolTipLocation, ToolTipSize);
            }
        }

        /// <summary>
        /// ツールチップを更新します。
        /// </summary>
        public void Update()
        {
            // Same refresh as Show without adding the View again, for use while the box is already
            // on screen.
            if (IsVisible)
            {
                UpdateText();
                View.Frame = new CGRect(ToolTipLocation, ToolTipSize);
            }
        }
        #endregion ---------------------------------------------------------------------------


        #region 座標アクセサー -----------------------------------------------------------------

        /// <summary>
        /// Half of the cursor image width to the right of the hot spot. For example, a 16-wide
        /// image with hot spot X 4 gives (16 − 4) / 2 = 6 points.
        /// </summary>
        private double OffsetX
        {
            get { return (AppKit.NSCursor.CurrentCursor.Image.Size.Width - AppKit.NSCursor.CurrentCursor.HotSpot.X) / 2; }
        }

        private double OffsetY
        {
            get { return (AppKit.NSCursor.CurrentCursor.Image.Size.Height - AppKit.NSCursor.CurrentCursor.HotSpot.Y) / 2; }
        }

        /// <summary>
        /// Converts the current screen mouse position to window coordinates, then, with a null
        /// view, from window coordinates into Container's space. It then shifts the point by
        /// OffsetX and OffsetY so the box sits clear of the cursor image.
        /// </summary>
        private CGPoint ToolTipLocation
        {
            get
            {
                var mouseWindowLocation = Canvas.Container.Window.ConvertPointFromScreen(NSEvent.CurrentMouseLocation);
                var point = Canvas.Container.ConvertPointFromView(mouseWindowLocation, null);
                return new CGPoint(point.X + OffsetX, point.Y + OffsetY);
            }
        }

        /// <summary>
        /// Width is the widest line plus both margins. Height is the sum of line heights, plus both
        /// margins, plus Spacing between neighbours. For lines of 60×20 and 80×20 this gives 80 +
        /// 16 = 96 wide and 40 + 16 + 4 × 1 = 60 high. Max needs at least one subview, so a text
        /// must have been added before Show or Update runs.
        /// </summary>
        private CGSize ToolTipSize
        {
            get
            {
                var width = ToolTip.Subviews.Max(t => t.Bounds.Width) + Margin * 2;
                var height = ToolTip.Subviews.Sum(t => t.Bounds.Height) + Margin * 2 + ToolTip.Spacing * (ToolTip.Subviews.Length - 1d);
                return new CGSize(width, height);
            }
        }
        #endregion ----------------------------------------------------------------------------------------
    }
}
