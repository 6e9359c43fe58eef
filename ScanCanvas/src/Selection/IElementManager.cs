using System.Collections.Generic;
using ScanCanvas.Figure;

namespace ScanCanvas.Selection
{
    /// <summary>
    /// 自由形状の要素(頂点・制御点・線分)の編集を管理するインターフェースです。
    /// </summary>
    public interface IElementManager : IManagerBase
    {
        /// <summary>
        /// 要素編集中の自由形状を取得します。編集中でない場合はnullです。
        /// </summary>
        IFreeForm FreeForm { get; }

        /// <summary>
        /// 要素編集の枠を取得します。
        /// </summary>
        IUIFreeFormElementFrame ElementFrame { get; }

        /// <summary>
        /// 制御点を動かすとき、反対側の制御点を対称に動かすかを取得または設定します。
        /// </summary>
        bool IsControlPointLink { get; set; }

        /// <summary>
        /// 要素編集中かを確認します。
        /// </summary>
        bool IsActive();

        /// <summary>
        /// 指定の自由形状の要素編集を始めます。
        /// </summary>
        void Select(IFreeForm freeForm, bool needMessage);

        /// <summary>
        /// 要素編集を終えます。
        /// </summary>
        void EndMode();

        /// <summary>
        /// 要素編集の枠を自由形状の現在の形に合わせます。
        /// </summary>
        void Update();

        /// <summary>
        /// 選択中の点を取得します。
        /// </summary>
        IEnumerable<IUIFreeFormElementPoint> GetSelectedPoints();

        /// <summary>
        /// 選択中の頂点を取得します。
        /// </summary>
        IEnumerable<IUIFreeFormElementPoint> GetSelectedStartEndPoints();

        /// <summary>
        /// 選択中の線分を取得します。
        /// </summary>
        IEnumerable<IFreeFormSegment> GetSelectedSegments();

        /// <summary>
        /// 選択中の線分の中点に頂点を追加します。
        /// </summary>
        void InsertFreeFormPoint();

        /// <summary>
        /// 選択中の点を削除します。
        /// </summary>
        void DeleteFreeFormPoint();

        /// <summary>
        /// 選択中の線分の種類を変えます。
        /// </summary>
        void SetSegmentType(FreeFormSegmentType type);

        /// <summary>
        /// 制御点の表示状態を設定します。
        /// </summary>
        void SetControlPointVisibility(bool visible);

        /// <summary>
        /// 選択中の線分で閉じた輪郭を開きます。
        /// </summary>
        void OpenOutline();

        /// <summary>
        /// 選択中の点を含む開いた輪郭を閉じます。
        /// </summary>
        void CloseOutline();

        /// <summary>
        /// 選択中の点を指定量(SC)移動します。
        /// </summary>
        void MoveElementPointBy(double x, double y);

        /// <summary>
        /// 選択中の点を指定の方向の最寄りのグリッドまで移動します。
        /// </summary>
        void MovePointToNearestGrid(MovingDir dir);
    }
}
