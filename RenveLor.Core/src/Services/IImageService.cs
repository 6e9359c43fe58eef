using ScanCanvas.Structures;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// 이미지 관련 서비스.
    /// </summary>
    public interface IImageService
    {
        /// <summary>
        /// 이미지 데이터에 포함된 Size, DPI를 리턴한다.
        /// </summary>
        (DoubleSize size, Dpi dpi) GetImageSizeAndDpi(byte[] imagedata);

        /// <summary>
        /// 모니터의 Dpi
        /// </summary>
        Dpi GetScreenDpi();

        /// <summary>
        /// 지원하는 Image format인지 체크
        /// </summary>
        /// <param name="path">경로</param>
        /// <returns>false면 지원하지 않는 format</returns>
        bool ImageFormatChk(string path);

        /// <summary>
        /// 이미지 View의 알파값을 적용한 이미지 Byte[] 를 생성
        /// </summary>
        /// <param name="SrcByteImage">원본 이미지</param>
        /// <param name="AlphaRate">알파</param>
        /// <returns>생성된 이미지</returns>
        byte[] MakeTransmissionImage(byte[] SrcByteImage, double AlphaRate);

        /// <summary>
        /// byte[]를 읽어 이미지 파일을 생성
        /// </summary>
        /// <param name="path">읽을 이미지의 경로명</param>
        /// <returns>이미지 데이터</returns>
        byte[] ReadImageByteData(string path);

        /// <summary>
        /// Image Trace를 위해 사이즈 정규화. width, height는 최종 byte를 받아 생성한 BitmapImage에서 결정.
        /// 원본 이미지의 width, height는 Image Trace 대상의 설정에서 사용한다.
        /// </summary>
        byte[] GetImageByteDataForImageTrace(byte[] data);

        /// <summary>
        /// Image Trace를 하기 전 확대/축소를 적용한 값을 리턴한다.
        /// </summary>
        double GetScaleForImageTrace(byte[] data);

        /// <summary>
        /// native에서 t2p 자료변형에실패했을때 system.Drawing.Image 함수를 통해 width,height을 읽어들임.
        /// 정상작동 시 false를 리턴
        /// </summary>
        bool GetImageInfo(byte[] ImageByteData,
            ref int Width, ref int Height, ref float Xdpi, ref float Ydpi, ref ImageType ImgType);
    }
}
