using System;

namespace Mivotor.Common.Serialization
{
    /// <summary>Marks a class or struct whose <see cref="CmDataMemberAttribute"/> members are serialized.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class CmDataContractAttribute : Attribute
    {
        /// <summary>The name written in the type attribute of a member holding the contract; the type's name when not set.</summary>
        public string ContractName { get; set; }

        /// <summary>Name of a static method of the type that returns the types its members may hold.</summary>
        public string KnownTypes { get; set; }
    }

    /// <summary>Marks a field or property of a <see cref="CmDataContractAttribute"/> type as serialized.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public sealed class CmDataMemberAttribute : Attribute
    {
        public CmDataMemberAttribute()
        {
            IsRequired = true;
        }

        /// <summary>The element name written for the member; the member's name when not set.</summary>
        public string MemberName { get; set; }

        /// <summary>Whether reading fails when the member's element is missing.</summary>
        public bool IsRequired { get; set; }

        /// <summary>The type the value is written as, where it differs from the member's type.</summary>
        public Type SerializationType { get; set; }
    }
}
