namespace RenveLor.Core.DisplayObjects
{
    /// <summary>
    /// 오브젝트 타입.
    /// </summary>
    public enum ObjectTypes
    {
        /// <summary>
        /// 모양
        /// </summary>
        Shape = 0,

        /// <summary>
        /// 텍스트
        /// </summary>
        Text,

        /// <summary>
        /// 파일 불러오기
        /// </summary>
        FileImport,

        /// <summary>
        /// 이미지 트레이스
        /// </summary>
        ImageTrace,

        /// <summary>
        /// 패스
        /// </summary>
        Path,

        /// <summary>
        /// 펜
        /// </summary>
        Freehand,

        /// <summary>
        /// 스팽글
        /// </summary>
        Rhinestone,

        /// <summary>
        /// No mode; left out of the mode list.
        /// </summary>
        None
    }
}
