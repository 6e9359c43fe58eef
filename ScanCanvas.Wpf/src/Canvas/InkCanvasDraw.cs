using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ScanCanvas.ImageTrace;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 画像トレースのマスクを描くインクキャンバスです。A WPF InkCanvas laid over the back sheet takes
    /// the strokes; GetDrawData renders them onto black as a 32-bit BMP at the image's pixel size.
    /// </summary>
    public class InkCanvasDraw
    {
        /// <summary>
        /// 0x36 is the 14-byte file header plus the 40-byte info header.
        /// </summary>
        private const int BITMAP_FILE_HEADER_SIZE = 0x36;
        private const int BITMAP_INFOHEADER_SIZE = 0x28;
        private const int COLOR_CHANNEL = 4;

        private readonly InkCanvas mInkCanvas;
        private readonly double mLeft;
        private readonly double mTop;
        private readonly IManager mManager;
        private Color mColor = Colors.Red;

        /// <summary>
        /// ストロークを描き終えたときのイベント
        /// </summary>
        public event SCMouseEventHandler MouseLeftButtonUp;

        /// <summary>
        /// (left, top) is the offset from the sheet's top-left. A zero width or height takes the
        /// back's canvas area.
        /// </summary>
        public InkCanvasDraw(double left, double top, double width, double height, IManager manager)
        {
            mManager = manager;
            mLeft = left;
            mTop = top;
            if (width == 0 || height == 0)
            {
                var area = manager.CanvasManager.CanvasBack.CanvasArea;
                width = area.Width;
                height = area.Height;
            }
            mInkCanvas = new InkCanvas
            {
                Width = width,
                Height = height,
                Background = Brushes.Transparent,
                ClipToBounds = true,
                EditingMode = InkCanvasEditingMode.Ink
            };
            mInkCanvas.DefaultDrawingAttributes.Color = mColor;
            mInkCanvas.PreviewMouseLeftButtonUp += (sender, e) =>
            {
                var args = InputDevices.MouseDevice.CreateMouseArgs(mManager, mInkCanvas, e);
                MouseLeftButtonUp?.Invoke(this, args);
            };
        }

        /// <summary>
        /// パネルに追加します。
        /// </summary>
        public void AddInkCanvasData(Panel container, Rectangle back)
        {
            if (!container.Children.Contains(mInkCanvas))
            {
                container.Children.Add(mInkCanvas);
            }
            UpdateInkCanvasPosition(back);
        }

        /// <summary>
        /// シートに合わせて位置を直します。
        /// </summary>
        public void UpdateInkCanvasPosition(Rectangle back)
        {
            System.Windows.Controls.Canvas.SetLeft(mInkCanvas, System.Windows.Controls.Canvas.GetLeft(back) + mLeft);
            System.Windows.Controls.Canvas.SetTop(mInkCanvas, System.Windows.Controls.Canvas.GetTop(back) + mTop);
        }

        /// <summary>
        /// モードを変えます。ADD lets the canvas take input, VISIBLE shows the strokes without taking
        /// input, DRAW and ERASE draw with the given colour (#RRGGBB or #AARRGGBB) and pen size,
        /// ERASER erases by point with the given size and ALLERASE clears every stroke.
        /// </summary>
        public void ChangeMode(ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor)
        {
            if (drawColor != null)
            {
                mColor = (Color)ColorConverter.ConvertFromString(drawColor);
            }
            switch (mode)
            {
                case ImageTraceUtils.InkCanvasMode.INK_MODE_ADD:
                    mInkCanvas.IsHitTestVisible = true;
                    break;
                case ImageTraceUtils.InkCanvasMode.INK_MODE_VISIBLE:
                    mInkCanvas.IsHitTestVisible = false;
                    mInkCanvas.EditingMode = InkCanvasEditingMode.None;
                    break;
                case ImageTraceUtils.InkCanvasMode.INK_MODE_DRAW:
                case ImageTraceUtils.InkCanvasMode.INK_MODE_ERASE:
                    mInkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    mInkCanvas.DefaultDrawingAttributes.Color = mColor;
                    mInkCanvas.DefaultDrawingAttributes.Width = drawWidth;
                    mInkCanvas.DefaultDrawingAttributes.Height = drawHeight;
                    break;
                case ImageTraceUtils.InkCanvasMode.INK_MODE_ERASER:
                    mInkCanvas.EditingMode = InkCanvasEditingMode.EraseByPoint;
                    mInkCanvas.EraserShape = new RectangleStylusShape(drawWidth, drawHeight);
                    break;
                case ImageTraceUtils.InkCanvasMode.INK_MODE_ALLERASE:
                    mInkCanvas.Strokes.Clear();
                    break;
            }
        }

        /// <summary>
        /// 描画データを取得します。The strokes are scaled so the canvas fits the w x h image along
        /// its shorter side, drawn onto black and returned as a bottom-up 32-bit BMP.
        /// </summary>
        public byte[] GetDrawData(int w, int h, float xdpi, float ydpi)
        {
            var scale = w > h ? h / mInkCanvas.Height : w / mInkCanvas.Width;
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.Black, null, new System.Windows.Rect(0, 0, w, h));
                dc.PushTransform(new ScaleTransform(scale, scale));
                mInkCanvas.Strokes.Draw(dc);
            }
            var bitmap = new RenderTargetBitmap(w, h, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var stride = w * COLOR_CHANNEL;
            var pixels = new byte[stride * h];
            bitmap.CopyPixels(pixels, stride, 0);

            var data = new byte[BITMAP_FILE_HEADER_SIZE + pixels.Length];
            data[0] = (byte)'B';
            data[1] = (byte)'M';
            BitConverter.GetBytes(data.Length).CopyTo(data, 2);
            data[0xa] = BITMAP_FILE_HEADER_SIZE;
            data[0xe] = BITMAP_INFOHEADER_SIZE;
            BitConverter.GetBytes(w).CopyTo(data, 0x12);
            BitConverter.GetBytes(h).CopyTo(data, 0x16);
            data[0x1a] = 1;
            data[0x1c] = COLOR_CHANNEL * 8;
            BitConverter.GetBytes((int)Math.Round(xdpi / 0.0254)).CopyTo(data, 0x26);
            BitConverter.GetBytes((int)Math.Round(ydpi / 0.0254)).CopyTo(data, 0x2a);
            // BMP rows run bottom-up; the BGRA byte order of the pixels is already what BMP wants.
            for (int y = 0; y < h; y++)
            {
                Array.Copy(pixels, (h - 1 - y) * stride, data, BITMAP_FILE_HEADER_SIZE + y * stride, stride);
            }
            return data;
        }
    }
}
