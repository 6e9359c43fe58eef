// Stand-in for the MvvmCross IoC container (not served here), written from its callers in RenveLor.Core
// and from what the program's setup needs to fill it.
using System.Reflection;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Registers services and hands them out.
    /// </summary>
    public interface IMvxIoCProvider
    {
        /// <summary>
        /// Returns the registered service; throws when none is registered.
        /// </summary>
        T Resolve<T>() where T : class;

        /// <summary>
        /// Gets the registered service, or false when none is registered.
        /// </summary>
        bool TryResolve<T>(out T resolved) where T : class;

        /// <summary>
        /// Registers one instance that every Resolve returns.
        /// </summary>
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        /// <summary>
        /// Registers a singleton made by the factory on the first Resolve.
        /// </summary>
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        /// <summary>
        /// Registers a type of which every Resolve constructs a new instance.
        /// </summary>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;

        /// <summary>
        /// Registers a type of which every Resolve constructs a new instance.
        /// </summary>
        void RegisterType(Type tFrom, Type tTo);

        /// <summary>
        /// Constructs the type through its longest public constructor whose parameters can all be
        /// resolved (or are optional).
        /// </summary>
        object IoCConstruct(Type type);
    }

    /// <summary>
    /// The container behind <see cref="Mvx.IoCProvider"/>. A later registration of a type replaces
    /// the earlier one.
    /// </summary>
    public class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

        /// <inheritdoc/>
        public T Resolve<T>() where T : class
        {
            if (!TryResolve(typeof(T), out var resolved))
            {
                throw new InvalidOperationException($"No registration for {typeof(T).FullName}.");
            }
            return (T)resolved;
        }

        /// <inheritdoc/>
        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = (T)value;
            return found;
        }

        private bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (resolvers)
            {
                resolvers.TryGetValue(type, out resolver);
            }
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        /// <inheritdoc/>
        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Register(typeof(TInterface), () => theObject);
        }

        /// <inheritdoc/>
        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor);
            Register(tInterface, () => lazy.Value);
        }

        /// <inheritdoc/>
        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        /// <inheritdoc/>
        public void RegisterType(Type tFrom, Type tTo)
        {
            Register(tFrom, () => IoCConstruct(tTo));
        }

        private void Register(Type type, Func<object> resolver)
        {
            lock (resolvers)
            {
                resolvers[type] = resolver;
            }
        }

        /// <inheritdoc/>
        public object IoCConstruct(Type type)
        {
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var complete = true;
                for (var i = 0; i < parameters.Length && complete; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out var argument))
                    {
                        arguments[i] = argument;
                    }
                    else if (parameters[i].HasDefaultValue)
                    {
                        arguments[i] = parameters[i].DefaultValue;
                    }
                    else
                    {
                        complete = false;
                    }
                }
                if (complete)
                {
                    return constructor.Invoke(arguments);
                }
            }
            throw new InvalidOperationException($"No constructor of {type.FullName} can be satisfied.");
        }
    }

    /// <summary>
    /// Finds service classes by convention and registers them under their interfaces.
    /// </summary>
    public static class MvxTypeExtensions
    {
        /// <summary>
        /// A class and the interfaces it is registered under.
        /// </summary>
        public class ServiceTypeAndImplementationTypePair
        {
            /// <summary>
            /// Makes a pair.
            /// </summary>
            public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
            {
                ServiceTypes = serviceTypes;
                ImplementationType = implementationType;
            }

            /// <summary>
            /// The interfaces the class is registered under.
            /// </summary>
            public List<Type> ServiceTypes { get; }

            /// <summary>
            /// The class.
            /// </summary>
            public Type ImplementationType { get; }
        }

        /// <summary>
        /// The non-abstract classes of the assembly that have a public constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }

        /// <summary>
        /// The types whose names end with the ending.
        /// </summary>
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        /// <summary>
        /// Pairs each type with all the interfaces it implements.
        /// </summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t)).ToList();
        }

        /// <summary>
        /// Registers each class as a lazy singleton under each of its interfaces (one instance per
        /// class) in <see cref="Mvx.IoCProvider"/>, and returns the pairs.
        /// </summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var lazy = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(pair.ImplementationType));
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterSingleton(serviceType, () => lazy.Value);
                }
            }
            return pairs;
        }

        /// <summary>
        /// Registers each class under each of its interfaces in <see cref="Mvx.IoCProvider"/>, so
        /// that every Resolve constructs a new instance, and returns the pairs.
        /// </summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> RegisterAsDynamic(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                foreach (var serviceType in pair.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterType(serviceType, pair.ImplementationType);
                }
            }
            return pairs;
        }
    }
}
