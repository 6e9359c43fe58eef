/*
 * Floating windows tied to a view model: opened at a height and width, and closed by that same
 * instance.
 */
using MvvmCross.ViewModels;

namespace RenveLor.Core.Services
{
    public interface IDockFloatWindowService
    {
        void ShowFloatWindow(MvxViewModel vm, double height, double width);

        void CloseFloatWindow(MvxViewModel vm);
    }
}
