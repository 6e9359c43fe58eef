using System.Windows;

namespace RenveLor.Wpf
{
    /// <summary>
    /// The main window; the start puts a MainView in it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
