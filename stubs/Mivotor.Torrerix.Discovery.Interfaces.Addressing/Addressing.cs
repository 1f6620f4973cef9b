// Stand-in for the instrument server's addressing (channel factory) that Brimerel.Chromeleon.Sii
// uses; compiled into Brimerel.Chromeleon.Sii itself, because the part 007 class of the same name
// is another one. It opens channels to the in-process instrument server stand-in on the named host.
using System.ServiceModel;
using Mivotor.Torrerix.Instruments.Server;

namespace Mivotor.Torrerix.Discovery.Interfaces.Addressing
{
    public enum CertificateVersions
    {
        Version3,
        Version6
    }

    public static class Addressing
    {
        public enum InstrumentBindingVersions
        {
            Version3,
            Version6
        }

        /// <summary>A duplex DX control channel to the server whose events go to the callback.</summary>
        public static IWcfInstrumentDxControl PreferredInstrumentDxControlChannel(string server, IWcfInstrumentDxControlCallback callback, InstrumentBindingVersions binding, CertificateVersions certificateVersion)
        {
            return FindServer(server).OpenDxControlChannel(callback);
        }

        /// <summary>A channel to the named instrument of the server; like a WCF channel it is made without calling the server, its calls fail while the server is down.</summary>
        public static IWcfInstrument PreferredInstrumentChannel(string server, string instrumentName)
        {
            var instrument = FindServer(server).GetInstrument(instrumentName);
            if (instrument == null)
            {
                throw new EndpointNotFoundException("No instrument " + instrumentName + " on " + server + ".");
            }

            return instrument;
        }

        private static InstrumentServer FindServer(string server)
        {
            var found = InstrumentServer.Find(server);
            if (found == null)
            {
                throw new EndpointNotFoundException("No instrument server on " + server + ".");
            }

            return found;
        }
    }
}
