using System.Collections.Generic;
using ScanCanvas.Canvas;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// キャンバスの各レイヤー、用紙、表示倍率を管理するインターフェースです。
    /// </summary>
    public interface ICanvasManager : IManagerBase
    {
        /// <summary>
        /// キャンバスを収めるスクロールビューを取得します。
        /// </summary>
        IScrollViewerWrapper ScrollView { get; }

        /// <summary>
        /// 各キャンバスを重ねるパネルを取得します。
        /// </summary>
        IGridPanel CanvasRoot { get; }

        /// <summary>
        /// キャンバスの大きさを決める下地のパネルを取得します。
        /// </summary>
        IPanelWrapper CanvasSpacer { get; }

        /// <summary>
        /// 背景キャンバスを取得します。
        /// </summary>
        ICanvasBack CanvasBack { get; }

        /// <summary>
        /// 図形を描くキャンバスを取得します。
        /// </summary>
        ICanvasContainer CanvasView { get; }

        /// <summary>
        /// 切り抜き範囲とトンボを描くキャンバスを取得します。
        /// </summary>
        IShapeOperatorCanvas CanvasAlignMark { get; }

        /// <summary>
        /// ルーラーを描くキャンバスを取得します。
        /// </summary>
        IShapeOperatorCanvas CanvasRuler { get; }

        /// <summary>
        /// 選択枠を描くキャンバスを取得します。
        /// </summary>
        ISelectionCanvasContainer CanvasSelect { get; }

        /// <summary>
        /// ドラッグ操作を受けるキャンバスを取得します。
        /// </summary>
        ITopCanvasContainer CanvasTop { get; }

        /// <summary>
        /// テキスト入力を受けるキャンバスを取得します。
        /// </summary>
        ITextObjectCanvasContainer CanvasText { get; }

        /// <summary>
        /// キャンバス上の図形の一覧を取得します。
        /// </summary>
        IList<IFigure> Items { get; }

        /// <summary>
        /// キャンバスのタイプを取得します。
        /// </summary>
        CanvasMatType Type { get; }

        /// <summary>
        /// FCMに書き出すマットのタイプを取得します。
        /// </summary>
        CanvasMatType TypeForFCM { get; }

        /// <summary>
        /// 表示倍率(1SCあたりのピクセル数)を取得または設定します。
        /// </summary>
        double Scale { get; set; }

        /// <summary>
        /// 表示倍率を百分率で取得または設定します。最小値と最大値の間に収めます。
        /// </summary>
        double ScalePercent { get; set; }

        /// <summary>
        /// 表示倍率の最小値(%)を取得または設定します。
        /// </summary>
        double MinScalePercent { get; set; }

        /// <summary>
        /// 表示倍率の最大値(%)を取得または設定します。
        /// </summary>
        double MaxScalePercent { get; set; }

        /// <summary>
        /// 画面上の1ピクセルの大きさ(SC)を取得します。
        /// </summary>
        double OnePixel { get; }

        /// <summary>
        /// 表示倍率の変更イベントです。
        /// </summary>
        event SCCanvasEventHandler ScaleChanged;

        /// <summary>
        /// マウスをキャプチャー中かを取得または設定します。
        /// </summary>
        bool Capturing { get; set; }

        /// <summary>
        /// グリッドへの吸着が有効かを取得または設定します。
        /// </summary>
        bool IsGridSnap { get; set; }

        /// <summary>
        /// 書き出し時に位置を調整するかを取得または設定します。
        /// </summary>
        bool NeedAdjustPosition { get; set; }

        /// <summary>
        /// スクロールが有効かを取得または設定します。
        /// </summary>
        bool ScrollEnabled { get; set; }

        /// <summary>
        /// パス入力中の点の塗り色を取得または設定します。
        /// </summary>
        long PathPointCreatorFillColor { get; set; }

        /// <summary>
        /// グリッドの表示状態を取得または設定します。
        /// </summary>
        bool GridVisible { get; set; }

        /// <summary>
        /// 切り抜き範囲の表示状態を取得または設定します。
        /// </summary>
        bool CutAreaVisible { get; set; }

        /// <summary>
        /// トンボの表示指定を取得または設定します。
        /// </summary>
        bool AlignMarkVisible { get; set; }

        /// <summary>
        /// トンボが実際に表示されているかを取得します。
        /// </summary>
        bool AlignMarkActuallyVisible { get; }

        /// <summary>
        /// 用紙の枠線の表示状態を取得または設定します。
        /// </summary>
        bool BorderVisible { get; set; }

        /// <summary>
        /// 用紙の枠線の色を取得または設定します。
        /// </summary>
        long BorderColor { get; set; }

        /// <summary>
        /// 用紙の枠線の線種を取得または設定します。
        /// </summary>
        CanvasBackLineType BorderType { get; set; }

        /// <summary>
        /// グリッドの線種を取得または設定します。
        /// </summary>
        CanvasBackLineType GridType { get; set; }

        /// <summary>
        /// マットの表示状態を取得または設定します。
        /// </summary>
        bool MatVisible { get; set; }

        /// <summary>
        /// グリッドの間隔(SC)を取得します。
        /// </summary>
        double GridSize { get; }

        /// <summary>
        /// グリッドの間隔の単位を取得または設定します。
        /// </summary>
        UnitConverter.Unit GridSizeUnit { get; set; }

        /// <summary>
        /// グリッドの色を取得または設定します。
        /// </summary>
        long GridColor { get; set; }

        /// <summary>
        /// 背景色を取得または設定します。
        /// </summary>
        long BackColor { get; set; }

        /// <summary>
        /// ルーラーの表示状態を取得または設定します。
        /// </summary>
        bool RulerVisible { get; set; }

        /// <summary>
        /// ルーラーの単位を取得または設定します。
        /// </summary>
        UnitConverter.Unit RulerUnit { get; set; }

        /// <summary>
        /// ルーラーの目盛りの倍率を取得または設定します。
        /// </summary>
        int RulerScale { get; set; }

        /// <summary>
        /// 切り抜き範囲を取得します。
        /// </summary>
        Rect WorkArea { get; }

        /// <summary>
        /// 用紙の範囲を取得します。
        /// </summary>
        Rect CanvasArea { get; }

        /// <summary>
        /// 切り抜き範囲の形状を取得します。トンボの表示中はその範囲を除きます。
        /// </summary>
        PathSegmentCollection WorkAreaGeometry { get; }

        /// <summary>
        /// トンボの周りの図形を置けない範囲を取得します。
        /// </summary>
        IList<Rect> AlignMarkAreas { get; }

        /// <summary>
        /// トンボの表示中に切り抜き範囲から除く左右上下の幅を取得します。
        /// </summary>
        Rect AlignMarkOffsetRect { get; }

        /// <summary>
        /// オブジェクトを追加する基準の位置を取得します。
        /// </summary>
        DoublePoint OriginForAdd { get; }

        /// <summary>
        /// ビューの余白が設定済みかを取得します。
        /// </summary>
        bool IsInitalizedViewMargin { get; }

        /// <summary>
        /// 用紙の周りに取るビューの余白を設定します。
        /// </summary>
        void SetViewMargin(double x, double y, UnitConverter.Unit unit);

        /// <summary>
        /// グリッドの間隔を設定します。
        /// </summary>
        void SetGridSize(double size, UnitConverter.Unit unit);

        /// <summary>
        /// マットの画像を登録します。
        /// </summary>
        void AddMat(CanvasMatType type, string filename, string resourceName);

        /// <summary>
        /// 余白を指定してマットの画像を登録します。
        /// </summary>
        void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit);

        /// <summary>
        /// キャンバスのタイプを設定します。
        /// </summary>
        void SetCanvasType(CanvasMatType type);

        /// <summary>
        /// 大きさを指定してキャンバスのタイプを設定します。
        /// </summary>
        void SetCanvasTypeFreeSize(CanvasMatType type, double width, double height, UnitConverter.Unit unit);

        /// <summary>
        /// マット全体が余白付きで画面に収まる倍率にします。
        /// </summary>
        void CalcScaleForMat(double marginX, double marginY, UnitConverter.Unit unit);

        /// <summary>
        /// 用紙が余白付きで画面に収まる倍率にします。
        /// </summary>
        void CalcScaleForArtboard(double marginX, double marginY, UnitConverter.Unit unit);

        /// <summary>
        /// すべての図形が画面に収まる倍率にします。
        /// </summary>
        void ZoomToDisplayAllShapes();

        /// <summary>
        /// 指定の範囲が画面に収まる倍率にして、その中心を表示します。
        /// </summary>
        void ZoomToRect(Rect bounds);

        /// <summary>
        /// 現在の倍率を各キャンバスにもう一度反映します。
        /// </summary>
        void ZoomToCurrent();

        /// <summary>
        /// キャンバス座標を選択キャンバスの座標に変換します。
        /// </summary>
        DoublePoint ConvertPointToSelect(DoublePoint point);

        /// <summary>
        /// 図形をキャンバスに追加します。
        /// </summary>
        int Add(IFigure figure);

        /// <summary>
        /// 図形をキャンバスから取り除きます。
        /// </summary>
        void Remove(IFigure figure);

        /// <summary>
        /// すべての図形と選択枠を取り除きます。
        /// </summary>
        void Clear();

        /// <summary>
        /// 再描画をまとめるため、更新を止めます。EndUpdateと対で呼びます。
        /// </summary>
        void BeginUpdate();

        /// <summary>
        /// 更新を再開します。
        /// </summary>
        void EndUpdate();

        /// <summary>
        /// キャンバスを表示します。
        /// </summary>
        void Show();

        /// <summary>
        /// キャンバスを隠します。
        /// </summary>
        void Hide();

        /// <summary>
        /// ツールの変更をキャンバスに伝える受信者を登録します。
        /// </summary>
        void SetToolModeChangedReceiver();

        /// <summary>
        /// 背景画像をすべて消去します。
        /// </summary>
        void ClearImage();

        /// <summary>
        /// フリーフォームを現在の位置のままキャンバスに追加します。
        /// </summary>
        void AddFreeForm(IFreeForm freeForm, IGroup group);

        /// <summary>
        /// フリーフォームを指定の中心位置に追加します。
        /// </summary>
        void AddFreeForm(IFreeForm freeForm, double x, double y, IGroup group, bool select);

        /// <summary>
        /// フリーフォームを切り抜き範囲の左上から指定量ずらした位置に追加します。
        /// </summary>
        void AddFreeFormToWorkArea(IFreeForm[] freeForms, IGroup group, double x, double y);

        /// <summary>
        /// 手書き入力のモードとペンを切り替えます。
        /// </summary>
        void ChangeInkCanvasMode(ImageTrace.ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor);
    }
}
