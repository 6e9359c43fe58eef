/*
 * Declares the P/Invoke entry points of the native library named FCM. Each conversion function
 * takes a serialized input buffer and its length and reports an unmanaged output buffer and its
 * length through out parameters; FreeMemory releases such a buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace FCM.Core
{
    internal static class NativeMethods
    {
        private const string DllName = "FCM";

        /// <summary>
        /// FreeMemory uses Cdecl while the conversions use StdCall; each must match the native
        /// export, or the stack can be unbalanced on 32-bit x86.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FreeMemory(in IntPtr ptr);


        /// <summary>
        /// No strings are passed, so CharSet has no effect; byte arrays are marshalled as pointers
        /// to their data.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FcmData_FromFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength);

        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FcmData_SaveFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength);



        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void Fcmx_ToXml(byte[] bytes, int length, out IntPtr dest, out int destLength);

        [DllImport(DllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        internal static extern void Fcmx_FromXml(byte[] bytes, int length, out IntPtr dest, out int destLength);
    }
}
