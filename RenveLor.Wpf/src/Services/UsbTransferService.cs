/*
 * Sends FCM binaries and firmware images to a connected device through the native DataTransfer
 * API, and reads back the device's firmware status. Each native status code is turned into the
 * shared TransferStatus through ToMachineIndependentFormat. The status query copies a fixed-layout
 * struct into unmanaged memory, lets the native Get fill it in, and reads it back only on success.
 * Both send paths reject empty payloads or payloads over 30 MB before calling Send. The static
 * Logger gathers native log lines into one static string that every instance shares.
 */
using TORMENEX;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services {
    internal enum DataTransfer_GetKind {
        Status,
    }

    internal enum DataTransfer_DataType {
        FcmBinary,
        Firmware,
    }

    internal enum DataTransfer_LogLevel {
        Trace,
        Debug,
        Error,
    }

    internal enum DataTransfer_TransferStatus {
        Success,
        NotAccept,
        InvalidInputData,
        ConnectionFail,
        MultipleConnected,
        Timeout,
        InternalError,
        NotEnoughMemory,
    }

    /// <summary>
    /// Pack = 1 with four 32-byte arrays gives a 128-byte block with no padding, so the SizeConst
    /// values must match the native buffer layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct GetKindFirmStatus {
        private const int MachineNoStrSize = 32;
        private const int VersionNoStrSize = 32;
        private const int SpecStrSize = 32;
        private const int GradeStrSize = 32;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MachineNoStrSize)]
        public byte[] machineNo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = VersionNoStrSize)]
        public byte[] versionNo;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SpecStrSize)]
        public byte[] spec;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GradeStrSize)]
        public byte[] grade;
    }

    public class UsbTransferService : IUsbTransferService {
        /// <summary>
        /// 30 * 1024 * 1024 = 31,457,280 bytes is the upper bound on payload size for both transfer
        /// methods.
        /// </summary>
        private const int MaxBufferSize = 30 * 1024 * 1024; // 30MB
        private const int TimeoutForFcm = 10000; // 10 seconds
        private const int TimeoutForUpdate = 10000; // 10 seconds
        /// <summary>
        /// Maps the native integer level to a label; a level missing from this table makes the
        /// indexer in Logger throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, string> LogLevel = new Dictionary<int, string>() { {(int)DataTransfer_LogLevel.Trace, "Trace"}, {(int)DataTransfer_LogLevel.Debug, "Debug" }, { (int)DataTransfer_LogLevel.Error, "Error" } };
        /// <summary>
        /// Static, so every instance shares it; only TransferFcmFile resets it.
        /// </summary>
        private static string log = "";

        private static DataTransfer.CallbackDelegate callbackDelegate;

        public UsbTransferService() {
            // Keeping the delegate in a static field holds a reference to it, so it is not garbage
            // collected while the field holds it; each new instance overwrites it.
            callbackDelegate = Logger;
        }

        public Tuple<TransferStatus, FirmwareStatus> GetFirmwareStatus() {
            var eachProductStatus = new GetKindFirmStatus();
            FirmwareStatus machineIndepenedntStatus = null;

            // The finally block frees this block on every path, including when
            // DllNotFoundException is rethrown.
            IntPtr statusPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(GetKindFirmStatus)));
            try {
                // Copies the initial struct into unmanaged memory before the native call fills it
                // in.
                Marshal.StructureToPtr(eachProductStatus, statusPtr, false);
                DataTransfer_TransferStatus ret = DataTransfer.Get(DataTransfer_GetKind.Status, statusPtr);
                if (ret != DataTransfer_TransferStatus.Success) {
                    // On a native failure the status item of the tuple is null.
                    return Tuple.Create(ret.ToMachineIndependentFormat(), machineIndepenedntStatus);
                }

                // Reads the 128-byte block back into managed arrays only after Get reports
                // Success.
                eachProductStatus = Marshal.PtrToStructure<GetKindFirmStatus>(statusPtr);
                return Tuple.Create(TransferStatus.Success, eachProductStatus.ToMachineIndependentFormat());
            } catch (DllNotFoundException) { 
                throw;
            } catch (OutOfMemoryException) {
                return Tuple.Create(TransferStatus.InternalError, machineIndepenedntStatus);
            } catch (Exception) {
                return Tuple.Create(TransferStatus.InternalError, machineIndepenedntStatus);
            } finally {
                Marshal.FreeHGlobal(statusPtr);
            }
        }

        public TransferStatus TransferFcmFile(byte[] fcmFileData) {
            // Runs outside the try, so a null array throws to the caller. A 31,457,281-byte array
            // returns InvalidInputData here.
            if (fcmFileData.Length > MaxBufferSize || fcmFileData.Length == 0) {
                return TransferStatus.InvalidInputData;
            }

            try {
                // Clears the accumulated log so it holds only this transfer's lines.
                log = "";
                DataTransfer_TransferStatus ret = DataTransfer.Send(
                    DataTransfer_DataType.FcmBinary,
                    fcmFileData,
                    (uint)fcmFileData.Length,
                    TimeoutForFcm
                );

                if (ret != DataTransfer_TransferStatus.Success) {
                    return ret.ToMachineIndependentFormat();
                }
            } catch(Exception) {
                return TransferStatus.InternalError;
            }

            return TransferStatus.Success;
        }

        public TransferStatus TransferFirmwareFile(string firmwarePath) {
            byte[] firmware;
            // File.OpenRead is outside any try, so a missing or unreadable file throws to the
            // caller instead of returning InternalError.
            using(var fileStream = File.OpenRead(firmwarePath)) {
                // The size is checked before the array is allocated, so an oversize file is never
                // read into memory.
                if(fileStream.Length > MaxBufferSize) {
                    return TransferStatus.InvalidInputData;
                }
                firmware = new byte[fileStream.Length];
                // ReadExactly throws EndOfStreamException if the file delivers fewer bytes than
                // its reported length.
                fileStream.ReadExactly(firmware);
            }

            // The empty-file check comes after reading, so a zero-length file is opened but yields
            // a zero-length array.
            if (firmware.Length == 0) {
                return TransferStatus.InvalidInputData;
            }

            try {
                DataTransfer_TransferStatus ret = DataTransfer.Send(
                    DataTransfer_DataType.Firmware,
                    firmware,
                    (uint)firmware.Length,
                    TimeoutForUpdate
                );

                if (ret != DataTransfer_TransferStatus.Success) {
                    return ret.ToMachineIndependentFormat();
                }
            } catch(Exception) {
                return TransferStatus.InternalError;
            }

            return TransferStatus.Success;
        }

        /// <summary>
        /// Appends one timestamped line with the level label, function and line number, then
        /// returns 0 to the native caller.
        /// </summary>
        private static int Logger(int level, string function, uint line, string message) {
            log += Environment.NewLine + $"USB Transfer[{LogLevel[level]}]: {function}():{line} {DateTime.Now} {message}";
            return 0;
        }
    }
}
