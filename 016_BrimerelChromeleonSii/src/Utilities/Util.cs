using System;
using System.Diagnostics;
using System.Reflection;
using System.ServiceModel;
using log4net;
using Mivotor.Torrerix.Instruments.Server;

namespace Brimerel.Chromeleon.Sii.Utilities
{
    /// <summary>
    /// Logging context, host names and the take-control retry around instrument calls.
    /// </summary>
    internal static class Util
    {
        private const string InstrumentContext = "NDC";
        private const string InstrumentProperty = "Instrument";

        /// <summary>Pushes the instrument name on the thread's log context; PopLog4NetContext removes it.</summary>
        internal static void PushLog4NetContext(InstrumentConfiguration config)
        {
            ThreadContext.Stacks[InstrumentContext].Push(config.InstrumentName);
        }

        internal static void PopLog4NetContext()
        {
            ThreadContext.Stacks[InstrumentContext].Pop();
        }

        /// <summary>Marks all messages of the calling (worker) thread with the instrument name.</summary>
        internal static void SetLog4NetThreadContext(InstrumentConfiguration config)
        {
            ThreadContext.Properties[InstrumentProperty] = config.InstrumentName;
        }

        /// <summary>The host part of a server given as a name, name:port, \\name or URI.</summary>
        internal static string GetHostName(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                return server;
            }

            if (server.Contains("://"))
            {
                return new Uri(server).Host;
            }

            var host = server.TrimStart('\\', '/');
            var end = host.IndexOfAny(new[] { ':', '/', '\\' });
            return end < 0 ? host : host.Substring(0, end);
        }

        /// <summary>True when the program using the library was built for debugging.</summary>
        internal static bool IsCalledByDebugAssembly()
        {
            var assembly = Assembly.GetEntryAssembly();
            var debuggable = assembly == null ? null : assembly.GetCustomAttribute<DebuggableAttribute>();
            return debuggable != null && debuggable.IsJITOptimizerDisabled;
        }

        /// <summary>
        /// Runs the instrument action; when another client holds control, takes it over and tries
        /// again, at most maxRetries times, then lets the fault through.
        /// </summary>
        internal static T InstrumentActionWithTakeControlRetries<T>(Func<T> action, IWcfInstrument wcfInstrument, int maxRetries)
        {
            for (var retry = 0; ; retry++)
            {
                try
                {
                    return action();
                }
                catch (FaultException<ControlMissingFault>)
                {
                    if (retry >= maxRetries)
                    {
                        throw;
                    }

                    wcfInstrument.TakeOverControl();
                }
            }
        }
    }
}
