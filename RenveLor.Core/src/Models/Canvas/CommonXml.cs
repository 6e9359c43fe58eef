using System.Xml.Serialization;

namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// The part every XML server response shares: whether the request succeeded and, if not, the
    /// server's error code (E001, E002, ...).
    /// </summary>
    [XmlRoot("Result")]
    public class CommonXml
    {
        [XmlElement("Success")]
        public bool Success { get; set; }

        [XmlElement("ErrorCode")]
        public string ErrorCode { get; set; }
    }
}
