using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 用紙、マット、切り抜き範囲、グリッド、ルーラーを描く背景キャンバスを表します。
    /// </summary>
    public interface ICanvasBack : IPanelWrapper
    {
        /// <summary>
        /// 現在の用紙サイズ情報を取得します。
        /// </summary>
        CanvasSizeInfo CurrentSizeInfo { get; }

        /// <summary>
        /// 切り抜き範囲を取得します。
        /// </summary>
        Rect WorkArea { get; }

        /// <summary>
        /// キャンバス原点からの切り抜き範囲を取得します。
        /// </summary>
        Rect WorkAreaFromCanvasOrigin { get; }

        /// <summary>
        /// 切り抜き範囲の形状を取得します。
        /// </summary>
        PathSegmentCollection WorkAreaGeometry { get; }

        /// <summary>
        /// 用紙の範囲を取得します。
        /// </summary>
        Rect CanvasArea { get; }

        /// <summary>
        /// 用紙の余白を取得します。
        /// </summary>
        DoubleSize Margin { get; }

        /// <summary>
        /// 原点のピクセル位置を取得します。
        /// </summary>
        DoublePoint OriginOfPixel { get; }

        /// <summary>
        /// 左上の位置を取得します。
        /// </summary>
        DoublePoint TopLeft { get; }

        /// <summary>
        /// 原点からの距離を取得します。
        /// </summary>
        DoublePoint DistanceFromOrigin { get; }

        /// <summary>
        /// キャンバスのタイプを取得または設定します。
        /// </summary>
        CanvasMatType Type { get; set; }

        /// <summary>
        /// グリッドの表示状態を取得または設定します。
        /// </summary>
        bool GridVisible { get; set; }

        /// <summary>
        /// 切り抜き範囲の表示状態を取得または設定します。
        /// </summary>
        bool CutAreaVisible { get; set; }

        /// <summary>
        /// 枠線の太さの指定を取得または設定します。nullの場合は1ピクセルです。
        /// </summary>
        double? CustomStrokeThickness { get; set; }

        /// <summary>
        /// 枠線の太さを取得します。
        /// </summary>
        double StrokeThickness { get; }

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
        /// マットが使えるかを取得します。
        /// </summary>
        bool MatEnabled { get; }

        /// <summary>
        /// グリッドの間隔を取得します。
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
        /// 縦ルーラーの目盛り位置を取得または設定します。
        /// </summary>
        RulerIndicaterPosition RulerIndicaterPositionForVertical { get; set; }

        /// <summary>
        /// ルーラーの目盛りの倍率を取得または設定します。
        /// </summary>
        int RulerScale { get; set; }

        /// <summary>
        /// 初期化します。
        /// </summary>
        void Init();

        /// <summary>
        /// トンボを描くキャンバスを設定します。
        /// </summary>
        void SetCanvasAlignMark(IShapeOperatorCanvas canvas);

        /// <summary>
        /// マットの画像を登録します。
        /// </summary>
        void AddMat(CanvasMatType type, string filename, string resourceName);

        /// <summary>
        /// 余白を指定してマットの画像を登録します。
        /// </summary>
        void AddMat(CanvasMatType type, string filename, string resourceName, double marginX, double marginY, UnitConverter.Unit unit);

        /// <summary>
        /// 指定のタイプとサイズで背景を作り直します。
        /// </summary>
        void CreateBackFactors(CanvasMatType type, DoubleSize freeSize);

        /// <summary>
        /// ルーラーに状態の変更を通知します。
        /// </summary>
        void ChangedForRuler();

        /// <summary>
        /// マットのサイズを取得します。
        /// </summary>
        DoubleSize GetMatSize(CanvasMatType type);

        /// <summary>
        /// マット画像のサイズを取得します。
        /// </summary>
        DoubleSize GetMatBackSize(CanvasMatType type);

        /// <summary>
        /// マットの設定が登録されているかを確認します。
        /// </summary>
        bool ContainsMatConfig(CanvasMatType type);

        /// <summary>
        /// グリッドの間隔を設定します。
        /// </summary>
        void SetGridSize(double size, UnitConverter.Unit unit);

        /// <summary>
        /// ルーラーの単位を変更します。
        /// </summary>
        void SetRulerUnit(UnitConverter.Unit unit);

        /// <summary>
        /// ルーラーの太さを取得します。
        /// </summary>
        DoubleSize GetRulerSize(bool needSC, bool force);

        /// <summary>
        /// 背景画像を描画します。
        /// </summary>
        /// <returns>画像のID</returns>
        int DrawImage(IBackgroundImage backgroundImage, double left, double top, double width, double height);

        /// <summary>
        /// すべての背景画像を消去します。
        /// </summary>
        void ClearImage();

        /// <summary>
        /// 指定の背景画像を消去します。
        /// </summary>
        void ClearImage(int id);

        /// <summary>
        /// 手書き入力の左ボタン解放イベントです。
        /// </summary>
        event SCMouseEventHandler InkCanvasMouseLeftButtonUp;

        /// <summary>
        /// 手書き入力のキャンバスを作成します。
        /// </summary>
        void CreateInkCanvas(double left, double top, double width, double height);

        /// <summary>
        /// 手書き入力を消去します。
        /// </summary>
        void ClearInkCanvas();

        /// <summary>
        /// 手書き入力の内容を画像データとして取得します。
        /// </summary>
        byte[] GetDrawData(int width, int height, float xdpi, float ydpi);

        /// <summary>
        /// 手書き入力のモード（描画、消去、表示など）とペンを切り替えます。
        /// </summary>
        void ChangeInkCanvasMode(ImageTrace.ImageTraceUtils.InkCanvasMode mode, int drawWidth, int drawHeight, string drawColor);
    }
}
