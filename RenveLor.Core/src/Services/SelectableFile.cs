using System.Collections.Generic;
using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// ファイルアクセス情報
    /// </summary>
    public class SelectableFile
    {
        /// <summary>
        /// ファイルデータ取得モード
        /// </summary>
        public SelectableFileSetMode Mode { get; private set; }

        /// <summary>
        /// 選択可能ファイルタイプリスト
        /// </summary>
        public List<FileType> FileTypeList { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mode">ファイルデータ取得モード</param>
        /// <param name="fileTypeList">選択可能ファイルタイプリスト</param>
        public SelectableFile(SelectableFileSetMode mode, List<FileType> fileTypeList = null)
        {
            // The list may be null when the mode needs no file-type filter; callers must check for
            // it.
            Mode = mode;
            FileTypeList = fileTypeList;
        }
    }
}
