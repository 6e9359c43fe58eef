/*
 * A singleton, created on first access, that holds a TransferSetting, a unique code stored as XML
 * in the application's setting folder. The constructor loads the file synchronously. It falls back
 * to a new setting with an empty code when the file is missing or reading it throws.
 * SaveSettingAsync writes the current setting back.
 */
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace RenveLor.Core.Models
{
    public class TransferSettingManager
    {
        #region 変数、定数

        private static readonly string settingFileName = "TransferSetting.xml";

        #endregion

        #region プロパティ

        private static TransferSettingManager instance;

        private string settingFilePath
        {
            get
            {
                return Path.Combine(settingFolderPath, settingFileName);
            }
        }

        [DataContract]
        public class TransferSetting
        {
            [DataMember]
            public string UniqueCode { get; set; }

            public TransferSetting()
            {
                UniqueCode = "";
            }
        }

        public TransferSetting Setting { get; private set; }

        /// <summary>
        /// The environment service is resolved again on every access, so the folder is whatever the
        /// service reports at that moment.
        /// </summary>
        private string settingFolderPath
        {
            get
            {
                var environment = CDI.Resolve<IApplicationEnvironmentService>();
                return environment.GetSettingFilePath();
            }
        }

        public static TransferSettingManager Instance
        {
            get
            {
                return instance ?? (instance = new TransferSettingManager());
            }
        }

        #endregion

        #region メソッド

        private TransferSettingManager()
        {
            if (File.Exists(settingFilePath))
            {
                try
                {
                    // Blocks on the async read with .Result. Any failure, including the
                    // AggregateException that wraps it, is caught below and replaced with a fresh
                    // setting.
                    Setting = XmlSerializeUtil.DeserializeAsync<TransferSetting>(settingFilePath).Result;
                }
                catch
                {
                    InitSetting();
                }
            }
            else
            {
                InitSetting();
            }
        }

        private void InitSetting()
        {
            Setting = new TransferSetting();
        }

        public async Task<bool> SaveSettingAsync()
        {
            try
            {
                // Makes sure the folder exists before writing. Any exception here or during
                // serialization is reported only as false.
                Directory.CreateDirectory(settingFolderPath);
                await XmlSerializeUtil.SerializeAsync(settingFilePath, Setting);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
