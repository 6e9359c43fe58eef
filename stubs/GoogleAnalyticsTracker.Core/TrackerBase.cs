// Stand-in for the GoogleAnalyticsTracker.Core analytics library (not served here), written from
// its callers in RenveLor.Core and RenveLor.Wpf. It sends nothing.
using GoogleAnalyticsTracker.Core.Interface;

namespace GoogleAnalyticsTracker.Core
{
    /// <summary>
    /// Base of an analytics tracker; this stand-in sends nothing.
    /// </summary>
    public class TrackerBase
    {
        /// <summary>
        /// Makes a tracker for the account in the given environment; as nothing is sent, neither is kept.
        /// </summary>
        public TrackerBase(string trackingAccount, ITrackerEnvironment trackerEnvironment)
        {
        }

        /// <summary>
        /// The user agent hits would carry.
        /// </summary>
        public string UserAgent { get; set; }
    }

    /// <summary>
    /// The result of sending a hit.
    /// </summary>
    public class TrackingResult
    {
    }
}

namespace GoogleAnalyticsTracker.Core.Interface
{
    /// <summary>
    /// The operating system a tracker reports.
    /// </summary>
    public interface ITrackerEnvironment
    {
        /// <summary>
        /// The platform name.
        /// </summary>
        string OsPlatform { get; set; }

        /// <summary>
        /// The version.
        /// </summary>
        string OsVersion { get; set; }

        /// <summary>
        /// The version as text.
        /// </summary>
        string OsVersionString { get; set; }
    }
}
