/*
 * Keeps one shared arrange manager, built on first read unless a setter supplied one; assigning
 * null makes the next read build a fresh one.
 */
using ScanCanvas.Arrange;

namespace ScanCanvas
{
    public static partial class Global
    {
        private static IArrangeManager sArrangeManager;

        /// <summary>
        /// 並べ替えを行うマネージャーを取得または設定します。初めて使うときに作られます。
        /// </summary>
        public static IArrangeManager ArrangeManager
        {
            get { return sArrangeManager ?? (sArrangeManager = new ArrangeManager()); }
            set { sArrangeManager = value; }
        }
    }
}
