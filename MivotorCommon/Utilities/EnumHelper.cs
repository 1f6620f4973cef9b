using System;
using System.ComponentModel;
using System.Reflection;

namespace Mivotor.Common.Utilities
{
    /// <summary>Reads the attributes on enum fields: the description shown for a value, and back.</summary>
    public static class EnumHelper
    {
        /// <summary>The attribute of the given type on the value's field; null when there is none.</summary>
        public static Attribute GetEnumAttribute(Enum value, Type attributeType)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : Attribute.GetCustomAttribute(field, attributeType);
        }

        /// <summary>The text of the value's DescriptionAttribute, else the value's name.</summary>
        public static string GetEnumDescription(this Enum value)
        {
            var description = GetEnumAttribute(value, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>The value whose description or name is the given text; ArgumentException when none is.</summary>
        public static object GetEnumValue(string description, Type enumType)
        {
            foreach (Enum value in Enum.GetValues(enumType))
            {
                if (GetEnumDescription(value) == description)
                    return value;
            }
            return Enum.Parse(enumType, description);
        }
    }
}
