/*
 * Connects a ScrollViewer's scroll position to bindable dependency properties in both directions.
 * Setting either offset property scrolls the attached viewer through its change callback. Each
 * ScrollChanged event writes the viewer's current offsets and scrollable extents back into the
 * properties, so bound view-model values follow user scrolling. The scrollable sizes are only
 * written, never applied to the viewer.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace TORMENEX.CustomProperties;

public class ScrollBarOffset : Behavior<ScrollViewer>
{
    /// <summary>
    /// Holds the viewer's ScrollableHeight as of the last ScrollChanged event, and 0.0 before the
    /// first one.
    /// </summary>
    public double BindableScrollableHeight
    {
        get => (double)GetValue(BindableScrollableHeightProperty);
        set => SetValue(BindableScrollableHeightProperty, value);
    }

    public static readonly DependencyProperty BindableScrollableHeightProperty =
        DependencyProperty.Register(
            nameof(BindableScrollableHeight),
            typeof(double),
            typeof(ScrollBarOffset),
            new PropertyMetadata(0.0));

    /// <summary>
    /// Holds the viewer's ScrollableWidth as of the last ScrollChanged event.
    /// </summary>
    public double BindableScrollableWidth
    {
        get => (double)GetValue(BindableScrollableWidthProperty);
        set => SetValue(BindableScrollableWidthProperty, value);
    }

    public static readonly DependencyProperty BindableScrollableWidthProperty =
        DependencyProperty.Register(
            nameof(BindableScrollableWidth),
            typeof(double),
            typeof(ScrollBarOffset),
            new PropertyMetadata(0.0));

    public double ScrollBarVerticalOffset
    {
        get
        {
            return (double)GetValue(ScrollBarVerticalOffsetProperty);
        }
        set
        {
            SetValue(ScrollBarVerticalOffsetProperty, value);
        }
    }

    public static readonly DependencyProperty ScrollBarVerticalOffsetProperty =
    DependencyProperty.Register(nameof(ScrollBarVerticalOffset),
        typeof(double),
        typeof(ScrollBarOffset),
        new PropertyMetadata(0.0, ScrollBarVerticalOffsetPropertyChangedCallback));

    /// <summary>
    /// AssociatedObject is null before the behaviour is attached, so an offset set from a
    /// binding at that point does not scroll.
    /// </summary>
    public static void ScrollBarVerticalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var selfInstance = d as ScrollBarOffset;
        if (selfInstance?.AssociatedObject is not null)
        {
                // The callback reads the property again instead of using e.NewValue; both hold the
                // same value while the callback runs.
                selfInstance.AssociatedObject.ScrollToVerticalOffset(selfInstance.ScrollBarVerticalOffset);
        }
    }

    public double ScrollBarHorizontalOffset
    {
        get
        {
            return (double)GetValue(ScrollBarHorizontalOffsetProperty);
        }
        set
        {
                SetValue(ScrollBarHorizontalOffsetProperty, value);
        }
    }

    public static readonly DependencyProperty ScrollBarHorizontalOffsetProperty =
    DependencyProperty.Register(nameof(ScrollBarHorizontalOffset),
        typeof(double),
        typeof(ScrollBarOffset),
        new PropertyMetadata(0.0, ScrollBarHorizontalOffsetPropertyChangedCallback));

    /// <summary>
    /// Horizontal counterpart of the vertical callback: it scrolls only when the behaviour is
    /// attached.
    /// </summary>
    public static void ScrollBarHorizontalOffsetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var selfInstance = d as ScrollBarOffset;
        if (selfInstance?.AssociatedObject is not null)
        {
                selfInstance.AssociatedObject.ScrollToHorizontalOffset(selfInstance.ScrollBarHorizontalOffset);
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        // Only a subscription is made here; the properties keep their defaults until the viewer
        // raises its first ScrollChanged.
        AssociatedObject.ScrollChanged += AssociatedObject_ScrollChanged;
    }

    private void AssociatedObject_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Writing the offset back runs the change callback, which asks the viewer to scroll to the
        // position it already has. The callback runs only when the value actually differs from the
        // stored one.
        this.ScrollBarVerticalOffset = AssociatedObject.VerticalOffset;
        this.ScrollBarHorizontalOffset = AssociatedObject.HorizontalOffset;
        // ScrollChanged also fires when the extent or the viewport changes, so the scrollable
        // sizes stay current even when no scrolling takes place.
        BindableScrollableHeight = AssociatedObject.ScrollableHeight;
        BindableScrollableWidth = AssociatedObject.ScrollableWidth;
    }
}
