/*
 * Assigns a drawing order to the figures of all canvas objects, either through a replaceable
 * FigureZIndexSetter or by numbering them in the manager's traversal order. BeginUpdate and
 * EndUpdate turn sorting off during batch work, and EndUpdate does not sort, so Sort must be
 * called afterwards; mSorting blocks a nested sort.
 */
using ScanCanvas.Messages;

namespace ScanCanvas.Group
{
    public interface IFigureZIndexSetter
    {
        void SetAllObjects(IManager manager);
    }

    public static class ZIndexSolver
    {
        public static IFigureZIndexSetter FigureZIndexSetter { get; set; }

        static bool mUpdating;
        static bool mSorting;

        /// <summary>
        /// Only objects with a figure use up a value. Example: with TopIsLast and objects A, B (no
        /// figure) and C, A gets 0 and C gets 1; otherwise, with three canvas items, A gets 3 and C
        /// gets 2.
        /// </summary>
        static void SetZ(IScanCanvasObject obj, int dz, ref int z)
        {
            var fig = obj?.GetFigure();

            if (fig != null)
            {
                fig.ZIndex = z;
                z += dz;
            }
        }

        public static void BeginUpdate()
        {
            mUpdating = true;
        }

        public static void EndUpdate()
        {
            mUpdating = false;
        }

        public static void Sort(IManager manager)
        {
            if (mSorting || mUpdating)
                return;

            mSorting = true;

            try
            {
                if (FigureZIndexSetter != null)
                {
                    FigureZIndexSetter.SetAllObjects(manager);
                }
                else
                {
                    if (manager.TopIsLast)
                    {
                        int z = 0;

                        manager.GetAllObjects(obj => SetZ(obj, 1, ref z));
                    }
                    else
                    {
                        int z = manager.CanvasManager.Items.Count;

                        manager.GetAllObjects(obj => SetZ(obj, -1, ref z));
                    }
                }
            }
            finally
            {
                // The flag is reset even if the setter throws, but then no Sorted message is
                // posted; a skipped sort posts none either.
                mSorting = false;
            }

            manager.MessageCenter.Post(new ZIndexSolverMessage_Sorted());
        }

        public static int GetZIndex(IScanCanvasObject obj)
        {
            var z = -1;

            if (obj?.GetFigure() == null)
            {
                // An object without its own figure, such as a group, takes the ZIndex of the first
                // nested figure found; returning false stops the search, and -1 means none was
                // found.
                GroupManager.CheckNestedObject(obj?.AsGroup(), (g, f) =>
                {
                    if (f != null)
                        z = f.Figure.ZIndex;
                    return z < 0;
                });
            }
            else
            {
                z = obj.GetFigure().ZIndex;
            }

            return z;
        }
    }
}
