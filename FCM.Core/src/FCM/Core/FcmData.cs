using Fcmcore;
using static FCM.Core.Utils;

namespace FCM.Core
{
    /// <summary>
    /// Core
    /// </summary>
    public static class FcmData
    {
        /// <summary>
        /// Save Fcm data to byte[].
        /// </summary>
        /// <returns>Not Null</returns>
        public static byte[] SaveFCM(SaveFcmData sec)
        {
            var bytes = Serialize(sec);

            FcmDllImplementer.Instance.FcmData_SaveFCM(bytes, bytes.Length, out var dest, out var destLength);

            // The native buffer is copied into managed memory and then freed by ToByteArray.
            return ToByteArray(dest, destLength);
        }

        /// <summary>
        /// Load byte[] to Fcm data.
        /// </summary>
        /// <returns>Not Null</returns>
        public static LoadFcmData FromFCM(byte[] src)
        {
            FcmDllImplementer.Instance.FcmData_FromFCM(src, src.Length, out var dest, out var destLength);

            // A zero length means the native side returned nothing to read; an empty message is
            // returned instead, so the result is never null.
            return destLength == 0 ? new LoadFcmData() : Deserialize<LoadFcmData>(dest, destLength);
        }

    }
}
