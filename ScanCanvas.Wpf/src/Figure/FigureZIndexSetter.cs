using System.Collections.Generic;
using ScanCanvas.Group;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// Numbers the figures' panel z-index from the back: the first figure set gets 1 and the
    /// topmost object is set last, so it is drawn in front.
    /// </summary>
    public class FigureZIndexSetter : IFigureZIndexSetter
    {
        /// <summary>
        /// Objects without a figure are skipped and use no number.
        /// </summary>
        public void SetAllObjects(IManager manager)
        {
            if (manager == null)
            {
                return;
            }
            var list = new List<IScanCanvasObject>();
            manager.GetAllObjects(obj => list.Add(obj));
            // GetAllObjects visits the topmost object first unless the top is last.
            if (!manager.TopIsLast)
            {
                list.Reverse();
            }
            int z = 1;
            foreach (var obj in list)
            {
                var figure = obj?.GetFigure();
                if (figure != null)
                {
                    figure.ZIndex = z++;
                }
            }
        }
    }
}
