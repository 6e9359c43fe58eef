/*
 * Attached properties that set up a WPF WebBrowser by reaching its underlying COM browser object
 * through the non-public AxIWebBrowser2 property with reflection. ScriptErrorsSuppressed and
 * DragAndDropSuppressed set a late-bound property on that object whenever their value changes.
 * DpiAware, when set to true, hands the browser to WebBrowserZoomInvoker, which loads a fixed
 * empty page and, once it has loaded, applies an optical zoom equal to the screen DPI as a
 * percentage of 96.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenveLor.Wpf.Views.Behavior
{
    public class WebBrowserBehavior
    {
        public static readonly DependencyProperty ScriptErrorsSuppressedProperty =
            DependencyProperty.RegisterAttached("ScriptErrorsSuppressed", typeof(bool),
                typeof(WebBrowserBehavior), new PropertyMetadata(false, OnScriptErrorsSuppressedChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static bool GetScriptErrorsSuppressed(DependencyObject obj)
        {
            return (bool) obj.GetValue(ScriptErrorsSuppressedProperty);
        }

        public static void SetScriptErrorsSuppressed(DependencyObject obj, bool value)
        {
            obj.SetValue(ScriptErrorsSuppressedProperty, value);
        }

        static void OnScriptErrorsSuppressedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is bool))
                return;

            // Passed through unchanged to the COM browser's Silent property.
            OnAxIWebBrowser2PropertyChanged(obj, e, "Silent", (bool) e.NewValue);
        }

        public static readonly DependencyProperty DragAndDropSuppressedProperty =
            DependencyProperty.RegisterAttached("DragAndDropSuppressed", typeof(bool),
                typeof(WebBrowserBehavior), new PropertyMetadata(false, OnDragAndDropSuppressedChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static bool GetDragAndDropSuppressed(DependencyObject obj)
        {
            return (bool) obj.GetValue(DragAndDropSuppressedProperty);
        }

        public static void SetDragAndDropSuppressed(DependencyObject obj, bool value)
        {
            obj.SetValue(DragAndDropSuppressedProperty, value);
        }

        static void OnDragAndDropSuppressedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is bool))
                return;

            var value = (bool) e.NewValue;

            // Inverted: suppressing drag and drop means turning RegisterAsDropTarget off, so true
            // sets it to false.
            OnAxIWebBrowser2PropertyChanged(obj, e, "RegisterAsDropTarget", !value);
        }

        /// <summary>
        /// Sets one boolean property by name on the COM browser through late binding. It returns
        /// without doing anything when the target is not a WebBrowser, when the reflected property
        /// is missing, or when the COM object is still null, so a value set before the browser has
        /// its COM object is not applied by this call.
        /// </summary>
        static void OnAxIWebBrowser2PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e,
            string memberName, bool setValue)
        {
            if (!(obj is WebBrowser))
                return;

            if (!(e.NewValue is bool))
                return;

            var axIWebBrowser2 = typeof(WebBrowser).GetProperty("AxIWebBrowser2",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (axIWebBrowser2 == null)
                return;

            var browser = axIWebBrowser2.GetValue(obj, null);

            if (browser == null)
                return;

            browser.GetType()
                .InvokeMember(memberName, System.Reflection.BindingFlags.SetProperty, null, browser, new object[] {setValue});
        }

        public static readonly DependencyProperty DpiAwareProperty =
            DependencyProperty.RegisterAttached("DpiAware", typeof(bool),
                typeof(WebBrowserBehavior), new PropertyMetadata(false, OnDpiAwareChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static bool GetDpiAware(DependencyObject obj)
        {
            return (bool) obj.GetValue(DpiAwareProperty);
        }

        public static void SetDpiAware(DependencyObject obj, bool value)
        {
            obj.SetValue(DpiAwareProperty, value);
        }

        static void OnDpiAwareChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true does anything; setting false later leaves any zoom already
            // applied in place.
            if (!(e.NewValue is bool) || !((bool) e.NewValue))
                return;
            WebBrowserZoomInvoker.AddZoomInvoker(obj as WebBrowser);
        }
    }

    internal class WebBrowserZoomInvoker
    {
        /// <summary>
        /// Command and option ids passed to ExecWB: optical zoom, run with the default option.
        /// </summary>
        private static readonly int OLECMDEXECOPT_DODEFAULT = 0;
        private static readonly int OLECMDID_OPTICAL_ZOOM = 63;

        private static readonly string EmptyHTML =
            "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\">" +
            "<style>body {overflow-y: hidden;}v\\:* {behavior:url(#default#VML);}o\\:* {behavior:url(#default#VML);}w\\:* {behavior:url(#default#VML);}.shape {behavior:url(#default#VML);}</style></head>" +
            "<body></body></html>";


        private static void SetZoom(WebBrowser webbrowser, int zoom)
        {
            if (webbrowser == null) return;

            // 100 percent is the browser's normal size, so no command is sent.
            if (zoom == 100) return;

            try
            {
                var fi = typeof(WebBrowser).GetProperty("AxIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (null != fi)
                {
                    var objComWebBrowser = fi.GetValue(webbrowser);
                    if (objComWebBrowser != null)
                    {
                        // ExecWB arguments: command id, execution option, the zoom percentage as
                        // input and an empty output.
                        var args = new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DODEFAULT, zoom, IntPtr.Zero };
                        objComWebBrowser.GetType().InvokeMember("ExecWB", System.Reflection.BindingFlags.InvokeMethod, null, objComWebBrowser, args);
                    }
                }
            }
            catch
            {
            }
        }

        public static void AddZoomInvoker(WebBrowser browser)
        {
            if (browser == null) return;

            // At 96 dpi nothing is done; otherwise the browser goes to the fixed empty page and
            // the zoom is applied only after that load completes.
            if (GetZoomScale() != 100)
            {
                browser.LoadCompleted += browser_LoadCompleted;
                browser.NavigateToString(EmptyHTML);
            }
        }

        private static void browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            var browser = sender as WebBrowser;
            if (browser != null)
            {
                // The handler removes itself, so the zoom is applied once per AddZoomInvoker call
                // and not on every later navigation.
                browser.LoadCompleted -= browser_LoadCompleted;
                SetZoom(browser, GetZoomScale());
            }
        }

        private static int GetZoomScale()
        {
            try
            {
                // A Graphics for the null window handle reads the screen's DPI; for example 144
                // dpi gives 144 / 96 * 100 = 150.
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    var dpiX = g.DpiX;

                    // The zoom is a percentage of the horizontal DPI; 96 dpi gives 100, the value
                    // that skips zooming.
                    return (int)(dpiX / 96 * 100);
                }
            }
            catch
            {
                return 1;
            }
        }
    }
}
