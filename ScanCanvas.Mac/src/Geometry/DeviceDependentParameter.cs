/*
 * Reports the main screen's backing scale factor and resolution. DPI reads the NSDeviceResolution
 * entry of the screen's device description. It throws InvalidOperationException when the
 * horizontal and vertical values differ, so callers can rely on one value serving both axes.
 */
using ScanCanvas.Help;
using AppKit;
using CoreGraphics;
using Foundation;
using ScanCanvas.Geometry;
using System;

namespace ScanCanvas.Geometry
{
    public class DeviceDependentParameter : IDeviceDependentParameters
    {
        public const double MAC_SCALE_BASE = 0.0435900017619133;
        public const double MAC_RULER_ADJUSTER = 1.5375499725341797;
        public const double MAC_RULER_ORIGIN_ADJUSTER = 41.28440475463867;


        public const string ERROR_INVALID_SIZE = "Can not get logical / physical size.";
        public const string ERROR_DPI_MISMATCH = "Can not create because horizontal and vertical resolution are different";

        /// <summary>
        /// Backing pixels per point of the main screen, for example 2 on a Retina display.
        /// </summary>
        public double ScreenScale
        {
            get
            {
                return (double)NSScreen.MainScreen.BackingScaleFactor;
            }
        }

        public double DPI
        {
            get
            {
                CGSize resolution = (NSScreen.MainScreen.DeviceDescription["NSDeviceResolution"] as NSValue).CGSizeValue;
                if (resolution.Width != resolution.Height)
                {
                    throw new InvalidOperationException(ERROR_DPI_MISMATCH);
                }
                return (double)resolution.Width;
            }
        }
    }
}
