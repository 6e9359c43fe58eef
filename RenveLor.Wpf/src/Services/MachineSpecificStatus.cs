/*
 * Wraps the USB transfer library's send, query and logger entry points and converts their native
 * status and firmware records into the application's machine-independent types. Enum values are
 * cast straight across between the wrapper and the library, so the two enums must keep matching
 * values. Firmware fields arrive as fixed byte arrays and are turned into trimmed ASCII strings
 * before a FirmwareStatus is built.
 */
using RenveLor.Core.Services;

namespace RenveLor.Wpf.Services
{
	internal class DataTransfer
	{
		/// <summary>
		/// The entry points of the USB transfer library, served by its managed stand-in (stubs/DataTransfer).
		/// </summary>
		internal static DataTransfer_TransferStatus Send(DataTransfer_DataType dataTransferDataType, byte[] data, System.UInt32 dataSize, System.UInt64 timeout) => (DataTransfer_TransferStatus)global::DataTransfer.UsbDevice.Send((global::DataTransfer.DataType)dataTransferDataType, data, dataSize, timeout);
		/// <summary>
		/// Writes the queried record to the memory that outputPtr points at; the caller owns that
		/// buffer and must size it for the requested kind.
		/// </summary>
		internal static DataTransfer_TransferStatus Get(DataTransfer_GetKind kind, System.IntPtr outputPtr) => (DataTransfer_TransferStatus)global::DataTransfer.UsbDevice.Get((global::DataTransfer.GetKind)kind, outputPtr);
		/// <summary>
		/// Only the delegate's Invoke method is handed to the library, so the caller must keep the
		/// delegate itself alive for as long as logging can fire.
		/// </summary>
		internal static DataTransfer_TransferStatus SetLogger(CallbackDelegate callback) => (DataTransfer_TransferStatus)global::DataTransfer.UsbDevice.SetLogger(callback.Invoke);

		/// <summary>
		/// Declared with the Cdecl convention and ANSI (LPStr) strings so a native caller can
		/// invoke it with C strings for the function name and message.
		/// </summary>
		[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
		internal delegate int CallbackDelegate(
			int level,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
			string function,
			System.UInt32 line,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
			string message
			);
	}

	public static class MachineSpecificStatusExtension
	{
		/// <summary>
		/// Each known native status maps to the enum member of the same name; only NotEnoughMemory
		/// is folded into a more general status.
		/// </summary>
		internal static TransferStatus ToMachineIndependentFormat(this DataTransfer_TransferStatus status)
		{
			switch (status)
			{
				case DataTransfer_TransferStatus.Success:
					return TransferStatus.Success;
				case DataTransfer_TransferStatus.NotAccept:
					return TransferStatus.NotAccept;
				case DataTransfer_TransferStatus.InvalidInputData:
					return TransferStatus.InvalidInputData;
				case DataTransfer_TransferStatus.ConnectionFail:
					return TransferStatus.ConnectionFail;
				case DataTransfer_TransferStatus.MultipleConnected:
					return TransferStatus.MultipleConnected;
				case DataTransfer_TransferStatus.Timeout:
					return TransferStatus.Timeout;
				case DataTransfer_TransferStatus.NotEnoughMemory:
				// NotEnoughMemory and any unknown native status both map to InternalError.
				default:
					return TransferStatus.InternalError;
			}
		}

		internal static FirmwareStatus ToMachineIndependentFormat(this GetKindFirmStatus status)
		{
			// The version string alone goes through FormatForVersion, so an empty version becomes
			// "0.00" while empty machine, spec or grade fields stay empty strings.
			return new FirmwareStatus(GetAsciiString(status.machineNo), FormatForVersion(GetAsciiString(status.versionNo)), GetAsciiString(status.spec), GetAsciiString(status.grade));
		}
		private static string GetAsciiString(byte[] data)
		{
			// Fixed-size fields are padded with NUL bytes, so trailing '\0' characters are
			// trimmed; for example, the bytes of "1.05" followed by two zeros give "1.05", and an
			// all-zero field gives "".
			return System.Text.Encoding.ASCII.GetString(data, 0, data.Length).TrimEnd('\0');
		}

		private static string FormatForVersion(string versionString)
		{
			// Null is also covered here.
			if (string.IsNullOrEmpty(versionString))
			{
				return "0.00";
			}

			return versionString;
		}
	}
}
