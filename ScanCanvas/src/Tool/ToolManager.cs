/*
 * Holds the registered tools by type and the current tool. It switches tools by ending the old one
 * before beginning the new one, and passes mouse events from the canvas root panel to the current
 * tool. It also keeps the start of a selection by frame. While that start is set, each mouse move
 * redraws a rectangle on the selection canvas. The release selects the unlocked, visible objects
 * wholly inside the frame. A tool change cancels the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Tool
{
    /// <summary>
    /// ツールの切り替えと、キャンバスのマウス入力の現在のツールへの受け渡しを行うクラスです。It
    /// also draws the rubber band of a selection by frame.
    /// </summary>
    public class ToolManager : ManagerBase, IToolManager
    {
        /// <summary>
        /// Keyed by the type argument given at registration, not by the tool's runtime type.
        /// </summary>
        private readonly Dictionary<Type, ToolBase> mTools = new Dictionary<Type, ToolBase>();
        private IToolBase mCurrent;
        private DoublePoint? mSelectingStart;

        /// <summary>
        /// Mouse input that no figure handled reaches the root panel and goes to the current
        /// tool.
        /// </summary>
        public override void Init()
        {
            var root = Owner.CanvasManager.CanvasRoot;
            if (root == null)
            {
                return;
            }
            // Each handler reads the current tool at event time, so a tool change needs no
            // re-subscription.
            root.MouseLeftButtonDown += (s, e) => Tool?.MouseLeftButtonDown(e);
            root.MouseLeftButtonUp += (s, e) => Tool?.MouseLeftButtonUp(e);
            root.MouseRightButtonDown += (s, e) => Tool?.MouseRightButtonDown(e);
            root.MouseRightButtonUp += (s, e) => Tool?.MouseRightButtonUp(e);
            root.MouseDoubleClick += (s, e) => Tool?.MouseDoubleClick(e);
            root.MouseMove += (s, e) =>
            {
                Tool?.MouseMove(e);
                // The tool sees the move first; the rubber band is then redrawn only while a frame
                // selection is running.
                if (IsSelecting())
                {
                    UpdateSelecting(e);
                }
            };
        }

        /// <summary>
        /// A current tool that is not a ToolBase gives null here, and the root panel's mouse events
        /// then reach no tool.
        /// </summary>
        ToolBase Tool => mCurrent as ToolBase;

        /// <summary>
        /// 現在のツールを取得または設定します。設定すると前のツールを終え、新しいツールを始めます。
        /// </summary>
        public IToolBase Current
        {
            get { return mCurrent; }
            set { ChangeTool(value); }
        }

        /// <summary>
        /// 現在のツールが選択ツールかを取得します。
        /// </summary>
        public bool ToolIsSelect => mCurrent is ToolSelect;

        /// <summary>
        /// 現在のツールで選択を解除できるかを確認します。
        /// </summary>
        public bool CanClearSelection()
        {
            return mCurrent?.CanClearSelection ?? true;
        }

        /// <summary>
        /// 指定のツールに切り替えます。
        /// </summary>
        public void ChangeTool(IToolBase tool)
        {
            // Choosing the current tool again does nothing, so it is not ended and restarted. A
            // null tool, such as an unregistered type from ChangeTool<T>, is ignored.
            if (tool == null || ReferenceEquals(tool, mCurrent))
            {
                return;
            }
            // A frame left open by the old tool is removed before that tool ends.
            CancelSelecting();
            mCurrent?.End();
            mCurrent = tool;
            mCurrent.Begin();
            Owner?.MessageCenter?.Send(new ToolMessage_Changed());
        }

        /// <summary>
        /// 登録された指定の種類のツールに切り替えます。
        /// </summary>
        public void ChangeTool<T>() where T : ToolBase
        {
            ChangeTool(GetTool<T>());
        }

        /// <summary>
        /// ツールを登録します。同じ種類のツールは置き換えます。
        /// </summary>
        public void RegistTool<T>(T tool) where T : ToolBase
        {
            mTools[typeof(T)] = tool;
        }

        /// <summary>
        /// ツールの登録を解除します。
        /// </summary>
        public void UnregistTool<T>() where T : ToolBase
        {
            mTools.Remove(typeof(T));
        }

        /// <summary>
        /// Exactly the registered type first, then any registered tool of that kind, such as a
        /// derived tool registered in its place.
        /// </summary>
        public T GetTool<T>() where T : ToolBase
        {
            if (mTools.TryGetValue(typeof(T), out var tool) && tool is T exact)
            {
                return exact;
            }
            // When no tool is registered under T, the first tool of that kind that the dictionary
            // enumerates is returned, or null.
            return mTools.Values.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// 範囲選択中かを確認します。
        /// </summary>
        public bool IsSelecting()
        {
            return mSelectingStart.HasValue;
        }

        /// <summary>
        /// 範囲選択を始めます。
        /// </summary>
        public void StartSelecting(SCMouseEventArgs e)
        {
            var canvas = Owner.CanvasManager.CanvasSelect;
            if (canvas == null || !canvas.EnableSelection)
            {
                return;
            }
            // The start is kept in canvas coordinates and converted for drawing. When the canvas
            // is missing or selection is disabled, no start is stored, so the later EndSelecting
            // does nothing.
            mSelectingStart = e.CanvasPosition;
            var rect = canvas.SelectingRect;
            var p = Owner.CanvasManager.ConvertPointToSelect(e.CanvasPosition);
            rect.SetSize(0, 0);
            canvas.AddShape(rect.NativeShape, p.X, p.Y);
        }

        void UpdateSelecting(SCMouseEventArgs e)
        {
            var canvas = Owner.CanvasManager.CanvasSelect;
            // The rectangle is rebuilt from the stored start on every move, not grown by deltas.
            var r = new Rect(Owner.CanvasManager.ConvertPointToSelect(mSelectingStart.Value), Owner.CanvasManager.ConvertPointToSelect(e.CanvasPosition));
            var rect = canvas.SelectingRect;
            canvas.MoveShape(rect.NativeShape, r.Left, r.Top);
            rect.SetSize(r.Width, r.Height);
        }

        void CancelSelecting()
        {
            // Returning when no frame is open lets ChangeTool call this unconditionally.
            if (!mSelectingStart.HasValue)
            {
                return;
            }
            mSelectingStart = null;
            var canvas = Owner.CanvasManager.CanvasSelect;
            canvas.RemoveShape(canvas.SelectingRect.NativeShape);
        }

        /// <summary>
        /// Objects at the editing level (the selected layer, or the group being edited) that lie
        /// wholly inside the frame are added to the selection.
        /// </summary>
        public void EndSelecting(SCMouseEventArgs e)
        {
            if (!mSelectingStart.HasValue)
            {
                return;
            }
            // The start is read before CancelSelecting clears it.
            var start = mSelectingStart.Value;
            CancelSelecting();
            var frame = new Rect(start, e.CanvasPosition);
            // Only a frame with zero width and zero height is skipped, as for a click without a
            // drag. A frame of width 0 and height 40 is still tested.
            if (frame.Width <= 0 && frame.Height <= 0)
            {
                return;
            }
            var group = Owner.EditModeManager.EditMode.Group;
            // Items of the group being edited, else of the selected layer, else nothing.
            IEnumerable<IScanCanvasObject> candidates = group != null
                ? group.Items.Items
                : Owner.LayerManager.Selected?.Items.Items ?? new List<IScanCanvasObject>();
            var inside = candidates.Where(o => o.Visible && !o.Locked && frame.Contains(o.ObjFrame.RotatedBounds.Rect)).ToArray();
            Owner.SelectionManager.Select(inside);
        }
    }
}
