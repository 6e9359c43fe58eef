/*
 * Builds thumbnails from the assigned Manager. The FCM and tiling variants return raw bytes, the
 * tiling one leaves out the given free forms, and CreateFCMXThumbnail returns a string built from
 * a ThumbnailSetting.
 */
namespace ScanCanvas.Fcmx
{
    using System.Collections.Generic;

    public interface IThumbnailCreator
    {
        IManager Manager { get; set; }

        byte[] CreateFCMThumbnail();

        byte[] CreateTilingThumbnail(IEnumerable<IFreeForm> excludes);

        string CreateFCMXThumbnail(ThumbnailSetting setting);
    }
}
