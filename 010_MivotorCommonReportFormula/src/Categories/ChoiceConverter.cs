/*
 * Maps enum values to localized display names and to formula strings, using ChoiceAttribute
 * markers on the enum fields. Each ChoiceAttribute looks up its display text in a resource type
 * when it is built. ChoiceConverter reads every field's attribute once, in its constructor, into a
 * dictionary. It then answers conversions in both directions from that dictionary, falling back to
 * EnumHelper when a value has no attribute or when no display name matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Mivotor.Common.Utilities;

namespace Mivotor.Common.ReportFormula.Categories
{
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class ChoiceAttribute : DescriptionAttribute
	{
		public ChoiceAttribute(String formulaString, String name, Type resource)
		{
			this.FormulaString = formulaString;
			this.Name = name;
			this.Resource = resource;
			// DescriptionValue is the backing value of DescriptionAttribute, so Description and
			// DisplayName both return this resource text; it is looked up only once, here.
			this.DescriptionValue = this.GetResourceString(this.Name);
		}

		private String GetResourceString(String name)
		{
			var resMgr = new ResourceManager(this.Resource);
			var ret = resMgr.GetString(name);
			return ret;
		}

		/// <summary>
		/// Free user data, read back through ChoiceConverter.GetTagObject.
		/// </summary>
		public Object Tag
		{
			get;
			set;
		}

		public String FormulaString
		{
			get;
			private set;
		}

		public Type Resource
		{
			get;
			private set;
		}

		public String Name
		{
			get;
			private set;
		}

		public String DisplayName
		{
			get
			{
				return this.DescriptionValue;
			}
		}
	}

	public class ChoiceConverter : EnumConverter
	{
		private Type m_EnumType;
		private Dictionary<Enum, ChoiceAttribute> m_EnumAttributes = new Dictionary<Enum, ChoiceAttribute>();

		public ChoiceConverter(Type type)
			: base(type)
		{
			this.m_EnumType = type;
			foreach (Enum val in Enum.GetValues(this.m_EnumType))
			{
				// A field without ChoiceAttribute still gets an entry, holding null, which the
				// lookups below skip. Two fields sharing one numeric value make Add throw on the
				// duplicate key.
				var options = (ChoiceAttribute)EnumHelper.GetEnumAttribute(val, typeof(ChoiceAttribute));
				this.m_EnumAttributes.Add(val, options);
			}
		}

		public override Object ConvertFrom(
			ITypeDescriptorContext context,
			CultureInfo culture,
			Object value)
		{
			if (value is String)
			{
				return this.GetEnumValueByDisplayName((String)value);
			}
			if (value is Enum)
			{
				return this.GetEnumDescription((Enum)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override Object ConvertTo(
			ITypeDescriptorContext context,
			CultureInfo culture,
			Object value,
			Type destinationType)
		{
			if ((value is Enum) && (destinationType == typeof(String)))
			{
				return this.GetEnumDescription((Enum)value);
			}
			if ((value is String) && (destinationType == this.m_EnumType))
			{
				return this.GetEnumValueByDisplayName((String)value);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		private String GetEnumDescription(Enum value)
		{
			// An entry may exist with a null attribute, in which case this falls back to the
			// helper description.
			if (this.m_EnumAttributes.ContainsKey(value) && this.m_EnumAttributes[value] != null)
			{
				return this.m_EnumAttributes[value].DisplayName;
			}
			else
			{
				return EnumHelper.GetEnumDescription(value);
			}
		}

		private Object GetEnumValueByDisplayName(
			String description)
		{
			foreach (KeyValuePair<Enum, ChoiceAttribute> entry in this.m_EnumAttributes)
			{
				// Display names are compared case-sensitively under the current culture, and the
				// first match in dictionary order wins; otherwise EnumHelper resolves the text.
				if (entry.Value != null && entry.Value.DisplayName.Equals(description, StringComparison.CurrentCulture))
				{
					return entry.Key;
				}
			}
			return EnumHelper.GetEnumValue(description, this.m_EnumType);
		}

		public object GetFromFormulaString(String formula)
		{
			foreach (KeyValuePair<Enum, ChoiceAttribute> entry in this.m_EnumAttributes)
			{
				// Formula strings match ignoring case, so "abc" finds an entry declared as "ABC";
				// null means no match, which ChoiceHelper.Parse passes on unchanged.
				if (entry.Value != null && entry.Value.FormulaString.Equals(formula, StringComparison.CurrentCultureIgnoreCase))
				{
					return entry.Key;
				}
			}
			return null;
		}

		public String GetFormulaString(Enum value)
		{
			// Unlike GetEnumDescription there is no fallback here; the entry for the value must
			// hold a ChoiceAttribute.
			return this.m_EnumAttributes[value].FormulaString;
		}


		public object GetTagObject(Enum value)
		{
			return this.m_EnumAttributes[value].Tag;
		}
	}
}
