/*
 * Indicator dialog shown with a message, with or without an action; its text can be updated and it
 * closes through IWindowService's Dismiss.
 */
using System;

namespace RenveLor.Core.Services
{
    public interface IIndicatorDialogService : IWindowService
    {
        void Show(string message);
        void Show(string message, Action action);
        void ShowSynchronously(string message, Action action);
        void UpdateMessage(string message);
    }
}
