/*
 * Extends MvxCommand with property-change notification so a view can bind to an Executable flag
 * that mirrors the command's last CanExecute result. The hiding CanExecute and
 * RaiseCanExecuteChanged members refresh that flag before returning or signalling, and every
 * notification member forwards to one RaisePropertyChangedProcedure that holds the raising logic
 * and threading options.
 */
using System;
using MvvmCross.Commands;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using MvvmCross.ViewModels;
using System.Linq.Expressions;

namespace RenveLor.Core.ViewModels
{
    public class PropertyBindableCommand : MvxCommand , IPropertyBindableCommand
    {
        /// <summary>
        /// Each assignment raises a change for Executable, even when the value is unchanged.
        /// </summary>
        public bool Executable
        {
            get{ return executable; }
            private set
            { 
                executable = value;
                RaisePropertyChanged("Executable");
            }
        }
        private bool executable = true;

        public PropertyBindableCommand(Action execute, Func<bool> canExecute): base(execute, canExecute)
        {
            // proc must exist before Executable is first set, because the setter raises through
            // it; the lambdas return the events' current handlers each time they are called.
            proc = new RaisePropertyChangedProcedure(this, () => PropertyChanged, () => PropertyChanging);

            // Seeds Executable from the supplied canExecute, so the bound state is right before
            // any CanExecuteChanged.
            Executable = base.CanExecute();
        }

        public PropertyBindableCommand(Action execute) : base(execute)
        {
            proc = new RaisePropertyChangedProcedure(this, () => PropertyChanged, () => PropertyChanging);
            Executable = base.CanExecute();
        }

        /// <summary>
        /// These members hide rather than override the base ones, so calls through a variable typed
        /// as MvxCommand reach the base versions and leave Executable unchanged.
        /// </summary>
        public new bool CanExecute()
        {
            Executable = base.CanExecute();
            return Executable;
        }

        public new bool CanExecute(object parameter)
        {
            Executable = base.CanExecute(parameter);
            return Executable;
        }

        /// <summary>
        /// Refreshes Executable before signalling, so a view that reads Executable on the change
        /// event sees the new value.
        /// </summary>
        public new void RaiseCanExecuteChanged()
        {
            Executable = base.CanExecute();
            base.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Evaluates the parameterised check for Executable, but the base signal is raised without
        /// the parameter.
        /// </summary>
        public new void RaiseCanExecuteChanged(object parameter)
        {
            Executable = base.CanExecute(parameter);
            base.RaiseCanExecuteChanged();
        }

        private RaisePropertyChangedProcedure proc;
        #region INotifyPropertyChanged Members

        public virtual void RaiseAllPropertiesChanged()
        {
            proc.RaiseAllPropertiesChanged();
        }

        protected virtual MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            return proc.InterceptRaisePropertyChanged(changedArgs);
        }

        protected virtual MvxInpcInterceptionResult InterceptRaisePropertyChanging(PropertyChangingEventArgs changingArgs)
        {
            return proc.InterceptRaisePropertyChanging(changingArgs);
        }

        public bool RaisePropertyChanging<T>(T newValue, Expression<Func<T>> property)
        {
            return proc.RaisePropertyChanging(property, "RaisePropertyChanging");
        }

        public bool RaisePropertyChanging<T>(T newValue, string whichProperty)
        {
            return proc.RaisePropertyChanging(whichProperty, "RaisePropertyChanging");
        }

        public bool RaisePropertyChanging<T>(MvxPropertyChangingEventArgs<T> changingArgs)
        {
            return proc.RaisePropertyChanging<T>(changingArgs);
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            return proc.RaisePropertyChanged(property);
        }

        public Task RaisePropertyChanged(string whichProperty)
        {
            return proc.RaisePropertyChanged(whichProperty);
        }

        public Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            return proc.RaisePropertyChanged(changedArgs);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// The threading and changing options are held by proc; these members only forward to it.
        /// </summary>
        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread()
        {
            return proc.ShouldAlwaysRaiseInpcOnUserInterfaceThread();
        }

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
            proc.ShouldAlwaysRaiseInpcOnUserInterfaceThread(value);
        }

        public bool ShouldRaisePropertyChanging()
        {
            return proc.ShouldRaisePropertyChanging();
        }

        public void ShouldRaisePropertyChanging(bool value)
        {
            proc.ShouldAlwaysRaiseInpcOnUserInterfaceThread(value);
        }
        #endregion
    }
}
