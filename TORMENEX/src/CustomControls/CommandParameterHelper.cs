/*
 * Passes a command parameter to a MenuItem through an attached property. The change callback
 * copies each usable new value onto MenuItem.CommandParameter and then re-assigns the item's own
 * Command, so the item checks that command again with the new parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace TORMENEX.CustomControls
{
    /// <summary>
    /// Xamlでバインドしたが伝達しない場合にこを使えば実装出来る
    /// (e.g.ContextMenuの場合)
    /// 
    /// ※MenuItemに設定されているビューモデルに変更があると表示が消える
    /// </summary>
    public class CommandParameterHelper
    {
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(CommandParameterHelper), new PropertyMetadata(CommandParameter_Changed));

        public static object GetCommandParameter(DependencyObject obj)
        {
            return (object)obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Elements that are not a MenuItem are ignored. Null and the DisconnectedSource sentinel
        /// that WPF supplies for a detached item container are skipped too, so the last real
        /// parameter stays in place.
        /// </summary>
        private static void CommandParameter_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuItem element = d as MenuItem;

            if (element == null)
                return;

            // 設定されていない場合には何もしない
            if (e.NewValue == null || e.NewValue == BindingOperations.DisconnectedSource)
                return;

            // http://msdn.microsoft.com/ja-jp/library/system.windows.controls.menuitem.commandtarget.aspx
            // バインディングエラー。バインディングの初期化の段階で発生する。
            // このバインディングでエラーが発生するのは、MenuItemがバインディングを初期化する段階で、
            // 親ウィンドウが初期化されていないため。
            // MenuItemが無効にされているときも同様のエラーが記録される可能性がある。
            // このエラーを回避するには、Bindingオブジェクトの FallbackValueプロパティを適切な値で初期化します。
            element.CommandParameter = e.NewValue;

            // CanExecuteには影響しないが、変更イベントを発生させる
            ICommand backupCommand = element.Command;
            // The parameter must be assigned before this reset. Clearing and restoring Command
            // makes the MenuItem run CanExecute again against the new parameter.
            element.Command = null;
            element.Command = backupCommand;

        }
    }
}
