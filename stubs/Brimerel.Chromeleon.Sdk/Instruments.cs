// Stand-in for the SDK's instrument access: the instruments of the in-process instrument servers,
// their symbol trees, ready check results and audit trail messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Mivotor.Torrerix.Instruments.Server;
using ServerAuditLevel = Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
    /// <summary>Lists the instruments of every instrument server that is up.</summary>
    public class InstrumentAccess : IInstrumentAccess
    {
        private static readonly Dictionary<ServerInstrument, Instrument> s_Instruments = new Dictionary<ServerInstrument, Instrument>();

        public IEnumerable<IInstrument> Instruments
        {
            get
            {
                lock (s_Instruments)
                {
                    var list = new List<IInstrument>();
                    foreach (var server in InstrumentServer.Servers.Where(s => !s.IsDown))
                    {
                        foreach (var serverInstrument in server.Instruments)
                        {
                            Instrument instrument;
                            if (!s_Instruments.TryGetValue(serverInstrument, out instrument))
                            {
                                instrument = new Instrument(serverInstrument);
                                s_Instruments[serverInstrument] = instrument;
                            }

                            list.Add(instrument);
                        }
                    }

                    return list;
                }
            }
        }
    }

    public class Instrument : IInstrument
    {
        private readonly ServerInstrument m_ServerInstrument;

        internal Instrument(ServerInstrument serverInstrument)
        {
            m_ServerInstrument = serverInstrument;
            Connection = Progress.NotStarted;
            RootSymbol = BuildSymbols(serverInstrument.Definition);
        }

        public Mivotor.Torrerix.Instruments.Client.Instrument Adaptee
        {
            get { return m_ServerInstrument.Client; }
        }

        public string Name
        {
            get { return m_ServerInstrument.Name; }
        }

        public string ServerName
        {
            get { return m_ServerInstrument.Server.HostName; }
        }

        public Uri ApplicationUri
        {
            get { return new Uri("net.tcp://" + ServerName + "/Instruments/" + Uri.EscapeDataString(Name)); }
        }

        public Progress Connection { get; private set; }

        public string Error { get; private set; }

        public ISymbol RootSymbol { get; private set; }

        public IAsyncResult BeginConnect(AsyncCallback callback, object state)
        {
            if (m_ServerInstrument.Server.IsDown || InstrumentServer.Find(ServerName) == null)
            {
                Connection = Progress.Failed;
                Error = "The instrument server " + ServerName + " does not answer.";
            }
            else
            {
                Connection = Progress.Completed;
                Error = null;
            }

            var result = new CompletedResult(state);
            if (callback != null)
            {
                callback(result);
            }

            return result;
        }

        public void Disconnect()
        {
            Connection = Progress.NotStarted;
        }

        public IEnumerable<string> GetInjectDeviceNames()
        {
            return m_ServerInstrument.Definition.InjectDeviceNames.ToList();
        }

        public ISamplerPositions GetSamplerPositions()
        {
            return new SamplerPositions { Positions = m_ServerInstrument.Definition.SamplerPositions.ToList() };
        }

        public INumericType GetInjectVolumeType()
        {
            var definition = m_ServerInstrument.Definition;
            return new NumericType(definition.VolumeUnit, 3, definition.MinimumVolume, definition.MaximumVolume);
        }

        public bool TryGetPropertyValue(string name, PropertyValueFormatOption option, out string value)
        {
            value = null;
            try
            {
                return m_ServerInstrument.GetPropertyValues(new PropertyValuesRequestParameters(option == PropertyValueFormatOption.Converted)).TryGetValue(name, out value);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                return false;
            }
        }

        public override string ToString()
        {
            return Name + " on " + ServerName;
        }

        /// <summary>Channels (with AcqOn/AcqOff and their signal), then devices from the symbol paths.</summary>
        private static ISymbol BuildSymbols(InstrumentDefinition definition)
        {
            var root = new Symbol(definition.Name);
            foreach (var channel in definition.Channels)
            {
                root.Items.Add(new Channel(channel));
            }

            foreach (var path in definition.Symbols)
            {
                var parent = root;
                foreach (var part in path.Split('.'))
                {
                    var child = parent.Items.OfType<Symbol>().FirstOrDefault(s => s.Name == part);
                    if (child == null)
                    {
                        child = new Symbol(part);
                        parent.Items.Add(child);
                    }

                    parent = child;
                }
            }

            return root;
        }

        private class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        private class SamplerPositions : ISamplerPositions
        {
            public IEnumerable<string> Positions { get; set; }
        }
    }

    internal class Symbol : ISymbol
    {
        public Symbol(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public List<ISymbol> Items { get; } = new List<ISymbol>();
        public IEnumerable<ISymbol> Children { get { return Items; } }
    }

    internal class Channel : Symbol, IChannel
    {
        public Channel(ChannelDefinition definition)
            : base(definition.Name)
        {
            Is3DChannel = definition.Is3D;
            EvaluationType = definition.IsDiagnostic ? ChannelEvaluationType.Diagnostic : ChannelEvaluationType.Evaluation;
            SignalProperty = new NumericProperty("Signal", new NumericType(definition.Unit, definition.Digits, definition.Minimum, definition.Maximum));
            Items.Add(SignalProperty);
            Items.Add(new Symbol("AcqOn"));
            Items.Add(new Symbol("AcqOff"));
        }

        public bool Is3DChannel { get; private set; }
        public ChannelEvaluationType EvaluationType { get; private set; }
        public ISymbol SignalProperty { get; private set; }
    }

    internal class NumericProperty : Symbol, INumericProperty
    {
        public NumericProperty(string name, INumericType type)
            : base(name)
        {
            CmType = type;
        }

        public INumericType CmType { get; private set; }
    }

    internal class NumericType : INumericType, IValueRange
    {
        public NumericType(string unit, int digits, double minimum, double maximum)
        {
            Unit = unit;
            Digits = digits;
            Minimum = minimum;
            Maximum = maximum;
        }

        public string Unit { get; private set; }
        public int Digits { get; private set; }
        public IValueRange Range { get { return this; } }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
    }

    public class ReadyCheckResults : IReadyCheckResults
    {
        public ReadyCheckResults(IEnumerable<Mivotor.Torrerix.Instruments.Server.Interfaces.ReadyCheckResultItem> items)
        {
            Items = items.Select(item => (IReadyCheckResultItem)new ReadyCheckResultItem(item)).ToList();
        }

        public IEnumerable<IReadyCheckResultItem> Items { get; private set; }
    }

    public class ReadyCheckResultItem : IReadyCheckResultItem
    {
        public ReadyCheckResultItem(Mivotor.Torrerix.Instruments.Server.Interfaces.ReadyCheckResultItem item)
        {
            switch (item.Level)
            {
                case ServerAuditLevel.Error:
                    Level = AuditLevel.Critical;
                    break;
                case ServerAuditLevel.ErrorAck:
                    Level = AuditLevel.CriticalAck;
                    break;
                case ServerAuditLevel.Warning:
                    Level = AuditLevel.Warning;
                    break;
                default:
                    Level = AuditLevel.Normal;
                    break;
            }

            DeviceName = item.DeviceName;
            Message = item.Message;
        }

        public AuditLevel Level { get; private set; }
        public string DeviceName { get; private set; }
        public string Message { get; private set; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Data
{
    public class AuditTrailMessage : IAuditTrailMessage
    {
        public AuditTrailMessage(Mivotor.InstrumentServerInterfaces.OnlineAuditTrailMessage message)
        {
            Id = message.Id;
            Time = message.Time;
            Level = message.Level;
            Text = message.Text;
        }

        public string Id { get; private set; }
        public DateTime Time { get; private set; }
        public string Level { get; private set; }
        public string Text { get; private set; }

        public override string ToString()
        {
            return Time.ToString("HH:mm:ss") + " " + Level + ": " + Text;
        }
    }
}

namespace Brimerel.Chromeleon.Sdk.Common
{
    using Brimerel.Chromeleon.Sdk.Data;
    using Brimerel.Chromeleon.Sdk.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
    using Brimerel.Chromeleon.Sdk.Types;

    /// <summary>The SDK's entry points.</summary>
    public static class CmSdk
    {
        private static readonly ItemFactory s_ItemFactory = new ItemFactory();
        private static readonly InstrumentAccess s_InstrumentAccess = new InstrumentAccess();
        private static readonly UnitConverter s_UnitConverter = new UnitConverter();
        private static readonly ILogon s_Logon = new UserManagement.Logon();

        public static IItemFactory GetItemFactory() { return s_ItemFactory; }
        public static ITypeFactory GetTypeFactory() { return new TypeFactory(); }
        public static IInstrumentAccess GetInstrumentAccess() { return s_InstrumentAccess; }
        public static IUnitConverter GetUnitConverter() { return s_UnitConverter; }
        public static ILogon Logon { get { return s_Logon; } }
    }
}
