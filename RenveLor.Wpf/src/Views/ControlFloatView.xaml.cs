using System.Windows;

namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// A control panel mode floated out of ControlView; its view model is a ControlFloatViewModel.
    /// </summary>
    public partial class ControlFloatView : Window
    {
        public ControlFloatView()
        {
            InitializeComponent();
            // Keys go on to the owner, as in ObjectFloatView, so its shortcuts work here too.
            KeyDown += (sender, e) => Owner?.RaiseEvent(e);
            KeyUp += (sender, e) => Owner?.RaiseEvent(e);
        }
    }
}
