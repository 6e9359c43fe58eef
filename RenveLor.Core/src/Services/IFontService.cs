using ScanCanvas.Text;
using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// Font lists, defaults, compatibility maps and text measurement for the canvas.
    /// </summary>
    public interface IFontService
    {
        /// <summary>
        /// 구분선을 위한 Display Object를 리턴한다.
        /// </summary>
        FontDisplayInfo GetSeparatorFontDisplayInfo(string text);

        /// <summary> 
        /// 현재 한글 폰트 목록을 반환.
        /// </summary> 
        /// <returns>폰트 종류</returns> 
        List<FontDisplayInfo> GetFontDisplayInfoList();

        /// <summary>
        /// 설정된 값이 없을 때 사용할 Default 폰트를 리턴한다.
        /// </summary>
        FontDisplayInfo GetDefaultFont(List<FontDisplayInfo> fontList);

        /// <summary>
        /// 설정된 값이 없을 때 사용할 Default Typeface를 리턴한다.
        /// </summary>
        FontTypefaceInfo GetDefaultFontTypeface(List<FontTypefaceInfo> typefaceList);

        /// <summary>
        /// 폰트 간의 호환성을 처리해주는 Dictionary를 리턴한다.
        /// OS에 설치된 폰트로 문서 사용 시 폰트의 호환성 처리를 위해 사용한다.
        /// Dictionary<실제 폰트, 호환 폰트>
        /// </summary>
        Dictionary<string, string> GetOsFontCompatibilityValues();

        /// <summary>
        /// 폰트 간의 호환성을 처리해주는 Dictionary를 리턴한다.
        /// SVG 문서 사용 시 폰트의 호환성 처리를 위해 사용한다.
        /// Dictionary<실제 폰트, 호환 폰트>
        /// </summary>
        Dictionary<string, string> GetSvgFontCompatibilityValues();

        /// <summary>
        /// fontName에 해당하는 Font Display Object를 리턴한다.
        /// </summary>
        FontDisplayInfo GetFontDisplayInfo(string fontName);

        /// <summary>
        /// fontType에 해당하는 faceName을 리턴한다.
        /// </summary>
        ///
        FontInfo CovertTypefaceToLibraryValue(FontTypefaceInfo typeface, string fontName);

        /// <summary>
        /// Maps a weight, style and face name back to an entry of the given typeface list,
        /// reversing CovertTypefaceToLibraryValue.
        /// </summary>
        FontTypefaceInfo ConvertTypefaceFromLibraryValue(List<FontTypefaceInfo> typefaceList, FontWeight weight, FontStyle style, string faceName);

        /// <summary>
        /// 텍스트의 실제 가로 길이를 리턴한다.
        /// </summary>
        double GetTextActualWidth(string text, FontDisplayInfo fontFamily, FontTypefaceInfo fontStyle, double fontSize);

        /// <summary>
        /// 텍스트의 Baseline을 리턴한다.
        /// </summary>
        /// <returns></returns>
        double GetTextBaseline(FontDisplayInfo fontFamily, double fontSize);
    }
}
