using RenveLor.Core.Services;
using System.Linq;

namespace RenveLor.Wpf.Services
{
    public partial class FileDialogService
    {
        /// <summary>
        /// Builds a dialog filter "name|patterns" that offers every file type of the selection in
        /// one entry. With no file types the entry matches all files.
        /// </summary>
        private static string GetFilter(SelectableFile selectableFile, string filterName)
        {
            var types = selectableFile?.FileTypeList;
            if (types == null || types.Count == 0)
            {
                return filterName + "|*.*";
            }
            var patterns = string.Concat(types.Where(fileExtMap.ContainsKey).Select(t => fileExtMap[t]));
            return filterName + "|" + patterns.TrimEnd(';');
        }
    }
}
