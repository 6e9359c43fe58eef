using System;
using System.Threading.Tasks;

namespace RenveLor.Core.Services
{
    using RenveLor.Resources.Strings;

    /// <summary>
    /// IIndicatorDialogService の拡張メソッド。
    /// メッセージ引数と戻り値を省略した表記が出来るようにする。
    /// </summary>
    public static class IndicatorDialogExtension
    {
        /// <summary>
        /// Read on every call, so the current localized resource string is used each time.
        /// </summary>
        private static string DefaultMessage
        {
            get
            {
                return Resources.LABEL_WAIT;
            }
        }

        /// <summary>
        /// Calls indicator dialog synchronously.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="action">Action.</param>
        public static void ShowSynchronously(this IIndicatorDialogService service, Action action)
        {
            service.ShowSynchronously(DefaultMessage, action);
        }

        /// <summary>
        /// Calls indicator dialog synchronously.
        /// </summary>
        /// <returns>The synchronously.</returns>
        /// <param name="service">Service.</param>
        /// <param name="func">Func.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T ShowSynchronously<T>(this IIndicatorDialogService service, Func<T> func)
        {
            // The result stays default(T) if the service returns without running the action.
            var ret = default(T);

            service.ShowSynchronously(
                DefaultMessage,
                () => { ret = func.Invoke(); }
            );

            return ret;
        }


        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="action">Action.</param>
        public static void Show(this IIndicatorDialogService service, Action action)
        {
            service.Show(DefaultMessage, action);
        }

        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <returns>The synchronously.</returns>
        /// <param name="service">Service.</param>
        /// <param name="message">Message.</param>
        /// <param name="func">Func.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T Show<T>(this IIndicatorDialogService service, string message, Func<T> func)
        {
            // The func's value is only seen if the service runs it before returning, so this
            // relies on Show blocking until completion despite its name.
            var ret = default(T);
            service.Show(
                message,
                () => { ret = func.Invoke(); }
            );
            return ret;
        }

        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <returns>The synchronously.</returns>
        /// <param name="service">Service.</param>
        /// <param name="func">Func.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T Show<T>(this IIndicatorDialogService service, Func<T> func)
        {
            return service.Show(DefaultMessage, func);
        }

        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="action">Action.</param>
        /// <returns>The void.</returns>

        public static void Show(this IIndicatorDialogService service, string message, Func<Task> action)
        {
            // The task is waited on inside the indicator's action. An exception surfaces as an
            // AggregateException.
            service.Show(message, () => { action().Wait(); });
        }

        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <returns>The synchronously.</returns>
        /// <param name="service">Service.</param>
        /// <param name="message">Message.</param>
        /// <param name="func">Func.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T Show<T>(this IIndicatorDialogService service, string message, Func<Task<T>> func)
        {
            // Result blocks until the task completes, and a failure is wrapped in an
            // AggregateException.
            return service.Show(message, () => func().Result);
        }
        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <param name="action">Action.</param>
        public static void Show(this IIndicatorDialogService service, Func<Task> action)
        {
            service.Show(DefaultMessage, action);
        }
        /// <summary>
        /// Calls indicator dialog asynchronously.
        /// </summary>
        /// <returns>The synchronously.</returns>
        /// <param name="service">Service.</param>
        /// <param name="func">Func.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T Show<T>(this IIndicatorDialogService service, Func<Task<T>> func)
        {
            return service.Show(DefaultMessage, func);
        }
    }
}
