/*
 * Keeps a WPF Path in step with a PathVm. Bind copies all eight mapped properties once through
 * Apply, then recopies only the changed property on each PropertyChanged, moving onto the Path's
 * dispatcher when the change is raised on another thread. It also forwards seven of the Path's
 * mouse events to the vm's raise methods.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace ScanCanvas.Vm
{
    /// <summary>
    /// WPFのPathとPathVmを結び付けます。
    /// </summary>
    public static class PathBinding
    {
        /// <summary>
        /// vmの状態をpathに写し、以後の変更を追わせます。The Path's mouse events are raised on vm.
        /// Changes made off the UI thread are applied through the Path's dispatcher.
        /// </summary>
        public static void Bind(Path path, PathVm vm)
        {
            // The full copy runs before subscribing, so the Path matches the vm before any change
            // arrives.
            Apply(path, vm, null);
            vm.PropertyChanged += (sender, e) =>
            {
                // Dispatcher.Invoke blocks the raising thread until the property has been applied
                // to the Path.
                if (path.Dispatcher.CheckAccess()) Apply(path, vm, e.PropertyName);
                else path.Dispatcher.Invoke(() => Apply(path, vm, e.PropertyName));
            };
            path.MouseLeftButtonDown += vm.RaiseMouseLeftButtonDown;
            path.MouseLeftButtonUp += vm.RaiseMouseLeftButtonUp;
            path.MouseRightButtonDown += vm.RaiseMouseRightButtonDown;
            path.MouseRightButtonUp += vm.RaiseMouseRightButtonUp;
            path.MouseEnter += vm.RaiseMouseEnter;
            path.MouseMove += vm.RaiseMouseMove;
            path.MouseLeave += vm.RaiseMouseLeave;
        }

        /// <summary>
        /// name が null なら全部を写します。
        /// </summary>
        private static void Apply(Path path, PathVm vm, string name)
        {
            // Hidden rather than Collapsed keeps the Path's layout space while it takes no input.
            if (name == null || name == nameof(PathVm.IsVisible)) path.Visibility = vm.IsVisible ? Visibility.Visible : Visibility.Hidden;
            if (name == null || name == nameof(PathVm.Data)) path.Data = vm.Data;
            if (name == null || name == nameof(PathVm.Stroke)) path.Stroke = vm.Stroke.ToBrush();
            // Fill depends on two vm properties, so a change to either recomputes it; a null fill
            // leaves the interior out of WPF hit testing.
            if (name == null || name == nameof(PathVm.Fill) || name == nameof(PathVm.Transparency)) path.Fill = vm.Transparency ? null : vm.Fill.ToBrush();
            if (name == null || name == nameof(PathVm.StrokeThickness)) path.StrokeThickness = vm.StrokeThickness;
            if (name == null || name == nameof(PathVm.SnapsToDevicePixels)) path.SnapsToDevicePixels = vm.SnapsToDevicePixels;
            if (name == null || name == nameof(PathVm.IsHitTestVisible)) path.IsHitTestVisible = vm.IsHitTestVisible;
            if (name == null || name == nameof(PathVm.ZIndex)) Panel.SetZIndex(path, vm.ZIndex);
        }
    }
}
