using RenveLor.Core.Models;
using ScanCanvas.Structures;

namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// ドラッグ可能な画像付きテキスト表示オブジェクト
    /// </summary>
    public class DraggableImageTextDisplayObject : ImageTextDisplayObject
    {
        /// <summary>
        /// 初期の置き場所
        /// </summary>
        public DoublePoint DefaultDropPoint { get; set; }

        /// <summary>
        /// 置いている場所
        /// </summary>
        public DoublePoint? DropPoint { get; set; }
    }
}
