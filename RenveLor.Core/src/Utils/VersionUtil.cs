/*
 * Compares dotted version strings through System.Version and decides whether an update is needed.
 * CompareVersion uses getVersion to pad or cut both strings to the same depth. The two checks
 * compare the running app version from IApplicationEnvironmentService with a version given by the
 * server.
 */
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using System;

namespace RenveLor.Core.Utils
{
    /// <summary>
    /// CVなどのアプリのバージョン情報を処理するユーティリティクラス
    /// </summary>
    public class VersionUtil
    {
        /// <summary>
        /// アップデータの更新が必要か確認する
        /// </summary>
        /// <param name="serverVersion">サーバから取得したバージョン情報</param>
        /// <returns>アップデータがサーバから取得可能であればtrue</returns>
        public static bool IsNewerUpdaterAvailable(string serverVersion)
        {
            bool result = false;

            // True only when the app version is lower than the server version, compared down to
            // the Build level; equal or higher versions give false.
            if (VersionUtil.CompareVersion(CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionString(), serverVersion, VersionKind.Build) < 0)
            {//アップデータのバージョンの方が新しい=アップデートが必要
                result = true;
            }

            return result;
        }

        /// <summary>
        /// バージョン比較
        /// </summary>
        /// <param name="version1">比較する1つ目のバージョン</param>
        /// <param name="version2">比較する2つ目のバージョン</param>
        /// <returns>version1がversion2より以下の値になる</returns>
        public static int CompareVersion(string version1, string version2, VersionKind compareTarget)
        {
            char delimiter = '.';
            // Both strings are cut to the same set of components before comparing, so parts beyond
            // the target are ignored. A non-numeric part makes the Version constructor throw
            // FormatException, which is not caught here.
            Version v1 = getVersion(version1.Split(delimiter), compareTarget);
            Version v2 = getVersion(version2.Split(delimiter), compareTarget);
            // CompareTo gives a negative number when version1 is lower, zero when they are equal
            // and a positive number when version1 is higher.
            return v1.CompareTo(v2);
        }

        /// <summary>
        /// バージョン文字列リストから、"Major.Minor.Build.Revision"形式のバージョン文字列を生成する。<br/>
        /// 足りない桁は0で埋める
        ///   （例：Major.Minorで指定された場合、"Major.Minor.0.0"形式のバージョン文字列を生成）
        /// </summary>
        /// <param name="target">比較対象の項目</param>
        /// <returns></returns>
        private static Version getVersion(string[] versionNumbers, VersionKind target)
        {
            string tmp = versionNumbers[0];

            if (target == VersionKind.Major)
            {//Majorしか無い場合
                // System.Version needs at least two components, so a lone major number such as "3"
                // becomes "3.0".
                tmp = string.Format("{0}.0", tmp);
            }
            else
            {
                //一つ目の番号から調べていく
                for (int i = 1; i <= (int)target; i++)
                {
                    string add = versionNumbers.Length <= i ? "0" : versionNumbers[i];
                    tmp = string.Format("{0}.{1}", tmp, add);
                }
            }

            return new Version(tmp);
        }

        /// <summary>
        /// アップデートが必要か確認する
        /// </summary>
        /// <param name="minVersion">サーバから取得したバージョン情報</param>
        /// <returns>アップデートが必要</returns>
        public static bool IsMandatoryUpdateAvailable(string minVersion)
        {
            bool result = false;
            string current = CDI.Resolve<IApplicationEnvironmentService>().GetAppVersionString();
            // Compares level by level and decides at the first level that differs. Current 2.9
            // against minimum 3.1 is settled at Major, and current 3.1.0 against 3.1.2 is settled
            // at Build. The result is true only when the current version is lower at that level,
            // and false when all three levels are equal.
            int compareResult = VersionUtil.CompareVersion(current, minVersion, VersionKind.Major);
            if (compareResult == 0)
            {//ver3.0.1.2 != minVer3.1.1.0
                compareResult = VersionUtil.CompareVersion(current, minVersion, VersionKind.Minor);
                if (compareResult == 0)
                {//ver3.1.1.2 != minVer3.1.1.0
                    compareResult = VersionUtil.CompareVersion(current, minVersion, VersionKind.Build);
                    if (compareResult != 0)
                    {//ver3.1.0.2 != minVer3.1.0.0
                        result = compareResult < 0;
                    }
                }
                else
                {//ver3.1.0.2 != minVer3.1.1.0
                    result = compareResult < 0;
                }
            }
            else
            {//ver2.0.0.0 != minVer3.1.0.0 
                result = compareResult < 0;
            }
            return result;
        }
    }
}
