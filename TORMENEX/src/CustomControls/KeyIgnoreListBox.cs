/*
 * ListBox that drops the arrow keys and Space before the base class sees them, so keyboard
 * selection does not move. It can also bind Ctrl+A to a command given through CtrlAKeyCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// <para>カーソルキーによる選択機能を無効にするためのListBox</para>
    /// CtrlAKeyCommandにICommandを設定するとCtrl+Aの無効に出来ます。
    /// </summary>
    public class KeyIgnoreListBox : ListBox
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
                e.Key == Key.Left ||
                e.Key == Key.Space)
            {
                // Returning without calling base skips the ListBox handling. The event is not
                // marked handled here.
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// CtrlAを無効にするための<see cref="DependencyProperty"/>
        /// </summary>
        public static readonly DependencyProperty CtrlAKeyCommandProperty = DependencyProperty.Register("CtrlAKeyCommand", typeof(ICommand), typeof(KeyIgnoreListBox), new PropertyMetadata(null, CtrlAKeyCommandPropertyChangedCallback));
        public ICommand CtrlAKeyCommand
        {
            get { return (ICommand)GetValue(CtrlAKeyCommandProperty); }
            set { SetValue(CtrlAKeyCommandProperty, value); }
        }

        /// <summary>
        /// Ctrl+Aの処理を変更する<see cref="PropertyChangedCallback"/>
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void CtrlAKeyCommandPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KeyIgnoreListBox control = d as KeyIgnoreListBox;
            if (e.NewValue != null)
            {
                // Only a non-null value adds a KeyBinding. Each such change adds another binding,
                // and nothing here removes earlier ones. The cast assumes d is a KeyIgnoreListBox.
                control.InputBindings.Add(new KeyBinding((ICommand)e.NewValue, Key.A, ModifierKeys.Control));
            }
        }
    }
}
