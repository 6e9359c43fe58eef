/*
 * Checks the connected machine's firmware against the server and, when the server's is newer,
 * downloads it and sends it over USB. The calls must run in order. UpdateFirmwareStatus reads the
 * machine status, UpdateServerStatus queries the server with it, and then CanUpdate and Update use
 * both stored results.
 */
using RenveLor.Core.Models.Canvas;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using MvvmCross;
using System;
using System.IO;

namespace RenveLor.Core.Models
{
    class FirmwareUpdater
    {
        FirmwareFile serverUpdate;
        FirmwareStatus firmwareStatus;

        /// <summary>
        /// Returns false when either status is missing, the server version is "100", or there is no
        /// download link. Otherwise the machine version is compared as an integer after its dots
        /// are removed. For example, "1.2.3" becomes 123, so server version "124" allows an update.
        /// Non-numeric text on either side gives false.
        /// </summary>
        public bool CanUpdate()
        {
            if (serverUpdate == null || firmwareStatus == null || "100".Equals(serverUpdate.Version) || string.IsNullOrEmpty(serverUpdate.HRef))
            {
                return false;
            }

            string currentVersion = firmwareStatus.VersionNumber.Replace(".", "");
            string latestVersion = serverUpdate.Version;
            return (int.TryParse(currentVersion, out int mcVersion) && int.TryParse(latestVersion, out int svVersion) && mcVersion < svVersion);
        }

        /// <summary>
        /// Returns the HTTP outcome and the transfer outcome together. On a download error the
        /// second item is Success, so callers must check the first item before the second.
        /// </summary>
        public Tuple<HttpErrorKind, TransferStatus> Update()
        {
            if (firmwareStatus == null)
            {
                return Tuple.Create(HttpErrorKind.HEK_SUCCESS, TransferStatus.ConnectionFail);
            }

            if (serverUpdate == null)
            {
                return Tuple.Create(HttpErrorKind.HEK_SUCCESS, TransferStatus.InvalidInputData);
            }

            Tuple<HttpErrorKind, string> downloaded = DownloadFirmware();
            if (downloaded.Item1 != HttpErrorKind.HEK_SUCCESS)
            {
                return Tuple.Create(downloaded.Item1, TransferStatus.Success);
            }

            string path = downloaded.Item2;
            TransferStatus result;
            try
            {
                result = SendFirmware(path);
            }
            finally
            {
                // Deletion sits in finally, so the downloaded file is removed even when the
                // transfer throws.
                if (!string.IsNullOrEmpty(path))
                {
                    // remove downloaded file
                    Mvx.IoCProvider.Resolve<IFileService>().DeleteFile(path);
                }
            }

            return Tuple.Create(HttpErrorKind.HEK_SUCCESS, result);
        }

        private TransferStatus SendFirmware(string path)
        {
            TransferStatus result = TransferStatus.Success;
            // result is assigned inside the callback that the indicator dialog runs, and it is
            // read after that call returns.
            CDI.Resolve<IIndicatorDialogService>().ShowSynchronously(() =>
            {
                return result = Mvx.IoCProvider.Resolve<IUsbTransferService>().TransferFirmwareFile(path);
            });
            return result;
        }

        public TransferStatus UpdateFirmwareStatus()
        {
            Tuple<TransferStatus, FirmwareStatus> tuple = Mvx.IoCProvider.Resolve<IUsbTransferService>().GetFirmwareStatus();
            // A failed or empty read keeps the previously stored status.
            if (TransferStatus.Success == tuple.Item1 && tuple.Item2 != null)
            {
                firmwareStatus = tuple.Item2;
            }

            return tuple.Item1;
        }

        public HttpErrorKind UpdateServerStatus()
        {
            // Reads firmwareStatus fields directly, so UpdateFirmwareStatus must have succeeded
            // before this call.
            Tuple<HttpErrorKind, FirmwareFile> tuple = CanvasAccessUtil.CheckServerFirmewareVersion(firmwareStatus.MachineNumber, firmwareStatus.VersionNumber, firmwareStatus.Spec, firmwareStatus.Grade);
            if (HttpErrorKind.HEK_SUCCESS == tuple.Item1 || tuple.Item2 != null)
            {
                serverUpdate = tuple.Item2;
            }

            return tuple.Item1;
        }

        private Tuple<HttpErrorKind, string> DownloadFirmware()
        {
            // Stores the file in the application settings folder, keeping only the last path
            // segment of the server's file name.
            string fileName = Path.Combine(CDI.Resolve<IApplicationEnvironmentService>().GetApplicationSettingPath(), Path.GetFileName(serverUpdate.FileName ?? string.Empty));
            return Tuple.Create(CanvasAccessUtil.DownloadInstaller(serverUpdate.HRef, fileName), fileName);
        }
    }
}
