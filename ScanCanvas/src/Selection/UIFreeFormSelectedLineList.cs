using System.Collections.Generic;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// Selected segments and the line drawn for each. Items returns the drawn lines.
    /// </summary>
    public class UIFreeFormSelectedLineList : Dictionary<IFreeFormSegment, IUIFreeFormSelectedLine>
    {
        public IEnumerable<IUIFreeFormSelectedLine> Items
        {
            get
            {
                return Values;
            }
        }
    }
}
