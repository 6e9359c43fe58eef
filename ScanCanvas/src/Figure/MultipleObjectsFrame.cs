/*
 * Gives the frame bounds and angle of an IMultipleObjects by caching the union of its bounds and
 * recomputing it when the cache is empty or the objects report a change. IsBoundsChanged and
 * IsBoundsForGroupingChanged share one test, and ClearCache drops the cached rectangle as well as
 * whatever the base class clears.
 */
using System.Linq;

using ScanCanvas.Structures;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// 複数オブジェクトの枠情報。
    /// </summary>
    public class MultipleObjectsFrame : SCObjectFrame
    {
        private IMultipleObjects mObjects;

        private Rect cachedBounds;

        public MultipleObjectsFrame(IMultipleObjects obj)
        {
            this.mObjects = obj;
        }

        /// <summary>
        /// 枠の位置と大きさ
        /// </summary>
        public override Rect Bounds
        {
            get
            {
                return GetBounds();
            }
        }

        /// <summary>
        /// 枠の位置か大きさが計算後から変更されているかどうか
        /// </summary>
        public override bool IsBoundsChanged
        {
            get { return GetBoundsChanged(mObjects); }
        }

        /// <summary>
        /// グループ化時の枠の位置か大きさが計算後から変更されているかどうか
        /// </summary>
        public override bool IsBoundsForGroupingChanged
        {
            get { return GetBoundsChanged(mObjects); }
        }

        public override bool ClearCache()
        {
            // Returns false only when the base had nothing to clear and no rectangle was cached;
            // otherwise the cache is dropped and true is returned.
            if(!base.ClearCache() && this.cachedBounds == null)
            {
                return false;
            }
            this.cachedBounds = null;
            return true;
        }


        private Rect GetBounds()
        {
            // IsBoundsChanged is checked on every read, so the cached value is returned only while
            // the objects report no change.
            if (this.cachedBounds == null || IsBoundsChanged)
            {
                this.cachedBounds = GetBounds(mObjects, Rect.Empty());
            }
            return this.cachedBounds;
        }

        /// <summary>
        /// A free-form object adds its grouping bounds and a group adds its own GetBounds; any
        /// other object leaves rect as passed in, here Rect.Empty().
        /// </summary>
        private static Rect GetBounds(IScanCanvasObject obj, Rect rect)
        {
            var freeform = obj as BaseFreeForm;
            if (freeform != null)
            {
                return Rect.Union(rect, freeform.BoundsForGrouping());
            }
            var group = obj as IMultipleObjects;
            if (group != null)
            {
                var r = group.GetBounds();
                return Rect.Union(rect, r);
            }
            return rect;
        }

        protected override double GetAngle()
        {
            return mObjects.Angle;
        }

        private bool GetBoundsChanged(IScanCanvasObject obj)
        {
            if(this.cachedBounds == null)
            {
                return true;
            }

            // An object that is neither free-form nor IMultipleObjects always reports a change, so
            // its bounds are recomputed on every read.
            if (obj.IsFreeForm())
            {
                return obj.ObjFrame.IsBoundsChanged;
            }
            var group = obj as IMultipleObjects;
            return group == null || group.IsBoundsChanged;
        }
    }
}
