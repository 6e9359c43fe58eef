using System.Collections.Generic;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 図形を保持するキャンバスを表します。
    /// </summary>
    public interface ICanvasContainer : IPanelWrapper
    {
        /// <summary>
        /// 指定位置の図形を取得します。
        /// </summary>
        IFigure this[int index] { get; }

        /// <summary>
        /// 図形の並び順を取得します。
        /// </summary>
        CollectionOrder Order { get; }

        /// <summary>
        /// 図形の一覧を取得します。
        /// </summary>
        IList<IFigure> Items { get; }

        /// <summary>
        /// 図形を追加します。
        /// </summary>
        /// <returns>追加位置。追加できない場合は-1。</returns>
        int Add(IFigure item);

        /// <summary>
        /// すべての図形を取り除きます。
        /// </summary>
        void Clear();

        /// <summary>
        /// 指定のIDの図形を検索します。
        /// </summary>
        IFigure Find(int Id);

        /// <summary>
        /// 有効な位置かを確認します。
        /// </summary>
        bool IsValid(int index);

        /// <summary>
        /// 図形を取り除きます。
        /// </summary>
        void Remove(IFigure item);

        /// <summary>
        /// 指定のIDの図形を取り除きます。
        /// </summary>
        void Remove(int Id);
    }
}
