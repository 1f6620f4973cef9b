using System;

namespace Mivotor.Common.Serialization
{
    /// <summary>
    /// Writes an enum value by its name. A name the enum does not hold (written by a newer version)
    /// reads as the enum's <c>UnknownEnumValue</c> member where it has one.
    /// </summary>
    [CmDataContract]
    public class EnumSerializationAdapter<T> : ICmSerializable where T : struct
    {
        private const string ValueName = "Value";
        private const string UnknownName = "UnknownEnumValue";

        public EnumSerializationAdapter()
        {
        }

        public EnumSerializationAdapter(T value)
        {
            Value = value;
        }

        public T Value { get; set; }

        public void ReadFrom(ICmSerializationSource source)
        {
            string name;
            if (source.ReadString(ValueName, out name, true))
            {
                T value;
                if (Enum.TryParse(name, false, out value) &&
                    (Enum.IsDefined(typeof(T), value) || typeof(T).IsDefined(typeof(FlagsAttribute), false)))
                    Value = value;
                else if (Enum.IsDefined(typeof(T), UnknownName))
                    Value = (T)Enum.Parse(typeof(T), UnknownName);
                else
                    throw new System.Runtime.Serialization.SerializationException(
                        "'" + name + "' is not a value of " + typeof(T).Name);
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(ValueName, Value.ToString());
        }
    }
}
