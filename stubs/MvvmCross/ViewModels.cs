// Stand-in for the MvvmCross view-model classes (not served here), written from their callers in
// RenveLor.Core and RenveLor.Wpf: only the members they use.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged for its subclasses and runs work on the main thread.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for one property, or with an empty name for all of them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the property the expression names (() => Property).
        /// </summary>
        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public Task RaisePropertyChanged(string whichProperty)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raises PropertyChanged with an empty name, which tells bindings that every property changed.
        /// </summary>
        public Task RaiseAllPropertiesChanged()
        {
            return RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the stored one.
        /// </summary>
        /// <returns>Whether the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Like <see cref="InvokeOnMainThreadAsync"/>, without waiting for a dispatched action to finish.
        /// </summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            _ = InvokeOnMainThreadAsync(action, maskExceptions);
        }

        /// <summary>
        /// Runs the action through the registered <see cref="IMvxMainThreadAsyncDispatcher"/>, or
        /// directly when none is registered. With maskExceptions its exceptions are swallowed.
        /// </summary>
        protected Task InvokeOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
            {
                return dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
            }
            try
            {
                action();
            }
            catch (Exception) when (maskExceptions)
            {
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Base class of the view models.
    /// </summary>
    public abstract class MvxViewModel : MvxNotifyPropertyChanged
    {
    }

    /// <summary>
    /// The application: registers its services and its first view model in <see cref="Initialize"/>.
    /// </summary>
    public abstract class MvxApplication
    {
        /// <summary>
        /// The view model the program starts with, set by <see cref="RegisterAppStart{TViewModel}"/>;
        /// the WPF start shows it after <see cref="Initialize"/>.
        /// </summary>
        public Type AppStartViewModelType { get; private set; }

        /// <summary>
        /// Called once by the setup when the program starts.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Makes TViewModel the view model the program starts with.
        /// </summary>
        protected void RegisterAppStart<TViewModel>() where TViewModel : MvxViewModel
        {
            AppStartViewModelType = typeof(TViewModel);
        }
    }

    /// <summary>
    /// What an interception of a property notification decided.
    /// </summary>
    public enum MvxInpcInterceptionResult
    {
        /// <summary>Not intercepted: raise as usual.</summary>
        NotIntercepted,
        /// <summary>Raise the notification.</summary>
        RaisePropertyChanged,
        /// <summary>Do not raise the notification.</summary>
        DoNotRaisePropertyChanged,
    }

    /// <summary>
    /// PropertyChanging arguments carrying the new value; a handler sets Cancel to refuse the change.
    /// </summary>
    public class MvxPropertyChangingEventArgs<T> : PropertyChangingEventArgs
    {
        /// <summary>
        /// Makes the arguments for the named property and its new value.
        /// </summary>
        public MvxPropertyChangingEventArgs(string propertyName, T newValue) : base(propertyName)
        {
            NewValue = newValue;
        }

        /// <summary>
        /// The value the property is about to take.
        /// </summary>
        public T NewValue { get; }

        /// <summary>
        /// Set by a handler to refuse the change.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
