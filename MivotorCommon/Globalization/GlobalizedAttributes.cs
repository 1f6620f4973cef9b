using System;

namespace Mivotor.Common.Globalization
{
    /// <summary>Names the resources (a ResourceManager base name in the type's assembly) for the type's display texts.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class GlobalizedTypeAttribute : Attribute
    {
        public string BaseName { get; set; }
    }

    /// <summary>Names the resource key of a property's display name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GlobalizedPropertyAttribute : Attribute
    {
        public string DisplayNameId { get; set; }
    }
}
