using GoogleAnalyticsTracker.Core;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Google Analytics의 서비스.
    /// </summary>
    public interface IGoogleAnalyticsService
    {
        /// <summary>
        /// 어떤 View를 추적한다.
        /// </summary>
        /// <param name="view">View.</param>
        void TrackView(string view);

        /// <summary>
        /// 어떤 Event를 추적한다.
        /// </summary>
        /// <param name="action">시스템이 어떠한 행동을 취했나를 나타낸다.</param>
        /// <param name="category">카테고리.</param>
        /// <param name="label">라벨.</param>
        void TrackEvent(string category, string action, string label = "", int value = 1);

        /// <summary>
        /// 오류를 보고한다.
        /// </summary>
        /// <param name="description">설명.</param>
        /// <param name="isFatal">오류의 치명성.</param>
        void TrackException(string description, bool isFatal = false);

        /// <summary>
        /// 사용자 지정 측정 기준을 보고한다.
        /// </summary>
        /// <param name="index">측정 기준.</param>
        /// <param name="value">값.</param>
        void SetCustomDimension(int index, string value);
    }
}
