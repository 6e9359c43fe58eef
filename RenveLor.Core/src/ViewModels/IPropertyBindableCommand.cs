using MvvmCross.Commands;
using System.Windows.Input;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// View에서 프로퍼티와 커맨드 바인딩을 위한 메서드 가진 Command.
    /// </summary>
    public interface IPropertyBindableCommand : ICommand, IMvxCommand
    {
        /// <summary>
        /// Whether the command can run now, exposed as a property for binding.
        /// </summary>
        bool Executable { get; }
    }
}
