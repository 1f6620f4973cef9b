using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Mivotor.Torrerix.Discovery.Interfaces.Addressing;
using Mivotor.Torrerix.Instruments.Server;

namespace Brimerel.Chromeleon.Sii.Utilities
{
    /// <summary>
    /// The instrument server channels of the connected SDK instruments; an instrument counts as
    /// connected while it has one.
    /// </summary>
    internal static class InstrumentControllerConnection
    {
        private static readonly Dictionary<IInstrument, IWcfInstrument> s_Connections = new Dictionary<IInstrument, IWcfInstrument>();

        /// <summary>Opens a channel to the instrument on its server (again, if it had one).</summary>
        internal static void Add(IInstrument instrument)
        {
            var wcfInstrument = Addressing.PreferredInstrumentChannel(Util.GetHostName(instrument.ServerName), instrument.Name);
            lock (s_Connections)
            {
                s_Connections[instrument] = wcfInstrument;
            }
        }

        internal static void Remove(IInstrument instrument)
        {
            if (instrument == null)
            {
                return;
            }

            lock (s_Connections)
            {
                s_Connections.Remove(instrument);
            }
        }

        internal static bool IsConnected(IInstrument instrument)
        {
            lock (s_Connections)
            {
                return instrument != null && s_Connections.ContainsKey(instrument);
            }
        }

        /// <summary>The instrument's channel, or null while it is not connected.</summary>
        internal static IWcfInstrument GetWcfInstrument(IInstrument instrument)
        {
            lock (s_Connections)
            {
                IWcfInstrument wcfInstrument;
                return instrument != null && s_Connections.TryGetValue(instrument, out wcfInstrument) ? wcfInstrument : null;
            }
        }
    }
}
