/*
 * Converts between FcmxData messages and XML text through the native library; protobuf bytes go in
 * and come back in both directions, with the XML carried in the message's Data field.
 */
using Fcmxcore;
using FCM.Core;
using static FCM.Core.Utils;

namespace FCM.Core
{
    /// <summary>
    /// Formatter
    /// </summary>
    public static class FCMXData
    {
        /// <summary>
        /// Load FcmxData to Xml.
        /// </summary>
        public static string ToXml(FcmxData sec)
        {
            var bytes = Serialize(sec);

            FcmDllImplementer.Instance.Fcmx_ToXml(bytes, bytes.Length, out var dest, out var length);

            // The native output is itself a serialized FcmxData, so the XML is read from its Data
            // field.
            return Deserialize<FcmxData>(dest, length).Data;
        }

        /// <summary>
        /// Load Xml to FcmxData.
        /// </summary>
        public static FcmxData FromXml(string xml)
        {
            var data = new FcmxData {Data = xml};
            var bytes = Serialize(data);

            FcmDllImplementer.Instance.Fcmx_FromXml(bytes, bytes.Length, out var dest, out var length);

            return Deserialize<FcmxData>(dest, length);
        }
    }
}
