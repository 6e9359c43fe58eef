/*
 * A plain Window whose code-behind only loads its XAML layout.
 */
using RenveLor.Wpf.Views.CustomControl;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    public partial class UpdateDialogView : Window
    {
        public UpdateDialogView()
        {
            this.InitializeComponent();
        }
    }
}
