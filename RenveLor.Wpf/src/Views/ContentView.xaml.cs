/*
 * Code-behind for an MvvmCross WPF view that only loads its XAML-defined visual tree.
 */
using TORMENEX;
using System.Windows;
using System.Windows.Forms;

namespace RenveLor.Wpf.Views
{
    public partial class ContentView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {
        public ContentView()
        {
            InitializeComponent();
        }
    }
}
