namespace RenveLor.Core.Utils
{
    /// <summary>
    /// 버전의 종류
    /// </summary>
    public enum VersionKind
    {
        /// <summary>
        /// Version part selected by position, from Major at the left to Revision at the right.
        /// </summary>
        Major, // 7 .x.x.x
        Minor, // x . 0 .x.x
        Build, // x.x. 0 .x
        Revision // x.x.x. 0
    }
}
