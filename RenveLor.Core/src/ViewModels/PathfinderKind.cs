namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// 패스 파인더의 종류.
    /// </summary>
    public enum PathfinderKind
    {
        /// <summary>
        /// Pathfinder operations that combine or cut shapes.
        /// </summary>
        Weld,
        Divide,
        OverlapRemove,
        Subtract,
        Crop,
    }
}
