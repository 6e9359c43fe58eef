/*
 * Bindable model for a dialog button. The title and the enabled state raise MvvmCross
 * property-change notifications so a bound view updates. The style key and the pressed action are
 * set only at construction, except that ClearAction can empty the action.
 */
using System;
using MvvmCross.ViewModels;

namespace RenveLor.Core.DisplayObjects
{
    public class BaseDialogButton : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// Positive maps to the "PositiveTextButtonStyle" key and every other value maps to
        /// "NormalTextButtonStyle".
        /// </summary>
        public enum BaseDialogButtonStyleKind { Positive = 0, Normal = 1}

        string baseDialogButtonTitle;
        public string BaseDialogButtonTitle
        {
            get { return baseDialogButtonTitle; }
            set { 
                baseDialogButtonTitle = value; 
                RaisePropertyChanged(() => BaseDialogButtonTitle);
            }
        }

        /// <summary>
        /// Holds a style resource key string rather than the enum, and it raises no change
        /// notification.
        /// </summary>
        public string BaseDialogButtonStyle { get; private set; }
        public Action BaseDialogButtonPressedAction { get; private set; }

        public bool baseDialogButtonIsEnabled = true;
        public bool BaseDialogButtonIsEnabled
        {
            get { return baseDialogButtonIsEnabled; }
            set { 
                baseDialogButtonIsEnabled = value; 
                RaisePropertyChanged(() => BaseDialogButtonIsEnabled);
            }
        }

        public BaseDialogButton(string title, Action action, BaseDialogButtonStyleKind style = BaseDialogButtonStyleKind.Normal, bool isEnabled = true)
        {
            this.BaseDialogButtonTitle = title;
            this.BaseDialogButtonStyle = (style == BaseDialogButtonStyleKind.Positive) ? "PositiveTextButtonStyle" : "NormalTextButtonStyle"; 
            this.BaseDialogButtonPressedAction = action;
            this.BaseDialogButtonIsEnabled = isEnabled;
        }
        
        /// <summary>
        /// A later press then finds no action to run. The title and the enabled state stay as they
        /// were.
        /// </summary>
        public void ClearAction()
        {
            this.BaseDialogButtonPressedAction = null;
        }
    }
}
