namespace Mivotor.Common.Serialization
{
    /// <summary>An object that writes a readable list of named properties (for display or a printed report).</summary>
    public interface ICmFormattedSerializable
    {
        void WriteTo(ICmFormattedSerializationTarget target);
    }

    /// <summary>Receives the readable properties of an <see cref="ICmFormattedSerializable"/>.</summary>
    public interface ICmFormattedSerializationTarget
    {
        void WriteProperty(string name, string value);
    }
}
