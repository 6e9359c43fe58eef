/*
 * Moves panel views into floating windows and closes them again when a panel is docked back.
 * ShowFloatWindow picks the panel by the view model's runtime type and builds a float window for
 * it. It sizes that window, parents it to the active window, lays it over the panel's docked
 * position and keeps it in that panel's field. CloseFloatWindow later closes whatever window that
 * field holds. The shape panel gets an ObjectFloatView wrapping its own view model, and every
 * other panel gets a ControlFloatView whose view model also receives this service.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using TORMENEX.Utils;
using RenveLor.Wpf.Views;
using RenveLor.Core.ViewModels;
using MvvmCross.ViewModels;
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
    using RenveLor.Resources.Strings;

    /// <summary>
    /// Keeps one window per panel so a later close can dock it. Floating again replaces the stored
    /// window.
    /// </summary>
    class DockFloatWindowService : IDockFloatWindowService
    {
        /// <summary>
        /// Each field is null until its panel is first floated. After that it holds the latest
        /// float window for that panel, even once that window has been closed.
        /// </summary>
        private Window windowObject;
        private Window windowProperty;
        private Window windowEdit;
        private Window windowEditArea;
        private Window windowLayer;
        private Window windowRhinestone;
        private const int WindowBorder = 8; //窗口头部没有border，需要加上窗口边框

        public void ShowFloatWindow(MvxViewModel vm, double height, double width)
        {
            // Matching is by runtime type in case order, so a view model deriving from one of
            // these types takes the first case it fits. Types not listed are ignored.
            switch (vm) 
            {
                case ObjectViewModel objviewmodel:
                { 
                    // The shape panel keeps its typed view model so ObjectFloatViewModel can be
                    // built from it. The other panels pass the base type.
                    this.floatObjectView(objviewmodel, height, width, Resources.TITLE_SHAPE);
                    break;
                }
                case EditAreaViewModel:
                {
                    this.floatControlView(ref this.windowEditArea, vm, height, width, Resources.TITLE_ARTBOARD);
                    break;
                }
                case LayerViewModel:
                {
                    this.floatControlView(ref this.windowLayer, vm, height, width, Resources.TITLE_LAYER);
                    break;
                }
                case PropertyViewModel:
                {
                    this.floatControlView(ref this.windowProperty, vm, height, width, Resources.TITLE_PROPERTY);
                    break;
                }
                case EditViewModel:
                {
                    this.floatControlView(ref this.windowEdit, vm, height, width, Resources.TITLE_EDIT);
                    break;
                }
                case RhinestoneViewModel:
                {
                    this.floatControlView(ref this.windowRhinestone, vm, height, width, Resources.TITLE_RHINESTONE);
                    break;
                }
            }
            return;
        }

        public void CloseFloatWindow(MvxViewModel vm) {
            // Each case closes the same field that ShowFloatWindow filled for that view model
            // type, even though the case order differs.
            switch (vm) 
            {
                case ObjectViewModel:
                {
                    this.dockFloatView(this.windowObject);
                    break;
                }
                case EditAreaViewModel:
                {
                    this.dockFloatView(this.windowEditArea);
                    break;
                }
                case PropertyViewModel:
                {
                    this.dockFloatView(this.windowProperty);
                    break;
                }
                case EditViewModel:
                {
                    this.dockFloatView(this.windowEdit);
                    break;
                }
                case LayerViewModel:
                {
                    this.dockFloatView(this.windowLayer);
                    break;
                }
                case RhinestoneViewModel:
                {
                    this.dockFloatView(this.windowRhinestone);
                    break;
                }
            }
            return;
        }

        /// <summary>
        /// Closing a panel that was never floated does nothing.
        /// </summary>
        private void dockFloatView(Window window) {
            // Closing raises the Closing handler added in InitFloatView, which hands activation
            // back to the owner window.
            window?.Close();
        }
        
        private void floatObjectView(ObjectViewModel vm, double height, double width, string title)
        {
            var viewOfFloat = new ObjectFloatView();
            viewOfFloat.DataContext = new ObjectFloatViewModel(vm);

            this.InitFloatView<ObjectView>(viewOfFloat, height, width, title);
            
            viewOfFloat.Show();
            // The window is stored only after Show, unlike floatControlView, which writes its
            // field before showing.
            this.windowObject = viewOfFloat;            
        }

        private void floatControlView(ref Window window, MvxViewModel vm, double height, double width, string title)
        {
            // Assigning through ref writes the new window straight into the caller's field. Any
            // window already there is replaced without being closed.
            window = new ControlFloatView();
            window.DataContext = new ControlFloatViewModel(vm, this);

            this.InitFloatView<ControlView>(window,height,width,title);

            window.Show();
        }

        private static Point GetViewPos<T>(Window mainWindow) where T : Visual
        {
            Visual visual = TreeHelper.FindChild<T>(mainWindow);
            // The origin of the found visual, converted to screen coordinates, gives its top-left
            // corner on screen.
            var pos = visual.PointToScreen(new System.Windows.Point());
            return pos;
        }

        private void InitFloatView<TView> (Window window, double height, double width, string title) where TView : Visual
        {
            window.Title = title;
            // Adds the side border on both sides, so width 200 gives 216.
            window.Width = width + 8 * 2;
            // Height gains one border width only, so 300 becomes 308, while the width gains two.
            window.Height = height + WindowBorder;
            // The owner is the one active window. With none active it stays null, and the window
            // keeps its default startup position.
            window.Owner = Application.Current.Windows.OfType<Window>()
                                        .SingleOrDefault((v) => { return v.IsActive; });

            if (window.Owner != null)
            {
                // Places the float window over the docked view's screen position.
                var pos = GetViewPos<TView>(window.Owner);
                var Top = pos.Y;
                // Moved left by one border width so the content lines up with the docked view.
                var Left = pos.X - 8;

                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Top = Top;
                window.Left = Left;
            }

            // The icon can be hidden only once the window handle exists.
            window.SourceInitialized += (obj, args) =>
                WindowUtil.HideIcon(obj as Window);
            // Hands focus back to the owner when the float window closes.
            window.Closing += (obj, args) => 
                (obj as Window).Owner?.Activate();
        }
    }
}
