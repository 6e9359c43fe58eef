/*
 * Closes the application's main window or sets its title, acting on
 * Application.Current.MainWindow.
 */
using RenveLor.Core.Services;
using System.Windows;

namespace RenveLor.Wpf.Services
{
    public class MainWindowService : IMainWindowService
    {
        public void Close()
        {
            Application.Current.MainWindow.Close();
        }

        public void SetMainWindowTitle(string title)
        {
            Application.Current.MainWindow.Title = title;
        }
    }
}
