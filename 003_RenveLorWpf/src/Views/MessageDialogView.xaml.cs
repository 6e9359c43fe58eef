using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The message dialog; MessageDialogService shows it with a MessageDialogViewModel.
    /// </summary>
    public partial class MessageDialogView : Window
    {
        public MessageDialogView()
        {
            InitializeComponent();
        }
    }
}
