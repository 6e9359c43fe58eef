namespace RenveLor.Core.Services
{
    /// <summary>
    /// 이미지 경로를 찾는 서비스.
    /// </summary>
    public interface IImagePathService
    {
        /// <summary>
        /// Image path for a fixed resource type; None is the last value of the list.
        /// </summary>
        string GetImagePath(ImageResourceTypes type);


        ///<summary>
        ///를 받아 이미지 경로를 OS에 맞게 조합한 뒤 리턴
        /// </summary>
        string GetImagePath(string key);
    }
}
