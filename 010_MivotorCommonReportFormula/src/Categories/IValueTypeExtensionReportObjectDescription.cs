/*
 * Report object description tied to one ReportValue value type, given by ExtendedType.
 */
using System;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Categories
{
    public interface IValueTypeExtensionReportObjectDescription : IReportObjectDescription
    {
        ReportValue.ValueType ExtendedType { get; }
    }
}
