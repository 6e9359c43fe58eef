/*
 * Shows a busy indicator, either as a separate dialog window or, in ShowSynchronously, inside an
 * existing window while a blocking action runs on the calling thread. The synchronous path
 * overlays a copy of the main view's indicator on the active window when the app is modal and that
 * window's content is a Grid. Otherwise it shows the main window's own indicator and blocks clicks
 * and keys. In both paths the indicator is forced to paint before the action and removed in a
 * finally block, so it goes away even if the action throws.
 */
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace RenveLor.Wpf.Services
{
    public class IndicatorDialogService : WindowServiceBase, IIndicatorDialogService
    {
        public void Show(string message)
        {
            ShowWindow(
                new IndicatorDialogView(),
                new IndicatorDialogViewModel(message, true, null, null),
                false
            );
        }

        /// <summary>
        /// This overload also hands the action and this service to the view model.
        /// </summary>
        public void Show(string message, Action action)
        {
            ShowWindow(
                new IndicatorDialogView(),
                new IndicatorDialogViewModel(message, true, action, this),
                false
            );
        }

        public void ShowSynchronously(string message, Action action)
        {
            // 自アプリがモーダル表示中の場合
            if (ComponentDispatcher.IsThreadModal)
            {
                // 自アプリのアクティブな画面を取得
                var view = Application.Current.Windows.OfType<Window>()
                    .SingleOrDefault(w => w.IsActive)?.Content as Grid;
                if (view != null)
                {
                    // インジケーターを画面に表示
                    var mainView = Application.Current.MainWindow.Content as MainView;
                    // A UI element can have only one parent, so the main view's indicator is
                    // cloned through a XAML save-and-parse round trip instead of being moved.
                    var indicator = XamlReader.Parse(XamlWriter.Save(mainView.indicator)) as Border;
                    view.Children.Add(indicator);
                    indicator.Visibility = Visibility.Visible;
                    DoRender();

                    try
                    {
                        action.Invoke();
                    }
                    finally
                    {
                        view.Dispatcher.Invoke(() =>
                        {
                            view.Children.Remove(indicator);
                        }, DispatcherPriority.Background);
                    }
                    return; // 処理終了
                }
            }

            // それ以外（別アプリがモーダル表示中、または別アプリがアクティブで自アプリが上位に表示中）
            var window = Application.Current.MainWindow;
            var mainWindowView = window.Content as MainView;
            // IsHitTestVisible false stops mouse input and the preview handlers mark each key
            // event handled; the finally block undoes both.
            window.IsHitTestVisible = false; // ウインドウのクリックを抑止
            window.PreviewKeyDown += Window_PreviewKeyEvent; // ウインドウのキー入力を抑止
            window.PreviewKeyUp += Window_PreviewKeyEvent;
            mainWindowView.indicator.Visibility = Visibility.Visible; // インジケーターを表示
            DoRender();

            try
            {
                action.Invoke();
            }
            finally
            {
                window.Dispatcher.Invoke(() =>
                {
                    mainWindowView.indicator.Visibility = Visibility.Collapsed; // インジケーターを非表示
                    window.IsHitTestVisible = true;
                    window.PreviewKeyDown -= Window_PreviewKeyEvent;
                    window.PreviewKeyUp -= Window_PreviewKeyEvent;
                }, DispatcherPriority.Background);
            }
        }

        private void Window_PreviewKeyEvent(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// メッセージ更新などを作成した時に画面に即時反映
        /// アニメーション動作している場合は無理っぽそう
        /// </summary>
        private void DoRender()
        {
            // Invoking an empty delegate at Render priority blocks until queued work at that
            // priority or higher has run, so the indicator is drawn before the action occupies the
            // thread.
            Application.Current.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);
        }

        public void UpdateMessage(string message)
        {
            // Only updates when window's DataContext is an IndicatorDialogViewModel; otherwise the
            // message is dropped.
            if (window.DataContext is IndicatorDialogViewModel vm)
            {
                vm.Message = message;
            }
        }
    }
}
