namespace RenveLor.Core.Models.Sticker
{
    /// <summary>
    /// Sticker 카테고리 아이디.
    /// </summary>
    public enum StickerCategory
    {
        /// <summary>
        /// 프레임 아이디
        /// </summary>
        Frame,

        /// <summary>
        /// 원포인트 아이디
        /// </summary>
        OnePoint,

        /// <summary>
        /// 보더 아이디
        /// </summary>
        Border,

        /// <summary>
        /// 기타 아이디
        /// </summary>
        Other
    }
}
