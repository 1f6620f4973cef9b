using System;
using System.ComponentModel;

namespace Mivotor.Common.ReportFormula.Categories
{
    public static class ChoiceHelper
	{
		public static string ToDisplayName(Enum enumValue)
		{
			if (enumValue == null)
            {
                throw new ArgumentNullException("enumValue");
            }

			// Goes through TypeDescriptor, so a ChoiceConverter is only used when the enum type
			// has one registered.
			var c = TypeDescriptor.GetConverter(enumValue.GetType());
			return c.ConvertToString(enumValue);
        }

		/// <summary>
        /// Converts a formula string to its matching instance
		/// of <typeparamref name="T"/>
        /// </summary>
        public static bool TryParse<T>(string source, out T value)
        {
            var valueFromParser = Parse(typeof(T), source);
            // Null from Parse means "no match", so default(T) is returned together with false.
            value = valueFromParser == null ? default(T) : (T)valueFromParser;
            return valueFromParser != null;
        }

		/// <summary>
		/// Converts a formula string to its matching instance
		/// of <paramref name="type"/>
		/// </summary>
		public static Object Parse(
			Type type,
			string value)
        {
			// Types without a ChoiceConverter yield null rather than throwing, so TryParse and
			// ContainsFormulaString simply report false.
			var conv = TypeDescriptor.GetConverter(type) as ChoiceConverter;
            if (conv == null)
            {
                return null;
            }

			return conv.GetFromFormulaString(value);
		}

		public static string ToFormulaString(Enum enumValue)
		{
			if (enumValue == null)
			{
                throw new ArgumentNullException("enumValue");
            }

			var c = TypeDescriptor.GetConverter(enumValue.GetType()) as ChoiceConverter;

            if (c == null)
            {
                throw new ArgumentException(
					"enumValue must have a ChoiceConverter",
					"enumValue");
            }
			return c.GetFormulaString(enumValue);
		}

		/// <summary>
        /// Returns the extended header formula where the
		/// <paramref name="additionalText"/> is inserted using an
		/// '+' operator.
		/// If the base header formula ends with a string identifier
        /// '\"', the text is directly inserted without '+' operator.
		/// </summary>
		public static string ExtendHeaderFormula(
			string baseHeaderFormula,
			string additionalText)
        {
            if (baseHeaderFormula == null)
            {
				throw new ArgumentNullException("baseHeaderFormula");
            }

            // Trimming comes first so that a trailing quote followed by spaces still counts as an
            // open string literal.
            baseHeaderFormula = baseHeaderFormula.Trim();

            if (!String.IsNullOrEmpty(additionalText))
            {
                if (String.IsNullOrEmpty(baseHeaderFormula))
                {
                    // An empty base formula returns the raw text without quoting or escaping.
                    return additionalText; 
                }

                // A trailing quote means the base is a string literal, so the text goes inside it.
                // For example, "Area" plus "mg" gives "Area(mg)".
                if (baseHeaderFormula.EndsWith("\""))
                {
                    return String.Format(
                        "{0}({1})\"",
                        baseHeaderFormula.Substring(0, baseHeaderFormula.Length - 1),
                        StringHelper.EscapeQuotationMarks(additionalText));
                }

                // Otherwise the text is appended as a quoted literal. For example, Area plus mg
                // gives Area + "mg".
                return String.Format(
                    "{0} + \"{1}\"",
                    baseHeaderFormula,
                    StringHelper.EscapeQuotationMarks(additionalText));
            }

            // Null or empty text leaves the base unchanged apart from trimming.
            return baseHeaderFormula;
        }

		/// <summary>
        /// Returns the extended header formula where the
        /// <paramref name="t"/> is inserted using '+' operator.
        /// If the base header formula ends with a string identifier
        /// '\"', the text is directly inserted without '+' operator.
		/// </summary>
		public static string ExtendHeaderFormula(
			string baseHeaderFormula,
			Enum t)
		{
			// Throws if t is null or its enum type has no ChoiceConverter.
			var add = ToFormulaString(t).ToUpper();
			return ExtendHeaderFormula(baseHeaderFormula, add);
		}

		/// <summary>
        /// Returns true if a choice converter exists for type that converts
        /// the formula string <paramref name="value"/>
		/// </summary>
		public static bool ContainsFormulaString(
			Type type,
			String value)
		{
			return Parse(type, value) != null;
        }

		/// <summary>
		/// Returns the user defined tag object for a choice instance represented
		/// by the formula string <paramref name="formulaString"/> that is bound
		/// to the enum type <paramref name="type"/>.
		/// </summary>
		public static object GetTagObject(Type type, String formulaString)
		{
			var conv = TypeDescriptor.GetConverter(type) as ChoiceConverter;

			if (conv == null)
			{
				throw new ArgumentException(
					"type must have a ChoiceConverter");
			}

			var val = conv.GetFromFormulaString(formulaString);
			if (val == null)
			{
				return null;
			}
			// The tag may be null when no Tag was set on the attribute.
			return conv.GetTagObject((Enum)val);
		}
	}
}
