/*
 * Shows a small panel of text lines near the mouse pointer on a canvas, where each line's text
 * comes from a callback that is run again whenever the panel is shown or moved. Callers register
 * lines with AddText, call Show to place the panel, call Update on each move to refresh both text
 * and position, and call Remove to take it off the canvas. Show and Update do nothing unless
 * IsVisible is true. Colors are stored as long values and turned into brushes by Util.ToBrush when
 * they are assigned.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScanCanvas.Canvas;

namespace ScanCanvas.Selection
{
    public class ResizeToolTip : IResizeToolTip
    {
        private CanvasContainer Canvas;
        private ItemsControl ToolTip;
        /// <summary>
        /// Maps each displayed TextBlock to the callback that supplies its text. The keys are the
        /// same blocks held in ToolTip.Items, so Clear empties both together to keep them matched.
        /// </summary>
        private Dictionary<TextBlock, System.Func<string>> texts;

        public bool IsVisible { get; set; }

        private long background = 4294957414;

        public long Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
                // The setter applies the new brush to the existing panel right away. The
                // constructor applies the initial value on its own.
                ToolTip.Background = Util.ToBrush(Background);
            }
        }

        private long foreground = 4294967295;

        public long Foreground
        {
            get
            {
                return foreground;
            }
            set
            {
                foreground = value;
                // Recolors only the lines already added. Lines added later pick up the current
                // Foreground inside AddText.
                foreach (var text in texts)
                {
                    text.Key.Foreground = Util.ToBrush(Foreground);
                }
            }
        }
        
        public ResizeToolTip(CanvasContainer canvas)
        {
            Canvas = canvas;

            texts = new Dictionary<TextBlock, System.Func<string>>();
            ToolTip = new ItemsControl();
            ToolTip.Background = Util.ToBrush(Background);
            ToolTip.Padding = new Thickness(8);
        }

        /// <summary>
        /// Shifts the panel by a quarter of the system cursor size, so it sits below and to the
        /// right of the pointer rather than under it.
        /// </summary>
        private double OffsetX => SystemParameters.CursorWidth / 4;

        private double OffsetY => SystemParameters.CursorHeight / 4;


        /// <summary>
        /// The position is taken relative to the canvas container, which is the coordinate space
        /// that AddShape and MoveShape use.
        /// </summary>
        private double MouseX => Mouse.GetPosition(Canvas.Container).X;

        private double MouseY => Mouse.GetPosition(Canvas.Container).Y;


        public void Clear()
        {
            texts.Clear();
            ToolTip.Items.Clear();
        }

        public void AddText(System.Func<string> text)
        {
            var textBlock = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Foreground = Util.ToBrush(Foreground),
                Margin = new Thickness(2)
            };

            texts.Add(textBlock, text);
            ToolTip.Items.Add(textBlock);
            // Reruns every callback, not only the new one, so all lines show current values.
            UpdateText();
        }

        private void UpdateText()
        {
            foreach (var tt in texts)
            {
                tt.Key.Text = tt.Value.Invoke();
            }
        }

        public void Show()
        {
            if (IsVisible)
            {
                UpdateText();
                Canvas.AddShape(ToolTip, MouseX + OffsetX, MouseY + OffsetY);
            }
        }

        public void Update()
        {
            if (IsVisible)
            {
                UpdateText();
                // Moves the panel that Show placed and refreshes its text in the same step.
                Canvas.MoveShape(ToolTip, MouseX + OffsetX, MouseY + OffsetY);
            }
        }

        public void Remove()
        {
            // Runs whether or not IsVisible is set.
            Canvas.RemoveShape(ToolTip);
        }
    }
}
