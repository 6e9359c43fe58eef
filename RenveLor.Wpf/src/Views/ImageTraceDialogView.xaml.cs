/*
 * Code-behind for a WPF window that, once closed, releases its trace canvas control and its view
 * model, then detaches the view model from the window.
 */
using TORMENEX.CustomControls;
using RenveLor.Core.ViewModels;
using RenveLor.Wpf.Views.CustomControl;
using System;
using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// ImageTraceDialogView.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageTraceDialogView
        : Window
    {
        public ImageTraceDialogView()
        {
            InitializeComponent();
        }

        private void ImageTraceDialogWindow_Closed(object sender, EventArgs e)
        {
            imageTraceCanvasView.Dispose();
            // Dispose below assumes DataContext holds an ImageTraceDialogViewModel, because the
            // as-cast yields null for any other value.
            var viewModel = DataContext as ImageTraceDialogViewModel;
            viewModel.Dispose();
            DataContext = null;
        }
    }
}
