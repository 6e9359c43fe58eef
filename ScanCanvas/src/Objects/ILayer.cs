using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// A layer of the canvas: the top-level container of objects.
    /// </summary>
    public interface ILayer : IBaseSCObjectContainer
    {
        string Name { get; set; }

        bool Selected { get; set; }

        /// <summary>
        /// Hiding keeps each item's own visibility, and showing brings it back.
        /// </summary>
        bool Visible { get; set; }

        bool Locked { get; set; }

        bool Updating { get; }

        int GetAllIndexOf(IScanCanvasObject obj);

        int GetAllFigureCount();

        int AddSimple(IScanCanvasObject obj);

        void RemoveSimple(IScanCanvasObject obj);

        void RemoveAt(int index);

        /// <summary>
        /// Takes the object out because it joins a group; the figure stays on the canvas.
        /// </summary>
        void RemoveForGroup(IScanCanvasObject obj);

        /// <summary>
        /// Takes the object out because it moves to another container; it stays selected.
        /// </summary>
        void RemoveForMoveTo(IScanCanvasObject obj);

        void Clear();

        bool Exists(IScanCanvasObject obj);

        int MoveToThis(int index, IScanCanvasObject obj);

        void BeginUpdate();

        void EndUpdate();

        void CallZIndexSolverSort();

        void SortByZ();

        IScanCanvasObject FindScanCanvasObjectByName(string name);

        IFreeForm FindTextObject(DoublePoint p, IScanCanvasObject obj = null);

        Rect GetBoundsOfAllShapes();

        IFreeForm FindFreeFormByPosition(DoublePoint pos);
    }
}
