using ScanCanvas.Canvas;

namespace ScanCanvas
{
    /// <summary>
    /// プラットフォームのキャンバス群を生成するインターフェースです。CanvasManager builds its
    /// layers through it, from the scroll view down to the text layer.
    /// </summary>
    public interface ICanvasCreator
    {
        /// <summary>
        /// キャンバス群を収めるプラットフォームのルート要素を取得します。
        /// </summary>
        object Root { get; }

        /// <summary>
        /// キャンバスを収めるスクロールビューを生成します。
        /// </summary>
        IScrollViewerWrapper CreateScrollViewerForCanvas(object parent);

        /// <summary>
        /// 各キャンバスを重ねるパネルを生成します。
        /// </summary>
        IGridPanel CreateGrid(IScrollViewerWrapper scrollviewer);

        /// <summary>
        /// キャンバスの大きさを決める下地のパネルを生成します。
        /// </summary>
        IPanelWrapper CreateCanvasWrapper(IGridPanel parent);

        /// <summary>
        /// 背景キャンバスを生成します。
        /// </summary>
        ICanvasBack CreateCanvasBack(IGridPanel parent);

        /// <summary>
        /// 図形を描くキャンバスを生成します。
        /// </summary>
        ICanvasContainer CreateCanvasContainer(IGridPanel parent);

        /// <summary>
        /// 図形を置くだけのキャンバスを生成します。
        /// </summary>
        IShapeOperatorCanvas CreateShapeOperatorCanvas(object parent);

        /// <summary>
        /// 選択枠を描くキャンバスを生成します。
        /// </summary>
        ISelectionCanvasContainer CreateSelectionCanvasContainer(IGridPanel parent);

        /// <summary>
        /// ドラッグ操作を受けるキャンバスを生成します。
        /// </summary>
        ITopCanvasContainer CreateTopCanvasContainer(IGridPanel parent);

        /// <summary>
        /// テキスト入力を受けるキャンバスを生成します。
        /// </summary>
        ITextObjectCanvasContainer CreateTextObjectCanvasContainer(IGridPanel parent);
    }
}
