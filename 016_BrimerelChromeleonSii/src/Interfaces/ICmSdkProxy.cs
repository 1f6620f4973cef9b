/*
 * Gives internal code one interface for the SDK's item, type, instrument-access and
 * unit-conversion objects and its logon object, so callers need not reach the SDK directly.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

    internal interface ICmSdkProxy
    {
        IItemFactory GetItemFactory();

        ITypeFactory GetTypeFactory();

        IInstrumentAccess GetInstrumentAccess();

        IUnitConverter GetUnitConverter();

        ILogon Logon { get; }
    }
}
