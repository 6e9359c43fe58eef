/*
 * Code-behind for an MvvmCross WPF view whose constructor only builds the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views
{
    public partial class ControlView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {
        public ControlView()
        {
            InitializeComponent();
        }
    }
}
