using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The version dialog, shown by BaseDialogService for an AboutDialogViewModel.
    /// </summary>
    public partial class AboutDialogView : Window
    {
        public AboutDialogView()
        {
            InitializeComponent();
        }
    }
}
