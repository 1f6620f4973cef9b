// Stand-in for the platform's typed values (Mivotor.Torrerix.Common.DataTypes): a value knows its
// type, and a numeric type its default unit and its named discrete values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Torrerix.Common.DataTypes
{
    public interface IType : ICloneable
    {
        string Name { get; }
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

    public interface ITypeNumeric : IType
    {
        string DefaultUnit { get; }
        DiscreteValueCollection<double> DiscreteValues { get; }
    }

    public class TypeNumeric : ITypeNumeric
    {
        public TypeNumeric() : this("Numeric", string.Empty) { }
        public TypeNumeric(string name, string defaultUnit) { Name = name; DefaultUnit = defaultUnit ?? string.Empty; }
        public string Name { get; set; }
        public string DefaultUnit { get; set; }
        public DiscreteValueCollection<double> DiscreteValues { get; } = new DiscreteValueCollection<double>();
        public object Clone()
        {
            var clone = new TypeNumeric(Name, DefaultUnit);
            clone.DiscreteValues.AddRange(DiscreteValues);
            return clone;
        }
    }

    public class TypeString : IType
    {
        public TypeString() { Name = "String"; }
        public string Name { get; set; }
        public object Clone() { return new TypeString { Name = Name }; }
    }

    public interface IValue
    {
        IType ChromeleonType { get; }
    }

    public class StringValue : IValue
    {
        public StringValue() : this(string.Empty) { }
        public StringValue(string value) { Value = value; }
        public string Value { get; set; }
        public IType ChromeleonType { get; } = new TypeString();
        public override string ToString() { return Value ?? string.Empty; }
    }

    /// <summary>A number of a numeric type; a value that names a discrete value shows its name.</summary>
    public class NumericValue : IValue, IFormattable
    {
        public NumericValue() : this(null, new TypeNumeric()) { }
        public NumericValue(double? value, ITypeNumeric type) { Value = value; Type = type; }
        public double? Value { get; set; }
        public ITypeNumeric Type { get; set; }
        public IType ChromeleonType { get { return Type; } }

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
    }

    public class DateTimeOffsetValue : IValue
    {
        public DateTimeOffset? Value { get; set; }
        public IType ChromeleonType { get; } = new TypeString { Name = "DateTimeOffset" };
        public override string ToString() { return Value.HasValue ? Value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
    }
}
