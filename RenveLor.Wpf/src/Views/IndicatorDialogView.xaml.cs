/*
 * Code-behind for a window that, while it has an owner, blocks that owner's mouse hit testing and
 * swallows its keyboard events, then restores both once it closes.
 */
using RenveLor.Core.ViewModels;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// IndicatorDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class IndicatorDialogView
        : System.Windows.Window
    {
        public IndicatorDialogView()
        {
            InitializeComponent();

            // Subscribing here means the owner is locked only after loading and unlocked on
            // closing.
            this.Loaded += IndicatorDialogView_Loaded;
            this.Closed += IndicatorDialogView_Closed;
        }

        private void IndicatorDialogView_Loaded(object sender, EventArgs e)
        {
            // Without an owner there is nothing to lock.
            if (Owner == null)
            {
                return;
            }
            Owner.IsHitTestVisible = false;
            Owner.PreviewKeyDown+= Window_PreviewKeyEvent;
            Owner.PreviewKeyUp+= Window_PreviewKeyEvent;
        }

        /// <summary>
        /// Shared by key down and up; marking the tunneling preview event handled stops it from
        /// reaching the owner's controls.
        /// </summary>
        private void Window_PreviewKeyEvent(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void IndicatorDialogView_Closed(object sender, EventArgs e)
        {
            if (Owner == null)
            {
                return;
            }
            // Invoke waits until this Background-priority work runs, and removes the same handler
            // instance that was added on load.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                (Action)delegate {
                    Owner.IsHitTestVisible = true;
                    Owner.PreviewKeyDown -= Window_PreviewKeyEvent;
                    Owner.PreviewKeyUp -= Window_PreviewKeyEvent;
                });
        }
    }
}
