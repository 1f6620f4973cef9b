/*
 * Describes grid columns and reads and writes their values on row objects by reflection.
 * ColumnSchema holds one column's settings. ColumnMapperCollection keeps an ordered list of
 * schemas, looked up by position or by exact name. Its GetValue and SetValue resolve a column name
 * to a public instance property of the row object's runtime type. Subclasses may override GetValue
 * and SetValue while still calling the protected property helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.GridExtensions.Common
{
    /// <summary>One column: its name (the row object's property), caption, editing and display settings.</summary>
    public class ColumnSchema
    {
        /// <summary>
        /// Chains to the five-argument form with an empty ValueFormat, which in turn makes the
        /// column visible with width 0.
        /// </summary>
        public ColumnSchema(string name, string caption, bool readOnly, bool unbound)
            : this(name, caption, readOnly, unbound, string.Empty) { }

        public ColumnSchema(string name, string caption, bool readOnly, bool unbound, string valueFormat)
            : this(name, caption, readOnly, unbound, valueFormat, true, 0) { }

        public ColumnSchema(string name, string caption, bool readOnly, bool unbound, string valueFormat, bool visible, int width)
        {
            Name = name;
            Caption = caption;
            ReadOnly = readOnly;
            Unbound = unbound;
            ValueFormat = valueFormat;
            Visible = visible;
            Width = width;
        }

        /// <summary>
        /// Name has a private setter because it is the key used by the name indexer and by the
        /// property lookup.
        /// </summary>
        public string Name { get; private set; }
        public string Caption { get; set; }
        public bool ReadOnly { get; set; }
        public bool Unbound { get; set; }
        public string ValueFormat { get; set; }
        public bool Visible { get; set; }
        /// <summary>The column's width in pixels; 0 leaves the grid's default.</summary>
        public int Width { get; set; }
    }

    public interface IColumnMapper : IEnumerable<ColumnSchema>
    {
        ColumnSchema this[string columnName] { get; }
        ColumnSchema this[int index] { get; }
        int Count { get; }
        object GetValue(string columnName, object data);
        bool SetValue(string columnName, object data, object newValue);
    }

    public class ColumnMapperCollection : IColumnMapper
    {
        private readonly List<ColumnSchema> m_Columns = new List<ColumnSchema>();

        /// <summary>
        /// Returns the live list, so adding or removing here changes what the indexers, Count and
        /// enumeration see.
        /// </summary>
        public List<ColumnSchema> Columns { get { return m_Columns; } }

        /// <summary>The column of that name, or null.</summary>
        public ColumnSchema this[string columnName]
        {
            // Ordinal, case-sensitive comparison; when names repeat, the first column in list
            // order wins.
            get { return m_Columns.FirstOrDefault(column => string.Equals(column.Name, columnName, StringComparison.Ordinal)); }
        }

        public ColumnSchema this[int index] { get { return m_Columns[index]; } }

        public int Count { get { return m_Columns.Count; } }

        public virtual object GetValue(string columnName, object data) { return GetPropertyValue(columnName, data); }

        public virtual bool SetValue(string columnName, object data, object newValue) { return SetPropertyValue(columnName, data, newValue); }

        /// <summary>The value of the row object's public property of the column's name, or null when it has none.</summary>
        protected object GetPropertyValue(string columnName, object data)
        {
            var property = FindProperty(columnName, data);
            // A write-only property also reads as null, so null does not tell an absent column
            // from a null value.
            return property == null || !property.CanRead ? null : property.GetValue(data, null);
        }

        /// <summary>Sets the row object's property; false when it has no such writable property or the value does not convert.</summary>
        protected bool SetPropertyValue(string columnName, object data, object newValue)
        {
            var property = FindProperty(columnName, data);
            if (property == null || !property.CanWrite)
                return false;
            try
            {
                // Nullable properties convert to their underlying type, so the string "5" can set
                // an int? property to 5.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Null and values already of the target type pass unchanged. Others go through
                // Convert.ChangeType with the current culture, so "1,5" gives 1.5 under a culture
                // with a comma decimal separator.
                object value = newValue == null || type.IsInstanceOfType(newValue) ? newValue : Convert.ChangeType(newValue, type, System.Globalization.CultureInfo.CurrentCulture);
                property.SetValue(data, value, null);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                // Only conversion failures become false; anything else, such as an exception from
                // the property setter, propagates.
                return false;
            }
        }

        private static PropertyInfo FindProperty(string columnName, object data)
        {
            // The lookup uses the runtime type, so rows of different classes each resolve their
            // own property. Null data or an empty name gives no property.
            return data == null || string.IsNullOrEmpty(columnName) ? null : data.GetType().GetProperty(columnName, BindingFlags.Public | BindingFlags.Instance);
        }

        public IEnumerator<ColumnSchema> GetEnumerator() { return m_Columns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
