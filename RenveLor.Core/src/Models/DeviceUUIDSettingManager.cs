/*
 * Keeps a single device UUID setting, stored as XML in the folder that
 * IApplicationEnvironmentService reports through CDI. The singleton reads the file once, in its
 * constructor. If the file is missing or cannot be read or deserialized, it starts from a new
 * default setting. Callers edit Setting in memory and call SaveSettingAsync to write it back; the
 * folder is created first, and any error is returned as false instead of thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using RenveLor.Core.Utils;
using RenveLor.Core.Services;
using System.Runtime.Serialization;

namespace RenveLor.Core.Models
{
    /// <summary>
    /// デバイスUUID用の設定ファイル管理
    /// </summary>
    public class DeviceUUIDSettingManager
    {
        private static DeviceUUIDSettingManager instance;

        private static readonly string settingFileName = "DeviceUUIDSetting.xml";

        private string settingFilePath
        {
            get
            {
                // Recomputed on every access, so each read of the path resolves the environment
                // service again.
                return Path.Combine(settingFolderPath, settingFileName);
            }
        }

        private string settingFolderPath
        {
            get
            {
                // If the service cannot be resolved, the exception propagates to the caller,
                // including out of the constructor.
                return CDI.Resolve<IApplicationEnvironmentService>().GetSettingFilePath();
            }
        }

        /// <summary>
        /// 設定値
        /// </summary>
        public DeviceUUIDSetting Setting { get; private set; }

        /// <summary>
        /// インスタンス
        /// </summary>
        public static DeviceUUIDSettingManager Instance
        {
            get { return instance ?? (instance = new DeviceUUIDSettingManager()); }
        }

        private DeviceUUIDSettingManager()
        {
            // The path lookup happens outside the try, so a failure to resolve the service escapes
            // the constructor instead of falling back to defaults.
            if (File.Exists(settingFilePath))
            {
                try
                {
                    // Blocks on the async read through Result; a read or parse error, which
                    // arrives wrapped in an AggregateException, is caught below.
                    Setting = XmlSerializeUtil.DeserializeAsync<DeviceUUIDSetting>(settingFilePath).Result;
                }
                catch
                {
                    // An unreadable file is not deleted or rewritten here; it is replaced only
                    // when SaveSettingAsync next succeeds.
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
            this.Setting = new DeviceUUIDSetting();
        }

        /// <summary>
        /// 設定のセーブ
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SaveSettingAsync()
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists, so the first save
                // also works when the folder is missing.
                Directory.CreateDirectory(this.settingFolderPath);
                await XmlSerializeUtil.SerializeAsync(this.settingFilePath, this.Setting);
                return true;
            }
            catch
            {
                // Any error becomes false, including a path lookup failure or a serialization
                // failure.
                return false;
            }
        }

        /// <summary>
        /// デバイスUUID設定のデータモデル
        /// </summary>
        [DataContract]
        public class DeviceUUIDSetting
        {
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public DeviceUUIDSetting()
            {
                this.DeviceUUID = "";
            }

            /// <summary>
            /// DeviceUUID
            /// </summary>
            [DataMember]
            public string DeviceUUID { get; set; }
        }
    }
}
