using System.Threading;

namespace ScanCanvas.Collections
{
    /// <summary>
    /// Gives each new item the next id of one engine-wide counter.
    /// </summary>
    public abstract class CollectableBase : ICollectable
    {
        private static int sLastId;

        protected int mId;

        protected CollectableBase()
        {
            mId = Interlocked.Increment(ref sLastId);
        }

        public int Id => mId;

        public void ForceSetId(int id)
        {
            mId = id;
        }

        /// <summary>
        /// Makes the next id at least <paramref name="id"/>, so items created after a project was
        /// read do not take the ids stored in it. The counter never goes back.
        /// </summary>
        public static void ForceSetMaxCollectableId(int id)
        {
            int last;
            do
            {
                last = sLastId;
                if (last >= id - 1)
                {
                    return;
                }
            }
            while (Interlocked.CompareExchange(ref sLastId, id - 1, last) != last);
        }
    }
}
