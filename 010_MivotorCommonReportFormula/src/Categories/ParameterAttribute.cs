using System;

namespace Mivotor.Common.ReportFormula.Categories
{
	/// <summary>
	/// Attribute for report formula category class properties to set the parameter index and default value.
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Property)]
	public class ParameterAttribute : Attribute
	{
		/// <summary>
		/// Gets the index of this property as it appears in a report formula.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// Gets or sets the sub-index of this property as it appears in a report formula.
		/// </summary>
		public int SubIndex { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this parameter should be hidden in text representations of a report formula,
		/// if it has the default value.  Hiding is done with a call to <see cref="ReportFormulaBase.HideParameterIfDefaultValue"/>.
		/// </summary>
		public bool HiddenIfDefault { get; set; }

		/// <summary>
		/// Gets the order number combining the main index and the sub-index.
		/// </summary>
		public int Order
		{
			// SubIndex must stay between 0 and 999, or one index's range spills into the next. For
			// example, Index 2 with SubIndex 5 gives 2005, which sorts after 1999 and before 3000.
			get { return this.Index * 1000 + this.SubIndex; }
		}

		private object m_Default;

		/// <summary>
		/// Gets or sets the default parameter value.
		/// </summary>
		public object Default
		{
			// Returns null both when no default was set and when null was set explicitly; use
			// IsDefaultValueSpecified to tell these apart.
			get { return this.m_Default; }
			set
			{
				m_Default = value;
				// The flag is set for any assignment, including null, so an explicit null default
				// still counts as specified.
				this.IsDefaultValueSpecified = true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Default"/> property has been set.
		/// </summary>
		public bool IsDefaultValueSpecified { get; private set; }

		/// <summary>
		/// Gets or sets the name of the log file to which this parameter should be added, if the parameter is recorded
		/// during schedule execution.  There is no corresponding information in the report file.
		/// </summary>
		public string RecordTo { get; set; }

		/// <summary>
		/// Gets or sets a string with the value to record in the log file, if the parameter is recorded
		/// during schedule execution.  There is no corresponding information in the report file.
		/// This only has to be set if the value converted to string is not what should be recorded.
		/// </summary>
		public object RecordValue { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterAttribute"/> class.
		/// </summary>
		/// <param name="index">The index of the parameter.  Note that a value of 1 refers to the second parameter (first is the type name).</param>
		public ParameterAttribute(int index)
		{
			// Index is fixed at construction; SubIndex, Default and the logging options are set as
			// named attribute arguments.
			Index = index;
		}
	}
}
