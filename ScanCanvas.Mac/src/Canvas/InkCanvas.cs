/*
 * Records freehand ink strokes over a panel as an ordered list of points, and draws or exports
 * them. Mouse down, drag and up feed AddPt. The first drag of a stroke stores a start point; later
 * drags are interpolated into evenly spaced normal points and closed with an end point. In eraser
 * mode, points near the eraser are removed and strokes are split around the gap. Points outside a
 * valid rectangle are flagged Ignore when created. Draw renders the list on screen, GetDrawData
 * renders the same list into a 32-bit BMP byte array sized to a scanned image, and
 * ChangeInkCanvasMode sets pen, eraser, colour, cursor and visibility.
 */
using CoreAnimation;
using CoreGraphics;
using AppKit;
using ScanCanvas.ImageTrace;
using Foundation;
using ScanCanvas.Structures;
using System.Collections.Generic;
using System;
using ScanCanvas.Global.InputDevices;
using System.Runtime.InteropServices;

namespace ScanCanvas.Canvas
{
    public class InkCanvas
    {
        #region 列挙型
        /// <summary>
        /// ペンの描画モード指定
        /// </summary>
        private enum PenMode
        {
            /// <summary>鉛筆（透過色）</summary>
            pencil = 0,
            /// <summary>消しゴム</summary>
            eraser = 1
        }
        /// <summary>
        /// 描画ポイント種類
        /// </summary>
        private enum PtType
        {
            /// <summary>ドラッグ開始</summary>
            start = 0,
            /// <summary>ドラッグ終了</summary>
            end = 1,
            /// <summary>通常</summary>
            normal = 2,
        }
        #endregion 列挙型

        #region 定数
        /// <summary>
        /// 消しゴムの長さ
        /// </summary>
        public const int ERASER_WIDTH = 150;
        public const double IGNORE_DISTANCE = 1;

        /// <summary>
        /// 54 bytes: a 14-byte BMP file header followed by the 40-byte info header given by the
        /// next constant.
        /// </summary>
        public const int BITMAP_FAILE_HEADER_SIZE = 0x36;
        public const int BITMAP_FAILE_INFOHEADER_SIZE = 0x28;
        public const int COLOR_CHANNEL_RGBA = 4;
        #endregion 定数

        #region 内部クラス
        /// <summary>
        /// ポイント情報
        /// </summary>
        private class PtInfo
        {
            #region 静的プロパティ

            /// <summary>
            /// Shared by every PtInfo. The InkCanvas constructor assigns it, so each newly created
            /// InkCanvas replaces the area that all later points are checked against.
            /// </summary>
            public static Rect ValidArea { get; set; }

            #endregion
            public PtType Type { get; set; }
            public CGPoint Pt { get; set; }
            public PenMode Mode { get; private set; }
            /// <summary>
            /// True for points outside ValidArea or erased. Such points stay out of drawn lines and
            /// are dropped by the eraser pass.
            /// </summary>
            public bool Ignore { get; set; }

            public NSColor Color { get; set; }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="pt"></param>
            /// <param name="type"></param>
            public PtInfo(DoublePoint pt, PtType type, PenMode mode, NSColor color)
                : this(pt.X, pt.Y, type, mode, color) { }
            public PtInfo(double x, double y, PtType type, PenMode mode, NSColor color)
            {
                Pt = new CGPoint(x, y);
                Type = type;
                Mode = mode;
                Color = color;
                // When no ValidArea is set, Ignore stays false and every point counts.
                if (ValidArea != null)
                    Ignore = !ValidArea.PtInRect(new DoublePoint(x, y));
            }

            /// <summary>
            /// 消しゴムに使用されているかどうか
            /// </summary>
            public bool Erase(DoublePoint pt)
            {
                // The eraser covers a square reaching just under ERASER_WIDTH each way. With the
                // eraser at (100,100), a point at (200,240) is erased (offsets 100 and 140), while
                // one at (260,100) is not (offset 160).
                if (Math.Abs(pt.X - Pt.X) < InkCanvas.ERASER_WIDTH)
                {
                    if (Math.Abs(pt.Y - Pt.Y) < InkCanvas.ERASER_WIDTH)
                    {
                        Ignore = true;
                        Type = InkCanvas.PtType.end;
                    }
                }
                // Returns Ignore rather than just whether this call hit, so a point that was
                // already ignored also reports true.
                return Ignore;
            }
        }
        /// <summary>
        /// Serves as the target passed to Mouse.UserCursor.Assign, wrapping canvasView after Init.
        /// </summary>
        private class CursorView : PanelWrapper
        {
            protected override bool NeedEvent()
            {
                return false;
            }
        }
        #endregion 内部クラス


        #region フィールド

        PanelWrapper panel;
        bool visible = true;

        /// <summary>
        /// Becomes true on the drag that starts a stroke and false on mouse down or up. Later drags
        /// append end points only while it is true.
        /// </summary>
        bool drawing;
        PenMode penMode;
        /// <summary>
        /// Holds the whole ink content in drawing order. A stroke runs from a start point through
        /// normal points, and each drag event closes with an end point.
        /// </summary>
        List<PtInfo> points;
        public ImageTraceUtils.InkCanvasMode Mode { get; set; } = ImageTraceUtils.InkCanvasMode.InkPen;
        NSColor currentColor;

        CursorView cursorView;
        NSView canvasView;
        /// <summary>
        /// Latched on mouse down: a press outside the valid area prevents the following drags from
        /// starting a stroke.
        /// </summary>
        bool inInvalid = false;
        #endregion

        #region プロパティ
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                // Only a real change hides or shows the view and asks the panel's container to
                // redraw.
                if (visible != value)
                {
                    visible = value;
                    canvasView.Hidden = !value;
                    panel.Container.NeedsDisplay = true;
                }
            }
        }
        public double Width { get; private set; }
        public double Height { get; private set; }
        /// <summary>
        /// Byte count for Width × Height RGBA pixels, with both sizes truncated to int first.
        /// </summary>
        public int PixelBuffeSize { get; private set; }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public InkCanvas(PanelWrapper panel, double x, double y, double width, double height)
        {
            this.panel = panel;
            Width = width;
            Height = height;

            points = new List<PtInfo>();
            currentColor = NSColor.Red;

            canvasView = new SCLFlippedView();
            // The view sits at (x, y) shifted by the owner's view origin, while ValidArea keeps
            // the unshifted coordinates.
            DoublePoint origin = ViewSize.GetOrigin(panel.Owner);
            canvasView.SetFrameOrigin(new CoreGraphics.CGPoint(x + origin.X, y + origin.Y));
            canvasView.SetFrameSize(new CoreGraphics.CGSize(Width, Height));

            cursorView = new CursorView();
            cursorView.Init(canvasView);
            panel.Container.AddSubview(canvasView);

            // With zero width or height, the owner's whole canvas area moved to zero becomes both
            // the valid area and the size. The frame origin still uses x and y.
            var valid = new Rect(x, y, Width, Height);
            // 大きさ指定がされていない場合はデフォルトとして
            if (Width == 0 || Height == 0)
                valid = panel.Owner.CanvasArea.MoveToZero();
            Width = valid.Width;
            Height = valid.Height;
            // The frame size is set a second time because the default branch may have changed
            // Width and Height.
            canvasView.SetFrameSize(new CoreGraphics.CGSize(Width, Height));
            PixelBuffeSize = (int)Width * (int)Height * COLOR_CHANNEL_RGBA;

            PtInfo.ValidArea = valid;
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        internal void Close()
        {
            // A second call finds canvasView null and does nothing.
            if (canvasView != null)
            {
                canvasView.RemoveFromSuperview();
                canvasView = null;
            }
        }

        #endregion コンストラクタ

        #region privateメソッド


        /// <summary>
        /// カーブを追駈けるためのポイントを計算
        /// </summary>
        private void CalcPartPoints(PtInfo inf1, PtInfo inf2)
        {
            // Step of one screen unit expressed in canvas units: at Scale 2 it is 0.5.
            double buffer = 1 / panel.Scale;
            double inf1x = inf1.Pt.X, inf1y = inf1.Pt.Y, inf2x = inf2.Pt.X, inf2y = inf2.Pt.Y;
            double deltax = inf2x - inf1x, deltay = inf2y - inf1y;
            double xabs = Math.Abs(deltax), yabs = Math.Abs(deltay);
            // Steps along the axis with the larger change so the gaps never exceed one step; ties
            // take the y branch.
            if (xabs > yabs)
            {   // xの方が大きい
                // A move shorter than one step drops the new point entirely, end point included,
                // so nothing is added for that event.
                if (xabs < buffer)
                {
                    // 小さすぎたら、無視。
                    return;
                }
                else
                {
                    // Example with Scale 2, from (0,0) to (2,1): a = 0.5, so the loop adds
                    // (0.5,0.25), (1,0.5) and (1.5,0.75), and then (2,1) is appended after the
                    // loops.
                    double a = deltay / deltax;
                    double c = inf1.Pt.Y;
                    if (inf1x < inf2x)
                    {
                        // Stops before inf2x so the endpoint, appended separately, is not
                        // duplicated.
                        for (double x = inf1x + buffer; x < inf2x; x += buffer)
                            points.Add(new PtInfo(x, a * (x - inf1x) + c, PtType.normal, inf2.Mode, currentColor));
                    }
                    else
                    {
                        for (double x = inf1x - buffer; x > inf2x; x -= buffer)
                            points.Add(new PtInfo(x, a * (x - inf1x) + c, PtType.normal, inf2.Mode, currentColor));
                    }
                }
            }
            else
            {   // yの方が大きい
                if (yabs < buffer)
                {
                    // 小さすぎたら、無視。
                    return;
                }
                else
                {
                    // Same interpolation as above, with x computed from y.
                    double a = deltax / deltay;
                    double c = inf1.Pt.X;
                    if (inf1y < inf2y)
                    {
                        for (double y = inf1y + buffer; y < inf2y; y += buffer)
                            points.Add(new PtInfo(a * (y - inf1y) + c, y, PtType.normal, inf2.Mode, currentColor));
                    }
                    else
                    {
                        for (double y = inf1y - buffer; y > inf2y; y -= buffer)
                            points.Add(new PtInfo(a * (y - inf1y) + c, y, PtType.normal, inf2.Mode, currentColor));
                    }
                }
            }
            // Interpolated points take inf2's mode and the current colour; inf2 keeps its own
            // type, which is end when it comes from a drag.
            points.Add(inf2);
        }

        /// <summary>
        /// ポイントの追加
        /// </summary>
        private void AddPt(SCMouseEventArgs e, PtType type, PenMode mode)
        {
            if (e != null)
            {
                // This position is compared with ValidArea, both when the PtInfo is created and in
                // InValidArea.
                var pt = e.CanvasPosition;
                if (mode == PenMode.pencil)
                {
                    var newPt = new PtInfo(pt, type, mode, currentColor);
                    int count = points.Count;
                    // 最初の点またはドラッグ開始点はそのまま追加する
                    if (count < 1 || type == PtType.start)
                        points.Add(newPt);
                    else
                        CalcPartPoints(points[count - 1], newPt);
                }
                else
                {   // PenMode.eraser
                    // 消しゴムの処理
                    var newPoints = new List<PtInfo>();
                    PtInfo last = null;
                    // 前がリセットされていたかどうか。
                    bool lastReset = false;
                    // The eraser rebuilds the list. Each erased or ignored point is dropped; the
                    // point before it becomes an end so its stroke is still drawn, and the point
                    // after it becomes a start so drawing resumes as a new path.
                    foreach (var point in points)
                    {
                        // 前の点がリセットされているならば、今の点はスタート
                        if (lastReset)
                            point.Type = PtType.start;

                        // 消えてるかどうか
                        lastReset = point.Erase(pt);
                        // 前の点が消えていたならば、その終わりにする。
                        if (lastReset && last != null)
                            last.Type = PtType.end;
                        last = point;

                        if (!point.Ignore)
                            newPoints.Add(point);
                    }
                    // Replacing the list applies all removals at once, after the scan.
                    points = newPoints;
                }
                // Only end events request a redraw; a start point on its own draws nothing.
                if (type == PtType.end)
                    panel.Container.NeedsDisplay = true;    // 再描画をしてもらう
            }
        }

        /// <summary>
        /// 不当なエリアの大きさではないのか
        /// </summary>
        /// <returns><c>true</c>, if valid area was ined, <c>false</c> otherwise.</returns>
        /// <param name="e">E.</param>
        private bool InValidArea(SCMouseEventArgs e)
        {
             // True when the position lies inside the valid area set by the most recent
             // constructor.
             return PtInfo.ValidArea.PtInRect(e.CanvasPosition);
        }
        #endregion privateメソッド

        #region internalメソッド
        /// <summary>
        /// マウスダウン
        /// </summary>
        /// <param name="position">マウス位置</param>
        public void MouseDown(SCMouseEventArgs e)
        {
            // Recorded on every press; MouseDragged reads it before starting a stroke.
            inInvalid = !InValidArea(e);
            if (!Visible || inInvalid)
                return;
            // Resets drawing so the next drag begins a new stroke with a start point.
            drawing = false;

            // Marks the press as consumed so handlers that check Handled skip it.
            e.Handled = true;
        }
        /// <summary>
        /// マウスアップ
        /// </summary>
        /// <param name="position">マウス位置</param>
        public void MouseUp(SCMouseEventArgs e)
        {
            // A click with no drag leaves drawing false, so nothing is consumed and no mouse-up
            // notification is sent.
            if (!Visible || !drawing)
                return;
            drawing = false;
            e.Handled = true;
            (panel as CanvasBack)?.InvokeInkCanvasMouseUp();
        }
        /// <summary>
        /// マウスドラッグ
        /// </summary>
        /// <param name="position">マウス位置</param>
        public void MouseDragged(SCMouseEventArgs e)
        {
            if (!Visible)
                return;

            // ドラッグ中ならStart否ならMove
            if (drawing)
                AddPt(e, PtType.end, penMode);
            else
            {
                // A stroke never starts when the press was outside the valid area. An active
                // stroke still accepts drag points, and any that fall outside are flagged Ignore.
                if (inInvalid)
                    return;
                AddPt(e, PtType.start, penMode);
                drawing = true;
            }

            // Every accepted drag is consumed, eraser drags included.
            e.Handled = true;
        }

        /// <summary>
        /// 全消し
        /// </summary>
        public void Clear()
        {
            points.Clear();
            panel.Container.NeedsDisplay = true;
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public void Draw(double x, double y)
        {
            if (!Visible)
                return;
            // Divides by Scale so the line stays about 1.5 screen units wide at any zoom.
            InnerDraw(x, y, 1, 1.5 / panel.Scale);
        }

        private void InnerDraw(double x, double y, double scale, double lineWidth)
        {
            // Points that come before the first start have no path to extend. Ignored normal
            // points use MoveTo, which breaks the line without ending the path.
            NSBezierPath path = null;
            foreach (var point in points)
            {
                var pt = point.Pt;
                // The offset is added before scaling, so each point becomes (pt + offset) × scale.
                pt.X += (nfloat)x;
                pt.Y += (nfloat)y;
                pt.X *= (nfloat)scale;
                pt.Y *= (nfloat)scale;
                switch (point.Type)
                {
                    case PtType.start:
                        // ドラッグ開始
                        path = new NSBezierPath();
                        path.LineWidth = (float)lineWidth;
                        path.MoveTo(pt);
                        break;
                    case PtType.normal:
                        // 通常
                        if (point.Ignore)
                        {
                            if (path != null)
                                path.MoveTo(pt);
                        }
                        else
                        {
                            if (path != null)
                                path.LineTo(pt);
                        }
                        break;
                    case PtType.end:
                        // ドラッグ終了
                        if (!point.Ignore)
                        {
                            // Strokes everything added to the path since its start, in this
                            // point's colour; a null colour leaves the context's current colour in
                            // effect. The end point's own position is never added to the path.
                            point.Color?.Set();
                            if (path != null)
                                path.Stroke();
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// モード変更
        /// </summary>
        /// <param name="color"></param>
        public void ChangeInkCanvasMode(ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor)
        {
            Mode = mode;
            // The colour is a hex string with an optional '#'; for example "#FF0000" parses to
            // 0xFF0000 before conversion. A null string keeps the current colour.
            if (drawColor!=null)
                currentColor = Util.ToNSColor(Convert.ToInt64(drawColor.Replace("#", ""), 16));
            var cursorView = this.cursorView;
            switch (Mode)
            {
                // インキングペンを選択したとき
                case ImageTraceUtils.InkCanvasMode.InkPen:
                    penMode = PenMode.pencil;
                    Visible = true;
                    // カーソルを設定
                    Mouse.UserCursor.Assign(ImageTraceView.EITCursorNames.AddCursor, cursorView, false);
                    break;
                // Clearing leaves pen mode, visibility and cursor as they were.
                case ImageTraceUtils.InkCanvasMode.InkClear:
                    Clear();
                    break;
                case ImageTraceUtils.InkCanvasMode.InkErasePen:
                    penMode = PenMode.pencil;
                    Visible = true;
                    // カーソルを設定
                    Mouse.UserCursor.Assign(ImageTraceView.EITCursorNames.DeleteCursor, cursorView, false);
                    break;
                case ImageTraceUtils.InkCanvasMode.InkEraser:
                    penMode = PenMode.eraser;
                    Visible = true;
                    // A later pen mode keeps drawing with this null colour until a colour string
                    // is passed again.
                    currentColor = null;
                    // カーソルを設定
                    Mouse.UserCursor.Assign(ImageTraceView.EITCursorNames.EraserCursor, cursorView, false);
                    break;
                // インキングペン（ペン）を選択したとき
                case ImageTraceUtils.InkCanvasMode.InkPenned:
                    // The penned and unpenned modes change only visibility.
                    Visible = true;
                    break;
                // インキングペン（ペン）を解除したとき
                case ImageTraceUtils.InkCanvasMode.InkUnpenned:
                    Visible = false;
                    break;
                // その他のモードにしたとき
                case ImageTraceUtils.InkCanvasMode.Other:
                    // Other resets to pencil but leaves visibility and cursor unchanged.
                    penMode = PenMode.pencil;
                    break;
            }
        }

        /// <summary>
        /// インキングペンの描画データのbyte配列取得
        /// </summary>
        /// <returns></returns>
        public byte[] GetDrawData(int w, int h, float Xdpi, float Ydpi)
        {
            // インキングペンの描画倍率
            var scale = w > h ? (double)h / Height : (double)w / Width;
            // スキャン画像と同じ縦横のビットマップデータを作る
            var bitmapRep = new NSBitmapImageRep(IntPtr.Zero, w, h, 8, COLOR_CHANNEL_RGBA, true, false, NSColorSpace.CalibratedRGB, NSBitmapFormat.AlphaFirst, w * COLOR_CHANNEL_RGBA, 32);

            // Scale fits the smaller side: for w = 2000, h = 1000 and Height = 500 it is 1000 /
            // 500 = 2. The current context is saved and pointed at the bitmap, and the finally
            // block restores it even if drawing throws.
            NSGraphicsContext.GlobalSaveGraphicsState();
            NSGraphicsContext.CurrentContext = NSGraphicsContext.FromBitmap(bitmapRep);

            try
            {
                // 黒い矩形を描く。
                NSColor.Black.Set();
                // Pixels the ink does not reach stay black.
                NSGraphics.RectFill(new CGRect(0, 0, w, h));
                // ｘ軸反転＆平行移動を行います。
                var transform = new Foundation.NSAffineTransform();
                // Flips y so a point at y lands at h − y, putting the origin at the top left.
                transform.Scale(1, -1);
                transform.Translate(0, -h);
                transform.Concat();

                InnerDraw(-PtInfo.ValidArea.Left, -PtInfo.ValidArea.Top, scale, 8 * scale);
            }
            finally
            {
                NSGraphicsContext.GlobalRestoreGraphicsState();
            }

            // BMPファイルのバイト配列を作り、ビットマップデータから返る。
            var data = new byte[BITMAP_FAILE_HEADER_SIZE + w * h * COLOR_CHANNEL_RGBA];
            // Pixel data goes right after the 54-byte header; it takes w × h × 4 bytes, matching
            // the bitmap's row size of w × 4.
            Marshal.Copy(bitmapRep.BitmapData, data, BITMAP_FAILE_HEADER_SIZE, data.Length - BITMAP_FAILE_HEADER_SIZE);
            data[0] = (byte)'B';
            data[1] = (byte)'M';
            // Only the signature, pixel offset, info header size, width, height and 32-bit depth
            // are written; the other header bytes stay zero.
            data[0xa] = BITMAP_FAILE_HEADER_SIZE;
            data[0xe] = BITMAP_FAILE_INFOHEADER_SIZE;
            var bWidth = BitConverter.GetBytes(w);
            Array.Copy(bWidth, 0, data, 0x12, bWidth.Length);
            var bHeight = BitConverter.GetBytes(h);
            Array.Copy(bHeight, 0, data, 0x16, bHeight.Length);
            data[0x1c] = COLOR_CHANNEL_RGBA * 8;

            var tmp = new byte[COLOR_CHANNEL_RGBA];
            var flip = new byte[w * h * COLOR_CHANNEL_RGBA];
            // Reverses the four bytes of each pixel into a separate buffer, turning the
            // alpha-first order into the reversed byte order used for 32-bit BMP pixels.
            for (int i = BITMAP_FAILE_HEADER_SIZE; i < data.Length; i += COLOR_CHANNEL_RGBA)
            {
                for (int j = 0; j < COLOR_CHANNEL_RGBA; j++)
                {
                    tmp[j] = data[i + COLOR_CHANNEL_RGBA - (j + 1)];
                }
                Array.Copy(tmp, 0, flip, i - BITMAP_FAILE_HEADER_SIZE, COLOR_CHANNEL_RGBA);
            }
            // A BMP with positive height stores the bottom row first, so image row h − 1 − i goes
            // to stored row i; with h = 3, image row 2 is stored first.
            for (int i = 0; i < h; i++)
                Array.Copy(flip, (h - 1 - i) * w * COLOR_CHANNEL_RGBA, data, i * w * COLOR_CHANNEL_RGBA + BITMAP_FAILE_HEADER_SIZE, w * COLOR_CHANNEL_RGBA);

            return data;
        }

        /// <summary>
        /// カーソルを更新する
        /// 
        /// このコントロールが最も優先する
        /// </summary>
        public void ResetCursorRects()
        {
            // Resets the cursor rectangles of the view the cursor view was initialised with.
            cursorView.Container.ResetCursorRects();
        }

        /// <summary>
        /// 座標移動
        /// </summary>
        /// <param name="dx">X座標</param>
        /// <param name="dy">Y座標</param>
        public void Update(double x, double y)
        {
            // Unlike the constructor, this adds no owner origin to the coordinates.
            canvasView.SetFrameOrigin(new CGPoint(x, y));
        }

        #endregion internalメソッド
    }
}
