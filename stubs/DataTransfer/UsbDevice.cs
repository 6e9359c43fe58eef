// A stand-in for the USB transfer library DataTransfer.dll (the cutting machine's device library),
// written from the calls of RenveLor.Wpf's UsbTransferService. There is no machine: every call
// succeeds, and what would go to the machine is stored as a file in the folder named by
// DATATRANSFER_DIR (by default DataTransfer under the temporary folder).
using System.Runtime.InteropServices;
using System.Text;

namespace DataTransfer
{
    /// <summary>
    /// Kind of data sent to the machine, in the library's order.
    /// </summary>
    public enum DataType
    {
        FcmBinary,
        Firmware,
    }

    /// <summary>
    /// Kind of information read from the machine.
    /// </summary>
    public enum GetKind
    {
        Status,
    }

    /// <summary>
    /// Result of a library call, in the library's order.
    /// </summary>
    public enum TransferStatus
    {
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
    /// Log callback: level, function, line and message; the library ignores the returned value.
    /// </summary>
    public delegate int Logger(int level, string function, uint line, string message);

    /// <summary>
    /// The one machine the stand-in pretends is connected.
    /// </summary>
    public static class UsbDevice
    {
        private const int StatusFieldSize = 32;
        private const int LogLevelDebug = 1;
        private static Logger mLogger;

        /// <summary>
        /// Stores the first dataSize bytes of data as one file, as the machine would receive them.
        /// Empty or short data is refused as invalid input.
        /// </summary>
        public static TransferStatus Send(DataType type, byte[] data, uint dataSize, ulong timeout)
        {
            if (data == null || dataSize == 0 || dataSize > data.Length)
            {
                return TransferStatus.InvalidInputData;
            }
            var folder = Environment.GetEnvironmentVariable("DATATRANSFER_DIR") ?? Path.Combine(Path.GetTempPath(), "DataTransfer");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, $"{type}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.bin");
            File.WriteAllBytes(path, data.AsSpan(0, (int)dataSize).ToArray());
            mLogger?.Invoke(LogLevelDebug, nameof(Send), 0, $"{dataSize} bytes stored in {path}");
            return TransferStatus.Success;
        }

        /// <summary>
        /// Writes the machine status (machine number, version, spec and grade, 32 ASCII bytes
        /// each) to the block the caller allocated.
        /// </summary>
        public static TransferStatus Get(GetKind kind, IntPtr output)
        {
            if (output == IntPtr.Zero)
            {
                return TransferStatus.InvalidInputData;
            }
            var fields = new[] { "STANDIN", "1.00", "", "" };
            for (int i = 0; i < fields.Length; i++)
            {
                var bytes = new byte[StatusFieldSize];
                Encoding.ASCII.GetBytes(fields[i], 0, fields[i].Length, bytes, 0);
                Marshal.Copy(bytes, 0, output + i * StatusFieldSize, StatusFieldSize);
            }
            return TransferStatus.Success;
        }

        /// <summary>
        /// Sets the callback that receives the library's log lines.
        /// </summary>
        public static TransferStatus SetLogger(Logger callback)
        {
            mLogger = callback;
            return TransferStatus.Success;
        }
    }
}
