// Stand-in for the instrument server: an in-process server that holds instruments, hands out
// instrument and DX control channels, keeps each instrument's sequence queue, runs it through its
// stages, calls subscribers back in order and records signal points while an injection runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mivotor.Torrerix.Instruments.Client;

namespace Mivotor.Torrerix.Instruments.Server
{
    /// <summary>A channel of an instrument as the server describes it.</summary>
    public class ChannelDefinition
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public int Digits { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public bool IsDiagnostic { get; set; }
        public bool Is3D { get; set; }
    }

    /// <summary>What an instrument of the server consists of and how fast it runs.</summary>
    public class InstrumentDefinition
    {
        public string Name { get; set; }
        public List<InstrumentFeature> Features { get; set; } = new List<InstrumentFeature>();
        public List<ChannelDefinition> Channels { get; set; } = new List<ChannelDefinition>();
        /// <summary>Symbol paths besides the channels, e.g. "Pump.Flow" or "System.Continue".</summary>
        public List<string> Symbols { get; set; } = new List<string>();
        public List<string> InjectDeviceNames { get; set; } = new List<string>();
        public List<string> SamplerPositions { get; set; } = new List<string>();
        public double MinimumVolume { get; set; }
        public double MaximumVolume { get; set; }
        public string VolumeUnit { get; set; } = "µl";
        /// <summary>Real milliseconds one minute of method time takes.</summary>
        public int MillisecondsPerMinute { get; set; } = 1000;
        /// <summary>Real milliseconds each stage before the run takes, and a smart routine.</summary>
        public int StageMilliseconds { get; set; } = 30;
        /// <summary>Signal points per minute of method time.</summary>
        public int PointsPerMinute { get; set; } = 100;

        /// <summary>An HPLC with a sampler, a pump, a UV detector channel, a pressure channel and SmartX.</summary>
        public static InstrumentDefinition Hplc(string name)
        {
            var definition = new InstrumentDefinition
            {
                Name = name,
                Features = { InstrumentFeature.SmartX, InstrumentFeature.Compression },
                InjectDeviceNames = { "Sampler" },
                MinimumVolume = 0.1,
                MaximumVolume = 100,
                Symbols = { "System.Continue", "System.HoldMode", "Pump.Flow", "Pump.Pressure", "Sampler.Inject", "Sampler.Volume", "Sampler.Position" },
                Channels =
                {
                    new ChannelDefinition { Name = "UV_VIS_1", Unit = "mAU", Digits = 3, Minimum = -100, Maximum = 3000 },
                    new ChannelDefinition { Name = "PUMP_PRESSURE", Unit = "bar", Digits = 2, Minimum = 0, Maximum = 400, IsDiagnostic = true },
                },
            };
            for (var i = 1; i <= 10; i++)
            {
                definition.SamplerPositions.Add("RA" + i);
            }

            return definition;
        }
    }

    /// <summary>An in-process instrument server, found by its host name.</summary>
    public class InstrumentServer
    {
        private static readonly List<InstrumentServer> s_Servers = new List<InstrumentServer>();
        private readonly List<DxControlChannel> m_Channels = new List<DxControlChannel>();

        private InstrumentServer(string hostName, IEnumerable<InstrumentDefinition> instruments)
        {
            HostName = hostName;
            Instruments = instruments.Select(definition => new ServerInstrument(this, definition)).ToList();
        }

        public string HostName { get; private set; }
        public IList<ServerInstrument> Instruments { get; private set; }
        public bool IsDown { get; private set; }

        public static IList<InstrumentServer> Servers
        {
            get { lock (s_Servers) return s_Servers.ToList(); }
        }

        /// <summary>Starts a server on the given host and makes it findable.</summary>
        public static InstrumentServer Start(string hostName, params InstrumentDefinition[] instruments)
        {
            var server = new InstrumentServer(hostName, instruments);
            lock (s_Servers) s_Servers.Add(server);
            return server;
        }

        /// <summary>The server running on the given host (host names compare without case), or null.</summary>
        public static InstrumentServer Find(string hostName)
        {
            lock (s_Servers) return s_Servers.LastOrDefault(s => string.Equals(s.HostName, hostName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Stops the server's queues and removes it from the host.</summary>
        public void Shutdown()
        {
            foreach (var instrument in Instruments)
            {
                instrument.StopSequenceQueueImmediately();
            }

            lock (s_Servers) s_Servers.Remove(this);
        }

        /// <summary>The server stops answering: every open DX control channel faults and loses its subscription.</summary>
        public void GoDown()
        {
            IsDown = true;
            lock (m_Channels)
            {
                foreach (var channel in m_Channels)
                {
                    channel.Fault();
                }

                m_Channels.Clear();
            }
        }

        public void ComeUp()
        {
            IsDown = false;
        }

        public ServerInstrument GetInstrument(string name)
        {
            return Instruments.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens a duplex channel whose events go to the callback.</summary>
        public IWcfInstrumentDxControl OpenDxControlChannel(IWcfInstrumentDxControlCallback callback)
        {
            CheckUp();
            var channel = new DxControlChannel(this, callback);
            lock (m_Channels) m_Channels.Add(channel);
            return channel;
        }

        public void CheckUp()
        {
            if (IsDown)
            {
                throw new EndpointNotFoundException("The instrument server " + HostName + " does not answer.");
            }
        }
    }
}

namespace Mivotor.Torrerix.Instruments.Client
{
    using Mivotor.Torrerix.Instruments.Server;

    /// <summary>Stand-in for the instrument client library's view of a server instrument.</summary>
    public class Instrument
    {
        private readonly ServerInstrument m_ServerInstrument;

        public Instrument(ServerInstrument serverInstrument)
        {
            m_ServerInstrument = serverInstrument;
        }

        public bool SupportsFeature(InstrumentFeature feature)
        {
            return m_ServerInstrument.Definition.Features.Contains(feature);
        }
    }
}
