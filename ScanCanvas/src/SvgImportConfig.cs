using System;
using System.Collections.Generic;

namespace ScanCanvas
{
    /// <summary>
    /// SVGの取込時の条件です。Text elements become text objects only in the fonts added here;
    /// while no font has been added every font is accepted.
    /// </summary>
    public class SvgImportConfig : ISvgImportConfig
    {
        private readonly HashSet<string> mFonts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// テキストオブジェクトを作成できるフォントを追加します。
        /// </summary>
        public void AddFont(IEnumerable<string> fontNames)
        {
            foreach (var name in fontNames)
            {
                mFonts.Add(name);
            }
        }

        /// <summary>
        /// 指定のフォントでテキストオブジェクトを作成できるかを確認します。
        /// </summary>
        public bool CanCreateTextObject(string fontFamily)
        {
            if (mFonts.Count == 0)
            {
                return true;
            }
            return fontFamily != null && mFonts.Contains(fontFamily);
        }
    }
}
