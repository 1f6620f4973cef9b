/*
 * Each ICmSdkProxy member forwards straight to the matching static CmSdk member, with no state or
 * caching of its own. This gives code such as MethodCache an instance to hold in place of the
 * static class.
 */
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Utilities
{
    class CmSdkProxy : ICmSdkProxy
    {
        #region Implementation of ICmSdkProxy

        public IItemFactory GetItemFactory()
        {
            return CmSdk.GetItemFactory();
        }

        public ITypeFactory GetTypeFactory()
        {
            return CmSdk.GetTypeFactory();
        }

        public IInstrumentAccess GetInstrumentAccess()
        {
            return CmSdk.GetInstrumentAccess();
        }

        public IUnitConverter GetUnitConverter()
        {
            return CmSdk.GetUnitConverter();
        }

        /// <summary>
        /// Read from CmSdk on every access, not stored.
        /// </summary>
        public ILogon Logon { get { return CmSdk.Logon; } }

        #endregion
    }
}
