/*
 * Answers environment questions for the rest of the app: where settings live, which version and
 * platform are running, which culture and units apply, and a snapshot of machine and user details.
 * It also starts outside processes, running an installer silently or handing a URL to the shell,
 * and reports a failed URL launch through the message dialog service. The class holds no instance
 * state, so each call reads the environment afresh. The version methods read the file version of
 * the executing assembly, and GetSystemInfo builds its result from local functions that query WMI,
 * network adapters and the current Windows identity.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Principal;
using RenveLor.Core.Services;
using RenveLor.Core.Utils;
using RenveLor.Resources;
using CDI = RenveLor.Core.Models.CDI;
using Environment = System.Environment;

namespace RenveLor.Wpf.Services
{
    public class ApplicationEnvironmentService : IApplicationEnvironmentService
    {
        /// <summary>
        /// Settings sit in a per-user, non-roaming folder under the local application data root,
        /// inside two fixed subfolders.
        /// </summary>
        public String GetSettingFilePath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Contoso", "CanvasWorkspace");

        public string[] GetCommandLineArgs() => Environment.GetCommandLineArgs();

        public bool IsBetaVersion() => false;

        /// <summary>
        /// getVersionString uses these numeric values as the count of parts kept after the major
        /// part, so the order matters. Revision takes 3 implicitly.
        /// </summary>
        public enum VersionKind
        {
            Major = 0,
            Minor = 1,
            Build = 2,
            Revision,
        }

        /// <summary>
        /// Used both to split the file version and to rejoin the kept parts, so input and output
        /// share one separator.
        /// </summary>
        private const char delimiter = '.';

        public String GetAppVersionString() => this.getAppVersionString(VersionKind.Build);

        /// <summary>
        /// Builds the version from the file version, trimmed or padded to the requested part.
        /// </summary>
        private String getAppVersionString(VersionKind versionKind)
        {
            var fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            var versionNumber = fileVersion.Split(ApplicationEnvironmentService.delimiter);

            return this.getVersionString(versionNumber, versionKind).ToString();
        }

        public String GetCliendId() => "YOUR_CLIENT_ID";

        public String GetCliendSecret() => "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Packs major and minor as major*100+minor, so 3.12 gives 312. A minor of 100 or more
        /// would overlap the next major.
        /// </summary>
        public uint GetAppVersionForFCM()
        {
            var majorVer = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart;
            var minorVer = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMinorPart;
            return (uint)(majorVer * 100) + (uint)(minorVer);
        }

        /// <summary>
        /// Starts from the major part and appends one part per step up to the target index. Tracing
        /// ["3","12"] with Build gives "3", then "3.12", then "3.12.0" because the missing build
        /// part is padded with "0". With Major the loop is skipped and ".0" is added, giving "3.0",
        /// so even the shortest form has two parts.
        /// </summary>
        private String getVersionString(string[] versionNumbers, VersionKind target)
        {
            var str = versionNumbers[0];
            if (target == VersionKind.Major)
            {
                str = str + delimiter + "0";
            }
            else
            {
                for (int i = 1; i <= (int)target; i++)
                {
                    var v = versionNumbers.Length <= i ? "0" : versionNumbers[i];
                    str = str + delimiter + v;
                }
            }
            return str;
        }

        /// <summary>
        /// Returns only the local application data root, without the two subfolders that
        /// GetSettingFilePath adds.
        /// </summary>
        public String GetApplicationSettingPath() => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public String GetIdentifierForUpdateCheckURL() => "win";

        /// <summary>
        /// Does nothing when the file is absent. Errors from the delete itself, such as a file held
        /// open elsewhere, are not caught and reach the caller.
        /// </summary>
        public void RemoveFileIfExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// The path is started as a program with "/SILENT" as its whole argument string, so it must
        /// point at the installer executable itself.
        /// </summary>
        public void LaunchInstaller(string path)
        {
            // The using block only releases the process handle. The installer keeps running and is
            // not waited for.
            using (Process.Start(path, "/SILENT")) { }
        }

        public void ShowURL(string url)
        {
            // Shell execute lets the URL open in the default handler rather than being run as a
            // program.
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.UseShellExecute = true;
                info.FileName = url;
                using (Process.Start(info)) { }
            }
            catch
            {
                // Any failure shows the same fixed error code, whatever its cause, and the
                // exception itself is dropped.
                CDI.Resolve<IMessageDialogService>().ShowError(RenveLor.Core.Models.ErrorCode.E99901, GoogleAnalyticsConsts.GACategory_PC_Main);
            }
        }

        public string GetPlatform()
        {
            var osVersion = Environment.OSVersion.Version;
            int majorVersion = osVersion.Major;
            int minorVersion = osVersion.Minor;
            // The suffix is added only on a 64-bit system, so a 32-bit system gives plain text
            // such as "Windows 10.0".
            string architecture = Environment.Is64BitOperatingSystem ? ";x64" : "";
            // Windows 11 still reports major version 10, so build 22000 or later is shown as 11.
            // For example, 10.0.22631 on 64-bit gives "Windows 11.0;x64".
            if (majorVersion == 10 && osVersion.Build >= 22000)
            {
                majorVersion = 11;
            }
            return $"Windows {majorVersion}.{minorVersion}{architecture}";
        }

        /// <summary>
        /// Reports the bitness of the operating system, not of this process, so a 32-bit process on
        /// 64-bit Windows still gets "x64".
        /// </summary>
        public string GetArchitecture() => (Environment.Is64BitOperatingSystem ? "x64" : "x86");

        /// <summary>
        /// Only the UI culture of the calling thread changes, which selects localized resources.
        /// Number and date formatting follow CurrentCulture, which is left as it is.
        /// </summary>
        public void SetAppCultureInfo(System.Globalization.CultureInfo cultureInfo)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }

        public string GetLicenseString() => ContentsLoader.GetLicenseString();

        public bool IsLocaleMetric()
        {
            return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
        }

        public SystemInfo GetSystemInfo()
        {
            PlatformInfo GetPlatformInfo()
            {
                // The OS major and minor numbers come from Environment, while caption, processor
                // name and total visible memory come from WMI as strings. None of these calls is
                // guarded, so a WMI failure escapes GetSystemInfo.
                return new PlatformInfo(WMI("Win32_OperatingSystem", "Caption"), Environment.OSVersion.Version.Major.ToString(), Environment.OSVersion.Version.Minor.ToString(), WMI("Win32_Processor", "Name"), WMI("Win32_OperatingSystem", "TotalVisibleMemorySize"), GetMacAddress(), Environment.Is64BitOperatingSystem);
            }

            // Each field is read in its own try, so one failure leaves only that field null.
            UserInfo GetUserInfo()
            {
                String? currentUiCulture = null;
                try
                {
                    currentUiCulture = System.Globalization.CultureInfo.CurrentUICulture.ToString();
                }
                catch { }

                String? currentCulture = null;
                try
                {
                    currentCulture = System.Globalization.CultureInfo.CurrentCulture.ToString();
                }
                catch { }

                bool? adminCheck = null;
                try
                {
                    adminCheck = IsAdministrator();
                }
                catch { }

                String? userName = null;
                try
                {
                    userName = Environment.UserName;
                }
                catch { }

                String? machineName = null;
                try
                {
                    machineName = Environment.MachineName;
                }
                catch { }

                return new UserInfo(userName, currentUiCulture, currentCulture, machineName, adminCheck);
            }

            // First() throws when the class has no instances. A missing property gives null.
            string? WMI(string managementPath, string propertyName)
            {
                using (var Managementclass = new ManagementClass(managementPath))
                {
                    using (var instance = Managementclass.GetInstances())
                    {
                        // Only the first instance is read, so on a machine with several processors
                        // only one name is reported.
                        var firstManagementObject = instance.OfType<ManagementObject>().First();
                        var firstProperty = firstManagementObject.Properties.OfType<PropertyData>()
                                                   .Where((PropertyData prop) => prop.Name == propertyName)
                                                   .FirstOrDefault();
                        return firstProperty?.Value.ToString();
                    }
                }
            }

            // Only adapters that are up are listed, excluding loopback and tunnel ones. The list
            // may be empty.
            List<string> GetMacAddress()
            {
                // Each address is the hex text from PhysicalAddress.ToString, with no separators.
                // An adapter without a hardware address gives an empty string.
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where((NetworkInterface adapter) =>
                    {
                        return adapter.OperationalStatus == OperationalStatus.Up &&
                               adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                               adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel;
                    })
                    .Select((NetworkInterface adapter) => adapter.GetPhysicalAddress().ToString())
                    .ToList();
            }

            bool IsAdministrator()
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                // The check reads the current process token, so under UAC an administrator who has
                // not elevated the process gets false.
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            // The platform part is built first, so if it throws, the user part is never gathered.
            return new SystemInfo(GetPlatformInfo(), GetUserInfo());
        }
    }
}
