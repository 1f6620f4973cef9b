/*
 * Builds the property list that a property grid shows for an object. GetProperties reads the
 * object's properties through TypeDescriptor, sorts them by order attribute and wraps each one in
 * a descriptor whose shown name may come from a resource file. The wrapper forwards all value
 * access to the original descriptor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using Mivotor.Common.Globalization;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Shows an object's properties in a property grid sorted by <see cref="PropertyOrderAttribute"/>
    /// (unordered ones last) with display names looked up by <see cref="GlobalizedPropertyAttribute"/>
    /// in the resources that the type's <see cref="GlobalizedTypeAttribute"/> names.
    /// </summary>
    public class PropertiesDeluxeTypeConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            Type type = value.GetType();
            var globalizedType = (GlobalizedTypeAttribute)Attribute.GetCustomAttribute(type, typeof(GlobalizedTypeAttribute));
            // When the type has no GlobalizedTypeAttribute there is no resource manager, and every
            // property keeps its own display name.
            var resources = globalizedType != null ? new ResourceManager(globalizedType.BaseName, type.Assembly) : null;

            var properties = TypeDescriptor.GetProperties(value, attributes, true).Cast<PropertyDescriptor>()
                .OrderBy(p => (p.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute)?.Order ?? Int32.MaxValue)
                .Select(p => (PropertyDescriptor)new GlobalizedPropertyDescriptor(p, resources));
            // The collection is created read-only.
            return new PropertyDescriptorCollection(properties.ToArray(), true);
        }

        private sealed class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor m_Inner;
            private readonly string m_DisplayName;

            public GlobalizedPropertyDescriptor(PropertyDescriptor inner, ResourceManager resources)
                : base(inner)
            {
                m_Inner = inner;
                var globalized = inner.Attributes[typeof(GlobalizedPropertyAttribute)] as GlobalizedPropertyAttribute;
                // The resource string named by DisplayNameId is used only when both the attribute
                // and the resources exist and the lookup returns a string; a missing key gives
                // null, which falls back to the inner descriptor's DisplayName.
                m_DisplayName = (globalized != null && resources != null ? resources.GetString(globalized.DisplayNameId) : null) ?? inner.DisplayName;
            }

            /// <summary>
            /// Only DisplayName differs from the wrapped descriptor; every other member forwards to
            /// it.
            /// </summary>
            public override string DisplayName => m_DisplayName;
            public override Type ComponentType => m_Inner.ComponentType;
            public override bool IsReadOnly => m_Inner.IsReadOnly;
            public override Type PropertyType => m_Inner.PropertyType;
            public override bool CanResetValue(object component) => m_Inner.CanResetValue(component);
            public override object GetValue(object component) => m_Inner.GetValue(component);
            public override void ResetValue(object component) => m_Inner.ResetValue(component);
            public override void SetValue(object component, object value) => m_Inner.SetValue(component, value);
            public override bool ShouldSerializeValue(object component) => m_Inner.ShouldSerializeValue(component);
        }
    }
}
