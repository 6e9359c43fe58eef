/*
 * Read-only snapshot of the machine and the user, rendered as "Name: value" lines for the log
 * header. SystemInfo pairs a PlatformInfo and a UserInfo, and each of those writes one line per
 * property, each ending in a newline.
 */
using System.Collections.Generic;
using System.Text;
using RenveLor.Core.Models;
using System.Linq;

namespace RenveLor.Core.Utils {
    public class SystemInfo {
        /// <summary>
        /// Set only by the constructor; LogOutput.CreateLogFile prints each part under its own
        /// section heading.
        /// </summary>
        public PlatformInfo PlatformInfo { get; private set; }
        public UserInfo UserInfo { get; private set; }

        public SystemInfo (PlatformInfo platformInfo, UserInfo userInfo) {
            PlatformInfo = platformInfo;
            UserInfo = userInfo;
        }

        public override string ToString () {
            // Both parts already end in a newline, so they are joined with no separator.
            return $"{PlatformInfo}{UserInfo}";
        }
    }

    public class PlatformInfo {
        public string PlatformName { get; private set; }  // platform
        public string MajorVersion { get; private set; }  // osversion
        public string MinorVersion { get; private set; }  // version
        public string CPUName { get; private set; }
        public string MemorySize { get; private set; }
        public List<string> MacAddressList { get; private set; }
        public bool Is64BitOperatingSystem { get; private set; }

        public PlatformInfo (string platformName, string majorVersion, string minorVersion, string cpuName, string memorySize, List<string> macAddressList, bool is64BitOperatingSystem) {
            PlatformName = platformName;
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            CPUName = cpuName;
            MemorySize = memorySize;
            MacAddressList = macAddressList;
            Is64BitOperatingSystem = is64BitOperatingSystem;
        }

        public override string ToString () {
            var rtn = new StringBuilder ();
            rtn.AppendLine ("PlatformName: " + PlatformName);
            rtn.AppendLine ("MajorVersion: " + MajorVersion);
            rtn.AppendLine ("MinorVersion: " + MinorVersion);
            rtn.AppendLine ("CPUName: " + CPUName);
            rtn.AppendLine ("MemorySize: " + MemorySize);
            // A null list prints as an empty value rather than throwing; entries are joined with
            // bare commas, e.g. "a,b".
            rtn.AppendLine ("MacAddressList: " + string.Join (",", MacAddressList ?? Enumerable.Empty<string> ()));
            rtn.AppendLine ("Is64BitOperatingSystem: " + Is64BitOperatingSystem.ToString ());
            return rtn.ToString ();
        }
    }

    public class UserInfo {
        public string UserName { get; private set; }
        public string Locale { get; private set; }
        public string Language { get; private set; }
        public string MachineName { get; private set; }
        /// <summary>
        /// Nullable: when no value is set, ToString gives an empty string, so the line reads
        /// "Admin: " with nothing after it.
        /// </summary>
        public bool? Admin { get; private set; }

        public UserInfo (string userName, string locale, string language, string machineName, bool? admin) {
            UserName = userName;
            Locale = locale;
            Language = language;
            MachineName = machineName;
            Admin = admin;
        }

        public override string ToString () {
            var rtn = new StringBuilder ();
            rtn.AppendLine ("UserName: " + UserName);
            rtn.AppendLine ("Locale: " + Locale);
            rtn.AppendLine ("Language: " + Language);
            rtn.AppendLine ("MachineName: " + MachineName);
            rtn.AppendLine ("Admin: " + Admin.ToString ());
            return rtn.ToString ();
        }
    }
}
