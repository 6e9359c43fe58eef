using System;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Kind of payload sent over USB to the machine.
    /// </summary>
    public enum TransferKind
    {
        FCM,
        Firmware
    }

    /// <summary>
    /// Result of a USB transfer; Success is zero.
    /// </summary>
    public enum TransferStatus
    {
        Success,
        NotAccept,
        InvalidInputData,
        ConnectionFail,
        MultipleConnected,
        Timeout,
        InternalError
    }

    /// <summary>
    /// USB transfer of FCM data and firmware to the machine.
    /// </summary>
    public interface IUsbTransferService
    {
        /// <summary>
        /// Transfer status together with the firmware state that was read.
        /// </summary>
        Tuple<TransferStatus, FirmwareStatus> GetFirmwareStatus();

        /// <summary>
        /// 다음의 values를 사용해 파일이 FCM 파일 안의 내용을 Send한다.
        ///   && TransferStatus.NotAccept != values[0]
        /// </summary>
        TransferStatus TransferFcmFile(byte[] fcmFileData);

        /// <summary>
        /// Sends the firmware file at the given path.
        /// </summary>
        TransferStatus TransferFirmwareFile(string firmwarePath);
    }
}
