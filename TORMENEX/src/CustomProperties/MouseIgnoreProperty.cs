/*
 * Provides three attached boolean properties that swallow MouseDown, MouseUp or PreviewMouseUp on
 * the element they are set on. Each property's change callback adds a shared static handler when
 * the value becomes true and removes it when it becomes false. The handler only sets Handled, so
 * later handlers registered without handledEventsToo, including those on ancestor elements the
 * routed event would reach next, do not run.
 */
using System;
using System.Windows;

namespace TORMENEX.CustomProperties;

public class MouseIgnoreProperty
{
    /// <summary>
    /// WPF calls the change callback only when the effective value changes, so setting true twice
    /// subscribes the handler once.
    /// </summary>
    public static readonly DependencyProperty MouseDownIgnoreProperty =
        DependencyProperty.RegisterAttached("MouseDownIgnore", typeof(bool), typeof(MouseIgnoreProperty),
        new PropertyMetadata(false,new PropertyChangedCallback(MosueDownPropertyChanged)));

    public static bool GetMouseDownIgnore(DependencyObject obj)
    {
        return (bool)obj.GetValue(MouseDownIgnoreProperty);
    }

    public static void SetMouseDownIgnore(DependencyObject obj, bool value)
    {
        obj.SetValue(MouseDownIgnoreProperty, value);
    }

    private static void MosueDownPropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        // Only FrameworkElement exposes the mouse events used here; setting the property on any
        // other DependencyObject throws.
        if (s is not FrameworkElement element)
        {
            throw new ArgumentException();
        }

        bool isEnable = (bool)e.NewValue;

        // True subscribes and false unsubscribes, so clearing the property undoes the earlier
        // subscription.
        if (isEnable)
        {
            element.MouseDown += FrameworkElement_MouseDown;
        }
        else
        {
            element.MouseDown -= FrameworkElement_MouseDown;
        }
    }

    private static void FrameworkElement_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Marking the bubbling event handled stops ancestors from reacting. Handlers already
        // attached earlier to this same element still run before this one.
        e.Handled = true;
    }







    /// <summary>
    /// Works like MouseDownIgnore, but for the MouseUp event.
    /// </summary>
    public static readonly DependencyProperty MouseUpIgnoreProperty =
        DependencyProperty.RegisterAttached("MouseUpIgnore", typeof(bool), typeof(MouseIgnoreProperty),
        new PropertyMetadata(false,new PropertyChangedCallback(MosueUpPropertyChanged)));

    public static bool GetMouseUpIgnore(DependencyObject obj)
    {
        return (bool)obj.GetValue(MouseUpIgnoreProperty);
    }

    public static void SetMouseUpIgnore(DependencyObject obj, bool value)
    {
        obj.SetValue(MouseUpIgnoreProperty, value);
    }


    /// <summary>
    /// Non-FrameworkElement targets are rejected the same way as in the MouseDown callback.
    /// </summary>
    private static void MosueUpPropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        if (s is not FrameworkElement element)
        {
            throw new ArgumentException();
        }

        bool isEnable = (bool)e.NewValue;

        if (isEnable)
        {
            element.MouseUp += FrameworkElement_MouseUp;
        }
        else
        {
            element.MouseUp -= FrameworkElement_MouseUp;
        }
    }

    private static void FrameworkElement_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        e.Handled = true;
    }






    /// <summary>
    /// Acts on the tunneling PreviewMouseUp event, which runs before MouseUp for the same input.
    /// </summary>
    public static readonly DependencyProperty PreviewMouseUpIgnoreProperty =
        DependencyProperty.RegisterAttached("PreviewMouseUpIgnore", typeof(bool), typeof(MouseIgnoreProperty),
        new PropertyMetadata(false, new PropertyChangedCallback(PreviewMouseUpPropertyChanged)));

    public static bool GetPreviewMouseUpIgnore(DependencyObject obj)
    {
        return (bool)obj.GetValue(PreviewMouseUpIgnoreProperty);
    }

    public static void SetPreviewMouseUpIgnore(DependencyObject obj, bool value)
    {
        obj.SetValue(PreviewMouseUpIgnoreProperty, value);
    }

    private static void PreviewMouseUpPropertyChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        if (s is not FrameworkElement element)
        {
            throw new ArgumentException();
        }

        bool isEnable = (bool)e.NewValue;

        if (isEnable)
        {
            // A preview event and its bubbling partner share one event data object in WPF, so
            // handling it here also marks the following MouseUp as handled.
            element.PreviewMouseUp += FrameworkElement_PreviewMouseUp;
        }
        else
        {
            element.PreviewMouseUp -= FrameworkElement_PreviewMouseUp;
        }
    }

    private static void FrameworkElement_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Handlers registered later on deeper elements along the tunnel route are skipped as well.
        e.Handled = true;
    }
}
