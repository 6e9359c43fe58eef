/*
 * Gives native canvas views a top-left origin, a scale, a list of shapes to draw, and cursor
 * handling. SCLFlippedView passes every cursor call to its own CursorView, which stores one cursor
 * and an optional rect and applies them through AppKit cursor rects. When AppKit rebuilds those
 * rects it calls ResetCursorRects back on the view, which re-adds them from the stored state.
 * MouseCursorTemporaryChanger sets a cursor right away and puts the earlier one back when
 * disposed, so it suits a using block.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Holds the cursor state for one view; a stored cursor only takes effect when the view's
    /// cursor rects are rebuilt.
    /// </summary>
    internal class CursorView
    {
        internal NSCursor Cursor { get; private set; }
        private CGRect? CursorRect { get; set; }
        private NSView View { get; }

        public CursorView(NSView view)
        {
            View = view;
        }

        public void SetCursor(NSCursor cursor, ScanCanvas.Structures.Rect rect = null)
        {
            UpdateCursor(cursor, rect);
        }

        public void ResetCursor()
        {
            UpdateCursor(null, null);
        }

        /// <summary>
        /// カーソルを更新する。
        /// </summary>
        /// <param name="cursor">null の場合、カーソルを ArrowCursor に戻す</param>
        /// <param name="rect">null の場合、親ビューの矩形となる</param>
        private void UpdateCursor(NSCursor cursor, ScanCanvas.Structures.Rect rect = null)
        {
            var newRect = (rect == null) ? (CGRect?)null : Util.ToCGRect(rect);
            // Setting the same cursor and rect again, or resetting twice, only re-adds the rects
            // without invalidating them, which saves another cursor-rect pass. Example: calling
            // SetCursor(arrow) twice takes this path on the second call.
            if(Cursor == cursor && (cursor == null || CursorRect == newRect))
            {
                ResetCursorRects(false);
                return;
            }

            Cursor = cursor;
            // On a reset the old rect is kept but never used while Cursor is null; the next
            // SetCursor overwrites it.
            if (cursor != null)
            {
                CursorRect = newRect;
            }
            ResetCursorRects();
        }

        /// <summary>
        /// With no cursor set, the rects are only discarded, which leaves the view on the default
        /// cursor.
        /// </summary>
        public void ResetCursorRects(bool invalidate = true)
        {
            View.DiscardCursorRects();
            if (Cursor != null)
            {
                // With no explicit rect the cursor covers the view's visible rect, which is
                // recomputed on each reset.
                var rect = CursorRect ?? View.VisibleRect();
                View.AddCursorRect(rect, Cursor);
            }
            if (invalidate)
            {
                View.Window?.InvalidateCursorRectsForView(View);
            }
        }

        /// <summary>
        /// Dispose the returned object to restore whatever cursor was current at the moment of this
        /// call.
        /// </summary>
        public IDisposable ChangeCursorTemporary()
        {
            return new MouseCursorTemporaryChanger(this);
        }
    }

    /// <summary>
    /// 親ビューの座標に左上の原点をおくIScalableViewクラスのネイティブのNSView
    /// </summary>
    public class SCLFlippedView : NSView, IScalableView, ICursorView
    {
        private CursorView cursorView;
        private ScalableView scalableView;

        public List<ScanCanvas.SCUIElements.Shape> Children { get; } = new List<ScanCanvas.SCUIElements.Shape>();

        public SCLFlippedView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SCLFlippedView(Foundation.NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        [Export("init")]
        public SCLFlippedView()
        {
            Initialize();
        }

        /// <summary>
        /// Returning true puts the origin at the top left with y growing downward, for this view
        /// and all its subclasses.
        /// </summary>
        public override bool IsFlipped
        {
            get { return true; }
        }

        /// <summary>
        /// Every constructor runs this, so the scale and cursor helpers exist before any member can
        /// use them.
        /// </summary>
        private void Initialize()
        {
            scalableView = new ScalableView(this);
            cursorView = new CursorView(this);
        }

        public virtual double Scale
        {
            get { return scalableView.Scale; }
            set { scalableView.Scale = value; }
        }

        /// <summary>
        /// An empty hook. Subclasses override it and register for the notification themselves, as
        /// SCLBackView does.
        /// </summary>
        protected virtual void OnSizeChanged(NSNotification notification)
        {
        }

        public void SetCursor(AppKit.NSCursor cursor, ScanCanvas.Structures.Rect rect = null)
        {
            cursorView.SetCursor(cursor, rect);
        }

        public void ResetCursor()
        {
            cursorView.ResetCursor();
        }

        /// <summary>
        /// AppKit calls this when it rebuilds the view's cursor rects; the stored cursor and rect
        /// are added again each time.
        /// </summary>
        public override void ResetCursorRects()
        {
            cursorView.ResetCursorRects();
        }

        /// <summary>
        /// Clears the view to transparent at once, then asks for a normal redraw.
        /// </summary>
        public void EraseBackground()
        {
            this.LockFocus();
            NSColor.Clear.SetFill();
            NSGraphics.RectFill(this.Bounds);
            this.UnlockFocus();

            this.NeedsDisplay = true;
        }

        /// <summary>
        /// Children draw in list order, so a later shape paints over an earlier one. A subclass
        /// that overrides DrawRect without calling base, such as SCLBackView, draws no children.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            foreach (var child in Children)
            {
                child.Draw();
            }
        }

        public IDisposable ChangeCursorTemporary()
        {
            return cursorView.ChangeCursorTemporary();
        }
    }

    #region 一時的にカーソルを変更するクラス
    /// <summary>
    /// カーソルを一時的に変更するクラス
    /// </summary>
    class MouseCursorTemporaryChanger : IDisposable
    {
        readonly NSCursor CurrentCursor;

        /// <summary>
        /// カーソルを書き換え、このインスタンスが破棄されたら元のカーソルに戻る
        /// </summary>
        /// <param name="cursorView">カーソルビュー</param>
        internal MouseCursorTemporaryChanger(CursorView cursorView)
        {
            // The cursor is captured before the change so Dispose can restore it; when the view
            // has no cursor of its own, the arrow is shown.
            CurrentCursor = NSCursor.CurrentCursor;
            (cursorView.Cursor ?? NSCursor.ArrowCursor).Set();
        }

        public void Dispose()
        {
            CurrentCursor.Set();
        }
    }
    #endregion
}
