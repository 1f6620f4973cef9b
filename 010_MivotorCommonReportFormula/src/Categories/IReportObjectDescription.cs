/*
 * Describes a report object: its name, help topic and the variables formulas can read.
 */
using System.Collections.Generic;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Categories
{
    public interface IReportObjectDescription
    {
        string ObjectName { get; }
        int HelpTopic { get; }
        IEnumerable<IReportVariableDescription> Variables { get; }
    }
}
