/*
 * Lets any INativeShapeOwner be hit-tested and drawn by casting its NativeShape to
 * SCUIElements.Shape and passing the point on to that shape.
 */
using ScanCanvas.Structures;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// ネイティブ図形を保持するオブジェクト用の拡張メソッドです。
    /// </summary>
    public static class NativeShapeOwnerExtension
    {
        public static bool ContainsPoint(this INativeShapeOwner shape, DoublePoint point) {
            return (shape.NativeShape as SCUIElements.Shape).ContainsPoint(point);
        }
        public static void Draw(this INativeShapeOwner shape, DoublePoint point) {
            (shape.NativeShape as SCUIElements.Shape).Draw(point);
        }
    }
}
