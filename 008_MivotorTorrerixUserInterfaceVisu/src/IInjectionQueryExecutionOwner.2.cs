/*
 * Declares what a query execution calls on its owner: actions, optionally with a typed parameter,
 * through SafeInvoke, and its end through CompleteQueryExecution with an exception.
 */
using System;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
    public interface IInjectionQueryExecutionOwner
    {
        void SafeInvoke(Action action);
        void SafeInvoke<T>(Action<T> action, T parameter);
        void CompleteQueryExecution(Exception exception);
    }
}
