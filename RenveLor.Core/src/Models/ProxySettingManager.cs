/*
 * A singleton that loads proxy settings from ProxySetting.xml in the application's setting folder
 * on first access. If the file is missing or can't be read, it falls back to defaults: auto mode,
 * empty address and credentials, and port 0. SetSetting changes only the copy in memory.
 * SaveSettingAsync writes the file by blocking on the serializer task and returns false on any
 * error.
 */
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace RenveLor.Core.Models
{
    public class ProxySettingManager
    {
        private static ProxySettingManager instance;
        private static readonly string settingFileName = "ProxySetting.xml";

        public static ProxySettingManager Instance
        {
            get { return instance ?? (instance = new ProxySettingManager()); }
        }

        public ProxySettingManager.ProxySetting Setting { get; private set; }

        private string settingFilePath
        {
            // The folder is resolved through IApplicationEnvironmentService on each access.
            get { return Path.Combine(settingFolderPath, settingFileName); }
        }

        private string settingFolderPath
        {
            get { return CDI.Resolve<IApplicationEnvironmentService>().GetSettingFilePath(); }
        }
            
        private ProxySettingManager()
        {
            if (File.Exists(settingFilePath))
            {
                try
                {
                    // Blocks on the deserializer. Any exception, including a wrapped one from
                    // .Result, falls back to the defaults.
                    Setting = XmlSerializeUtil.DeserializeAsync<ProxySetting>(settingFilePath).Result;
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
            Setting = new ProxySetting();
        }

        public void SetSetting(ProxyMode type, string addr, int port, string user, string pass)
        {
            Setting.ProxyType = type;
            Uri uri;
            Setting.ProxyAddress = Uri.TryCreate(addr, UriKind.Absolute, out uri) ? uri.Host : addr;   //サーバー名から「http://」とかを取り除く。
            Setting.ProxyPort = port;
            Setting.ProxyUser = user;
            Setting.ProxyPassword = pass;
        }

        public bool SaveSettingAsync()
        {
            try
            {
                XmlSerializeUtil.SerializeAsync<ProxySetting>(settingFilePath, Setting).Wait();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The constructor sets the defaults that are used when no file can be loaded.
        /// </summary>
        [DataContract]
        public class ProxySetting
        {
            [DataMember]
            public ProxyMode ProxyType { get; set; }
            public string ProxyAddress { get; set; }
            public int ProxyPort { get; set; }
            public string ProxyUser { get; set; }
            public string ProxyPassword { get; set; }

            public ProxySetting()
            {
                ProxyType = ProxyMode.PM_AUTO;
                ProxyAddress = "";
                ProxyPort = 0;
                ProxyUser = "";
                ProxyPassword = "";
            }
        }
    }
}
