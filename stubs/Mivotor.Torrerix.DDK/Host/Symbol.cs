// Stand-in for the instrument controller's symbols (part of the in-memory host): properties keep
// their values, commands their parameters; setting or running one raises the driver's handlers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Host
{
    public abstract class Symbol : ISymbol
    {
        protected Symbol(Device device, string name, string helpText)
        {
            Device = device;
            Name = name;
            HelpText = helpText;
        }

        public Device Device { get; }
        public string Name { get; }
        public string FullName { get { return Device.Name + "." + Name; } }
        public string HelpText { get; set; }
        public AuditLevel AuditLevel { get; set; }
        /// <summary>Hidden symbols are kept out of the symbol list.</summary>
        public bool ExcludeFromSymbolTable { get; set; }

        /// <summary>One line for the controller's symbol list.</summary>
        public abstract string Describe();
    }

    public abstract class Property : Symbol, IProperty
    {
        protected Property(Device device, string name, string helpText) : base(device, name, helpText)
        {
        }

        public bool Writeable { get; set; } = true;
        public event SetPropertyEventHandler OnSetProperty;
        public event SetPropertyEventHandler OnPreflightSetProperty;

        public abstract string ValueText { get; }

        public void LogValue()
        {
            Device.AuditMessage(AuditLevel, Name + " = " + ValueText);
        }

        public void LogError(string text)
        {
            Device.AuditMessage(AuditLevel.Error, Name + ": " + text);
        }

        public bool RampSyntax { get; set; }
        public event SetRampEventHandler OnSetRamp;
        public event SetRampEventHandler OnPreflightSetRamp;

        /// <summary>Raises the ramp handlers (a ramp step of a program, or a user's ramp).</summary>
        public void RaiseRamp(SetRampEventArgs args, bool preflight)
        {
            (preflight ? OnPreflightSetRamp : OnSetRamp)?.Invoke(args);
        }

        private string m_PrintedValue;

        protected void Updated()
        {
            var text = ValueText;
            if (!Device.Controller.PrintRepeatedValues && text == m_PrintedValue)
                return;
            m_PrintedValue = text;
            Device.Controller.Print(FullName + " = " + text);
        }

        protected void RaiseSet(SetPropertyEventArgs args, bool preflight)
        {
            args.Property = this;
            if (!preflight && !Writeable)
                throw new InvalidOperationException(FullName + " is read-only");
            (preflight ? OnPreflightSetProperty : OnSetProperty)?.Invoke(args);
        }
    }

    public class IntProperty : Property, IIntProperty
    {
        internal IntProperty(Device device, string name, string helpText, IntType type) : base(device, name, helpText)
        {
            Type = type;
        }

        public IntType Type { get; }
        public ITypeInt DataType { get { return Type; } }
        public int? Value { get; private set; }
        public override string ValueText { get { return Type.Format(Value); } }

        public void Update(int? value)
        {
            Value = value;
            Updated();
        }

        public void Set(int value, IRunContext context)
        {
            RaiseSet(new SetIntPropertyEventArgs { NewValue = value, RunContext = context }, false);
        }

        public void Preflight(int value, IRunContext context)
        {
            RaiseSet(new SetIntPropertyEventArgs { NewValue = value, RunContext = context }, true);
        }

        public override string Describe()
        {
            return FullName + " = " + ValueText + "  " + Type.Describe() + (Writeable ? "" : " read-only");
        }
    }

    public class StringProperty : Property, IStringProperty
    {
        internal StringProperty(Device device, string name, string helpText, StringType type) : base(device, name, helpText)
        {
        }

        public string Value { get; private set; }
        public override string ValueText { get { return Value ?? "(none)"; } }

        public void Update(string value)
        {
            Value = value;
            Updated();
        }

        public void Set(string value, IRunContext context)
        {
            RaiseSet(new SetStringPropertyEventArgs { NewValue = value, RunContext = context }, false);
        }

        public void Preflight(string value, IRunContext context)
        {
            RaiseSet(new SetStringPropertyEventArgs { NewValue = value, RunContext = context }, true);
        }

        public override string Describe()
        {
            return FullName + " = " + ValueText + "  text";
        }
    }

    public class Command : Symbol, ICommand
    {
        private readonly List<Parameter> m_Parameters = new List<Parameter>();

        internal Command(Device device, string name, string helpText) : base(device, name, helpText)
        {
        }

        public object CustomData { get; set; }
        IDevice ICommand.Device { get { return Device; } }
        public event CommandEventHandler OnCommand;
        public event CommandEventHandler OnPreflightCommand;

        public IIntParameter AddParameter(string name, string helpText, ITypeInt type)
        {
            var parameter = new Parameter(name, (IntType)type);
            m_Parameters.Add(parameter);
            return parameter;
        }

        public IDoubleParameter AddParameter(string name, string helpText, ITypeDouble type)
        {
            var parameter = new Parameter(name, (DoubleType)type);
            m_Parameters.Add(parameter);
            return parameter;
        }

        public IParameter FindParameter(string name)
        {
            return m_Parameters.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>Parses "name=value" arguments into parameter values.</summary>
        public Dictionary<IParameter, IParameterValue> ParseArguments(IEnumerable<string> arguments)
        {
            var values = new Dictionary<IParameter, IParameterValue>();
            foreach (var argument in arguments)
            {
                var parts = argument.Split(new[] { '=' }, 2);
                var parameter = (Parameter)FindParameter(parts[0]) ?? throw new ArgumentException(FullName + " has no parameter " + parts[0]);
                values[parameter] = parameter.Parse(parts.Length > 1 ? parts[1] : string.Empty);
            }
            return values;
        }

        public void Run(Dictionary<IParameter, IParameterValue> values, IRunContext context, bool preflight)
        {
            var args = new CommandEventArgs(this, context, p => p != null && values.TryGetValue(p, out var v) ? v : null);
            (preflight ? OnPreflightCommand : OnCommand)?.Invoke(args);
        }

        public override string Describe()
        {
            return FullName + "(" + string.Join(", ", m_Parameters.Select(p => p.Name + ": " + p.Describe())) + ")  command";
        }
    }

    public class Parameter : IIntParameter, IDoubleParameter
    {
        private readonly IntType m_IntType;
        private readonly DoubleType m_DoubleType;

        internal Parameter(string name, IntType type)
        {
            Name = name;
            m_IntType = type;
        }

        internal Parameter(string name, DoubleType type)
        {
            Name = name;
            m_DoubleType = type;
        }

        public string Name { get; }
        public bool Required { get; set; }
        public AuditLevel AuditLevel { get; set; }

        internal IParameterValue Parse(string text)
        {
            if (m_IntType != null)
                return new ParameterValue { IntValue = m_IntType.Parse(text) };
            return new DoubleParameterValue { Value = m_DoubleType.Parse(text) };
        }

        internal string Describe()
        {
            return m_IntType != null ? m_IntType.Describe() : m_DoubleType.Describe();
        }

        private class ParameterValue : IIntParameterValue
        {
            public int? IntValue;
            public int? Value { get { return IntValue; } }
        }

        private class DoubleParameterValue : IDoubleParameterValue
        {
            public double? Value { get; set; }
        }
    }

    public class IntType : ITypeInt
    {
        private readonly List<KeyValuePair<string, int>> m_NamedValues = new List<KeyValuePair<string, int>>();

        internal IntType(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public bool NamedValuesOnly { get; set; }
        public string Unit { get; set; }
        public int[] LegalValues { get; set; }

        public void AddNamedValue(string name, int value)
        {
            m_NamedValues.Add(new KeyValuePair<string, int>(name, value));
        }

        /// <summary>A number or a named value; refuses what the type does not allow.</summary>
        public int Parse(string text)
        {
            var named = m_NamedValues.Where(n => string.Equals(n.Key, text, StringComparison.OrdinalIgnoreCase)).ToList();
            int value;
            if (named.Count > 0)
                value = named[0].Value;
            else if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new ArgumentException("not a number or named value: " + text);
            if (value < Minimum || value > Maximum || (NamedValuesOnly && m_NamedValues.All(n => n.Value != value))
                || (LegalValues != null && !LegalValues.Contains(value)))
                throw new ArgumentException("value " + text + " not allowed (" + Describe() + ")");
            return value;
        }

        public string Format(int? value)
        {
            if (value == null)
                return "(none)";
            var named = m_NamedValues.Where(n => n.Value == value).Select(n => n.Key).FirstOrDefault();
            return value.Value.ToString(CultureInfo.InvariantCulture) + (named != null ? " (" + named + ")" : "");
        }

        public string Describe()
        {
            return Minimum.ToString(CultureInfo.InvariantCulture) + ".." + Maximum.ToString(CultureInfo.InvariantCulture) +
                (m_NamedValues.Count > 0 ? " [" + string.Join(" ", m_NamedValues.Select(n => n.Key + "=" + n.Value.ToString(CultureInfo.InvariantCulture))) + "]" : "");
        }
    }

    public class DoubleType : ITypeDouble
    {
        internal DoubleType(double minimum, double maximum, int digits)
        {
            Minimum = minimum;
            Maximum = maximum;
            Digits = digits;
        }

        private readonly List<KeyValuePair<string, double>> m_NamedValues = new List<KeyValuePair<string, double>>();

        public double Minimum { get; }
        public double Maximum { get; set; }
        public int Digits { get; set; }
        public string Unit { get; set; }
        public double[] LegalValues { get; set; }

        public void AddNamedValue(string name, double value)
        {
            m_NamedValues.Add(new KeyValuePair<string, double>(name, value));
        }

        public string Format(double? value)
        {
            if (value == null)
                return "(none)";
            var named = m_NamedValues.Where(n => n.Value == value).Select(n => n.Key).FirstOrDefault();
            return value.Value.ToString("F" + Math.Max(0, Digits).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) +
                (string.IsNullOrEmpty(Unit) ? "" : " " + Unit) + (named != null ? " (" + named + ")" : "");
        }

        public double Parse(string text)
        {
            var named = m_NamedValues.Where(n => string.Equals(n.Key, text, StringComparison.OrdinalIgnoreCase)).ToList();
            double value;
            if (named.Count > 0)
                value = named[0].Value;
            else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                throw new ArgumentException("not a number: " + text);
            if (value < Minimum || value > Maximum || (LegalValues != null && !LegalValues.Contains(value)))
                throw new ArgumentException("value " + text + " not allowed (" + Describe() + ")");
            return Math.Round(value, Digits);
        }

        public string Describe()
        {
            return Minimum.ToString(CultureInfo.InvariantCulture) + ".." + Maximum.ToString(CultureInfo.InvariantCulture) + " " + Unit;
        }
    }

    public class StringType : ITypeString
    {
        internal StringType(int length)
        {
        }
    }

    public enum RunKind
    {
        Manual,
        SemanticCheck,
        PreExecCheck,
        Emergency,
    }

    public class RunContext : IRunContext
    {
        public RunContext(RunKind kind, RetentionTime programTime)
        {
            Kind = kind;
            ProgramTime = programTime ?? new RetentionTime(0.0, true);
        }

        public RunKind Kind { get; }
        public object CustomData { get; set; }
        public bool IsManual { get { return Kind == RunKind.Manual; } }
        public bool IsSample { get; set; }
        public bool IsReadyCheck { get; set; }
        public IEnumerable<IProgramStep> ProgramSteps { get; set; } = new List<IProgramStep>();
        public bool IsSemanticCheck { get { return Kind == RunKind.SemanticCheck; } }
        public bool IsPreExecCheck { get { return Kind == RunKind.PreExecCheck; } }
        public bool IsEmergency { get { return Kind == RunKind.Emergency; } }
        public RetentionTime ProgramTime { get; set; }
    }
}
