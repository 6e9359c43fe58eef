/*
 * Lets core code set the main window's title and close that window.
 */
namespace RenveLor.Core.Services
{
    public interface IMainWindowService
    {
        void SetMainWindowTitle(string title);

        void Close();
    }
}
