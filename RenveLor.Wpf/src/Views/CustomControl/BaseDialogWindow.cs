using System.Windows;

namespace RenveLor.Wpf.Views.CustomControl
{
    /// <summary>
    /// Base of the dialogs whose view model is a BaseDialogViewModel. Its look, the dialog's own
    /// content above a row of the view model's CommonButtonList buttons, is the application style
    /// keyed by this type.
    /// </summary>
    public class BaseDialogWindow : Window
    {
        /// <summary>
        /// Implicit styles match only the exact type, so each derived dialog takes the shared
        /// style by its key.
        /// </summary>
        public BaseDialogWindow()
        {
            SetResourceReference(StyleProperty, typeof(BaseDialogWindow));
        }
    }
}
