using GoogleAnalyticsTracker.Core;
using GoogleAnalyticsTracker.Core.Interface;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// トラッカー
    /// </summary>
    public class Tracker : TrackerBase
    {
        /// <summary>
        /// カスタムディメンションマップ
        /// </summary>
        private Dictionary<int, string> customDimensions { get; } = new Dictionary<int, string>();

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="trackingAccount">UAトラッキングID</param>
        /// <param name="trackerEnvironment">トラッカー環境適用クラス</param>
        public Tracker(
            string trackingAccount,
            ITrackerEnvironment trackerEnvironment) :
            base(trackingAccount, trackerEnvironment)
        {
        }
        #endregion

        #region パブリック プロパティ
        /// <summary>
        /// ユーザー識別ID(GA Client-Id, v=1)
        /// </summary>
        public string ClientID { get; set; } = default;

        /// <summary>
        /// 画面解像度('Actual Pixels' Display Specifications, vp=1)
        /// </summary>
        public string ScreenResolution { get; set; } = default;

        /// <summary>
        /// モバイルアプリケーションID(Package Name, Bundle Id, ns=1)
        /// </summary>
        public string AppID { get; set; } = default;

        /// <summary>
        /// アプリケーション名(CV, ancc=1)
        /// </summary>
        public string AppName { get; set; } = default;

        /// <summary>
        /// バージョン(5.xxx, anv=1)
        /// </summary>
        public string AppVersion { get; set; } = default;
        #endregion

        #region パブリック メソッド
        /// <summary>
        /// イベント送信
        /// </summary>
        /// <param name="category">カテゴリ名</param>
        /// <param name="action">アクション名</param>
        /// <param name="label">ラベル（リソースから取得した表示文字列、またはシリアル番号や値を渡す）</param>
        /// <param name="value">値（特に使用しない場合はデフォルト値1を設定。負数を設定しないこと）</param>
        /// <returns>別スレッドで実行中のタスク</returns>
        public Task<TrackingResult> TrackEventAsync(string category, string action, string label, int value = 1)
        {
            // Does nothing and returns null rather than a Task, so a caller that awaits the result
            // gets a NullReferenceException.
            return null;
        }

        /// <summary>
        /// ページビュー送信
        /// </summary>
        /// <param name="view">ページ名</param>
        /// <returns>別スレッドで実行中のタスク</returns>
        public Task<TrackingResult> TrackPageViewAsync(string view)
        {
            // Returns null, so awaiting the result throws.
            return null;
        }

        /// <summary>
        /// 例外送信
        /// </summary>
        /// <param name="description">エラー説明</param>
        /// <param name="isFatal">致命的エラーかどうかのフラグ</param>
        /// <returns>別スレッドで実行中のタスク</returns>
        public Task<TrackingResult> TrackExceptionAsync(string description, bool isFatal)
        {
            // Returns null, so awaiting the result throws.
            return null;
        }

        /// <summary>
        /// カスタムディメンションインデックス値設定
        /// </summary>
        /// <param name="index">カスタムディメンションインデックス</param>
        /// <param name="value">カスタムディメンション値</param>
        public void SetCustomDimension(int index, string value)
        {
            // Setting an index again replaces its value. The stored values are not used by any of
            // this tracker's send methods.
            customDimensions[index] = value;
        }
        #endregion
    }
}
