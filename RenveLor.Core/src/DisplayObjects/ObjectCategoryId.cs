namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// 오브젝트 타입.
    /// </summary>
    public enum ObjectCategoryId
    {
        /// <summary>
        /// 모양
        /// </summary>
        Shape = 1,

        /// <summary>
        /// 보더
        /// </summary>
        Border,

        /// <summary>
        /// 로고
        /// </summary>
        Logo,

        /// <summary>
        /// 텍스트
        /// </summary>
        Text,

        /// <summary>
        /// 스팽글
        /// </summary>
        RhineStone,

        /// <summary>
        /// 스탬프
        /// </summary>
        Stamp,

        /// <summary>
        /// 라인 엠보싱
        /// </summary>
        LineEmbossing,

        /// <summary>
        /// 포인트 엠보싱
        /// </summary>
        RegionEmbossing,

        /// <summary>
        /// 호일링
        /// </summary>
        Foiling,

        /// <summary>
        /// 롤피더
        /// </summary>
        RollFeeder,
        
        /// <summary>
        /// Perforating
        /// </summary>
        Perforating,
        
        /// <summary>
        /// VinylBlade
        /// </summary>
        VinylBlade
    }
}
