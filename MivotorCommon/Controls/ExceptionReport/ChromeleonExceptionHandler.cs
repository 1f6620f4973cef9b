/*
 * Records each reported exception in a shared list and writes it to the standard error stream,
 * tagged with its report mode.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Common.Controls.ExceptionReport.ExceptionFlow
{
    public enum ErrorReportMode { Default, NotifyUnsupportedUse }

    /// <summary>Reports errors the user should know about: to the error stream, and kept in Reported.</summary>
    public static class ChromeleonExceptionHandler
    {
        private static readonly List<Exception> s_Reported = new List<Exception>();

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads
        /// keep reporting.
        /// </summary>
        public static IList<Exception> Reported { get { lock (s_Reported) return s_Reported.ToArray(); } }

        public static void ReportError(Exception exception)
        {
            ReportError(exception, ErrorReportMode.Default);
        }

        public static void ReportError(Exception exception, ErrorReportMode mode)
        {
            // Only the list update is locked. Console lines from concurrent reports may therefore
            // appear in a different order than the list.
            lock (s_Reported)
                s_Reported.Add(exception);
            Console.Error.WriteLine("Error ({0}): {1}", mode, exception);
        }
    }
}
