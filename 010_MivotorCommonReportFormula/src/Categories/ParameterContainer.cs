using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mivotor.Common.ReportFormula.Properties;

namespace Mivotor.Common.ReportFormula.Categories
{
	/// <summary>
	/// Represents a container type for parameter settings.
	/// Use the attributes to describe the properties.
	/// Those attributes provide information about how to call
	/// functions and formulas that are provided within Chromeleon or CDS
	/// applications.
	/// </summary>
	public class ParameterContainer : IParameterContainer
	{
		private PropertyInfo[] m_AllProperties;

		private PropertyInfo[] m_Properties;
		/// <summary>
		/// The property list is built lazily on first use. It also fills m_AllProperties, which
		/// IsConditionTrue reads, so this must be touched before any condition is evaluated.
		/// </summary>
		private PropertyInfo[] Properties
		{
			get 
			{
				if (this.m_Properties == null)
				{
					this.m_AllProperties = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
					var parameters = this.m_AllProperties.Where(
							i => Get<ParameterAttribute>(i) != null).
						OrderBy(i => Get<ParameterAttribute>(i).Order);
					this.m_Properties = parameters.ToArray(); 
				}
				return this.m_Properties;
			} 
		}

		/* We associate each ParameterAttribute with Property. Only the
		 * properties that satisfy the current condition are used for
		 * this purpose (except the write on parse case which is described
		 * below).
		 * */
		/*
		 * Additionally to this approach there is a parser feature called
		 * "WriteOnParse" that works as follows: the ConditionAttribute
		 * takes two optional parameter, the property that specifies the current
		 * hide state ("Index") and a value that explicitely overrules
		 * the parse process. This means if a parameter container contains
		 * several Properties with the same Index and conditions
		 * that satisfy the current configuration, the first property that satisfies
		 * the condition and WriteOnParse condition passed to the ParameterContainer
		 * will condition the index to the value specified. Any following properties
		 * will disregard the "Index" property and be interpreted within the
		 * ParameterContainer.
		 * */

		private static string ToFormulaString(PropertyInfo info, object value, IParserLocalization localization)
		{
			var type = info.PropertyType;
			var formulaString = string.Empty;
			if (value != null)
			{
				if (type.IsEnum)
				{
					formulaString = ChoiceHelper.ToFormulaString((Enum)value);
				}
				else
				{
					formulaString = System.Convert.ToString(value, localization.NumberFormat);
				}
			}

			var formulaAttribute = Get<FormulaAttribute>(info);
			// Enums are always quoted. Strings are quoted unless a FormulaAttribute sets Quoted to
			// false.
			if (type.IsEnum ||
				(type == typeof(string) &&
				(formulaAttribute == null || formulaAttribute.Quoted)))
			{
				formulaString = StringHelper.Quote(formulaString);
			}

			return formulaString;
		}

		/// <summary>
		/// Returns the converted arguments as string using the
		/// IParserLocalization for proper string conversion.
		/// </summary>
		public virtual string[] ToArgumentStrings(IParserLocalization localization)
		{
			var arguments = new List<string>();
			var lastNull = 0;
			var current = 0;
			while (current < this.Properties.Length)
			{
				// Each iteration handles one Index group, and properties with the same Index are
				// alternatives for a single argument.
				var currentIndex = Get<ParameterAttribute>(this.Properties[current]).Index;

				PropertyInfo pSelected = null;
				ParameterAttribute attribSelected = null;
				object value = null;
				var props = this.Properties.Where(
					p => Get<ParameterAttribute>(p).Index == currentIndex);

				foreach (var prop in props)
				{
					var condition = Get<ConditionAttribute>(prop);
					var attribute = Get<ParameterAttribute>(prop);

					// Within a group, the last property whose condition holds wins, unless
					// RecordTo names a different earlier choice.
					if (IsConditionTrue(condition))
					{
						bool hasToBeSet = true;
						if (value != null && attribute.RecordTo != null && attribute.RecordValue == null)
						{
							var recordProp = this.GetType().GetProperty(attribute.RecordTo);
							var recordValue = recordProp.GetValue(this, null) as string;
							hasToBeSet = prop.Name.Equals(recordValue);
						}

						if (hasToBeSet)
						{
							value = prop.GetValue(this, null);
							pSelected = prop;
							attribSelected = attribute;
						}
					}
				}

				if (pSelected != null)
				{
					var final = ToFormulaString(pSelected, value, localization);
					arguments.Add(final);
					// Trailing arguments equal to a hidden default are cut. For example,
					// "a","0","0" with both zeros hidden defaults emits only "a".
					if (!(attribSelected.IsDefaultValueSpecified &&
						Object.Equals(attribSelected.Default, value) &&
						attribSelected.HiddenIfDefault))
					{
						lastNull = arguments.Count;
					}
				}
				// Advances past the group. This only works when equal Index values occur
				// contiguously in Order.
				current += props.Count();
			}
			return arguments.Take(lastNull).ToArray();
		}

		/*
		 * We use this approach to parsing so it is evolvable 
		 */

		private static object Convert(
			PropertyInfo info,
			string argument,
			IParserLocalization localization)
		{
			double d;

			// Text that fails to parse returns null, so the caller can try the next alternative in
			// the group.
			if ((info.PropertyType == typeof(double) ||
				info.PropertyType == typeof(double?)) &&
				double.TryParse(argument, NumberStyles.Float | NumberStyles.AllowThousands, localization.NumberFormat, out d))
			{
				return d;
			}

			if (info.PropertyType == typeof(int))
			{
				int i;
				if (int.TryParse(argument, NumberStyles.Integer, localization.NumberFormat, out i))
				{
					return i;
				}
			}

			if (info.PropertyType == typeof(String))
			{
				var formulaAttribute = Get<FormulaAttribute>(info);
				if (formulaAttribute == null || formulaAttribute.Quoted)
				{
					argument = StringHelper.Unquote(argument);
					return argument;
				}
				else
				{
					return argument;
				}
			}

			if (info.PropertyType.IsEnum)
			{
				argument = StringHelper.Unquote(argument);
				return ChoiceHelper.Parse(info.PropertyType, argument);
			}

			return null;
		}

		/// <summary>
		/// Parses the current arguments.
		/// There an numerous cases for possible argument values.
		/// The general pattern is that there is some knowledge
		/// about the parameters that are required, a so called candidate
		/// set. There are also a number of nonmandatory parameters.
		/// </summary>
		public virtual ParameterParseResult Parse(string[] args, IParserLocalization localization)
		{
			var result = new ParameterParseResult(this, args);
			var current = 0;
			IEnumerable<PropertyInfo> lastSeen = null;
			foreach (var candidates in this.GetCandidateSets())
			{
				var candidate = this.SelectCandidate(args, current, candidates, localization);

				if (candidate != null)
				{
					// parser was successful, value was retrieved
					current += (candidate.IsDefaultValueSpecified) ? 0 : 1;

					var value = candidate.Value;
					if (value == null)
					{
						// Remembers the first group that fell back to defaults, so that it is
						// reported as the next expected input.
						if (lastSeen == null)
						{
							lastSeen = candidates;
						}
						value = candidate.DefaultValue;
						// A null value without a default means the argument was present but
						// unconvertible, or was missing entirely.
						if (!candidate.IsDefaultValueSpecified)
						{
							// required value, not found
							result.Error = GetErrorMessage(current, args.Length);
							break;
						}
					}

					// The record and condition writes happen before SetValue, so later groups see
					// the updated condition state.
					this.RecordPropertyWriteOperation(candidate.Property);
					this.WriteOnParseOperation(candidate.Property);
					candidate.Property.SetValue(this, value, null);
				}
			}

			// When arguments are left over after every group, the call fails and nothing is
			// suggested as expected.
			if (current < args.Length && result.IsSuccess)
			{
				result.Error = "excess arguments after " + args[current];
				lastSeen = null;
			}

			result.AddNextExpectedCandidates(lastSeen);

			return result;
		}

		private IEnumerable<IEnumerable<PropertyInfo>> GetCandidateSets()
		{
			for (int currentPos = 0; currentPos < this.Properties.Length; currentPos++)
			{
				var currentIndex = Get<ParameterAttribute>(this.Properties[currentPos]).Index;

				var iResult = (from p in this.Properties
							   where
								   Get<ParameterAttribute>(p).Index == currentIndex
							   select p);
					
				yield return iResult;
				// Skips the rest of the group, and the loop's ++ moves to the next Index.
				currentPos += iResult.Count() - 1;
			}
		}

		private Candidate SelectCandidate(string[] args, int currentArg, IEnumerable<PropertyInfo> candidates, IParserLocalization localization)
		{
			PropertyInfo selected = null;
			object selectedValue = null;
			foreach (var p in candidates)
			{
				var attrib = Get<ParameterAttribute>(p);
				var condition = Get<ConditionAttribute>(p);
				// WriteOnParse alternatives stay eligible even when their condition currently
				// fails, so the parse itself can switch the condition.
				if (this.IsConditionTrue(condition) ||
					(condition != null && condition.WriteOnParse))
				{
					selected = p;
					if (attrib.IsDefaultValueSpecified && currentArg >= args.Length)
					{
						// there is no more argument left for the parser
						// so we take the default value.
						return new Candidate(selected, null, attrib.Default, true);
					}
					else if (currentArg < args.Length)
					{
						selectedValue = Convert(p, args[currentArg], localization);
						if (selectedValue != null)
						{
							// The first alternative that converts wins. If none converts, the last
							// eligible alternative is returned with a null value.
							break;
						}
					}
				}
			}

			if (selected != null)
			{
				return new Candidate(selected, selectedValue, null, false);
			}
			return null;
		}

		private class Candidate
		{
			public PropertyInfo Property
			{
				get;
				private set;
			}

			public object Value
			{
				get;
				private set;
			}

			public object DefaultValue
			{
				get;
				private set;
			}

			public bool IsDefaultValueSpecified
			{
				get;
				private set;
			}

			public Candidate(
				PropertyInfo info,
				object value,
				object defaultValue,
				bool isDefaultValueSpecified)
			{
				this.Property = info;
				this.Value = value;
				this.DefaultValue = defaultValue;
				this.IsDefaultValueSpecified = isDefaultValueSpecified;
			}
		}

		/// <summary>
		/// An error that occurs while arguments remain means an unparseable value, while running
		/// out of arguments means some are missing.
		/// </summary>
		private static string GetErrorMessage(int current, int maxLength)
		{
			if (current < maxLength)
			{
				return "unknown value";
			}
			else
			{
				return "missing arguments";
			}
		}

		private void WriteOnParseOperation(PropertyInfo selected)
		{
			var condition = Get<ConditionAttribute>(selected);
			if (condition != null && condition.WriteOnParse)
			{
				var conditionProp = this.GetType().GetProperty(condition.Property);
				conditionProp.SetValue(this, condition.Value, null);
			}
		}

		private void RecordPropertyWriteOperation(PropertyInfo selected)
		{
			var attrib = Get<ParameterAttribute>(selected);
			if (attrib.RecordTo != null)
			{
				var conditionProp = this.GetType().GetProperty(attrib.RecordTo);
				// By default the record holds the chosen property's name, which ToArgumentStrings
				// compares against to pick the alternative again.
				object recordValue = selected.Name;
				if (attrib.RecordValue != null)
				{
					recordValue = attrib.RecordValue;
				}
				conditionProp.SetValue(this, recordValue, null);
			}
		}

		/// <summary>
        /// Returns the formula that shall be used as overriding header formula
        /// for this instance. By default it will simply return the default formula generated
		/// by Chromeleon.
		/// </summary>
		public virtual string GetHeaderFormula(VariableCall call)
		{
			return call.DefaultHeader;
		}

		/// <summary>
		/// Returns the formula that shall be used as overriding header formula
		/// for this instance. By default it will simply return the dimension of
		/// the calculated value.
		/// </summary>
		public virtual string GetUnitFormula(VariableCall call)
		{
			return call.DefaultUnit;
		}

		private bool IsConditionTrue(ConditionAttribute condition)
		{
			if (condition != null)
			{
				// m_AllProperties is null until Properties has been read.
				var required = this.m_AllProperties.FirstOrDefault(p => p.Name.Equals(condition.Property));
				if (required == null)
				{
					throw new InvalidOperationException(string.Format(
						Resources.ERR_MISSING_PROPERTY, condition.Property,
						this.GetType().FullName));
				}
				var value = required.GetValue(this, null);
				// Throws if condition.Value is null.
				return condition.Value.Equals(value);
			}
			return true;
		}

		/// <summary>
        /// Returns the custom attribute of a PropertyInfo
		/// </summary>
		public static T Get<T>(PropertyInfo info)
		{
			// Inherited attributes are included, and only the first match is returned.
			var result = info.GetCustomAttributes(typeof(T), true);

			if (result.Length > 0)
			{
				return (T)result[0];
			}

			return default(T);
		}
	}
}
