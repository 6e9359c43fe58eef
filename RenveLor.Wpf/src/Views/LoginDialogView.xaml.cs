using RenveLor.Core.ViewModels;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The sign-in window LoginService shows; it closes with a true result once a sign-in
    /// succeeds.
    /// </summary>
    public partial class LoginDialogView : Window
    {
        public LoginDialogView()
        {
            InitializeComponent();
            DataContext = new LoginViewModel(() => DialogResult = true);
        }
    }
}
