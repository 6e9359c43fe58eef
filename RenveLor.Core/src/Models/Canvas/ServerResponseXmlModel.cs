/*
 * XML shapes for server responses, read with XmlSerializer. Most responses share the Result root
 * and derive from CommonXml. Accessory info nests a list element that holds one detail per role.
 * FirmwareFile reads its fields from attributes and derives a file name from its link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// Several classes share the Result root, so the caller must deserialise with the class that
    /// matches the request it made.
    /// </summary>
    [XmlRoot("Result")]
    public class AuthByAccountXml : CommonXml
    {        
        [XmlElement("AccessCode")]
        public string AccessCode { get; set; }
    }

    [XmlRoot("Result")]
    public class AuthByCodeXml : CommonXml        
    {
    }

    [XmlRoot("Result")]
    public class AccessaryInfoXml : CommonXml
    {
        /// <summary>
        /// Wrapped form: a single AccesaryInfoList element whose AccesaryInfoDetail children become
        /// the list.
        /// </summary>
        [XmlElement("AccesaryInfoList")]
        public AccesaryInfoDetails AccesaryInfoList { get; set; }
    }

    [XmlRoot("AccesaryInfoList")]
    public class AccesaryInfoDetails
    {
        [XmlElement("AccesaryInfoDetail")]
        public List<AccesaryInfoDetail> AccesaryDetails { get; set; }
    }

    [XmlRoot("AccesaryInfoDetail")]
    public class AccesaryInfoDetail
    {
        [XmlElement("RoleName")]
        public string RoleName { get; set; }

        /// <summary>
        /// XmlSerializer reads this as an xs:boolean, so true, false, 1 and 0 are all accepted.
        /// </summary>
        [XmlElement("Activated")]
        public bool Activated { get; set; }
    }

    [XmlRoot("Result")]
    public class LogoutXml : CommonXml
    {
    }

    [XmlRoot("Result")]
    public class DataTransferXml : CommonXml
    {
        [XmlElement("UniqueCode")]
        public string UniqueCode { get; set; }
    }

    [XmlRoot("Result")]
    public class ScanDataXml : CommonXml
    {
        [XmlElement("ScanData")]
        public string ScanData { get; set; }

        /// <summary>
        /// Dimensions, resolution and offsets are parsed as integers, so a non-integer value makes
        /// deserialisation fail.
        /// </summary>
        [XmlElement("Width")]
        public int Width { get; set; }

        [XmlElement("Height")]
        public int Height { get; set; }

        [XmlElement("Dpi")]
        public int Dpi { get; set; }

        [XmlElement("OffsetX")]
        public int OffsetX { get; set; }

        [XmlElement("OffsetY")]
        public int OffsetY { get; set; }
    }
    
    [XmlRoot("Result")]
    public class FirmwareXml : CommonXml
    {
        [XmlElement("Version")]
        public string Version { get; set; }

        [XmlElement("Href")]
        public string Href { get; set; }

        [XmlElement("Size")]
        public string Size { get; set; }
    }

    public class FirmwareFile
    {
        [XmlAttribute("size")]
        public string Size { get; set; }

        [XmlAttribute("href")]
        public string HRef { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        /// <summary>
        /// Takes the last segment after '/'. For example, "files/fw/a.bin" gives "a.bin". A link
        /// without a slash gives the whole link, and a null link gives null.
        /// </summary>
        public string FileName => HRef?.Split('/').Last();
    }
}
