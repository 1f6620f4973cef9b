// Stand-in for more of the instrument controller's symbols (part of the in-memory host): double
// properties, structs, a pump's flow handler, detector channels that record the data points a
// driver delivers, and input ports.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Host
{
    public class DoubleProperty : Property, IDoubleProperty
    {
        internal DoubleProperty(Device device, string name, string helpText, DoubleType type) : base(device, name, helpText)
        {
            Type = type;
        }

        public DoubleType Type { get; }
        public ITypeDouble DataType { get { return Type; } }
        public double? Value { get; private set; }
        public override string ValueText { get { return Type.Format(Value); } }

        public void Update(double? value)
        {
            Value = value;
            Updated();
        }

        public void Set(double value, IRunContext context)
        {
            RaiseSet(new SetDoublePropertyEventArgs { NewValue = value, RunContext = context }, false);
        }

        public void Preflight(double value, IRunContext context)
        {
            RaiseSet(new SetDoublePropertyEventArgs { NewValue = value, RunContext = context }, true);
        }

        /// <summary>A ramp from start to end over the duration (minutes), as a program step.</summary>
        public void Ramp(double start, double end, double minutes, IRunContext context, bool preflight)
        {
            RaiseRamp(new SetDoubleRampEventArgs
            {
                StartValue = start,
                EndValue = end,
                RunContext = context,
                RetentionTime = context.ProgramTime,
                Duration = new RetentionTime(minutes, false),
            }, preflight);
        }

        public override string Describe()
        {
            return FullName + " = " + ValueText + "  " + Type.Describe() + (Writeable ? "" : " read-only");
        }
    }

    /// <summary>A struct's properties are the device's symbols "Struct.Property".</summary>
    public class Struct : IStruct
    {
        private readonly Device m_Device;

        internal Struct(Device device, string name, string helpText)
        {
            m_Device = device;
            Name = name;
        }

        public string Name { get; }
        public AuditLevel AuditLevel { get; set; }
        public IProperty DefaultGetProperty { get; set; }
        public IProperty DefaultSetProperty { get; set; }

        public IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type)
        {
            return m_Device.AddSymbol(new DoubleProperty(m_Device, Name + "." + name, helpText, (DoubleType)type));
        }

        public IIntProperty CreateProperty(string name, string helpText, ITypeInt type)
        {
            return m_Device.AddSymbol(new IntProperty(m_Device, Name + "." + name, helpText, (IntType)type));
        }

        public IStringProperty CreateProperty(string name, string helpText, ITypeString type)
        {
            return m_Device.AddSymbol(new StringProperty(m_Device, Name + "." + name, helpText, (StringType)type));
        }

        public IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type)
        {
            return CreateProperty(id.ToString(), string.Empty, type);
        }

        public IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type)
        {
            return CreateProperty(id.ToString(), string.Empty, type);
        }

        public IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type)
        {
            return CreateProperty(id.ToString(), string.Empty, type);
        }
    }

    /// <summary>A pump's flow: Flow.Nominal (set), Flow.Value (actual) and %A..%D of the solvent components.</summary>
    public class FlowHandler : IFlowHandler
    {
        internal FlowHandler(Device device, DoubleType flowType, int components)
        {
            FlowNominalProperty = device.AddSymbol(new DoubleProperty(device, "Flow.Nominal", "Set flow", flowType));
            FlowValueProperty = device.AddSymbol(new DoubleProperty(device, "Flow", "Actual flow", flowType));
            ComponentProperties = Enumerable.Range(0, components)
                .Select(i => (IDoubleProperty)device.AddSymbol(new DoubleProperty(device, "%" + (char)('A' + i), "Solvent component", new DoubleType(0, 100, 1) { Unit = "%" })))
                .ToArray();
        }

        public IDoubleProperty FlowNominalProperty { get; }
        public IDoubleProperty FlowValueProperty { get; }
        public IDoubleProperty[] ComponentProperties { get; }
    }

    /// <summary>A detector channel: records the data points the driver delivers while acquisition runs.</summary>
    public class Channel : Device, IChannel
    {
        private readonly List<DataPointEx> m_Points = new List<DataPointEx>();

        internal Channel(InstrumentController controller, string name, string helpText, DoubleType signalType)
            : base(controller, name, helpText, string.Empty)
        {
            TimeStepFactorProperty = CreateProperty("TimeStepFactor", "Time step factor", new IntType(1, 10000));
            TimeStepDivisorProperty = CreateProperty("TimeStepDivisor", "Time step divisor", new IntType(1, 10000));
            AverageProperty = CreateBooleanProperty("Average", "Average", "Off", "On");
            SignalFactorProperty = CreateProperty("SignalFactor", "Signal factor", new DoubleType(-1e9, 1e9, 9));
            SignalProperty = CreateProperty("Signal", "Signal", signalType);
            StepProperty = CreateProperty("Step", "Step (s)", new DoubleType(0, 100, 3) { Unit = "s" });
            MaxAutoStepProperty = CreateProperty("MaxAutoStep", "Maximum step (s)", new DoubleType(0, 100, 3) { Unit = "s" });
            AcquisitionStateProperty = CreateBooleanProperty("AcquisitionState", "Acquisition state", "Off", "On");
            AcquisitionOnCommand = CreateCommand("AcquisitionOn", "Starts data acquisition");
            AcquisitionOffCommand = CreateCommand("AcquisitionOff", "Stops data acquisition");
            // The host runs the acquisition: on starts a new recording, off ends it and tells the
            // driver the data is finished.
            AcquisitionOnCommand.OnCommand += args => { lock (m_Points) m_Points.Clear(); };
            AcquisitionOffCommand.OnCommand += args => OnDataFinished?.Invoke(new DataFinishedEventArgs());
        }

        public IIntProperty TimeStepDivisorProperty { get; }
        public IIntProperty TimeStepFactorProperty { get; }
        public IIntProperty AverageProperty { get; }
        public IDoubleProperty SignalFactorProperty { get; }
        public IDoubleProperty SignalProperty { get; }
        public IDoubleProperty StepProperty { get; }
        public IDoubleProperty MaxAutoStepProperty { get; }
        public IIntProperty AcquisitionStateProperty { get; }
        public ICommand AcquisitionOnCommand { get; }
        public ICommand AcquisitionOffCommand { get; }
        public string PhysicalQuantity { get; set; }
        public bool NeedsIntegration { get; set; }
        /// <summary>The driver said no more data comes (until new points arrive).</summary>
        public bool DataFinished { get; private set; }
        public event DataFinishedEventHandler OnDataFinished;

        /// <summary>The points delivered since the last AcquisitionOn.</summary>
        public IList<DataPointEx> Points
        {
            get { lock (m_Points) return m_Points.ToList(); }
        }

        /// <summary>Points at the channel's time step (factor/divisor seconds), raw values times SignalFactor.</summary>
        public void UpdateData(int firstPoint, int[] data)
        {
            double step = (TimeStepFactorProperty.Value ?? 1) / (double)(TimeStepDivisorProperty.Value ?? 1);
            double factor = SignalFactorProperty.Value ?? 1.0;
            UpdateDataEx(data.Select((value, i) => new DataPointEx((firstPoint + i) * step * 1000.0, value * factor)).ToArray());
        }

        public void UpdateDataEx(DataPointEx[] data)
        {
            DataFinished = false;
            int count;
            lock (m_Points)
            {
                m_Points.AddRange(data);
                count = m_Points.Count;
            }
            // Print the first point of an acquisition, then every 100th, not every point.
            if (data.Length > 0 && (count == data.Length || count / 100 != (count - data.Length) / 100))
            {
                var last = data[data.Length - 1];
                Controller.Print(string.Format(CultureInfo.InvariantCulture, "data {0}: {1} point(s), last at {2:F0} ms = {3:G6}", Name, count, last.Retention, last.Data));
            }
        }

        public void NoMoreData()
        {
            if (!DataFinished)
                Controller.Print("data " + Name + ": no more data");
            DataFinished = true;
        }

        public void CreateNoiseDriftCalculator(double defaultNoiseLimit, double defaultDriftLimit, double noiseMin, double noiseMax, int noiseDigits,
            double driftMin, double driftMax, int driftDigits)
        {
            AddSymbol(new DoubleProperty(this, "NoiseLimit", "Noise limit", new DoubleType(noiseMin, noiseMax, noiseDigits))).Update(defaultNoiseLimit);
            AddSymbol(new DoubleProperty(this, "DriftLimit", "Drift limit", new DoubleType(driftMin, driftMax, driftDigits))).Update(defaultDriftLimit);
        }
    }

    /// <summary>An input (TTL, inject valve) the driver reports; other drivers could wait for it.</summary>
    public class InputPort : IInputPort_Provider
    {
        private readonly InstrumentController m_Controller;

        internal InputPort(InstrumentController controller, string name)
        {
            m_Controller = controller;
            Name = name;
        }

        public string Name { get; }
        public bool State { get; private set; }

        public int Updates { get; private set; }

        public void Update(bool state)
        {
            bool changed = Updates == 0 || state != State;
            State = state;
            Updates++;
            if (changed || m_Controller.PrintRepeatedValues)
                m_Controller.Print("input " + Name + " = " + (state ? "on" : "off"));
        }
    }
}
