/*
 * Event data carrying one report variable description, stored exactly as passed (null included)
 * and exposed read-only through Variable.
 */
using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    public class ReportVariableEventArgs : EventArgs
    {
        private IReportVariableDescription m_Variable;

        public ReportVariableEventArgs(IReportVariableDescription variable)
        {
            m_Variable = variable;
        }

        public IReportVariableDescription Variable => m_Variable;
    }
}
