using System;
using Brimerel.Chromeleon.Sii.Implementation;
using Brimerel.Chromeleon.Sii.Interfaces;
using Brimerel.Chromeleon.Sii.Properties;

namespace Brimerel.Chromeleon.Sii
{
    /// <summary>
    /// Entry of the library: creates and connects instruments and owns the SDK logon scope they share.
    /// </summary>
    public static class SiiCtrl
    {
        private static readonly SdkScopeManager s_SdkScopeManager = new SdkScopeManager();

        public static ISdkScopeManager GetSdkScopeManager()
        {
            return s_SdkScopeManager;
        }

        /// <summary>
        /// Creates the configured instrument and connects it; throws SiiControlException when it is not
        /// found or the connection fails. Dispose the instrument when done.
        /// </summary>
        public static ISiiInstrument CreateInstrument(SiiConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (string.IsNullOrEmpty(configuration.InstrumentName))
            {
                throw new SiiControlException(Resource.ERR_ParameterInstrumentName);
            }

            if (string.IsNullOrEmpty(configuration.InstrumentServer))
            {
                throw new SiiControlException(Resource.ERR_ParamServerName);
            }

            var instrument = new Instrument(new Dependencies(), configuration);
            try
            {
                instrument.Connect();
            }
            catch
            {
                instrument.Dispose();
                throw;
            }

            return instrument;
        }
    }
}
