namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// 메이저 모양의 타입.
    /// </summary>
    public enum MajorShapeTypes
    {
        /// <summary>
        /// 모양
        /// </summary>
        Shape = 0,

        /// <summary>
        /// 사진 테두리
        /// </summary>
        Border,

        /// <summary>
        /// 로고
        /// </summary>
        Logo,

        /// <summary>
        /// 스팽글
        /// </summary>
        Rhinestone,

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
