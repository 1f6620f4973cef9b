/*
 * Converts a value of type T between property-change arguments, a property update and raw bytes.
 * It uses two delegates given at construction plus ByteConverterHelper for the byte form.
 * TryGetBytesFromProperty chains FromProperty into byte conversion, and TryUpdatePropertyFromBytes
 * goes the other way, from bytes into UpdateProperty.
 */
using System;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Converts from and into properties.
    /// </summary>
    /// <typeparam name="T">Property type.</typeparam>
    public class PropertyConverter<T> : IPropertyConverter<T>, IPropertyConverter
    {
        private readonly Func<SetPropertyEventArgs, T> m_FromPropertyConversion;
        private readonly Action<IProperty, T> m_UpdatePropertyAction;

        /// <summary>
        /// This constructor leaves the update action null, so an instance built this way supports
        /// only the property-to-value direction. On such an instance, UpdateProperty, and
        /// TryUpdatePropertyFromBytes once its conversion succeeds, throw NullReferenceException.
        /// </summary>
        public PropertyConverter(Func<SetPropertyEventArgs, T> fromPropertyConversion)
            :this(fromPropertyConversion, null)
        {
        }

        public PropertyConverter(Func<SetPropertyEventArgs, T> fromPropertyConversion, Action<IProperty, T> updatePropertyAction)
        {
            m_FromPropertyConversion = fromPropertyConversion;
            m_UpdatePropertyAction = updatePropertyAction;
        }
        
        public T FromProperty(SetPropertyEventArgs args)
        {
            return m_FromPropertyConversion.Invoke(args);
        }

        public void UpdateProperty(IProperty property, T value)
        {
            m_UpdatePropertyAction.Invoke(property, value);
        }

        public int FirmwareTransmitSize
        {
            get { return Mivotor.Torrerix.DDK.IC.Common.DriverHelper.GetTransmitSize<T>(); }
        }

        public Type FirmwareDataType
        {
            get { return typeof (T); }
        }

        /// <summary>
        /// A false result comes only from the byte conversion. FirmwareCommand.CreateCommand turns
        /// that false into InvalidOperationException.
        /// </summary>
        public bool TryGetBytesFromProperty(SetPropertyEventArgs args, out byte[] bytes)
        {
            return ByteConverterHelper.TryConvertToBytes((T)FromProperty(args), out bytes);
        }

        /// <summary>
        /// Null arguments throw. When the bytes cannot be converted to T, the property is left
        /// unchanged and false is returned.
        /// </summary>
        public bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
        {
            if (property == null) { throw new ArgumentNullException("property"); }
            if (bytes == null) { throw new ArgumentNullException("bytes"); }

            T result;
            if (ByteConverterHelper.TryConvertToValue(bytes, out result))
            {
                UpdateProperty(property, result);
                return true;
            }
            return false;
        }
    }
}
