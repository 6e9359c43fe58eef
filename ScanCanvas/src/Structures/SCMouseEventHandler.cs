namespace ScanCanvas.Structures
{
    /// <summary>
    /// マウスイベントのハンドラーです。
    /// </summary>
    public delegate void SCMouseEventHandler(object sender, SCMouseEventArgs e);

    /// <summary>
    /// キーボードイベントのハンドラーです。
    /// </summary>
    public delegate void SCKeyEventHandler(object sender, SCKeyEventArgs e);

    /// <summary>
    /// カーソル形状問い合わせイベントのハンドラーです。
    /// </summary>
    public delegate void SCQueryCursorEventHandler(object sender, SCQueryCursorEventArgs e);

    /// <summary>
    /// サイズ変更イベントのハンドラーです。
    /// </summary>
    public delegate void SCSizeChangedHandler(object sender, SCSizeChangedArgs e);

    /// <summary>
    /// フォーカスの変化など、引数のないイベントのハンドラーです。
    /// </summary>
    public delegate void SCRoutedEventHandler(object sender, System.EventArgs e);

    /// <summary>
    /// スクロール変更イベントのハンドラーです。
    /// </summary>
    public delegate void ScrollChangedEventHandler(object sender, ScrollChangedEventArgs e);
}
