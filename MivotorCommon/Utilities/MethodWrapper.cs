using System;

namespace Mivotor.Common.Utilities
{
    public static class MethodWrapper
    {
        /// <summary>Runs the action and hands any exception it throws to the handler.</summary>
        public static void Invoke(Action action, Action<Exception> exceptionHandler)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                exceptionHandler(e);
            }
        }
    }
}
