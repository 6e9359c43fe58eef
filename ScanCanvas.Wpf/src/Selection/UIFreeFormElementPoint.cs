/*
 * Shared base for clickable point markers on a free-form path, each a WPF Path bound to a PathVm.
 * Mouse events from the view model are passed to the base class handlers, and each handler's
 * return value marks the WPF event as handled. Selection is stored only as the stroke color:
 * Selected and NotSelected swap stroke, fill and z-order, and IsSelected compares the stroke with
 * the selected color. Cursor changes go through the global mouse and user-cursor services, keyed
 * by this Path.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ScanCanvas.Figure;
using ScanCanvas.Geometry;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.Vm;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Selection
{
    public abstract class UIFreeFormElementPoint : UIBaseFreeFormElementPoint
    {
        public Path Path { get; private set; }

        protected PathVm pathVM { get; }

        public override bool IsVisible { set { pathVM.IsVisible = value; } }

        public System.Windows.Media.Geometry Data { get { return pathVM.Data; } set { pathVM.Data = value; } }

        /// <summary>
        /// No separate flag exists, so anything that sets Stroke to the selected color also changes
        /// this result.
        /// </summary>
        public override bool IsSelected => pathVM.Stroke == SelectedColor.PATH_STROKE;


        protected UIFreeFormElementPoint(UIFreeFormElementFrame frame, IFreeForm form, ScanCanvas.Figure.PathSegmentCollection figure) : base(frame, form, figure)
        {
            Path = new Path();
            pathVM = new PathVm();

            pathVM.SnapsToDevicePixels = true;
            pathVM.Transparency = false;
            // Args are built from this marker's Path, so mouse positions are relative to it.
            pathVM.MouseLeftButtonDown += (sender, e) => { e.Handled = base.OnMouseDown(sender, CreateArgs(e)); };
            pathVM.MouseRightButtonDown += (sender, e) => { e.Handled = base.OnMouseRightButtonDown(sender, CreateArgs(e)); };
            pathVM.MouseRightButtonUp += (sender, e) => { e.Handled = base.OnMouseRightButtonUp(sender, CreateArgs(e)); };
            pathVM.MouseEnter += (sender, e) => { e.Handled = base.OnMouseEnter(); };
            // MouseMove reuses the enter handler, so hover handling runs again on every move
            // inside the marker.
            pathVM.MouseMove += (sender, e) => { e.Handled = base.OnMouseEnter(); };
            pathVM.MouseLeave += (sender, e) => { e.Handled = base.OnMouseLeave(); };

            PathBinding.Bind(Path, pathVM);
        }

        protected void Selected()
        {
            pathVM.Stroke = SelectedColor.PATH_STROKE;
            pathVM.Fill = SelectedColor.FILL_STROKE;
            // A z-index of 1 lifts a selected point above unselected ones, which use 0.
            pathVM.ZIndex = 1;
        }

        protected void NotSelected()
        {
            pathVM.Stroke = UIBaseFreeFormElementPoint.PathStroke;
            pathVM.Fill = UIBaseFreeFormElementPoint.FillStroke;
            pathVM.ZIndex = 0;
        }

        protected override void SetCursor(bool global)
        {
            if (global)
            {
                Global.InputDevices.Mouse.Cursor = CursorTypes.Hand;
            }

            // The cursor is always assigned to this Path. The global mouse cursor changes only
            // when global is true.
            Global.UserCursor.Assign(CursorTypes.Hand, Path);
        }

        protected override void ClearCursor()
        {
            Global.InputDevices.Mouse.Cursor = CursorTypes.Arrow;
            // Resets the global cursor to Arrow whether or not SetCursor changed it.
            Global.UserCursor.Unassign(Path);
        }

        private SCElementPointMouseEventArgs CreateArgs(System.Windows.Input.MouseEventArgs e)
        {
            var args = new SCElementPointMouseEventArgs(FreeForm, this);
            // Fills in position and button details relative to this Path, using the form's
            // manager.
            MouseDevice.SetMouseArgsProperties(FreeForm.Manager, args, Path, e);
            return args;
        }

        public override void SetSelected(bool isSelected)
        {
            // Under ImageTraceManager, selection requests are ignored and the marker keeps its
            // current colors.
            if (FreeForm.Manager is ImageTraceManager)
            {
                return;
            }

            if (isSelected)
            {
                Selected();
            }
            else
            {
                NotSelected();
            }
        }
    }
}
