/*
 * Declares a single parameterless method that shows a guidance window.
 */
namespace TORMENEX.Core.Services
{
    public interface IGuidanceDialogService
    {
        void ShowWindow();
    }
}
