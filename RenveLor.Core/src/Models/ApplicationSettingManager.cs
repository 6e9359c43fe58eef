/*
 * Keeps one ApplicationSetting object for the whole program in a lazily created singleton and
 * stores it as an XML file. The constructor reads that file from the folder supplied by
 * IApplicationEnvironmentService. If the file is missing or cannot be read, the constructor uses
 * defaults instead, and SaveSettingAsync writes the current object back. Accessory activation
 * flags are held in the setting as encrypted strings. GetAccessaryActivationInfo and
 * SetAccessaryActivationInfo turn them into booleans and back through an IProtectedDataService,
 * keyed by the device UUID joined with a user name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORMENEX.Core;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.Serialization;
using TORMENEX.Core.Model;
using static ScanCanvas.Geometry.UnitConverter;
using RenveLor.Core.Utils;
using RenveLor.Core.Services;
using RenveLor.Core.Models.Canvas;

namespace RenveLor.Core.Models
{
    public class ApplicationSettingManager
    {
        #region DEFINE
        private static readonly string settingFileName = "ApplicationSetting.xml";
        /// <summary>
        /// Capacity handed to RecentUsedContainer when a default setting is built, so at most this
        /// many recent files are kept.
        /// </summary>
        private static readonly int recentFilesCount = 5;
        #endregion //DEFINE

        #region SINGLETON DEFINE
        private static ApplicationSettingManager instance;

        public ApplicationSetting Setting { get; private set; }
        public static ApplicationSettingManager Instance
        {
            get
            {
                // The first read of Instance runs the private constructor, so that first access
                // also loads the setting file synchronously.
                return instance ?? (instance = new ApplicationSettingManager());
            }
        }
        #endregion // SINGLETON DEFINE
        private string settingFilePath
        {
            get
            {
                // Rebuilt on every read from settingFolderPath, so the constructor and
                // SaveSettingAsync use whatever folder the environment service reports at that
                // moment.
                return Path.Combine
                (
                    this.settingFolderPath,
                    ApplicationSettingManager.settingFileName
                );
            }
        }
        private string settingFolderPath
        {
            get
            {
                // The service is resolved on every access rather than cached, so it must be
                // registered before Instance is first used.
                return CDI.Resolve<IApplicationEnvironmentService>().GetSettingFilePath();
            }
        }

        #region CONSTRUCTOR

        private ApplicationSettingManager()
        {
            // Loading takes one of two paths: deserialize the existing file, or start from
            // defaults. Either way Setting is never left null after construction.
            if (System.IO.File.Exists(this.settingFilePath))
            {
                try
                {
                    // Result blocks until the asynchronous read finishes; any exception it raises
                    // is caught by the bare catch below.
                    this.Setting = XmlSerializeUtil.DeserializeAsync<ApplicationSetting>(this.settingFilePath).Result;
                }
                catch
                {
                    // A file that fails to deserialize is replaced in memory by defaults only; the
                    // file on disk stays untouched until SaveSettingAsync writes over it.
                    this.InitSetting();
                }
            }
            else
            {
                this.InitSetting();
            }
        }

        private void InitSetting()
        {
            this.Setting = new ApplicationSetting();
        }
        #endregion // CONSTRUCTOR

        /// <summary>
        /// Reports failure as false instead of throwing, so callers must check the returned value
        /// to learn whether the write happened.
        /// </summary>
        public async Task<bool> SaveSettingAsync()
        {
            try
            {
                // Creates the folder on a first save; the call does nothing when the folder
                // already exists.
                Directory.CreateDirectory(this.settingFolderPath);
                // ConfigureAwait(false) lets the rest of the method run without returning to the
                // caller's synchronization context.
                await XmlSerializeUtil.SerializeAsync
                (
                    this.settingFilePath,
                    this.Setting
                ).ConfigureAwait(false);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each of the twelve encrypted strings is decrypted on its own, so one unreadable or empty
        /// value turns only that accessory to false.
        /// </summary>
        public AccessaryActivationInfo GetAccessaryActivationInfo(IProtectedDataService service)
        {
            return new AccessaryActivationInfo
            {
                EIT = this.DecryptActivateInfo(service, this.Setting.ActivatedEIT),
                Foiling = this.DecryptActivateInfo(service, this.Setting.ActivatedFoiling),
                LineEmbossing = this.DecryptActivateInfo(service, this.Setting.ActivatedLineEmbossing),
                RegionEmbossing = this.DecryptActivateInfo(service, this.Setting.ActivatedRegionEmbossing),
                Rhinestone = this.DecryptActivateInfo(service, this.Setting.ActivatedRhinestone),
                RollFeeder = this.DecryptActivateInfo(service, this.Setting.ActivatedRollFeeder),
                Stamp = this.DecryptActivateInfo(service, this.Setting.ActivatedStamp),
                Sticker = this.DecryptActivateInfo(service, this.Setting.ActivatedSticker),
                Perforating = this.DecryptActivateInfo(service, this.Setting.ActivatedPerforating),
                PrintToCut = this.DecryptActivateInfo(service, this.Setting.ActivatedPrintToCut),
                ScanNCutLink = this.DecryptActivateInfo(service, this.Setting.ActivatedScanNCutLink),
                VinylBlade = this.DecryptActivateInfo(service, this.Setting.ActivatedVinylBlade)
            };
        }

        /// <summary>
        /// Overwrites all twelve stored flags at once. Assigning ActivatedRhinestone raises
        /// ActivatedRhinestoneChanged as a side effect.
        /// </summary>
        public void SetAccessaryActivationInfo(IProtectedDataService service, AccessaryActivationInfo activationInfo, string user)
        {
            this.Setting.ActivatedEIT = this.EncryptActivateInfo(service, activationInfo.EIT, user);
            this.Setting.ActivatedFoiling = this.EncryptActivateInfo(service, activationInfo.Foiling, user);
            this.Setting.ActivatedLineEmbossing = this.EncryptActivateInfo(service, activationInfo.LineEmbossing, user);
            this.Setting.ActivatedRegionEmbossing = this.EncryptActivateInfo(service, activationInfo.RegionEmbossing, user);
            this.Setting.ActivatedRhinestone = this.EncryptActivateInfo(service, activationInfo.Rhinestone, user);
            this.Setting.ActivatedRollFeeder = this.EncryptActivateInfo(service, activationInfo.RollFeeder, user);
            this.Setting.ActivatedStamp = this.EncryptActivateInfo(service, activationInfo.Stamp, user);
            this.Setting.ActivatedSticker = this.EncryptActivateInfo(service, activationInfo.Sticker, user);
            this.Setting.ActivatedPerforating = this.EncryptActivateInfo(service, activationInfo.Perforating, user);
            this.Setting.ActivatedPrintToCut = this.EncryptActivateInfo(service, activationInfo.PrintToCut, user);
            this.Setting.ActivatedScanNCutLink = this.EncryptActivateInfo(service, activationInfo.ScanNCutLink, user);
            this.Setting.ActivatedVinylBlade = this.EncryptActivateInfo(service, activationInfo.VinylBlade, user);
        }

        [DataContract]
        public class ApplicationSetting
        {
            /// <summary>
            /// Raised on every assignment to ActivatedRhinestone, even when the new value equals
            /// the old one.
            /// </summary>
            public event Action ActivatedRhinestoneChanged;

            [System.Runtime.Serialization.DataMember]
            public Unit Unit { get; set; }
            public string CanvasUser { get; set; }
            public string AccessCode { get; set; }
            public string LastAuthDate { get; set; }
            public bool SaveAuthInfo { get; set; }
            public bool OpenPDFAfterExporting { get; set; }
            public string ExportFolder { get; set; }
            public bool AlwaysCheckUpdate { get; set; }
            public RecentUsedContainer<string> RecentFiles { get; set; }
            public List<string> ReadNewsIds { get; set; }
            public string Language { get; set; }

            private string activatedRhinestone;
            public string ActivatedRhinestone
            {
                get
                {
                    return this.activatedRhinestone;
                }
                set
                {
                    this.activatedRhinestone = value;
                    this.ActivatedRhinestoneChanged?.Invoke();
                }
            }
            public string ActivatedEIT { get; set; }
            public string ActivatedRollFeeder { get; set; }
            public string ActivatedSticker { get; set; }
            public string ActivatedStamp { get; set; }
            public string ActivatedLineEmbossing { get; set; }
            public string ActivatedRegionEmbossing { get; set; }
            public string ActivatedFoiling { get; set; }
            public string ActivatedPerforating { get; set; }
            public string ActivatedPrintToCut { get; set; }
            public string ActivatedScanNCutLink { get; set; }
            public string ActivatedVinylBlade { get; set; }

            public ApplicationSetting()
            {
                // The default unit follows the locale: a metric locale gives mm, and any other
                // gives inch.
                this.Unit = CDI.Resolve<IApplicationEnvironmentService>().IsLocaleMetric() ? Unit.mm : Unit.inch;
                // Strings start empty rather than null. An empty activation string makes
                // DecryptActivateInfo return false unless its decrypted text parses as a boolean.
                this.CanvasUser = "";
                this.AccessCode = "";
                this.LastAuthDate = "";
                this.SaveAuthInfo = true;
                this.AlwaysCheckUpdate = true;
                this.OpenPDFAfterExporting = false;
                this.ExportFolder = "";
                // Recent files are limited to recentFilesCount (5) entries.
                this.RecentFiles = new RecentUsedContainer<string>(ApplicationSettingManager.recentFilesCount);
                this.ReadNewsIds = new List<string>();
                this.Language = "";
                // Goes through the property setter, so the change event fires here, before any
                // handler can have subscribed.
                this.ActivatedRhinestone = "";
                this.ActivatedEIT = "";
                this.ActivatedRollFeeder = "";
                this.ActivatedSticker = "";
                this.ActivatedStamp = "";
                this.ActivatedLineEmbossing = "";
                this.ActivatedRegionEmbossing = "";
                this.ActivatedFoiling = "";
                this.ActivatedPerforating = "";
                this.ActivatedPrintToCut = "";
                this.ActivatedScanNCutLink = "";
                this.ActivatedVinylBlade = "";
            }
        }

        /// <summary>
        /// The decryption key suffix is the device UUID followed by the stored CanvasUser. The
        /// decrypted text is parsed with bool.TryParse, so "True" or "true" gives true, and any
        /// text that does not parse gives false.
        /// </summary>
        private bool DecryptActivateInfo(IProtectedDataService protectedDataService, string source)
        {
            if (!bool.TryParse(protectedDataService.GetDecryptedString(ProtectedDataType.KIND_ACCTIVATE_INFO, source, DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + this.Setting.CanvasUser), out bool value))
            {
                return false;
            }
            return value;
        }

        /// <summary>
        /// bool.ToString yields "True" or "False", which bool.TryParse in DecryptActivateInfo
        /// accepts. Unlike decryption, the key suffix here is built from the user argument rather
        /// than Setting.CanvasUser.
        /// </summary>
        private string EncryptActivateInfo(IProtectedDataService protectedDataService, bool source, string user)
        {
            return protectedDataService.GetEncryptedString(ProtectedDataType.KIND_ACCTIVATE_INFO, source.ToString(), DeviceUUIDSettingManager.Instance.Setting.DeviceUUID + user);
        }
    }
}
