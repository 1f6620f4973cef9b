// Stand-in for the DDK's symbol API (Mivotor.Torrerix.Symbols): the interfaces, event arguments,
// delegates and enums that the drivers call. Only members the parts call; the in-memory
// controller in Host/ implements them.
using System;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>Audit level of a message or a symbol. Signed: drivers cast negative values.</summary>
    public enum AuditLevel : int
    {
        Abort = 1,
        Error = 2,
        Warning = 3,
        High = 4,
    }

    public enum Broadcast
    {
        GetFractionTrayDescription,
    }

    public enum StandardPropertyID
    {
        ModelNumber,
    }

    public enum StandardCommandID
    {
        Reset,
    }

    public interface ISymbol
    {
        string Name { get; }
        AuditLevel AuditLevel { set; }
    }

    public interface IProperty : ISymbol
    {
        bool Writeable { set; }
        void LogValue();
        event SetPropertyEventHandler OnSetProperty;
        event SetPropertyEventHandler OnPreflightSetProperty;
    }

    public interface IIntProperty : IProperty
    {
        int? Value { get; }
        void Update(int? value);
    }

    public interface IStringProperty : IProperty
    {
        string Value { get; }
        void Update(string value);
    }

    public interface ICommand : ISymbol
    {
        IIntParameter AddParameter(string name, string helpText, ITypeInt type);
        IDoubleParameter AddParameter(string name, string helpText, ITypeDouble type);
        IParameter FindParameter(string name);
        event CommandEventHandler OnCommand;
        event CommandEventHandler OnPreflightCommand;
    }

    public interface IParameter
    {
        string Name { get; }
    }

    public interface IIntParameter : IParameter
    {
    }

    public interface IDoubleParameter : IParameter
    {
    }

    public interface IParameterValue
    {
    }

    public interface IIntParameterValue : IParameterValue
    {
        int? Value { get; }
    }

    public interface IDoubleParameterValue : IParameterValue
    {
        double? Value { get; }
    }

    /// <summary>Common base of the data types a property or parameter is created with.</summary>
    public interface IDataType
    {
    }

    public interface ITypeInt : IDataType
    {
        void AddNamedValue(string name, int value);
        bool NamedValuesOnly { set; }
    }

    public interface ITypeDouble : IDataType
    {
        string Unit { set; }
    }

    public interface ITypeString : IDataType
    {
    }

    public interface IDevice : ISymbol
    {
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
        IStringProperty CreateProperty(string name, string helpText, ITypeString type);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
        ICommand CreateCommand(string name, string helpText);
        ICommand CreateStandardCommand(StandardCommandID id);
        void AuditMessage(AuditLevel level, string text);

        event PreflightEventHandler OnPreflightBegin;
        event PreflightEventHandler OnPreflightLatch;
        event PreflightEventHandler OnPreflightSync;
        event PreflightEventHandler OnPreflightEnd;
        event PreflightEventHandler OnTransferPreflightToRun;
        event BroadcastEventHandler OnBroadcast;
        event SequencePreflightEventHandler OnSequenceEnd;
    }

    /// <summary>Time of a program step: the initial section, or minutes after the start.</summary>
    public class RetentionTime
    {
        public RetentionTime(double minutes, bool initial)
        {
            Minutes = minutes;
            Initial = initial;
        }

        public double Minutes { get; }
        public bool Initial { get; }
    }

    public interface IRunContext
    {
        object CustomData { get; set; }
        bool IsSemanticCheck { get; }
        bool IsPreExecCheck { get; }
        bool IsEmergency { get; }
        RetentionTime ProgramTime { get; }
    }

    public class SetPropertyEventArgs : EventArgs
    {
        public IProperty Property { get; set; }
        public IRunContext RunContext { get; set; }
    }

    public class SetIntPropertyEventArgs : SetPropertyEventArgs
    {
        public int? NewValue { get; set; }
    }

    public class CommandEventArgs : EventArgs
    {
        private readonly Func<IParameter, IParameterValue> m_ParameterValue;

        public CommandEventArgs(ICommand command, IRunContext runContext, Func<IParameter, IParameterValue> parameterValue)
        {
            Command = command;
            RunContext = runContext;
            m_ParameterValue = parameterValue;
        }

        public ICommand Command { get; }
        public IRunContext RunContext { get; }

        /// <summary>The value given for the parameter, or null when the call left it out.</summary>
        public IParameterValue ParameterValue(IParameter parameter)
        {
            return m_ParameterValue(parameter);
        }
    }

    public class PreflightEventArgs : EventArgs
    {
        public PreflightEventArgs(IRunContext runContext)
        {
            RunContext = runContext;
        }

        public IRunContext RunContext { get; }
    }

    public class BroadcastEventArgs : EventArgs
    {
        public BroadcastEventArgs(Broadcast broadcast)
        {
            Broadcast = broadcast;
        }

        public Broadcast Broadcast { get; }
    }

    public class SequencePreflightEventArgs : EventArgs
    {
    }

    public delegate void SetPropertyEventHandler(SetPropertyEventArgs args);
    public delegate void CommandEventHandler(CommandEventArgs args);
    public delegate void PreflightEventHandler(PreflightEventArgs args);
    public delegate void BroadcastEventHandler(BroadcastEventArgs args);
    public delegate void SequencePreflightEventHandler(SequencePreflightEventArgs args);
}
