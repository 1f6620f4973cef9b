using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>
    /// Provides helper methods to convert between device firmware values and 
    /// Chromeleon <see cref="T:IProperty"/> values.
    /// </summary>
    public static class PropertyConverterHelper
    {
        /// <summary>
        /// Serial numbers are exchanged as fixed-length firmware strings of 32 characters.
        /// </summary>
        public static readonly IPropertyConverter SerialNumberConverter = new FirmwareStringPropertyConverter(32);
        public static readonly IPropertyConverter IdStringConverter = new FirmwareStringPropertyConverter(CommonConstants.ModelVariantSize);

        /// <summary>
        /// Custom converters are kept apart from the defaults; both tables are keyed by the device
        /// type and hold converters as object, so each lookup must test the entry against the
        /// wanted converter interface.
        /// </summary>
        private static readonly Dictionary<Type, Object> s_CustomConverters = new Dictionary<Type, object>();
        /// <summary>
        /// Every default reads the value through GetValueOrDefault, so a null integer or double
        /// becomes 0. Narrowing casts are unchecked, so an int of 300 read as byte gives 44, and a
        /// ulong above int.MaxValue is written to the property as a negative int.
        /// </summary>
        private static readonly Dictionary<Type, Object> s_DefaultConverters = new Dictionary<Type, Object>
        {
            {typeof(byte), new PropertyConverter<byte>(ps => (byte) ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update(nv))},
            {typeof(bool), new PropertyConverter<bool>(ps => ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault() != 0, (p, nv) => ((IIntProperty) p).Update(nv ? 1 : 0))},
            {typeof(char), new PropertyConverter<char>(ps => (char) ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update(nv))},
            {typeof(double), new PropertyConverter<double>(ps => ((SetDoublePropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IDoubleProperty) p).Update(nv))},
            {typeof(float), new PropertyConverter<float>(ps => (float) ((SetDoublePropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IDoubleProperty) p).Update(nv))},
            {typeof(int), new PropertyConverter<int>(ps => ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update(nv))},
            {typeof(long), new PropertyConverter<long>(ps => ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update((int) nv))},
            {typeof(short), new PropertyConverter<short>(ps => (short) ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update(nv))},
            {typeof(uint), new PropertyConverter<uint>(ps => (uint)((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty)p).Update((int)nv))},
            {typeof(ulong), new PropertyConverter<ulong>(ps => (ulong)((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty)p).Update((int)nv))},
            {typeof(ushort), new PropertyConverter<ushort>(ps => (ushort) ((SetIntPropertyEventArgs) ps).NewValue.GetValueOrDefault(), (p, nv) => ((IIntProperty) p).Update(nv))},
            {typeof(string), new PropertyConverter<string>(ps => ((SetStringPropertyEventArgs) ps).NewValue, (p, nv) => ((IStringProperty) p).Update(nv))},
            {typeof(FirmwareString), new PropertyConverter<FirmwareString>(ps => new FirmwareString(((SetStringPropertyEventArgs) ps).NewValue), (p, nv) => ((IStringProperty) p).Update(nv.ToString(CultureInfo.InvariantCulture)))}
        };

        /// <summary>
        /// Registers a custom converter for specified device type.
        /// </summary>
        /// <remarks>
        /// <para>Registers a custom converter function for converting from a Chromeleon <see cref="T:IProperty"/> to a 
        /// device type.</para>
        /// <para>If a converter already exists it will be overriden.</para>
        /// </remarks>
        /// <typeparam name="T">The device <see cref="Type"/> to convert to.</typeparam>
        /// <param name="fromPropertyConversion">The converter function to be used for converting from a Chromeleon <see cref="T:IProperty"/> to type T.</param>
        public static void SetCustomConverter<T>(Func<SetPropertyEventArgs, T> fromPropertyConversion)
        {
            // Only a from-property function is given here, so the stored converter may have no way
            // to update a property; an existing entry for T is replaced.
            s_CustomConverters[typeof(T)] = new PropertyConverter<T>(fromPropertyConversion);
        }

        /// <summary>
        /// Gets the IPropertyConverter instance for the specified device type.
        /// </summary>
        /// <typeparam name="T">The device <see cref="Type"/> to convert to.</typeparam>
        /// <returns>An <see cref="IPropertyConverter"/> instance for the specified model type.</returns>
        /// <exception cref="InvalidOperationException">Thrown when there is no <see cref="IPropertyConverter"/> available for the specified type.</exception>
        public static IPropertyConverter GetConverter<T>()
        {
            // Defaults are searched before custom converters, so a custom converter for a type
            // that already has a default is never returned.
            foreach (var converters in Converters)
            {
                // An entry for T that is not an IPropertyConverter is skipped and the search moves
                // on to the next table.
                if (converters.ContainsKey(typeof(T)) && (converters[typeof(T)] is IPropertyConverter converter))
                    return converter;
            }

            // This is only reached when neither table has a usable converter for T.
            throw new InvalidOperationException("No known PropertyConverter for this type.");
        }
        
        /// <summary>
        /// Tries to read a TValue from the event args; returns false, with value left at default,
        /// when no converter of type IPropertyConverter&lt;TValue&gt; exists or every matching
        /// converter throws.
        /// </summary>
        public static bool TryConvertToValue<TValue>(this SetPropertyEventArgs args, out TValue value)
        {
            foreach (var converters in Converters)
            {
                if (converters.ContainsKey(typeof(TValue)) && converters[typeof(TValue)] is IPropertyConverter<TValue> converter)
                {
                    // Any exception, including a failed cast of args to the wrong event args type,
                    // is swallowed so the next table can be tried.
                    try
                    {
                        value = converter.FromProperty(args);
                        return true;
                    }
                    catch { /* ignored */ }
                }
            }

            value = default(TValue);
            return false;
        }
        
        /// <summary>
        /// Pushes a TValue into the property; returns false instead of throwing when no converter
        /// fits or every update attempt fails.
        /// </summary>
        public static bool TryUpdateProperty<TValue>(IProperty property, TValue value)
        {
            foreach (var converters in Converters)
            {
                if (converters.ContainsKey(typeof(TValue)) &&
                    converters[typeof(TValue)] is IPropertyConverter<TValue> converter)
                {
                    try
                    {
                        // A failing update in the default table falls through to a custom
                        // converter of the same type, if one exists.
                        converter.UpdateProperty(property, value);
                        return true;
                    }
                    catch { /* ignored */ }
                }
            }

            return false;
        }

        /// <summary>
        /// Registers a custom converter for specified device type.
        /// </summary>
        /// <remarks>
        /// <para>Registers a custom converter function for converting from a Chromeleon <see cref="T:IProperty"/> to a 
        /// device type and an action for updating the Chromeleon <see cref="T:IProperty"/>.</para>
        /// <para>If a converter already exists it will be overriden.</para>
        /// </remarks>
        /// <typeparam name="T">The device <see cref="Type"/> to convert to.</typeparam>
        /// <param name="fromPropertyConversion">The converter function to be used for converting from a Chromeleon <see cref="T:IProperty"/> to type T.</param>
        /// <param name="updatePropertyAction">The action to be used for updating a <see cref="T:IProperty"/> with the correct device type.</param>
        public static void SetCustomConverter<T>(Func<SetPropertyEventArgs, T> fromPropertyConversion, Action<IProperty, T> updatePropertyAction)
        {
            // Replaces any earlier custom converter for T, including one set by the
            // single-argument overload.
            s_CustomConverters[typeof(T)] = new PropertyConverter<T>(fromPropertyConversion, updatePropertyAction);
        }

        /// <summary>
        /// A new array is built on each access; its order sets lookup priority, defaults first and
        /// custom second.
        /// </summary>
        private static IEnumerable<Dictionary<Type, object>> Converters
        {
            get { return new[] {s_DefaultConverters, s_CustomConverters}; }
        }
    }
}
