using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The signed-in account with Sign out and Cancel, shown by BaseDialogService for an
    /// AuthenticationInformationViewModel.
    /// </summary>
    public partial class AuthenticationInformationView : BaseDialogWindow
    {
        public AuthenticationInformationView()
        {
            InitializeComponent();
        }
    }
}
