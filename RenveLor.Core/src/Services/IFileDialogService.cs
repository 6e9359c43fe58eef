using System.Collections.Generic;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// SelectableFile에 해당하는 FileDialog 서비스.
    /// </summary>
    public interface IFileDialogService
    {
        /// <summary>
        /// SelectableFile에 해당하는 FileDialog를 실행시킨다.
        /// </summary>
        /// <param name="selectableFile">파일의 종류.</param>
        /// <param name="allowMultiSelection">멀티 셀렉션을 허용한다.</param>
        /// <returns>리턴값이 null이면 cancel을 누른 것.</returns>
        List<string> ShowSelectFileDialog(SelectableFile selectableFile, bool allowMultiSelection, string filterName, string dialogtitle);

        /// <summary>
        /// SelectableFile에 해당하는 FileDialog를 실행시킨다.
        /// </summary>
        /// <param name="selectableFile">파일의 종류.</param>
        /// <param name="filterName"></param>
        /// <param name="dialogtitle">Logo type account</param>
        /// <param name="defaultFileName">기본 파일 이름</param>
        /// <returns>null if give up</returns>
        string ShowSaveFileDialog(SelectableFile selectableFile, string filterName, string dialogtitle, string defaultFileName = null);

        /// <summary>
        /// properties설정 시 Save 위치
        /// </summary>
        /// <param name="defaultFolder">기본 폴더</param>
        /// <param name="dialogtitle">button text</param>
        /// <returns>null if give up</returns>
        string ShowFolderBrowserDialog(string defaultFolder, string dialogtitle);
        /// <summary>
        /// SelectableFile에 해당하는 FileDialog를 실행시킨다.
        /// </summary>
        /// <param name="selectableFile">파일의 종류.</param>
        /// <param name="allowMultiSelection">멀티 셀렉션을 허용한다.</param>
        void ShowSelectFileDialogAndDoForTheFile(SelectableFile selectableFile, bool allowMultiSelection, string filterName, string dialogtitle, System.Action<List<string>> afterSelect);
    }
}
