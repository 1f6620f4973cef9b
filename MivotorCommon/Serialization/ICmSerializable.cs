using System;
using System.Collections.Generic;
using System.Xml;

namespace Mivotor.Common.Serialization
{
    /// <summary>An object that writes and reads its own members through the CmData serializer.</summary>
    public interface ICmSerializable
    {
        void ReadFrom(ICmSerializationSource source);

        void WriteTo(ICmSerializationTarget target);
    }

    /// <summary>Reads the members of one CmData element (the root <c>CmData</c> or an object's element).</summary>
    public interface ICmSerializationSource
    {
        /// <summary>Defines set by the caller; nested objects see the same set.</summary>
        CmSerializationConditions Conditions { get; }

        /// <summary>Allows the type's contract name in a member's <c>type</c> attribute.</summary>
        void RegisterKnownObject(Type type);

        /// <summary>Whether the member is present and marked <c>null="true"</c>.</summary>
        bool IsNull(string name);

        /// <summary>Reads a string member; false when it is missing (a missing required member throws).</summary>
        bool ReadString(string name, out string value, bool required);

        /// <summary>Reads the XML held by a member written with <see cref="ICmSerializationTarget.WriteXmlData"/>.</summary>
        bool ReadXmlData(string name, out string xml, bool required);

        /// <summary>Reads a member into <paramref name="instance"/> (filled in place where it is an object or a list) and hands the result to <paramref name="value"/>.</summary>
        bool ReadObject<T>(string name, T instance, bool required, ref T value);

        /// <summary>Reads a member into <paramref name="instance"/>; returns the instance when the member is missing.</summary>
        T ReadObject<T>(string name, T instance, bool required);

        /// <summary>Reads a required member into <paramref name="instance"/>.</summary>
        T ReadObject<T>(string name, T instance);

        /// <summary>Reads a required object member whose <c>type</c> attribute names <typeparamref name="T"/> or a known type.</summary>
        T ReadKnownObject<T>(string name);

        /// <summary>The element's name (the member or sub-target name it was written under).</summary>
        string Name { get; }

        /// <summary>The element's child elements, each as a source (the sub-targets written with <see cref="ICmSerializationTarget.AddSubTarget"/>).</summary>
        IEnumerable<ICmSerializationSource> SubSources { get; }

        /// <summary>Reads a required string member.</summary>
        bool ReadString(string name, out string value);

        bool ReadDouble(string name, out double value, bool required);

        bool ReadBoolean(string name, out bool value, bool required);

        bool ReadInteger(string name, out int value, bool required);

        /// <summary>Reads a member as <typeparamref name="T"/> or a known type; an empty name reads this element itself. A missing optional member gives default(T).</summary>
        T ReadKnownObject<T>(string name, bool required);

        /// <summary>Reads a member as <typeparamref name="T"/> or a known type; <paramref name="defaultValue"/> when it is missing.</summary>
        T TryReadKnownObject<T>(string name, T defaultValue);
    }

    /// <summary>Writes the members of one CmData element.</summary>
    public interface ICmSerializationTarget
    {
        CmSerializationConditions Conditions { get; }

        void WriteString(string name, string value);

        /// <summary>Writes the XML element the reader stands on as the member's content.</summary>
        void WriteXmlData(string name, XmlReader reader);

        /// <summary>Writes a value, list, <see cref="ICmSerializable"/> or <see cref="CmDataContractAttribute"/> object; an empty name writes into this element itself.</summary>
        void WriteObject(string name, object value);

        void WriteDouble(string name, double value);

        void WriteBoolean(string name, bool value);

        void WriteInteger(string name, int value);

        /// <summary>Adds a child element named <paramref name="name"/> (several may share a name) and returns a target writing into it.</summary>
        ICmSerializationTarget AddSubTarget(string name);
    }

    /// <summary>A <see cref="CmDataContractAttribute"/> type that keeps the members it does not know on a round trip.</summary>
    public interface ICmExtensibleDataObject
    {
        CmExtensionDataObject ExtensionData { get; set; }
    }

    /// <summary>The members read that the contract does not hold, written back unchanged.</summary>
    public sealed class CmExtensionDataObject
    {
        internal readonly List<XmlElement> Members = new List<XmlElement>();
    }

    /// <summary>Named defines that serializable objects test to choose what they write and read.</summary>
    public sealed class CmSerializationConditions
    {
        private readonly Dictionary<string, string> m_Defines = new Dictionary<string, string>();

        public void AddDefine(string name, string value)
        {
            m_Defines[name] = value;
        }

        public bool IsDefined(string name)
        {
            return m_Defines.ContainsKey(name);
        }
    }
}
