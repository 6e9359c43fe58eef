/*
 * Adds showing a window for a given view model to IWindowService's Dismiss.
 */
using RenveLor.Core.Models;
using MvvmCross.ViewModels;

namespace RenveLor.Core.Services
{
    public interface IBaseDialogService : IWindowService
    {
        void ShowWindow(MvxViewModel viewModel);
    }
}
