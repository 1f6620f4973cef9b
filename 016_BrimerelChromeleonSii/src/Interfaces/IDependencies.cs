/*
 * Groups the instrument callback, scope manager and SDK proxy that internal code obtains through
 * one dependency source.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    internal interface IDependencies
    {
        ISiiInstrumentCallback GetInstrumentCallback();

        ISdkScopeManager GetSdkScopeManager();

        ICmSdkProxy GetCmSdkProxy();
    }
}
