using System.Linq;
using System.Xml.Serialization;

namespace RenveLor.Core.Models.Canvas
{
    /// <summary>
    /// One installer entry of the update check's appfiles list, for one architecture.
    /// </summary>
    public class AppFile
    {
        /// <summary>
        /// Latest application version.
        /// </summary>
        [XmlAttribute("version")]
        public string version { get; set; }

        /// <summary>
        /// Oldest version that may keep running; an older one must update.
        /// </summary>
        [XmlAttribute("minversion")]
        public string minversion { get; set; }

        /// <summary>
        /// Architecture the installer is built for (x64, x86).
        /// </summary>
        [XmlAttribute("architecture")]
        public string architecture { get; set; }

        /// <summary>
        /// Download URL of the installer.
        /// </summary>
        [XmlAttribute("href")]
        public string href { get; set; }

        /// <summary>
        /// The installer's file name: the text after the last '/' of href.
        /// </summary>
        public string GetInstallerFileName()
        {
            return href?.Split('/').Last();
        }
    }
}
