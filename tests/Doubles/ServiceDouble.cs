// Test double for the WPF services of RenveLor.Core (windows, dialogs, file pickers, cursors):
// records each call, runs the work handed to indicator dialogs, and answers what a test set.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tests.Doubles
{
    /// <summary>
    /// A double of the service interface T: calls are recorded by name; a method with an answer
    /// set returns it; an Action argument (work behind an indicator) runs at once.
    /// </summary>
    public class ServiceDouble<T> : DispatchProxy where T : class
    {
        /// <summary>Names of the methods called, in order.</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>Answers by method name.</summary>
        public Dictionary<string, Func<object[], object>> Answers { get; } = new Dictionary<string, Func<object[], object>>();

        /// <summary>A new double and its interface.</summary>
        public static (T Service, ServiceDouble<T> Double) Create()
        {
            var service = Create<T, ServiceDouble<T>>();
            return (service, (ServiceDouble<T>)(object)service);
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(method.Name);
            foreach (var arg in args ?? new object[0])
            {
                (arg as Action)?.Invoke();
            }
            if (Answers.TryGetValue(method.Name, out var answer))
            {
                return answer(args);
            }
            var type = method.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
