// Stand-in for the instrument controller's devices (part of the in-memory host): keeps the symbols
// a driver creates and raises the device events the controller is told to raise.
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Host
{
    public class Device : IDevice
    {
        private readonly List<Symbol> m_Symbols = new List<Symbol>();

        internal Device(InstrumentController controller, string name, string helpText, string prefix)
        {
            Controller = controller;
            Name = name;
        }

        internal InstrumentController Controller { get; }
        public string Name { get; }
        public AuditLevel AuditLevel { get; set; }
        public IList<Symbol> Symbols { get { return m_Symbols; } }

        public event PreflightEventHandler OnPreflightBegin;
        public event PreflightEventHandler OnPreflightLatch;
        public event PreflightEventHandler OnPreflightSync;
        public event PreflightEventHandler OnPreflightEnd;
        public event PreflightEventHandler OnTransferPreflightToRun;
        public event BroadcastEventHandler OnBroadcast;
        public event SequencePreflightEventHandler OnSequenceEnd;
        public event BatchPreflightEventHandler OnBatchPreflightBegin;
        public event BatchPreflightEventHandler OnBatchPreflightEnd;
        public event RuntimeEventHandler OnSync;
        public event BroadcastEventHandler OnPreflightBroadcast;

        public int InstrumentMap { get { return 1; } }
        public bool ImmediateNotReady { get; set; }

        public void SetOwner(IDevice owner)
        {
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type)
        {
            return Add(new IntProperty(this, id.ToString(), string.Empty, (IntType)type));
        }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type)
        {
            return Add(new DoubleProperty(this, name, helpText, (DoubleType)type));
        }

        public IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName)
        {
            var type = new IntType(0, 1);
            type.AddNamedValue(falseName, 0);
            type.AddNamedValue(trueName, 1);
            return CreateProperty(name, helpText, type);
        }

        public IStruct CreateStruct(string name, string helpText)
        {
            return new Struct(this, name, helpText);
        }

        public IFlowHandler CreateFlowHandler(ITypeDouble flowType, int components, int flags)
        {
            return new FlowHandler(this, (DoubleType)flowType, components);
        }

        /// <summary>Adds a symbol the host made for the device (struct members, flow handler).</summary>
        internal T AddSymbol<T>(T symbol) where T : Symbol
        {
            return Add(symbol);
        }

        internal void RaiseBatchPreflight(bool begin, BatchPreflightEventArgs args)
        {
            (begin ? OnBatchPreflightBegin : OnBatchPreflightEnd)?.Invoke(args);
        }

        internal void RaiseSync(RuntimeEventArgs args)
        {
            OnSync?.Invoke(args);
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type)
        {
            return Add(new StringProperty(this, id.ToString(), string.Empty, (StringType)type));
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString type)
        {
            return Add(new StringProperty(this, name, helpText, (StringType)type));
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt type)
        {
            return Add(new IntProperty(this, name, helpText, (IntType)type));
        }

        public ICommand CreateCommand(string name, string helpText)
        {
            return Add(new Command(this, name, helpText));
        }

        public ICommand CreateStandardCommand(StandardCommandID id)
        {
            return Add(new Command(this, id.ToString(), string.Empty));
        }

        public void AuditMessage(AuditLevel level, string text)
        {
            Controller.Audit(level, Name, text);
        }

        private T Add<T>(T symbol) where T : Symbol
        {
            m_Symbols.Add(symbol);
            return symbol;
        }

        internal void RaisePreflight(string which, PreflightEventArgs args)
        {
            PreflightEventHandler handler;
            switch (which)
            {
                case "Begin": handler = OnPreflightBegin; break;
                case "Latch": handler = OnPreflightLatch; break;
                case "Sync": handler = OnPreflightSync; break;
                case "End": handler = OnPreflightEnd; break;
                default: handler = OnTransferPreflightToRun; break;
            }
            handler?.Invoke(args);
        }

        internal void RaiseBroadcast(BroadcastEventArgs args)
        {
            OnBroadcast?.Invoke(args);
        }

        internal void RaiseSequenceEnd(SequencePreflightEventArgs args)
        {
            OnSequenceEnd?.Invoke(args);
        }
    }

    /// <summary>A device with the host's fraction collection engine, which raises the collect events.</summary>
    public class FractionCollection : Device, IFractionCollection
    {
        internal FractionCollection(InstrumentController controller, string name, string prefix, int maximumNumberOfDetectionChannels)
            : base(controller, name, string.Empty, prefix)
        {
        }

        public string TrayDescription { get; private set; }
        public int TotalNumberInstalled { get; private set; }

        public event FractionCollectionEventHandler OnStartCollect;
        public event FractionCollectionEventHandler OnSwitchTube;
        public event FractionCollectionEventHandler OnEndCollect;

        public IRackLayoutDescriptionBuilder CreateRackLayoutDescriptionBuilder()
        {
            return new RackLayoutDescriptionBuilder();
        }

        public void WriteFractionTrayDescription(string description)
        {
            TrayDescription = description;
            Controller.Print(Name + " tray description: " + description);
        }

        public void SetTotalNumberInstalled(int tubes)
        {
            TotalNumberInstalled = tubes;
            Controller.Print(Name + " tubes installed: " + tubes.ToString(CultureInfo.InvariantCulture));
        }

        internal void RaiseCollect(string what, FractionCollectionEventArgs args)
        {
            switch (what)
            {
                case "start": OnStartCollect?.Invoke(args); break;
                case "switch": OnSwitchTube?.Invoke(args); break;
                case "end": OnEndCollect?.Invoke(args); break;
                default: throw new ArgumentException("collect start, switch or end");
            }
        }
    }
}
