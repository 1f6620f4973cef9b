/*
 * Describes one injection: its id, volume, position, method name, status, type and a
 * caller-supplied tag. It also exposes its method's properties and whether that method is
 * compatible, with the incompatible steps listed as a separate call.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

    public interface ISiiInjection
    {
        string Id { get; }

        ValueUnitPair Volume { get; }

        string Position { get; }

        string MethodName { get; }

        SiiInjectionStatus Status { get; }

        SiiInjectionType Type { get; }

        object Tag { get; }
        
        ISiiMethodProperties GetMethodProperties();

        bool IsMethodCompatible { get; }
        List<IStep> GetIncompatibleMethodSteps();
    }
}
