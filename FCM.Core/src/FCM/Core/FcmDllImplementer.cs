/*
 * Routes every native call through one shared instance whose virtual methods forward to
 * NativeMethods, so a subclass assigned to Instance can replace the native behaviour. Each
 * conversion hands back an unmanaged buffer that must later be released through FreeMemory.
 */
using System;

namespace FCM.Core
{
    public class FcmDllImplementer
    {
        /// <summary>
        /// This is a public writable static field; the helpers in Utils read it on each call, so
        /// replacing it also redirects buffer freeing.
        /// </summary>
        public static FcmDllImplementer Instance = new FcmDllImplementer();


        protected internal virtual void FreeMemory(ref IntPtr ptr) => NativeMethods.FreeMemory(in ptr);

        protected internal virtual void FcmData_FromFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength)
            => NativeMethods.FcmData_FromFCM(src, srcLength, out dest, out destLength);

        protected internal virtual void FcmData_SaveFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength)
            => NativeMethods.FcmData_SaveFCM(src, srcLength, out dest, out destLength);

        protected internal virtual void Fcmx_ToXml(byte[] bytes, int length, out IntPtr dest, out int destLength)
            => NativeMethods.Fcmx_ToXml(bytes, length, out dest, out destLength);

        protected internal virtual void Fcmx_FromXml(byte[] bytes, int length, out IntPtr dest, out int destLength)
            => NativeMethods.Fcmx_FromXml(bytes, length, out dest, out destLength);
    }
}
