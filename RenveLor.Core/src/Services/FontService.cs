using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// フォント表示情報
    /// </summary>
    public class FontDisplayInfo
    {
        /// <summary>
        /// 表示名
        /// </summary>
        public string DisplayName { get; set; } = default;

        /// <summary>
        /// FontFamilyリソースのName
        /// </summary>
        public string FontFamilySourceName { get; set; } = default;

        /// <summary>
        /// FontFamily情報
        /// </summary>
        public object FontFamily { get; set; } = default;

        /// <summary>
        /// Fontタイポグラフィ情報リスト
        /// </summary>
        public List<FontTypefaceInfo> FontTypefaceInfoList { get; set; }

        /// <summary>
        /// セパレータか
        /// </summary>
        public bool IsSeparator { get; set; } = false;
    }

    /// <summary>
    /// フォントタイポグラフィ情報
    /// </summary>
    public class FontTypefaceInfo
    {
        /// <summary>
        /// フォントの太さ
        /// </summary>
        public object FontWeight { get; set; } = default;

        /// <summary>
        /// スタイル
        /// </summary>
        public object FontStyle { get; set; } = default;

        /// <summary>
        /// 表示名
        /// </summary>
        public string DisplayName { get; set; } = default;

        /// <summary>
        /// 太字か
        /// </summary>
        public bool isBoldSimulated { get; set; } = default;

        /// <summary>
        /// イタリックか
        /// </summary>
        public bool isItalicSimulated { get; set; } = default;

        /// <summary>
        /// フェイス名
        /// </summary>
        public string FaceName { get; set; } = default;
    }
}
