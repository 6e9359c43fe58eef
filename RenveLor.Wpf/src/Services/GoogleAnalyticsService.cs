/*
 * Sends usage events, page views and exceptions to Google Analytics through the
 * GoogleAnalyticsTracker library. All instances share one static Tracker, which Setup builds on
 * first use. Setup fills it with the device UUID as client ID, the virtual screen size, the app
 * name and version, a user agent built from the OS version, and custom dimension 1. The OS version
 * comes from a WMI query of Win32_OperatingSystem, with a fallback when that query fails. The
 * track methods start the library's async calls and discard the returned tasks.
 */
using GoogleAnalyticsTracker.Core;
using GoogleAnalyticsTracker.Core.Interface;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using System;
using System.Management;
using System.Windows;
using System.Reflection;
using System.Linq;

namespace RenveLor.Wpf.Services
{
    public class GoogleAnalyticsService : IGoogleAnalyticsService
    {
        /// <summary>
        /// Shared by every instance; null until the Tracker property is first read.
        /// </summary>
        private static Tracker tracker;
        const string AppID = "com.rendatix.canvasworkspace";
        /// <summary>
        /// Each public method reaches the tracker through this property, so the first call of any
        /// of them triggers Setup.
        /// </summary>
        private static Tracker Tracker
        {
            get
            {
                if (tracker == null)
                {
                    Setup();
                }
                return tracker;
            }
        }

        private static void Setup()
        {
            tracker = new Tracker(GoogleAnalyticsConsts.TrackingID, new TrackerEnvironment());

            Version osVersion = GetOSVersion();
            // When WMI gives no version, the library's own user agent is kept.
            if (osVersion != null)
            {
                ((TrackerBase)tracker).UserAgent = $"Mozilla/5.0 (Windows NT {osVersion})";
            }
            // The client ID and the custom dimension below are read from settings only once, so
            // later changes take effect only through SetCustomDimension.
            tracker.ClientID = DeviceUUIDSettingManager.Instance.Setting.DeviceUUID;
            tracker.ScreenResolution = GetScreenSize();
            tracker.AppID = AppID;
            Assembly assembly = Assembly.GetExecutingAssembly();
            tracker.AppName = assembly.GetName().Name;
            tracker.AppVersion = CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionString();

            // Dimension 1 holds the canvas user setting; SetCustomDimension(1, value) replaces it
            // later.
            tracker.SetCustomDimension(1, ApplicationSettingManager.Instance.Setting.CanvasUser);
        }

        public void TrackEvent(string category, string action, string label, int value = 1)
        {
            Tracker.TrackEventAsync(category, action, label, 1);
        }

        public void TrackView(string view)
        {
            Tracker.TrackPageViewAsync(view);
        }

        public void TrackException(string description, bool isFatal = false)
        {
            Tracker.TrackExceptionAsync(description, isFatal);
        }

        public void SetCustomDimension(int index, string value)
        {
            Tracker.SetCustomDimension(index, value);
        }

        /// <summary>
        /// Returns null when WMI finds no OS object, has no Version, or holds an unparsable one.
        /// Version.Parse on null throws, and the catch turns that into null as well.
        /// </summary>
        private static Version GetOSVersion()
        {
            try
            {
                ManagementObject os;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (ManagementObjectCollection collection = searcher.Get())
                {
                    // Only the first operating system instance is used.
                    os = collection.OfType<ManagementObject>().FirstOrDefault();
                }

                var osVersion = Version.Parse(os?["Version"]?.ToString());
                return osVersion;
            }
            catch 
            {
               return null;
            }
        }

        private static string GetScreenSize()
        {
            try
            {
                // The virtual screen spans all monitors, in WPF device-independent units; the
                // result looks like "3840x1080".
                var width = SystemParameters.VirtualScreenWidth;
                var height = SystemParameters.VirtualScreenHeight;
                return $"{width}x{height}";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reports a fixed platform name; every setter ignores assignments, so the tracker cannot
        /// overwrite these values.
        /// </summary>
        private class TrackerEnvironment : ITrackerEnvironment
        {
            public string OsPlatform
            {
                get
                {
                    return "Windows";
                }
                set { }
            }

            public string OsVersion
            {
                get
                {
                    // Falls back to the runtime's reported OS version when the OS version cannot be
                    // read, because GetOSVersion then returns null.
                    return GetOSVersion()?.ToString() ?? Environment.OSVersion.Version.ToString();
                }
                set { }
            }

            /// <summary>
            /// Same value as OsVersion; nothing is cached, so each read runs a new WMI query.
            /// </summary>
            public string OsVersionString
            {
                get
                {
                    return GetOSVersion()?.ToString() ?? Environment.OSVersion.Version.ToString();
                }
                set { }
            }
        }
    }
}
