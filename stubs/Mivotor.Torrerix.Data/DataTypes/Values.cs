// Stand-in for the platform's typed values (Mivotor.Torrerix.Common.DataTypes): a value knows its
// type, and a numeric type its default unit and its named discrete values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Torrerix.Common.DataTypes
{
    public interface IType : ICloneable
    {
    }

    public interface IDiscreteValue<T>
    {
        string Name { get; }
        T Value { get; }
    }

    public class DiscreteValue<T> : IDiscreteValue<T>
    {
        public DiscreteValue(string name, T value) { Name = name; Value = value; }
        public string Name { get; }
        public T Value { get; }
    }

    public class DiscreteValueCollection<T> : List<IDiscreteValue<T>>
    {
        public IDiscreteValue<T> FindByName(string name)
        {
            return Find(item => string.Equals(item.Name, name, StringComparison.Ordinal));
        }
    }

    /// <summary>A type whose settings can be taken over from another type of its kind.</summary>
    public interface IUpdatableType
    {
        void Update(IType other);
    }

    public interface ITypeNumeric : IType
    {
        string DefaultUnit { get; }
        DiscreteValueCollection<double> DiscreteValues { get; }
    }

    public class TypeNumeric : ITypeNumeric, IUpdatableType
    {
        /// <summary>The smallest and largest value allowed; null for no limit.</summary>
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }

        public void Update(IType other)
        {
            var numeric = other as TypeNumeric;
            if (numeric == null) return;
            Minimum = numeric.Minimum;
            Maximum = numeric.Maximum;
        }

        public TypeNumeric() : this("Numeric", string.Empty) { }
        public TypeNumeric(string name, string defaultUnit) { Name = name; DefaultUnit = defaultUnit ?? string.Empty; }
        public string Name { get; set; }
        public string DefaultUnit { get; set; }
        public DiscreteValueCollection<double> DiscreteValues { get; } = new DiscreteValueCollection<double>();
        public object Clone()
        {
            var clone = new TypeNumeric(Name, DefaultUnit) { Minimum = Minimum, Maximum = Maximum };
            clone.DiscreteValues.AddRange(DiscreteValues);
            return clone;
        }
    }

    public class TypeString : IType, IUpdatableType
    {
        public TypeString() { Name = "String"; }
        public TypeString(int maxLength, string defaultValue) : this() { MaxLength = maxLength; DefaultValue = defaultValue; }
        public string Name { get; set; }
        /// <summary>The longest text allowed; null for no limit.</summary>
        public int? MaxLength { get; set; }
        public string DefaultValue { get; set; }
        public object Clone() { return new TypeString { Name = Name, MaxLength = MaxLength, DefaultValue = DefaultValue }; }

        public void Update(IType other)
        {
            var text = other as TypeString;
            if (text != null) MaxLength = text.MaxLength;
        }

        public override bool Equals(object obj)
        {
            var other = obj as TypeString;
            return other != null && other.Name == Name && other.MaxLength == MaxLength;
        }

        public override int GetHashCode() { return (Name ?? string.Empty).GetHashCode() ^ MaxLength.GetHashCode(); }
    }

    public interface IValue : ICloneable
    {
        IType ChromeleonType { get; }
        /// <summary>The value as text, as a grid or an editor binds it.</summary>
        string BindingValue { get; set; }
    }

    public class StringValue : IValue
    {
        public StringValue() : this(string.Empty) { }
        public StringValue(string value) { Value = value; }
        public string Value { get; set; }
        public IType ChromeleonType { get; } = new TypeString();
        public string BindingValue { get { return Value; } set { Value = value; } }
        public object Clone() { return new StringValue(Value); }
        public override string ToString() { return Value ?? string.Empty; }

        public static implicit operator string(StringValue value) { return value?.Value; }
    }

    /// <summary>A number of a numeric type; a value that names a discrete value shows its name.</summary>
    public class NumericValue : IValue, IFormattable
    {
        public NumericValue() : this(null, new TypeNumeric()) { }
        public NumericValue(double? value, ITypeNumeric type) { Value = value; Type = type; }
        public double? Value { get; set; }
        public ITypeNumeric Type { get; set; }
        public IType ChromeleonType { get { return Type; } }

        public string BindingValue
        {
            get { return Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
            set
            {
                double number;
                Value = double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? number : null;
            }
        }

        public object Clone() { return new NumericValue(Value, Type); }
        public static explicit operator double(NumericValue value) { return value.Value.Value; }
        public static explicit operator int(NumericValue value) { return (int)value.Value.Value; }
        public static bool operator ==(NumericValue value, Mivotor.Torrerix.Data.InjectionStatus status) { return !ReferenceEquals(value, null) && value.Value == (int)status; }
        public static bool operator !=(NumericValue value, Mivotor.Torrerix.Data.InjectionStatus status) { return !(value == status); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!Value.HasValue)
                return "n.a.";
            if (Type != null)
                foreach (IDiscreteValue<double> discrete in Type.DiscreteValues)
                    if (discrete.Value == Value.Value) return discrete.Name;
            return Value.Value.ToString(format, formatProvider);
        }

        public override string ToString() { return ToString(null, CultureInfo.CurrentCulture); }

        /// <summary>A status value compared with a data status (the injection's Status holds the status number).</summary>
        public static bool operator ==(NumericValue value, Mivotor.Torrerix.Data.DataStatus status)
        {
            return value != null && value.Value.HasValue && value.Value.Value == (double)status;
        }

        public static bool operator !=(NumericValue value, Mivotor.Torrerix.Data.DataStatus status)
        {
            return !(value == status);
        }
    }

    public class DateTimeOffsetValue : IValue
    {
        public DateTimeOffset? Value { get; set; }
        public IType ChromeleonType { get; } = new TypeString { Name = "DateTimeOffset" };
        public string BindingValue
        {
            get { return ToString(); }
            set
            {
                DateTimeOffset time;
                Value = DateTimeOffset.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out time) ? time : null;
            }
        }
        public object Clone() { return new DateTimeOffsetValue { Value = Value }; }
        public override string ToString() { return Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
    }
}
