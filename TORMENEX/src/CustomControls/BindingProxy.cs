using System.Windows;

namespace TORMENEX.CustomControls;

/// <summary>
/// As a Freezable placed in Resources it inherits the DataContext, so bindings outside the visual
/// tree, such as in context menus, can reach it through Data.
/// </summary>
public class BindingProxy : Freezable
{
    public object Data
    {
        get { return (object)GetValue(DataProperty); }
        set { SetValue(DataProperty, value); }
    }

    // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

    /// <summary>
    /// Required by Freezable for cloning and freezing.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new BindingProxy();
    }
}
