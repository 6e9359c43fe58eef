/*
 * Turns the server's accessory list into feature flags and declares the XML root of the app file
 * list. AccessaryActivationInfo walks only the activated entries and sets one flag for each
 * recognised role name. Flags start false and are only ever set to true, so entry order and
 * duplicates don't matter, and an inactive entry never clears a flag that another entry set.
 * AppFiles maps the appfiles XML element to a list of AppFile entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Xml.Serialization;
using ScanCanvas.Figure;
using RenveLor.Core.Services;
using Newtonsoft.Json.Converters;

namespace RenveLor.Core.Models.Canvas
{
    public class AccessaryActivationInfo
    {
        #region Constants
        /// <summary>
        /// These are the role name strings the server sends. The switch below matches them exactly
        /// and is case-sensitive, and any role it doesn't list is ignored.
        /// </summary>
        const string RoleAdministrator = "Administrator";
        const string RoleEducator = "Educator";
        const string RoleCanvasUpg1 = "CanvasUpg1";
        const string RoleEmboss1 = "Emboss1";
        const string RoleEmboss2 = "Emboss2";
        const string RoleFoil1 = "Foil1";
        const string RoleRhineStone1 = "RhineStone1";
        const string RoleStamp1 = "Stamp1";
        const string RoleSticker1 = "Sticker1";
        const string RoleRollFeeder1 = "RollFeeder1";
        const string RolePerforating1 = "Perforating1";
        const string RolePrintToCut1 = "PrintToCut1";
        const string RoleScanNCutLink1 = "ScanNCutLink1";
        const string RoleVinylBlade1 = "VinylBlade1";
        #endregion

        /// <summary>
        /// Every flag defaults to false and stays false unless a matching activated role is found.
        /// </summary>
        public bool EIT { get; set; }
        public bool LineEmbossing { get; set; }
        public bool RegionEmbossing { get; set; }
        public bool Foiling { get; set; }
        public bool Rhinestone { get; set; }
        public bool Stamp { get; set; }
        public bool Sticker { get; set; }
        public bool RollFeeder  { get; set; }
        public bool Perforating { get; set; }
        public bool PrintToCut { get; set; }
        public bool ScanNCutLink { get; set; }
        public bool VinylBlade { get; set; }

        /// <summary>
        /// Example: if Emboss2 is activated and Foil1 is not, LineEmbossing becomes true while
        /// RegionEmbossing and Foiling stay false.
        /// </summary>
        public AccessaryActivationInfo(AccessaryInfoJson accesaryDetails)
        {
            // A null list leaves every flag false instead of throwing.
            if (accesaryDetails == null)
            {
                return;
            }

            foreach (var item in accesaryDetails.Where(d => d.Activated))
            {
                switch (item.RoleName)
                {
                    case RoleCanvasUpg1:
                        this.EIT = true;
                        break;
                    case RoleEmboss1:
                        // Emboss1 enables both line and region embossing, while Emboss2 below
                        // enables only line embossing.
                        this.LineEmbossing = this.RegionEmbossing = true;
                        break;
                    case RoleEmboss2:
                        this.LineEmbossing = true;
                        break;
                    case RoleFoil1:
                        this.Foiling = true;
                        break;
                    case RoleRhineStone1:
                        this.Rhinestone = true;
                        break;
                    case RoleStamp1:
                        this.Stamp = true;
                        break;
                    case RoleSticker1:
                        this.Sticker = true;
                        break;
                    case RoleRollFeeder1:
                        this.RollFeeder = true;
                        break;
                    case RolePerforating1:
                        this.Perforating = true;
                        break;
                    case RolePrintToCut1:
                        this.PrintToCut = true;
                        break;
                    case RoleScanNCutLink1:
                        this.ScanNCutLink = true;
                        break;
                    case RoleVinylBlade1:
                        this.VinylBlade = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds an instance with every feature off.
        /// </summary>
        public AccessaryActivationInfo()
        {
        }
    }

    /// <summary>
    /// Read with XmlSerializer. The root element must be named appfiles.
    /// </summary>
    [Serializable()]
    [XmlRoot("appfiles")]
    public class AppFiles
    {
        /// <summary>
        /// Each appfile element sits directly under the root with no wrapping element, and each one
        /// becomes one AppFile.
        /// </summary>
        [XmlElement("appfile")]
        public List<AppFile> appFiles { get; set; }
    }
}
