// Stand-in for the Microsoft.Xaml.Behaviors library (not served here), written from its callers
// in TORMENEX and RenveLor.Wpf: Behavior<T> and the Interaction.Behaviors collection that XAML attaches one with.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Adds behaviour to the element it is attached to. It is a Freezable, so bindings set on it
    /// inside Interaction.Behaviors see the element's DataContext.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        internal DependencyObject AttachedTo { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AttachedTo = dependencyObject;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AttachedTo = null;
        }

        /// <summary>
        /// Called after the behaviour is attached; the element is set by then.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called when the behaviour is being detached; the element is still set.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        /// <summary>
        /// The element the behaviour is attached to, or null when it is not attached.
        /// </summary>
        protected T AssociatedObject => (T)AttachedTo;
    }

    /// <summary>
    /// The behaviours of one element: each is attached when added and detached when removed.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> attached = new List<Behavior>();
        private DependencyObject owner;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            owner = dependencyObject;
            OnCollectionChanged(this, null);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null)
            {
                return;
            }
            foreach (var behavior in attached.Except(this).ToList())
            {
                behavior.Detach();
                attached.Remove(behavior);
            }
            foreach (var behavior in this.Except(attached).ToList())
            {
                attached.Add(behavior);
                behavior.Attach(owner);
            }
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    /// <summary>
    /// The attached Interaction.Behaviors collection, which XAML fills to attach behaviours to an element.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name so that XAML always goes through GetBehaviors, which
        // creates the collection and attaches it to the element.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The behaviours of the element, made and attached on first use.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }
    }
}
