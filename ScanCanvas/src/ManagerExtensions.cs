using System.Collections.Generic;

namespace ScanCanvas
{
    /// <summary>
    /// IManager の拡張メソッドです。
    /// </summary>
    public static class ManagerExtensions
    {
        /// <summary>
        /// すべてのレイヤーのオブジェクトを、グループの中も含めて重なり順に列挙します。
        /// </summary>
        public static IEnumerable<IScanCanvasObject> GetAllObjects(this IManager manager)
        {
            return manager.GetAllObjects<IScanCanvasObject>();
        }

        /// <summary>
        /// The object and, for a group, everything nested in it, parents before children.
        /// </summary>
        internal static IEnumerable<IScanCanvasObject> SelfAndDescendants(IScanCanvasObject obj)
        {
            yield return obj;
            var group = obj.AsGroup();
            if (group == null)
            {
                yield break;
            }
            foreach (var child in group.Items.Items)
            {
                foreach (var o in SelfAndDescendants(child))
                {
                    yield return o;
                }
            }
        }
    }
}
