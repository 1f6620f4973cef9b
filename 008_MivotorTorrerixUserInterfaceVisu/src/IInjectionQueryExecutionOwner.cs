/*
 * Lets the engine run actions through its owner and report a finished query run.
 */
using System;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	interface IInjectionQueryExecutionOwner
	{
		void SafeInvoke(Action action);

		void SafeInvoke<T1>(Action<T1> action, T1 arg1);

		void CompleteQueryExecution(Exception exception);
	}
}
