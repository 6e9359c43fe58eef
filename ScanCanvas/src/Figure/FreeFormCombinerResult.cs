using System.Collections.Generic;

namespace ScanCanvas.Figure
{
    /// <summary>
    /// 図形の結合処理結果クラス
    /// </summary>
    public class FreeFormCombinerResult
    {
        /// <summary>
        /// 成否
        /// </summary>
        public bool Success { get; }
        /// <summary>
        /// エラー情報
        /// </summary>
        public FreeFormCombinerError Error { get; }
        /// <summary>
        /// 結合元の図形
        /// </summary>
        public IEnumerable<IFreeForm> Source { get; }
        /// <summary>
        /// 結果として得られる図形
        /// </summary>
        public IEnumerable<IFreeForm> Target { get; }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="source">結合元の図形</param>
        /// <param name="target">結果として得られる図形</param>
        public FreeFormCombinerResult(IEnumerable<IFreeForm> source, IEnumerable<IFreeForm> target) : this(true, FreeFormCombinerError.None)
        {
            Source = source;
            Target = target;
        }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="error">エラー情報</param>
        public FreeFormCombinerResult(FreeFormCombinerError error) : this(false, error)
        {
        }
        private FreeFormCombinerResult(bool success, FreeFormCombinerError error)
        {
            this.Success = success;
            this.Error = error;
        }
    }
}
