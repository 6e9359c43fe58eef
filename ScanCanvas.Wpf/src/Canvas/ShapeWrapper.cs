/*
 * Exposes a WPF Shape through IShapeWrapper and INativeShapeOwner, so the rest of the code can
 * hold shapes without WPF types. PanelWrapper unwraps NativeShape to add, move or remove shapes.
 */
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using ScanCanvas.Structures;
using ScanCanvas;

namespace ScanCanvas.Canvas
{
    class ShapeWrapper : IShapeWrapper, INativeShapeOwner
    {
        /// <summary>
        /// 形状
        /// </summary>
        private Shape shape;

        /// <summary>
        /// 実図形を取得する
        /// </summary>
        public object NativeShape { get { return shape; } }

        /// <summary>
        /// タグ
        /// </summary>
        public object Tag
        {
            // Tag reads and writes the wrapped Shape's own Tag, so every wrapper over the same
            // shape sees the same value.
            get { return shape.Tag; }
            set{ shape.Tag = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="shape">実図形</param>
        public ShapeWrapper(Shape shape)
        {
            this.shape = shape;
        }

    }
}
