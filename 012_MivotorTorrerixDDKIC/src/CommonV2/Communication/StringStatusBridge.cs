using System.Reflection;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Provides a method to set the value of an <get><see cref="IProperty"/></get> object based upon a byte[].
    /// </summary>
    internal class StringStatusBridge : Mivotor.Torrerix.DDK.IC.Common.IStatusBridge
    {
        /// <summary>
        /// The length given at construction sets DataSize, so this array must not be swapped for
        /// one of another size before DataSize is read.
        /// </summary>
        private readonly char[] m_Value;
        
        public StringStatusBridge(int length)
        {
            m_Value = new char[length];
        }
        
        /// <summary>
        /// Gets or sets the <see cref="PropertyInfo"/> to update.
        /// </summary>
        public PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// Gets or sets the object for the PropertyInfo to bind to.
        /// </summary>
        public object Target { get; set; }

        /// <summary>
        /// Gets the size of the data that is received.
        /// </summary>
        public int DataSize
        {
            get
            {
                return m_Value.Length;
            }
        }

        /// <summary>
        /// Updates the property.
        /// </summary>
        /// <param name="data">The data to use to update the property.</param>
        public void UpdateProperty(byte[] data)
        {
            if (PropertyInfo == null || Target == null)
            {
                throw new System.InvalidOperationException("StatusBridge not initialized");
            }

            // The conversion goes to its own array, so DataSize keeps the configured length. When
            // conversion fails the property is left unchanged.
            char[] value;
            if (ByteConverterHelper.TryConvertToValue(data, out value))
            {
                // Fixed-length replies are padded with NUL characters; trimming them means
                // "AB\0\0" becomes "AB".
                string result = new string(value).TrimEnd('\0');
                
                // An IStringProperty is updated in place; any other property type is assigned the
                // plain string by reflection.
                if (PropertyInfo.PropertyType == typeof(IStringProperty))
                {
                    var property = PropertyInfo.GetValue(Target, null) as IStringProperty;
                    property.Update(result);
                }
                else
                {
                    PropertyInfo.SetValue(Target, result, null);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IPropertyConverter"/> associated with this <see cref="IStatusBridge"/>.
        /// </summary>
        public IPropertyConverter PropertyConverter
        {
            get
            {
                // A new converter is made on every access, sized to the current DataSize.
                return new FirmwareStringPropertyConverter(DataSize);
            }
        }
    }
}
