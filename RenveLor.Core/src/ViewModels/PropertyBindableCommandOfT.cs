/*
 * Wraps an MvvmCross generic command so that whether it can run is exposed as a bindable
 * Executable property. Each CanExecute or RaiseCanExecuteChanged call on this type re-evaluates
 * the base CanExecute and stores the result in Executable, whose setter raises a change
 * notification. All notification work is handed to a RaisePropertyChangedProcedure built in each
 * constructor, which reads this class's own PropertyChanged and PropertyChanging events.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    public class PropertyBindableCommand<T> : MvxCommand<T>, IPropertyBindableCommand
    {
        /// <summary>
        /// Holds the last result of the base CanExecute, refreshed only when one of this class's
        /// CanExecute or RaiseCanExecuteChanged methods runs; the setter raises a notification even
        /// when the value is unchanged.
        /// </summary>
        public bool Executable
        {
            get { return executable; }
            private set 
            { 
                executable = value;
                RaisePropertyChanged("Executable");
            }
        }
        /// <summary>
        /// Starts true, then is overwritten in each constructor.
        /// </summary>
        bool executable = true;

        RaisePropertyChangedProcedure proc;

        public PropertyBindableCommand(Action<T> execute)
            : base(execute)
        {
            // The lambdas are read when a notification is raised, so handlers attached after
            // construction are seen; proc must be assigned before Executable is set, because the
            // setter raises through proc.
            proc = new RaisePropertyChangedProcedure(this, () => PropertyChanged, () => PropertyChanging);
            Executable = base.CanExecute();
        }
        public PropertyBindableCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(execute, canExecute)
        {
            proc = new RaisePropertyChangedProcedure(this, () => PropertyChanged, () => PropertyChanging);
            Executable = base.CanExecute();
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so only calls made through this type
        /// refresh Executable; calls through a base-class reference reach the base version.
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

        public new void RaiseCanExecuteChanged()
        {
            Executable = base.CanExecute();
            base.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// The parameter decides the new Executable value, but the base event is raised through the
        /// parameterless overload.
        /// </summary>
        public new void RaiseCanExecuteChanged(object parameter)
        {
            Executable = base.CanExecute(parameter);
            base.RaiseCanExecuteChanged();
        }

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


        /// <summary>
        /// newValue is not passed on; only the property expression and a caller name reach proc.
        /// </summary>
        public bool RaisePropertyChanging<T1>(T1 newValue, Expression<Func<T1>> property)
        {
            return proc.RaisePropertyChanging(property, "RaisePropertyChanging");
        }
        public bool RaisePropertyChanging<T1>(T1 newValue, string whichProperty)
        {
            return proc.RaisePropertyChanging(whichProperty, "RaisePropertyChanging");
        }
        public bool RaisePropertyChanging<T1>(MvxPropertyChangingEventArgs<T1> changingArgs)
        {
            return proc.RaisePropertyChanging(changingArgs);
        }

        /// <summary>
        /// Hides the base event; proc raises this one through the accessor lambdas given in the
        /// constructors.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public new System.Threading.Tasks.Task RaisePropertyChanged<T1>(Expression<Func<T1>> property)
        {
            return proc.RaisePropertyChanged(property);
        }

        public System.Threading.Tasks.Task RaisePropertyChanged(string whichProperty)
        {
            return proc.RaisePropertyChanged(whichProperty);
        }

        public System.Threading.Tasks.Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            return proc.RaisePropertyChanged(changedArgs);
        }

        public new event PropertyChangingEventHandler PropertyChanging;


        /// <summary>
        /// These four members read or set the two notification options held by proc.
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
            proc.ShouldRaisePropertyChanging(value);
        }        
    }
}
