/*
 * Contract for an arranger that runs over a manager's shapes within given mat bounds, exposes the
 * resulting mats, and reports progress and completion through events.
 */
using System.Collections.Generic;
using ScanCanvas.Arrange;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// Lays shapes out on mats.
    /// </summary>
    public interface IArrangeManager
    {
        event ArrangeProgressEventHandler Progress;

        event ArrangeExecuteDoneEventHandler ExecuteDone;

        bool MatsIsAvailable { get; }

        IList<IMat> Mats { get; }

        void Execute(IManager manager, Rect matBounds);
    }
}
