/*
 * Marks a parameter property with the value type its formula returns; Quoted decides whether
 * string values are quoted when written and unquoted when parsed.
 */
using System;

namespace Mivotor.Common.ReportFormula.Categories
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FormulaAttribute : Attribute
    {
        public ReportValue.ValueType ReturnType
        {
            get; 
            private set;
        }

        public bool Quoted
        {
            get;
            set;
        }

        public FormulaAttribute(ReportValue.ValueType type)
        {
            this.ReturnType = type;
        }
    }
}
