namespace ScanCanvas
{
    /// <summary>
    /// プラットフォームの図形を保持するオブジェクトを表します。
    /// </summary>
    public interface INativeShapeOwner
    {
        /// <summary>
        /// プラットフォームの図形を取得します。
        /// </summary>
        object NativeShape { get; }
    }
}
