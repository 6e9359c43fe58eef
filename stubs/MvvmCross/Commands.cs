// Stand-in for the MvvmCross commands (not served here), written from their callers in RenveLor.Core and
// RenveLor.Wpf: only the members they use.
using System.Windows.Input;

namespace MvvmCross.Commands
{
    /// <summary>
    /// A command whose availability can be re-announced.
    /// </summary>
    public interface IMvxCommand : ICommand
    {
        /// <summary>
        /// Raises CanExecuteChanged so bound controls ask CanExecute again.
        /// </summary>
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Runs an action, when the optional predicate allows it.
    /// </summary>
    public class MvxCommand : IMvxCommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        /// <summary>
        /// Makes a command that runs execute when canExecute (if given) returns true.
        /// </summary>
        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Whether the command may run now; true when it has no predicate.
        /// </summary>
        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        /// <summary>
        /// Runs the action if the command may run now.
        /// </summary>
        public void Execute()
        {
            if (CanExecute())
            {
                execute();
            }
        }

        /// <inheritdoc/>
        public void Execute(object parameter)
        {
            Execute();
        }

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Runs an action with the command parameter, when the optional predicate allows it.
    /// </summary>
    public class MvxCommand<T> : IMvxCommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        /// <summary>
        /// Makes a command that runs execute when canExecute (if given) returns true for the parameter.
        /// </summary>
        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Whether the command may run with a default parameter; true when it has no predicate.
        /// </summary>
        public bool CanExecute()
        {
            return CanExecute(null);
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter == null ? default : (T)parameter);
        }

        /// <summary>
        /// Runs the action with the parameter if the command may run with it.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                execute(parameter == null ? default : (T)parameter);
            }
        }

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
