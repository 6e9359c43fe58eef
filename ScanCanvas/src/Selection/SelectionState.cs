/*
 * Selection states in order: none is 0, single is 1, multi is 2 and element is 3.
 */
namespace ScanCanvas.Selection
{
    public enum SelectionState
    {
        NoSelection,

        SingleSelection,

        MultiSelection,

        ElementSelection
    }
}
