/*
 * Code-behind for a view that loads its XAML and marks right-button releases on its attribute and
 * group buttons as handled.
 */
using RenveLor.Core.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// LayerView.xaml の相互作用ロジック
    /// </summary>
    public partial class LayerView
    {
        public LayerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the event handled stops the release from bubbling further to ancestor elements.
        /// </summary>
        private void AttributeButton_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void GroupButton_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
