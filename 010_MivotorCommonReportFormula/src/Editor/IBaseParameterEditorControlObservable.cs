/*
 * Lets a parameter editor control tell listeners through ValueChanged that its value changed.
 */
using System;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Common.ReportFormula.Editor
{
    public interface IBaseParameterEditorControlObservable
    {
        event EventHandler ValueChanged;
    }
}
