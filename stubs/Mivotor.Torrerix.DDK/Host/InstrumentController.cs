// Stand-in for the platform's instrument controller: a plain in-memory host that loads one driver
// through the DDK, keeps the devices, symbols and values it creates, raises the host's events when
// told to, records audit messages and takes the driver offline when it asks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Host
{
    public class InstrumentController : IDDK
    {
        private readonly List<Device> m_Devices = new List<Device>();
        private readonly List<string> m_Audits = new List<string>();
        private readonly object m_Lock = new object();

        public InstrumentController(IDriver driver, TextWriter output = null)
        {
            Driver = driver;
            Output = output ?? TextWriter.Null;
        }

        public IDriver Driver { get; }

        /// <summary>Where property updates, audit messages and host messages are printed as they come.</summary>
        public TextWriter Output { get; }

        public IList<Device> Devices { get { return m_Devices; } }

        public bool Connected { get; private set; }

        /// <summary>False: a property update is printed only when its value changed (drivers that poll).</summary>
        public bool PrintRepeatedValues { get; set; } = true;

        /// <summary>Audit messages as "Level: text", in the order they came.</summary>
        public IList<string> Audits
        {
            get { lock (m_Lock) return m_Audits.ToList(); }
        }

        public void Init()
        {
            // The host creates the drivers' ports first; a driver binds its devices to them in Init.
            (Driver as IPortProvidingDriver)?.InitPorts(this);
            Driver.Init(this);
        }

        public void Connect()
        {
            Driver.Connect();
            Connected = true;
            Print("connected");
        }

        public void Disconnect()
        {
            // Called by the driver once it has disconnected itself (both drivers here close their
            // link first): the host takes it offline and does not call its Disconnect again.
            Print("driver asked to disconnect");
            lock (m_Lock)
                Connected = false;
            Print("disconnected");
        }

        public void DisconnectDriver()
        {
            lock (m_Lock)
            {
                if (!Connected)
                    return;
                Connected = false;
            }
            Driver.Disconnect();
            Print("disconnected");
        }

        public IDevice CreateDevice(string name, string helpText)
        {
            return Add(new Device(this, name, helpText, string.Empty));
        }

        public IFractionCollection CreateFractionCollection(string name, string prefix, bool integratedEngine, int maximumNumberOfDetectionChannels)
        {
            return (IFractionCollection)Add(new FractionCollection(this, name, prefix, maximumNumberOfDetectionChannels));
        }

        public ITypeInt CreateInt(int minimum, int maximum)
        {
            return new IntType(minimum, maximum);
        }

        public ITypeDouble CreateDouble(double minimum, double maximum, int digits)
        {
            return new DoubleType(minimum, maximum, digits);
        }

        public ITypeString CreateString(int length)
        {
            return new StringType(length);
        }

        public IChannel CreateChannel(string name, string helpText, ITypeDouble signalType)
        {
            return (IChannel)Add(new Channel(this, name, helpText, (DoubleType)signalType));
        }

        public IList<InputPort> InputPorts { get; } = new List<InputPort>();

        public IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name)
        {
            var port = new InputPort(this, name);
            InputPorts.Add(port);
            return port;
        }

        /// <summary>No other driver runs in this controller, so no port is there to connect to.</summary>
        public IPort AllocatePort(IPortUsingDriver driver, PortTypes type, string link)
        {
            return null;
        }

        public string GetInstrumentName(InstrumentID instrument)
        {
            return instrument.ToString();
        }

        /// <summary>Answers from this controller's symbols ("symbol.property"); Found is false for others.</summary>
        public void RequestPropertyValue(string instrument, string symbol, string property, RequestPropertyValueCallback callback)
        {
            var found = FindSymbol(symbol + "." + property) as Property;
            callback(new RequestPropertyValueArgs(found != null, found?.ValueText));
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Audit(level, "DDK", text);
        }

        public int? InstrumentMap { get { return 1; } }

        public ServerVersionInfo ServerVersion { get; } = new ServerVersionInfo(7);

        private Device Add(Device device)
        {
            m_Devices.Add(device);
            return device;
        }

        internal void Audit(AuditLevel level, string source, string text)
        {
            string line = LevelName(level) + ": " + text;
            lock (m_Lock)
                m_Audits.Add(line);
            Print("audit " + source + " " + line);
        }

        internal static string LevelName(AuditLevel level)
        {
            return Enum.IsDefined(typeof(AuditLevel), level) ? level.ToString() : ((int)level).ToString(CultureInfo.InvariantCulture);
        }

        internal void Print(string line)
        {
            lock (Output)
            {
                Output.WriteLine(line);
                Output.Flush();
            }
        }

        /// <summary>All symbols of all devices, by full name ("Device.Symbol").</summary>
        public IEnumerable<Symbol> Symbols
        {
            get { return m_Devices.SelectMany(d => d.Symbols); }
        }

        /// <summary>Finds a symbol by its full name, or by its own name when that is unique.</summary>
        public Symbol FindSymbol(string name)
        {
            var exact = Symbols.FirstOrDefault(s => s.FullName == name);
            if (exact != null)
                return exact;
            var byName = Symbols.Where(s => s.Name == name).ToList();
            return byName.Count == 1 ? byName[0] : null;
        }

        /// <summary>Sets a property as a user would, outside a run.</summary>
        public void SetProperty(string name, string value)
        {
            var context = new RunContext(RunKind.Manual, null);
            switch (FindSymbol(name))
            {
                case DoubleProperty doubleProperty:
                    doubleProperty.Set(doubleProperty.Type.Parse(value), context);
                    return;
                case StringProperty stringProperty:
                    stringProperty.Set(value, context);
                    return;
            }
            var property = FindSymbol(name) as IntProperty ?? throw new ArgumentException("no writable int property " + name);
            property.Set(property.Type.Parse(value), context);
        }

        /// <summary>Ramps a double property from start to end over minutes, as a user's ramp outside a run.</summary>
        public void Ramp(string name, string start, string end, double minutes)
        {
            var property = FindSymbol(name) as DoubleProperty ?? throw new ArgumentException("no double property " + name);
            property.Ramp(property.Type.Parse(start), property.Type.Parse(end), minutes, new RunContext(RunKind.Manual, null), false);
        }

        /// <summary>
        /// Preflights a batch of sample injections (a sequence): BatchPreflightBegin, then
        /// BatchPreflightEnd with one entry per injection.
        /// </summary>
        public void BatchPreflight(int injections)
        {
            var batch = new Batch(Enumerable.Range(0, injections).Select(i => new RunContext(RunKind.PreExecCheck, null) { IsSample = true }).ToList());
            foreach (var device in m_Devices.ToList())
                device.RaiseBatchPreflight(true, new BatchPreflightEventArgs(batch));
            foreach (var device in m_Devices.ToList())
                device.RaiseBatchPreflight(false, new BatchPreflightEventArgs(batch));
        }

        private class Batch : IBatchPreflight
        {
            public Batch(IList<RunContext> contexts)
            {
                Entries = contexts.Select(c => (IBatchEntry)new Entry(c)).ToList();
            }

            public IEnumerable<IBatchEntry> Entries { get; }

            private class Entry : IBatchEntry
            {
                public Entry(IRunContext context)
                {
                    RunContext = context;
                }

                public IRunContext RunContext { get; }
            }
        }

        /// <summary>Raises the devices' sync event (the run reached a program time).</summary>
        public void Sync(double minutes)
        {
            foreach (var device in m_Devices.ToList())
                device.RaiseSync(new RuntimeEventArgs(new RetentionTime(minutes, false)));
        }

        /// <summary>Runs a command as a user would; arguments as "name=value".</summary>
        public void RunCommand(string name, IEnumerable<string> arguments)
        {
            var command = FindSymbol(name) as Command ?? throw new ArgumentException("no command " + name);
            command.Run(command.ParseArguments(arguments), new RunContext(RunKind.Manual, null), false);
        }

        public void Broadcast(Broadcast broadcast)
        {
            foreach (var device in m_Devices.ToList())
                device.RaiseBroadcast(new BroadcastEventArgs(broadcast));
        }

        public void SequenceEnd()
        {
            foreach (var device in m_Devices.ToList())
                device.RaiseSequenceEnd(new SequencePreflightEventArgs());
        }

        /// <summary>start, switch or end collecting in a tube, on every fraction collection device.</summary>
        public void Collect(string what, int tube)
        {
            foreach (var fraction in m_Devices.OfType<FractionCollection>().ToList())
                fraction.RaiseCollect(what, new FractionCollectionEventArgs(tube));
        }

        /// <summary>
        /// Preflights a program: steps "[minutes:]Symbol=value" (property) or
        /// "[minutes:]Command(name=value,...)"; steps without a time are in the initial section.
        /// Raises Begin, then per time Latch, the steps and Sync, then End, and TransferPreflightToRun
        /// unless it is only a semantic check or the preflight found errors.
        /// </summary>
        public void Preflight(RunKind kind, IEnumerable<string> steps)
        {
            Preflight(kind, steps, false);
        }

        /// <summary>The same, for the program of a sample injection when sample is true.</summary>
        public void Preflight(RunKind kind, IEnumerable<string> steps, bool sample)
        {
            var context = new RunContext(kind, null) { IsSample = sample };
            int auditsBefore = Audits.Count;
            var parsed = steps.Select(ProgramStep.Parse).ToList();
            var devices = m_Devices.ToList();
            foreach (var d in devices) d.RaisePreflight("Begin", new PreflightEventArgs(context));
            foreach (var group in parsed.GroupBy(s => s.Time).OrderBy(g => g.Key ?? double.MinValue))
            {
                context.ProgramTime = new RetentionTime(group.Key ?? 0.0, group.Key == null);
                foreach (var d in devices) d.RaisePreflight("Latch", new PreflightEventArgs(context));
                foreach (var step in group)
                    step.Preflight(this, context);
                foreach (var d in devices) d.RaisePreflight("Sync", new PreflightEventArgs(context));
            }
            foreach (var d in devices) d.RaisePreflight("End", new PreflightEventArgs(context));
            if (kind == RunKind.SemanticCheck)
                return;
            // A run does not start when its preflight found errors.
            if (Audits.Skip(auditsBefore).Any(a => a.StartsWith("Error:", StringComparison.Ordinal) || a.StartsWith("Abort:", StringComparison.Ordinal)))
            {
                Print("preflight failed: the run does not start");
                return;
            }
            foreach (var d in devices) d.RaisePreflight("TransferPreflightToRun", new PreflightEventArgs(context));
        }

        private class ProgramStep
        {
            public double? Time;
            public string Symbol;
            public string Value;
            public List<string> Arguments;

            public static ProgramStep Parse(string text)
            {
                var step = new ProgramStep();
                int colon = text.IndexOf(':');
                if (colon > 0 && double.TryParse(text.Substring(0, colon), NumberStyles.Float, CultureInfo.InvariantCulture, out double minutes))
                {
                    step.Time = minutes;
                    text = text.Substring(colon + 1);
                }
                int paren = text.IndexOf('(');
                int equals = text.IndexOf('=');
                if (paren > 0 && (equals < 0 || paren < equals))
                {
                    step.Symbol = text.Substring(0, paren);
                    step.Arguments = text.Substring(paren + 1).TrimEnd(')').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                else if (equals > 0)
                {
                    step.Symbol = text.Substring(0, equals);
                    step.Value = text.Substring(equals + 1);
                }
                else
                {
                    step.Symbol = text;
                    step.Arguments = new List<string>();
                }
                return step;
            }

            public void Preflight(InstrumentController controller, RunContext context)
            {
                var symbol = controller.FindSymbol(Symbol) ?? throw new ArgumentException("no symbol " + Symbol);
                if (symbol is Command command)
                    command.Run(command.ParseArguments(Arguments), context, true);
                else if (symbol is IntProperty property)
                    property.Preflight(property.Type.Parse(Value), context);
                else if (symbol is DoubleProperty doubleProperty)
                    doubleProperty.Preflight(doubleProperty.Type.Parse(Value), context);
                else if (symbol is StringProperty stringProperty)
                    stringProperty.Preflight(Value, context);
                else
                    throw new ArgumentException(Symbol + " can't be set in a program");
            }
        }
    }
}
