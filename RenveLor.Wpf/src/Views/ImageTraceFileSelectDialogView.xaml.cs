/*
 * Code-behind for a dialog derived from BaseDialogWindow that loads its XAML content and declares
 * the click handlers for two buttons, one for local files and one for cloud files.
 */
using System.Windows;
using System.Windows.Controls;
using RenveLor.Wpf.Views.CustomControl;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// ImageTraceFileSelectDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageTraceFileSelectDialogView
        : BaseDialogWindow
    {
        public ImageTraceFileSelectDialogView()
        {
            InitializeComponent();
        }

        private void buttonLocalFile_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonCloudFile_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
