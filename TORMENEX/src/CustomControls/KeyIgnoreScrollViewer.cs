/*
 * ScrollViewer whose OnKeyDown returns before the base class for the four arrow keys, so they do
 * not scroll it. Every other key reaches the base handler.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// <para>カーソルキーによるスクロール機能を無効にするためのScrollViewer</para>
    /// </summary>
    public class KeyIgnoreScrollViewer : ScrollViewer
    {
        /// <summary>
        /// 指定されたキー以外は処理するKeyDown処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up ||
                e.Key == Key.Down ||
                e.Key == Key.Right ||
                e.Key == Key.Left)
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
