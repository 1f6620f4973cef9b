using System;

namespace Mivotor.Common.ReportFormula.Categories
{
	/// <summary>
	/// Describes a <see cref="Double"/> value in a parameter container.
	/// Numeric values will be converted into the unit of the
	/// calculated value related header text.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NumericAttribute : Attribute
    {
		/// <summary>
		/// The minimum allowed numeric value.
		/// </summary>
		public double Minimum
        {
			get;
			private set;
        }

		/// <summary>
		/// The maximum allowed numeric value.
		/// </summary>
		public double Maximum
        {
			get; 
			private set;
        }

		/// <summary>
		/// The number of decimal places a numeric value can have.
		/// </summary>
		public int DecimalPlaces
        {
			get;
			private set;
        }

		/// <summary>
		/// The unit the numeric value is stored in. Will be used for
		/// mass calculations.
		/// </summary>
		public string Unit
        {
			get;
			set;
        }

		/// <summary>
		/// Creates a new NumericAttribute
		/// </summary>
		public NumericAttribute(
			double minimum,
			double maximum,
			int decimalPlaces)
        {
			this.Minimum = minimum;
			this.Maximum = maximum;
			this.DecimalPlaces = decimalPlaces;
        }
    }
}
