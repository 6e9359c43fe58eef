namespace RenveLor.Core.Services
{
    /// <summary>
    /// 파일을 셀랙팅 할 때 하나씩 선택할 건지, 한 번에 선택할 건지.
    /// </summary>
    public enum SelectableFileSetMode
    {
        /// <summary>
        /// All selects files in one pass, Individual selects them one by one.
        /// </summary>
        All, // one time
        Individual // one by one
    }
}
