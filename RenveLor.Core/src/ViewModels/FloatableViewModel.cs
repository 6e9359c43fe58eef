/*
 * Base view model for a panel that can sit docked in the main window or float in a separate
 * window. DockFloatCommand reads isFloating to choose a direction, asks IDockFloatWindowService to
 * open or close the floating window, and then calls DockWindow or FloatWindow. Those two methods
 * set IsVisible and IsFloating to opposite values and raise OnDock or OnFloat. The panel starts
 * docked and visible.
 */
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using MvvmCross.ViewModels;
using System;

namespace RenveLor.Core.ViewModels
{
    public class FloatableViewModel : MvxViewModel
    {

        /// <summary>
        /// Both events are raised after the properties change, so handlers see the new IsFloating
        /// value.
        /// </summary>
        public event Action OnFloat;
        public event Action OnDock;

        private readonly IDockFloatWindowService windowService;

        /// <summary>
        /// The Width setter raises a change notification on every assignment, even when the value
        /// is the same.
        /// </summary>
        private double width;
        /// <summary>
        /// Width
        /// </summary>
        public double Width {
            get { return this.width; }
            set {
                this.width = value;
                base.RaisePropertyChanged(nameof(this.Width));
            }
        }
        /// <summary>
        /// Setting this directly does not open or close a window; only DockFloatCommand calls the
        /// window service.
        /// </summary>
        private bool isFloating;
        public bool IsFloating {
            get { return this.isFloating; }
            set {
                this.isFloating = value;
                base.RaisePropertyChanged(nameof(this.IsFloating));
            }
        }

        private bool isVisible;
        public bool IsVisible {
            get { return this.isVisible; }
            set {
                this.isVisible = value;
                base.RaisePropertyChanged(nameof(this.IsVisible));
            }
        }
        /// <summary>
        /// Plain properties with no notification; DockFloatCommand passes them to ShowFloatWindow
        /// as the floating window's size.
        /// </summary>
        public double ActualHeight { get; set; }
        public double ActualWidth { get; set; }
        private PropertyBindableCommand dockFloatCommand;
        public PropertyBindableCommand DockFloatCommand =>
          dockFloatCommand ??
            (dockFloatCommand = new PropertyBindableCommand(
                () => {
                    //　別ウィンドウとして表示されているとき
                    if (this.isFloating) {
                        // The floating window is closed before the docked copy is shown again.
                        this.windowService.CloseFloatWindow(this);
                        this.DockWindow();
                        return;
                    }

                    // The floating window is opened first, then FloatWindow hides the docked copy.
                    this.windowService.ShowFloatWindow(this, this.ActualHeight, this.ActualWidth);
                    this.FloatWindow();
                }));


        /// <summary>
        /// 画面上に表示する
        /// </summary>
        public void DockWindow()
        {
            this.IsVisible = true;
            this.IsFloating = false;
            this.OnDock?.Invoke();
        }

        /// <summary>
        /// 画面上には表示しない
        /// </summary>
        public void FloatWindow()
        {
            this.IsVisible = false;
            this.IsFloating = true;
            this.OnFloat?.Invoke();
        }

        public FloatableViewModel(IDockFloatWindowService service)
        {
            // Set through the properties, so change notifications are raised during construction.
            this.IsVisible = true;
            this.IsFloating = false;
            this.windowService = service;
        }

        /// <summary>
        /// Shows the action the toggle would perform: LABEL_DOCK while floating, LABEL_FLOAT while
        /// docked.
        /// </summary>
        public string MenuTitleFloatDock {
            get {
                if (this.IsFloating) {
                    return Resources.Strings.Resources.LABEL_DOCK;
                }
                return Resources.Strings.Resources.LABEL_FLOAT;
            }
        }
    }
}
