/*
 * Turns a runtime element type into an IStatusBridge backed by StatusBridge closed over that type.
 * It does this through a static table of factory lambdas, so each call builds a fresh instance.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    internal static class StatusBridgeFactory
    {
        public static IStatusBridge CreateStatusBridge(Type firmwareType)
        {
            // A type missing from the table, such as typeof(bool) or typeof(decimal), falls
            // through to the ArgumentException. A null argument makes the dictionary lookup itself
            // throw ArgumentNullException.
            if (s_Builders.ContainsKey(firmwareType))
                return s_Builders[firmwareType]();

            throw new ArgumentException("Unknown type", "firmwareType");
        }

        /// <summary>
        /// Keys must be exact types; subclasses or nullable forms like typeof(int?) are not
        /// matched.
        /// </summary>
        static readonly Dictionary<Type, Func<IStatusBridge>>
        s_Builders = new Dictionary<Type, Func<IStatusBridge>>
        {
            { typeof (char), () => new StatusBridge<char>   () },
            { typeof (byte), () => new StatusBridge<byte>   () },
            { typeof (short), () => new StatusBridge<short>  () },
            { typeof (ushort), () => new StatusBridge<ushort> () },
            { typeof (int), () => new StatusBridge<int>    () },
            { typeof (uint), () => new StatusBridge<uint>   () },
            { typeof (long), () => new StatusBridge<long>   () },
            { typeof (ulong), () => new StatusBridge<ulong>  () },
            { typeof (float), () => new StatusBridge<float>  () },
            { typeof (double), () => new StatusBridge<double> () },
        };
    }
}
