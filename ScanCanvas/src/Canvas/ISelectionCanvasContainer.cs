/*
 * Canvas container contract for selection visuals. Besides the figures it holds as an
 * ICollection<IFigure>, it takes selection frames, element frames and selected lines, shows or
 * hides the selector, and carries selecting colors and the EnableSelection switch.
 */
namespace ScanCanvas.Canvas
{
    using System.Collections.Generic;
    using ScanCanvas.Selection;

    public interface ISelectionCanvasContainer : ICanvasContainer, IPanelWrapper, IViewWrapper, IShapeOperatorCanvas, ICollection<IFigure>
    {
        long SelectingBorderColor { get; set; }

        long SelectingAreaColor { get; set; }

        bool EnableSelection { get; set; }

        void Init();

        /// <summary>
        /// Each Add overload has a matching Remove taking the same type, so the argument's static
        /// type picks the overload.
        /// </summary>
        void Add(IUISelectionFrame frame);

        void Remove(IUISelectionFrame frame);

        void Add(IUIFreeFormElementFrame frame);

        void Remove(IUIFreeFormElementFrame frame);

        void Add(IUIFreeFormSelectedLine line);

        void Remove(IUIFreeFormSelectedLine line);

        void VisibleSelector();

        void HiddenSelector();

        ISelectingRect SelectingRect { get; }

        IResizeToolTip ResizeToolTip { get; }
    }
}
