using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// 파일에 관련된 서비스.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// 파일을 읽어서 문자열로 반환한다.
        /// </summary>
        /// <param name="path">문자열 경로.</param>
        /// <returns>읽은 문자열.</returns>
        string ReadAllText(string path);

        /// <summary>
        /// 파일을 읽어서 byte배열로 반환한다.
        /// </summary>
        /// <param name="path">문자열 경로.</param>
        /// <returns>읽은 byte 배열.</returns>
        byte[] ReadAllByte(string path);

        /// <summary>
        /// 파일에 글을 쓴다.
        /// </summary>
        /// <param name="path">문자열 경로.</param>
        /// <param name="content">내용.</param>
        void WriteAllText(string path, string content);

        /// <summary>
        /// 파일을 작성한다.
        /// </summary>
        ReturnValue WriteAllByte(string path, byte[] data);

        /// <summary>
        /// 파일이 존재하는 지 확인
        /// </summary>
        /// <param name="path">문자열 경로.</param>
        /// <returns>존재여부.</returns>
        bool ExistFile(string path);

        /// <summary>
        /// 파일이 Svg 파일인지 확인
        /// </summary>
        bool IsSvgFile(string path);

        /// <summary>
        /// path에 해당하는 파일이 Dxf 파일인지 확인.
        /// </summary>
        /// <param name="path">확인 할 파일의 경로</param>
        bool IsDxfFile(string path);

        /// <summary>
        /// 파일이 Fcm 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경.</param>
        /// <returns>결과값.</returns>
        bool IsFcmFile(string path);

        /// <summary>
        /// 파일이 Fcmx 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경로.</param>
        /// <returns>결과값.</returns>
        bool IsFcmxFile(string path);

        /// <summary>
        /// 파일이 Gif 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경.</param>
        /// <returns>결과값.</returns>
        bool IsGifFile(string path);

        /// <summary>
        /// 파일이 Png 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경.</param>
        /// <returns>결과값.</returns>
        bool IsPngFile(string path);

        /// <summary>
        /// 파일이 Jpeg 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경.</param>
        /// <returns>결과값.</returns>
        bool IsJpgFile(string path);

        /// <summary>
        /// 파일이 Bmp 파일인지 확인
        /// </summary>
        /// <param name="path">문자열 경.</param>
        /// <returns>결과값.</returns>
        bool IsBmpFile(string path);

        /// <summary>
        /// True when the path is one of the image types checked above.
        /// </summary>
        bool IsImageFile(string path);

        /// <summary>
        /// True when the application can open the file at the path.
        /// </summary>
        bool IsSupportedFile(string path);

        /// <summary>
        /// 확장자를 붙인다.
        /// </summary>
        /// <param name="path">경로.</param>
        /// <param name="ext">확장자.</param>
        /// <returns>결과.</returns>
        string AppendExtension(string path, string ext);

        /// <summary>
        /// 파일을 복제한다.
        /// </summary>
        /// <param name="srcPath">원본 경로.</param>
        /// <param name="dstPath">이동될 경로.</param>
        ReturnValue CopyFile(string srcPath, string dstPath);

        /// <summary>
        /// 경로를 만든다.
        /// </summary>
        /// <param name="path">경로</param>
        /// <returns>실행된 경로가 없거나 실패했으면 false.</returns>
        bool CreateDirectory(string path);

        /// <summary>
        /// 해당 경로의 파일을 삭제한다.
        /// </summary>
        /// <param name="path">파일의 경로.</param>
        bool DeleteFile(string path);

        /// <summary>
        /// 파일의 크키를 가져온다.
        /// </summary>
        /// <param name="path">파일의 경로.</param>
        /// <returns>파일 크기.</returns>
        long GetFileSize(string path);

        /// <summary>
        /// PDF파일로 저장한다
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool ShowPDF(string path);
    }
}
