using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;

namespace RenveLor.Core.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged and PropertyChanging for an object that cannot derive from
    /// MvxNotifyPropertyChanged (the bindable commands). The events are read through the getters on
    /// every raise, so handlers added after construction are reached.
    /// </summary>
    public class RaisePropertyChangedProcedure
    {
        private readonly object sender;
        private readonly Func<PropertyChangedEventHandler> propertyChanged;
        private readonly Func<PropertyChangingEventHandler> propertyChanging;
        private bool shouldAlwaysRaiseInpcOnUserInterfaceThread = true;
        private bool shouldRaisePropertyChanging = true;

        /// <summary>
        /// Makes the procedure for sender, whose current event handlers the two getters return.
        /// </summary>
        public RaisePropertyChangedProcedure(object sender, Func<PropertyChangedEventHandler> propertyChanged, Func<PropertyChangingEventHandler> propertyChanging)
        {
            this.sender = sender;
            this.propertyChanged = propertyChanged;
            this.propertyChanging = propertyChanging;
        }

        /// <summary>
        /// Raises PropertyChanged with an empty name, which tells bindings that every property changed.
        /// </summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Leaves every PropertyChanged notification to be raised.
        /// </summary>
        public MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            return MvxInpcInterceptionResult.NotIntercepted;
        }

        /// <summary>
        /// Leaves every PropertyChanging notification to be raised.
        /// </summary>
        public MvxInpcInterceptionResult InterceptRaisePropertyChanging(PropertyChangingEventArgs changingArgs)
        {
            return MvxInpcInterceptionResult.NotIntercepted;
        }

        /// <summary>
        /// Raises PropertyChanging for the property the expression names (() => Property).
        /// </summary>
        /// <returns>Whether the change may go ahead.</returns>
        public bool RaisePropertyChanging<T>(Expression<Func<T>> property, string callerName)
        {
            return RaisePropertyChanging(GetPropertyName(property), callerName);
        }

        /// <summary>
        /// Raises PropertyChanging for the named property.
        /// </summary>
        /// <returns>Whether the change may go ahead.</returns>
        public bool RaisePropertyChanging(string whichProperty, string callerName)
        {
            return RaisePropertyChanging(new MvxPropertyChangingEventArgs<object>(whichProperty, null));
        }

        /// <summary>
        /// Raises PropertyChanging, unless turned off by ShouldRaisePropertyChanging(false).
        /// </summary>
        /// <returns>False when a handler set Cancel.</returns>
        public bool RaisePropertyChanging<T>(MvxPropertyChangingEventArgs<T> changingArgs)
        {
            if (!shouldRaisePropertyChanging)
            {
                return true;
            }
            propertyChanging()?.Invoke(sender, changingArgs);
            return !changingArgs.Cancel;
        }

        /// <summary>
        /// Raises PropertyChanged for the property the expression names (() => Property).
        /// </summary>
        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            return RaisePropertyChanged(GetPropertyName(property));
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public Task RaisePropertyChanged(string whichProperty)
        {
            return RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>
        /// Raises PropertyChanged, on the main thread when that is asked for and a dispatcher is
        /// registered.
        /// </summary>
        public Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            void raise() => propertyChanged()?.Invoke(sender, changedArgs);
            if (shouldAlwaysRaiseInpcOnUserInterfaceThread && Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
            {
                return dispatcher.ExecuteOnMainThreadAsync(raise);
            }
            raise();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Whether PropertyChanged is raised on the main thread.
        /// </summary>
        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread()
        {
            return shouldAlwaysRaiseInpcOnUserInterfaceThread;
        }

        /// <summary>
        /// Sets whether PropertyChanged is raised on the main thread.
        /// </summary>
        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
            shouldAlwaysRaiseInpcOnUserInterfaceThread = value;
        }

        /// <summary>
        /// Whether PropertyChanging is raised.
        /// </summary>
        public bool ShouldRaisePropertyChanging()
        {
            return shouldRaisePropertyChanging;
        }

        /// <summary>
        /// Sets whether PropertyChanging is raised.
        /// </summary>
        public void ShouldRaisePropertyChanging(bool value)
        {
            shouldRaisePropertyChanging = value;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
