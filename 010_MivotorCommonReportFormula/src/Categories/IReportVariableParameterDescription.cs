/*
 * Describes a variable's parameters: editor control type, container type and minimum count.
 */
using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    public interface IReportVariableParameterDescription
    {
        Type EditorControlType { get; }
        Type ParameterContainerType { get; }
        int MinParameterCount { get; }
    }
}
