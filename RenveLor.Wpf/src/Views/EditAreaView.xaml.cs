namespace RenveLor.Wpf.Views
{
    /// <summary>
    /// The canvas area settings (unit, area type and size, direction, mat, print marks, grid),
    /// bound to an EditAreaViewModel; ControlView shows it for that mode.
    /// </summary>
    public partial class EditAreaView : MvvmCross.Platforms.Wpf.Views.MvxWpfView
    {
        public EditAreaView()
        {
            InitializeComponent();
        }
    }
}
