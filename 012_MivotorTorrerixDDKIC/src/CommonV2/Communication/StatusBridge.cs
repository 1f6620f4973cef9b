using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;
using System.Globalization;
using System.Reflection;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Provides a method to set the value of an <get><see cref="IProperty"/></get> object based upon a TFirmwareType.
    /// </summary>
    internal class StatusBridge<TFirmwareType>
        : Mivotor.Torrerix.DDK.IC.Common.IStatusBridge
        where TFirmwareType : new()
    {
        private TFirmwareType m_Value;
        /// <summary>
        /// Static per closed generic type, so the transmit size is computed once for each
        /// TFirmwareType and then shared by all bridges.
        /// </summary>
        private static int? s_DataSize;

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
                // A value that reports its own Size takes priority over the size cached for the
                // type.
                var transmittable = m_Value as ITransmittable;
                return transmittable == null ? GetDataSize() : transmittable.Size;
            }
        }

        private static int GetDataSize()
        {
            // The transmit size is computed lazily on the first call.
            if (!s_DataSize.HasValue || s_DataSize == null)
            {
                s_DataSize = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.GetTransmitSize<TFirmwareType>();
            }

            return s_DataSize.Value;
        }

        /// <summary>
        /// Updates the <see cref="IProperty"/>.
        /// </summary>
        /// <param name="data">The data to use to update the <see cref="IProperty"/>.</param>
        public void UpdateProperty(byte[] data)
        {
            if (PropertyInfo == null || Target == null)
            {
                throw new System.InvalidOperationException("StatusBridge not initialized");
            }

            // Checked before any update so the error names the property rather than failing later
            // as a null reference.
            if (PropertyInfo.GetValue(Target, null) == null)
            {
                throw new System.InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.UpdatePropertyNullError, PropertyInfo.Name));
            }

            // Integer and double properties are converted from the firmware type directly; m_Value
            // is not touched on these paths.
            if (PropertyInfo.PropertyType == typeof(IIntProperty))
            {
                var property = PropertyInfo.GetValue(Target, null) as IIntProperty;
                property.Update(DriverHelper.ConvertValue<TFirmwareType, int>(data));
            }
            else if (PropertyInfo.PropertyType == typeof(IDoubleProperty))
            {
                var property = PropertyInfo.GetValue(Target, null) as IDoubleProperty;
                property.Update(DriverHelper.ConvertValue<TFirmwareType, double>(data));
            }
            else
            {
                // Other property types receive the converted firmware value itself, and are left
                // unchanged when conversion fails.
                if (ByteConverterHelper.TryConvertToValue(data, out m_Value))
                {
                    PropertyInfo.SetValue(Target, m_Value, null);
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
                // Throws InvalidOperationException when no converter is registered for
                // TFirmwareType.
                return PropertyConverterHelper.GetConverter<TFirmwareType>();
            }
        }
    }
}
