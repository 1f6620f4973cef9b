using System;

namespace Mivotor.Common.ReportFormula.Categories
{
	/// <summary>
	/// Describes whether a property of a parameter container shall be
	/// be used conditionally.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ConditionAttribute : Attribute
	{
		/// <summary>
        /// Identifies some other property of the same parameter container
        /// to be true or false to determine whether the
        /// <see cref="ParameterAttribute"/> shall be handled.
		/// </summary>
		public string Property
		{
			get;
			private set;
		}

		/// <summary>
		/// The value the property described by <see cref="Property"/>
		/// has to have in order to condone the current parameter property.
		/// Will always be compared with <see cref="Object.Equals(Object)"/>.
		/// </summary>
        public object Value
        {
            get;
            private set;
        }

		/// <summary>
		/// Determines whether the property identified by <see cref="Property"/>
		/// will be set due to the evaluation of the condition.
		/// </summary>
		public bool WriteOnParse
		{
			get;
			set;
		}

		/// <summary>
		/// Creates a new ConditionAttribute.
		/// </summary>
		public ConditionAttribute(
            string property,
			object value)
		{
            this.Property = property;
            this.Value = value;
		}
	}
}
