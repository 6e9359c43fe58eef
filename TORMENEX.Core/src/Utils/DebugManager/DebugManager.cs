/*
 * Provides a lazily created shared debug helper holding words that block output, a nested
 * PerformanceChecker singleton keeping one accumulating Stopwatch and a call count per key, and a
 * formatter for title and value pairs. StartPerformanceCheck and StopPerformanceCheck forward to
 * the checker, and PerformanceCheckRangeManager times a using block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TORMENEX.Core.Utils.DebugManager
{
    public class DebugManager
    {
        private static DebugManager instance;
        public static DebugManager Instance
        {
            get
            {
                DebugManager localInstance = instance ?? new DebugManager();
                instance = localInstance;
                return localInstance;
            }
        }

        /// <summary>
        /// Output counts as blocked when its text contains any of these words as a plain substring.
        /// </summary>
        private List<string> prohibitStringList = new List<string>();

        public string SeperatorForWrite { get; set; } = "_";

        public DebugManager()
        {
        }

        public void ProhibitWriteLine(string prohibitWord)
        {
            prohibitStringList.Add(prohibitWord);
        }

        private bool ShouldWriteLine(params object[] contents)
        {
            // Contents are joined without separators: after ProhibitWriteLine("Tick"), contents
            // ("Tick", 5) join to "Tick5" and are blocked.
            var writeContents = string.Concat(contents);
            foreach (var prohibitStr in prohibitStringList)
            {
                if (writeContents.Contains(prohibitStr)) return false;
            }
            return true;

        }


        public class PerformanceChecker
        {
            private static PerformanceChecker instance;

            public bool ShouldOutputStartTime { get; set; }
            public bool ShouldOutputStopTime { get; set; }

            /// <summary>
            /// Entries are never removed or reset, so elapsed time keeps adding up across Start and
            /// Stop pairs for the same key.
            /// </summary>
            private Dictionary<string, Stopwatch> wsDic = new Dictionary<string, Stopwatch>();
            private Dictionary<string, int> calledCounterDic = new Dictionary<string, int>();

            private PerformanceChecker()
            {
                ShouldOutputStartTime = true;
                ShouldOutputStopTime = true;
            }

            public static PerformanceChecker Instance
            {
                get
                {
                    var tmp = instance ?? new PerformanceChecker();
                    instance = tmp;
                    return tmp;
                }
            }
            
            public void Start(string key)
            {
                if (wsDic.ContainsKey(key))
                {
                    // ２回目以降の呼び出し
                    calledCounterDic[key]++;
                    wsDic[key].Start();
                    return;
                }


                // First call for a key: create the stopwatch with count 0, then recurse into the
                // branch above, which raises the count to 1 and starts timing, so after n Starts
                // the count is n.
                wsDic.Add(key, new Stopwatch());
                calledCounterDic.Add(key, 0);
                Start(key);
            }

            public void Stop(string key)
            {
                // Stopping an unknown key does nothing, and Stopwatch.Stop on a stopped watch has
                // no effect.
                if (wsDic.ContainsKey(key))
                {
                    wsDic[key].Stop();
                }
            }

            /// <summary>
            /// Starts timing key when constructed and stops it on Dispose, so a using block adds
            /// its run time to that key.
            /// </summary>
            public class PerformanceCheckRangeManager : IDisposable
            {
                private string key;
                public PerformanceCheckRangeManager(string key)
                {
                    this.key = key;
                    DebugManager.PerformanceChecker.Instance.Start(this.key);
                }

                public void Dispose()
                {
                    DebugManager.PerformanceChecker.Instance.Stop(key);
                }
            }
        }

        public void StartPerformanceCheck(string key)
        {
            DebugManager.PerformanceChecker.Instance.Start(key);
        }

        public void StopPerformanceCheck(string key)
        {
            DebugManager.PerformanceChecker.Instance.Stop(key);
        }

        public void WriteLine(params object[] contents)
        {

        }

        public void WriteLineWithSeparator(params object[] contents)
        {

        }

        public void WriteLineWithTitle(params object[] contents)
        {

        }

        public string GetTitleAndDataString(params object[] contents)
        {
            var result = string.Empty;


            // Reads contents as title and value pairs; a trailing odd element is skipped because
            // the loop stops at Length - 1. With the default separator, ("x", 1, "y", 2) gives
            // "[x: 1]_[y: 2]".
            for (int i = 0; i < contents.Length - 1; i += 2)
            {
                var title = contents[i];
                var content = contents[i + 1];
                result += $"[{title}: {content}]{SeperatorForWrite}";
            }
            // 末尾の不要な SeperatorForWriteを削除
            result = result.Remove(result.Length - 1);
            return result;
        }

    }


}
