using System;

namespace Mivotor.Common.Utilities
{
    /// <summary>The place of a property in a property grid using <see cref="PropertiesDeluxeTypeConverter"/>.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
