/*
 * Shows the proxy settings dialog and returns a bool result.
 */
namespace RenveLor.Core.Services
{
    public interface IProxyDialogService
    {
        bool ShowProxyDialog();
    }
}
