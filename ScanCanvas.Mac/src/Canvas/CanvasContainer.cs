/*
 * Keeps the figures of the main canvas and routes mouse input to free-form shapes. Each added
 * figure gets its own SCLFigureView as a subview of the container, and the figure is stored in a
 * reverse-ordered collection. Mouse handlers act only while the select tool is active: they find
 * the free form under the cursor in the selected layer and forward enter, leave, move and button
 * events to its figure. The last hovered free form is kept so that enter and leave stay paired,
 * and it is reset whenever another handler has already consumed the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using ScanCanvas.Canvas;
using ScanCanvas.Collections;
using ScanCanvas.Figure;
using ScanCanvas.InputDevices;
using ScanCanvas.Layers;
using ScanCanvas.SCUIElements;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    using Point = DoublePoint;
    using PointF = DoublePoint;

    public class CanvasContainer : PanelWrapper, ICanvasContainer, IShapeOperatorCanvas
    {
        private Collections<IFigure> mItems;

        public IFigure this[int index] => Items[index];
        public CollectionOrder Order => Owner.Owner.Order;
        public IList<IFigure> Items => mItems.Items;

        public CanvasContainer(NSView canvas) : base(canvas)
        {
            mItems = new Collections<IFigure>(CollectionOrder.Reverse);
        }

        public CanvasContainer()
        {
        }


        #region - ICollection -

        /// <summary>
        /// Refuses a null view, or one already among the container's subviews; otherwise it
        /// attaches the view.
        /// </summary>
        private bool InternalAdd( SCLFigureView view)
        {
            if (view == null)
            {
                return false;
            }

            if (Array.IndexOf(Container.Subviews, view) > -1)
            {
                return false;
            }

            Container.AddSubview( view);
            return true;
        }

        /// <summary>
        /// The figure is stored only when its view was attached. The result is the collection's
        /// index, or -1 when the view was refused.
        /// </summary>
        public int Add(IFigure item)
        {
            var view = new SCLFigureView(item);
            if (InternalAdd(view))
            {
                return mItems.Add(item);
            }
            else
            {
                return -1;
            }
        }

        public void Clear()
        {
            foreach (var item in mItems.Items)
            {
                Remove(item);
            }

            mItems.Clear();
        }

        /// <summary>
        /// Linear scan that returns the first figure with the Id, or null if none matches.
        /// </summary>
        public IFigure Find(int Id)
        {
            IFigure ret = null;

            foreach (var item in mItems.Items)
            {
                if (item.Id == Id)
                {
                    ret = item;
                    break;;
                }
            }
            return ret;
        }

        public bool IsValid(int index)
        {
            return index > -1 && index < Items.Count;
        }

        /// <summary>
        /// Detaches the figure's view only when the item is an SCUIElement, and then drops it from
        /// the collection.
        /// </summary>
        public void Remove(IFigure item)
        {
            var v = (item as SCUIElement)?.FigureView;
            v?.RemoveFromSuperview();
            mItems.Remove(item);
        }

        public void Remove(int Id)
        {
            Remove( Find(Id));
        }

        #endregion - ICollection -

        #region - mouse -

        /// <summary>
        /// An event already handled elsewhere ends any hover. Otherwise, when the free form under
        /// the cursor changes, the old one gets leave before the new one gets enter, and a visible
        /// free form also receives the move.
        /// </summary>
        public override void OnMouseMove(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                OnMouseLeaveFreeForm(args);
                return;
            }

            if (!Owner.Owner.ToolManager.ToolIsSelect)
            {
                return;
            }

            var freeFormAtNewPos = FindFreeFormContainingPoint(args.CanvasPosition);

            if (currentFreeForm != freeFormAtNewPos)
            {
                OnMouseLeaveFreeForm(args);
                OnMouseEnterFreeForm(freeFormAtNewPos, args);
            }

            if (freeFormAtNewPos != null && freeFormAtNewPos.Visible)
            {
                (freeFormAtNewPos.Figure as SCUIElement).OnMouseEvent(args, MouseEventType.Moved);
                return;
            }

        }

        public override void OnMouseEnter(object sender, SCMouseEventArgs args)
        {
            base.OnMouseEnter(sender, args);
        }

        public override void OnMouseLeave(object sender, SCMouseEventArgs args)
        {
            OnMouseLeaveFreeForm(args);
            base.OnMouseLeave(sender, args);
        }

        /// <summary>
        /// Ignored while another handler has the event, a non-select tool is active, the element
        /// manager is active or a drag is in progress. Right clicks go to the figure as
        /// RightButtonDown and all other buttons as LeftButtonDown.
        /// </summary>
        public override void OnMouseDown(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            if (!Owner.Owner.ToolManager.ToolIsSelect || Owner.Owner.ElementManager.IsActive() || Owner.Owner.ToolManager.Current.Dragging)
            {
                return;
            }


            var freeForm = FindFreeFormContainingPoint(args.CanvasPosition);

            if (freeForm != null)
            {
                if (args.Button == MouseButton.Right)
                {
                    args.Handled = (freeForm.Figure as SCUIElement).OnMouseEvent(args, MouseEventType.RightButtonDown);
                    return;
                }

                args.Handled = (freeForm.Figure as SCUIElement).OnMouseEvent(args, MouseEventType.LeftButtonDown);
            }

        }

        /// <summary>
        /// Uses the same guards as mouse down and reports every button as LeftButtonUp.
        /// </summary>
        public override void OnMouseUp(object sender, SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                return;
            }

            if (!Owner.Owner.ToolManager.ToolIsSelect || Owner.Owner.ElementManager.IsActive() || Owner.Owner.ToolManager.Current.Dragging)
            {
                return;
            }


            var freeForm = FindFreeFormContainingPoint(args.CanvasPosition);

            if (freeForm != null)
            {
                args.Handled = (freeForm.Figure as SCUIElement).OnMouseEvent(args, MouseEventType.LeftButtonUp);
            }

        }

        #endregion - mouse -

        #region

        private IFreeForm FindFreeFormContainingPoint(Point p)
        {
            return FindFreeFormContainingPoint(Owner.Owner, p);
        }

        /// <summary>
        /// Returns null when there is no manager or canvas text input is enabled, and also when no
        /// layer is selected; otherwise the selected layer looks up the point.
        /// </summary>
        public static IFreeForm FindFreeFormContainingPoint(IManager manager, Point p)
        {
            if (manager == null)
            {
                return null;
            }

            if (manager.CanvasManager.CanvasText.IsCanvasEnable)
            {
                return null;
            }

            return manager.LayerManager.Selected?.FindFreeFormByPosition(p);
        }

        /// <summary>
        /// The free form that last received enter; it is null when nothing is hovered.
        /// </summary>
        private IFreeForm currentFreeForm;

        private void OnMouseLeaveFreeForm(SCMouseEventArgs args)
        {
            if (currentFreeForm != null)
            {
                (currentFreeForm.Figure as SCUIElement)?.ShapeMouseLeave(args);

                currentFreeForm = null;
            }
        }

        private void OnMouseEnterFreeForm(IFreeForm freeForm, SCMouseEventArgs args)
        {
            if (freeForm != null)
            {
                (freeForm.Figure as SCUIElement).ShapeMouseEnter(args);

                currentFreeForm = freeForm;
            }
        }

        /// <summary>
        /// Leaving the select tool ends any hover. Returning to it replays the event as a move with
        /// no sender, so that the free form under the cursor gets enter at once.
        /// </summary>
        internal override void OnToolModeChanged(SCMouseEventArgs e)
        {
            if (!Owner.Owner.ToolManager.ToolIsSelect)
            {
                // 編集不可
                OnMouseLeaveFreeForm(e);
                return;
            }

            OnMouseMove(null, e);
        }
        #endregion
    }
}
