/*
 * Makes a ComboBox's drop-down list start at the top each time it opens. Once the box is loaded,
 * the behavior subscribes to DropDownOpened and caches the template's scroll viewer, which the
 * open handler then scrolls to the top.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views.Behavior
{
    public class ScrollToTopOnDropDownOpenBehavior : Behavior<ComboBox>
    {
        private ScrollViewer _scrollViewer;

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject.IsLoaded)
            {
                AttachAllEvents();
            }
            else
            {
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            }
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Unsubscribes itself so the setup runs only once even if Loaded fires again.
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            AttachAllEvents();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DropDownOpened -= AssociatedObjectOnDropDownOpened;
        }

        private void AttachAllEvents()
        {
            AssociatedObject.DropDownOpened += AssociatedObjectOnDropDownOpened;
            // Applying the template first makes sure its named parts exist before FindName looks
            // them up.
            AssociatedObject.ApplyTemplate();
            _scrollViewer = (ScrollViewer)AssociatedObject.Template.FindName("DropDownScrollViewer", AssociatedObject);
        }

        private void AssociatedObjectOnDropDownOpened(object sender, EventArgs e)
        {
            // Deferred through the dispatcher so the scroll runs after the drop-down has finished
            // opening.
            AssociatedObject.Dispatcher.BeginInvoke(new Action(() => { _scrollViewer.ScrollToTop(); }));
        }
    }
}
