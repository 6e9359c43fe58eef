/*
 * Holds a lazily created shared instance that decides whether the application may close by asking
 * each handler attached to CanCloseFunction.
 */
using System;

namespace TORMENEX.Core.Model
{
    public class ApplicationManager
    {
        private static ApplicationManager instance;
        public static ApplicationManager Instance
        {
            get
            {
                var localInstance = instance ?? new ApplicationManager();
                instance = localInstance;
                return localInstance;
            }
        }

        public Func<bool> CanCloseFunction;
        
        private ApplicationManager()
        {

        }

        /// <summary>
        /// Invoking a multicast Func&lt;bool&gt; directly would return only the last handler's
        /// result, so each handler is called in turn; the first false stops the walk and later
        /// handlers are not called, and no handlers at all means true.
        /// </summary>
        public bool CanClose()
        {
            if (CanCloseFunction != null)
            {
                foreach (var canClose in CanCloseFunction.GetInvocationList())
                {
                    if (!(bool)(canClose.DynamicInvoke()))
                    {
                        return false;
                    }
                }
            }
            return true;

        }


    }
}
