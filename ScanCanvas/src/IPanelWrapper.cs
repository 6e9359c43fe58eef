using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// キャンバスとして機能するプラットフォームのパネルを包むインターフェースです。
    /// </summary>
    public interface IPanelWrapper : IViewWrapper
    {
        /// <summary>
        /// オーナーのキャンバスマネージャーを取得または設定します。
        /// </summary>
        ICanvasManager Owner { get; set; }

        /// <summary>
        /// 背景色を取得または設定します。
        /// </summary>
        long Color { get; set; }

        /// <summary>
        /// 親パネルに対する相対座標を取得します。
        /// </summary>
        DoublePoint ScreenPos { get; }

        /// <summary>
        /// キャンバス上の位置を取得します。
        /// </summary>
        DoublePoint Pos { get; }

        /// <summary>
        /// X座標を取得します。
        /// </summary>
        double X { get; }

        /// <summary>
        /// Y座標を取得します。
        /// </summary>
        double Y { get; }

        /// <summary>
        /// 幅を取得または設定します。
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// 高さを取得または設定します。
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// 表示倍率を取得または設定します。
        /// </summary>
        double Scale { get; set; }

        /// <summary>
        /// サイズ変更イベントです。
        /// </summary>
        event SCSizeChangedHandler SizeChanged;

        /// <summary>
        /// マウス移動イベントです。
        /// </summary>
        event SCMouseEventHandler MouseMove;

        /// <summary>
        /// マウスダブルクリックイベントです。
        /// </summary>
        event SCMouseEventHandler MouseDoubleClick;

        /// <summary>
        /// マウス左ボタン押下イベントです。
        /// </summary>
        event SCMouseEventHandler MouseLeftButtonDown;

        /// <summary>
        /// マウス左ボタン解放イベントです。
        /// </summary>
        event SCMouseEventHandler MouseLeftButtonUp;

        /// <summary>
        /// マウス右ボタン押下イベントです。
        /// </summary>
        event SCMouseEventHandler MouseRightButtonDown;

        /// <summary>
        /// マウス右ボタン解放イベントです。
        /// </summary>
        event SCMouseEventHandler MouseRightButtonUp;

        /// <summary>
        /// マウスが入ったときのイベントです。
        /// </summary>
        event SCMouseEventHandler MouseEnter;

        /// <summary>
        /// マウスが出たときのイベントです。
        /// </summary>
        event SCMouseEventHandler MouseLeave;

        /// <summary>
        /// 指定のプラットフォームのパネルで初期化します。
        /// </summary>
        void Init(object obj);

        /// <summary>
        /// 指定のオブジェクトが包んでいるパネルかを確認します。
        /// </summary>
        bool IsEquals(object obj);

        /// <summary>
        /// レイアウトを再計算します。
        /// </summary>
        void Update();

        /// <summary>
        /// 座標を指定のパネルの座標系に変換します。
        /// </summary>
        DoublePoint ConvertPointTo(DoublePoint point, IPanelWrapper relativeTo);

        /// <summary>
        /// 非表示にします。
        /// </summary>
        void Hide();

        /// <summary>
        /// 表示します。
        /// </summary>
        void Show();
    }
}
