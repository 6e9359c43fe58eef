/*
 * Restarts the application by closing App.MultipleStartManageMutex, shutting down WPF, then
 * relaunching through Windows Forms Application.Restart.
 */
using RenveLor.Core.Services;
using System.Windows;
using Application = System.Windows.Application;

namespace RenveLor.Wpf.Services
{
    public class ApplicationService : IApplicationService
    {
        public void Restart()
        {
            App.MultipleStartManageMutex.Close();
            Application.Current.Shutdown();
            System.Windows.Forms.Application.Restart();
        }
    }
}
