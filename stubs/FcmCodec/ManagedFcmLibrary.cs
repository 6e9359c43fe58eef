// A stand-in for the native library "FCM" (FCM.Core NativeMethods), written from its callers in FCM.Core,
// RenveLor.Core and ScanCanvas. The .fcm layout below is this stand-in's own.
using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Fcmxcore;
using Google.Protobuf;

namespace FCM.Core
{
    /// <summary>
    /// Replaces the native FCM library: assign an instance to <see cref="FcmDllImplementer.Instance"/>.
    /// Every buffer it hands out is allocated with AllocHGlobal and released by FreeMemory.
    /// </summary>
    public class ManagedFcmLibrary : FcmDllImplementer
    {
        protected override void FreeMemory(ref IntPtr ptr)
        {
            Marshal.FreeHGlobal(ptr);
            ptr = IntPtr.Zero;
        }

        /// <summary>
        /// Bytes of an .fcm file to a LoadFcmData message; nothing (zero length) when the bytes are
        /// not an .fcm file or are cut short.
        /// </summary>
        protected override void FcmData_FromFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength)
            => Return(FcmFileLayout.Read(src, srcLength)?.ToByteArray() ?? Array.Empty<byte>(), out dest, out destLength);

        /// <summary>
        /// A SaveFcmData message to the bytes of an .fcm file.
        /// </summary>
        protected override void FcmData_SaveFCM(byte[] src, int srcLength, out IntPtr dest, out int destLength)
            => Return(FcmFileLayout.Write(Fcmcore.SaveFcmData.Parser.ParseFrom(src, 0, srcLength)), out dest, out destLength);

        /// <summary>
        /// An FcmxData message to one whose Data holds the message as XML text.
        /// </summary>
        protected override void Fcmx_ToXml(byte[] bytes, int length, out IntPtr dest, out int destLength)
        {
            var data = FcmxData.Parser.ParseFrom(bytes, 0, length);
            data.Data = "";
            Return(new FcmxData { Data = FcmxXml.ToElement(FcmxData.Descriptor.Name, data).ToString() }.ToByteArray(), out dest, out destLength);
        }

        /// <summary>
        /// An FcmxData message whose Data holds XML text to the message that text describes.
        /// </summary>
        protected override void Fcmx_FromXml(byte[] bytes, int length, out IntPtr dest, out int destLength)
        {
            var xml = XElement.Parse(FcmxData.Parser.ParseFrom(bytes, 0, length).Data);
            Return(FcmxXml.FromElement(xml, new FcmxData()).ToByteArray(), out dest, out destLength);
        }

        private static void Return(byte[] bytes, out IntPtr dest, out int destLength)
        {
            destLength = bytes.Length;
            dest = bytes.Length == 0 ? IntPtr.Zero : Marshal.AllocHGlobal(bytes.Length);
            if (bytes.Length > 0)
            {
                Marshal.Copy(bytes, 0, dest, bytes.Length);
            }
        }
    }
}
