/*
 * Moves data across the native boundary: messages are serialized to protobuf bytes for input, and
 * native output is copied or parsed, then freed.
 */
using System;
using System.Runtime.InteropServices;
using Google.Protobuf;

namespace FCM.Core
{
    internal static class Utils
    {
        internal static byte[] ToByteArray(IntPtr dest, int destLength)
        {
            var destBytes = new byte[destLength];

            Marshal.Copy(dest, destBytes, 0, destLength);
            // The native buffer is freed only after Marshal.Copy, so the returned array remains
            // valid.
            FcmDllImplementer.Instance.FreeMemory(ref dest);

            return destBytes;
        }

        internal static byte[] Serialize<T>(T sec) where T : IMessage => sec.ToByteArray();

        internal static unsafe T Deserialize<T>(IntPtr dest, int destLength) where T : IMessage<T>, new()
        {
            var destSpan = new ReadOnlySpan<byte>(dest.ToPointer(), destLength);
            var result = new T();

            // MergeFrom parses straight from unmanaged memory, so freeing must follow it; a zero
            // length yields an empty message.
            result.MergeFrom(destSpan);
            FcmDllImplementer.Instance.FreeMemory(ref dest);

            return result;
        }
    }
}
