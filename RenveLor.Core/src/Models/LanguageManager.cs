/*
 * Keeps the application language setting. On start-up it picks a language when none is stored and
 * creates a device UUID when none exists, saving each. It then applies the stored culture to the
 * resource strings and the application environment. Languages are checked by their two-letter
 * prefix against a fixed list, with English as the fallback.
 */
using RenveLor.Core.Services;
using RenveLor.Resources.Strings;
using MvvmCross;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace RenveLor.Core.Models
{
    using Resources = RenveLor.Resources.Strings.Resources;
    public static class LanguageManager
    {
        /// <summary>
        /// Two-letter codes; a culture is supported when the first two characters of its name
        /// appear here.
        /// </summary>
        public static string[] LanguageList { get; } = new string[]
        {
            "en", "de", "fr", "nl", "it", "ja", "es", "pt", "ru"
        };

        private static string defaultLanguage = "en";

        public static async Task InitLanguageSettingAsync()
        {
            if (ApplicationSettingManager.Instance.Setting.Language == "")
            {
                // Example: a current culture of fr-CA has prefix fr, so fr-CA itself is stored;
                // ko-KR is not listed, so en is stored.
                if (LanguageList.Contains(CultureInfo.CurrentCulture.Name.Substring(0, 2)))
                {
                    // 未サポートの言語でなければ、その言語に設定する
                    ApplicationSettingManager.Instance.Setting.Language = CultureInfo.CurrentCulture.Name;
                }
                else
                {
                    // サポートしていない言語ならば英語
                    ApplicationSettingManager.Instance.Setting.Language = defaultLanguage;
                }
                await ApplicationSettingManager.Instance.SaveSettingAsync();
            }

            // The first start makes the device id that the server requests carry, and keeps it.
            if (DeviceUUIDSettingManager.Instance.Setting.DeviceUUID == "")
            {
                DeviceUUIDSettingManager.Instance.Setting.DeviceUUID = Guid.NewGuid().ToString();
                await DeviceUUIDSettingManager.Instance.SaveSettingAsync();
            }

            // The stored value may be a full culture name such as fr-CA or the bare default en;
            // both build a CultureInfo.
            var targetCulture = new System.Globalization.CultureInfo(ApplicationSettingManager.Instance.Setting.Language);
            Resources.Culture = targetCulture;
            CDI.Resolve<IApplicationEnvironmentService>().SetAppCultureInfo(targetCulture);
        }

        public static void SetLanguage(string language)
        {
            ApplicationSettingManager.Instance.Setting.Language = language;
            // The save runs in the background and is not awaited, so the method returns before the
            // setting is written; Resources.Culture is not changed here.
            Task.Run(async () => await ApplicationSettingManager.Instance.SaveSettingAsync().ConfigureAwait(false));
        }

        public static string GetCurrentLanguage()
        {
            // Needs a stored language of at least two characters; fr-CA gives fr.
            return ApplicationSettingManager.Instance.Setting.Language.Substring(0, 2);
        }
    }
}
