/*
 * Holds a lazily created shared registry of view-update actions keyed by any object, plus a
 * forbidden flag. While forbidden, UpdateViewIfNeeded skips its action, and AllowUpdate clears the
 * flag and runs every registered action once. ViewUpdateTimingRangeManager forbids updates for the
 * length of a using block.
 */
using System;
using System.Collections.Generic;


namespace TORMENEX.Core.Utils
{
    public class ViewUpdateTimingManager
    {
        private static ViewUpdateTimingManager instance;
        public static ViewUpdateTimingManager Instance
        {
            get
            {
                ViewUpdateTimingManager localInstance = instance ?? new ViewUpdateTimingManager();
                instance = localInstance;
                return localInstance;
            }
        }

        public Dictionary<object, Action> UpdateViewProcessDic = new Dictionary<object, Action>();

        private ViewUpdateTimingManager()
        {

        }

        public void ForbidUpdate()
        {
            IsForbidden = true;
        }

        public void AllowUpdate()
        {
            IsForbidden = false;

            // Runs every action, including ones no caller asked for while updates were forbidden.
            foreach (var updateViewProcess in UpdateViewProcessDic)
            {
                // すべてViewをUpdate
                updateViewProcess.Value?.Invoke();
            }
        }

        public bool IsForbidden { get; private set; }

        /// <summary>
        /// 許可されていたらView更新処理を実行するメソッド
        /// </summary>
        /// <param name="key">View更新処理の辞書に登録したキー</param>
        public void UpdateViewIfNeeded(object key)
        {
            if (IsForbidden) return;

            // The indexer throws KeyNotFoundException for a key that was never registered; a
            // registered null action is skipped.
            UpdateViewProcessDic[key]?.Invoke();
        }


        public class ViewUpdateTimingRangeManager : IDisposable
        {
            /// <summary>
            /// The flag is not counted, so with nested ranges the inner Dispose already re-allows
            /// updates and runs every action.
            /// </summary>
            public ViewUpdateTimingRangeManager()
            {
                ViewUpdateTimingManager.Instance.ForbidUpdate();
            }

            public void Dispose()
            {
                ViewUpdateTimingManager.Instance.AllowUpdate();
            }
        }

    }
}
