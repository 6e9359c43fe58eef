/*
 * Backs a busy-indicator dialog that shows a message and can run a given action once its content
 * has rendered, then asks the indicator service to dismiss the dialog. With the rotate animation
 * on, the action runs on a background task and dismissal follows its completion. Otherwise the
 * action runs in place before dismissal.
 */
using System;
using System.Threading.Tasks;

using MvvmCross.ViewModels;

using RenveLor.Core.DisplayObjects;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;

using RenveLor.Resources.Strings;

namespace RenveLor.Core.ViewModels
{
    public class IndicatorDialogViewModel : MvxViewModel
    {
        string message;
        public string Message
        {
            get { return this.message; }
            set
            {
                // Change notification fires only when the text actually differs.
                if (this.message != value)
                {
                    this.message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }

        public bool ShouldShowRotateAnimation { get; set; }

        Action action;
        IIndicatorDialogService indicatorService;

        /// <summary>
        /// The action and indicatorService parameters are optional; with both null, rendering does
        /// nothing visible.
        /// </summary>
        public IndicatorDialogViewModel(string message, bool shouldShowRotateAnimation, Action action = null, IIndicatorDialogService indicatorService = null)
        {
            this.message = message;
            this.ShouldShowRotateAnimation = shouldShowRotateAnimation;
            this.action = action;
            this.indicatorService = indicatorService;
        }

        PropertyBindableCommand contentRenderedCommand;
        public PropertyBindableCommand ContentRenderedCommand
        {
            get
            {
                return this.contentRenderedCommand ?? (this.contentRenderedCommand = new PropertyBindableCommand(() =>
                {
                    // Reset View Model Comand, becase Content rended is called mutiple times with custom active dialog.
                    // It causes a dead lock when calling the UI Thread again with in indicator dialog while still waiting for another UI Thread delegate.
                    this.contentRenderedCommand = new PropertyBindableCommand(() => { });

                    // Running the action off the UI thread lets the spinner keep animating while
                    // the work runs.
                    if (ShouldShowRotateAnimation && this.action != null)
                    {
                        // ContinueWith fires whether the action completes or throws, so the
                        // indicator is dismissed in both cases.
                        Task.Run(this.action).ContinueWith((Task _) =>
                        {
                            this.indicatorService?.Dismiss();
                        });
                    }
                    else
                    {
                        // In this branch the action runs synchronously, so dismissal waits until
                        // it returns.
                        this.action?.Invoke();
                        this.indicatorService?.Dismiss();
                    }
                }));
            }
        }
    }
}
