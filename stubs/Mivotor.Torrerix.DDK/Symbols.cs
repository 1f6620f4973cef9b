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
        // Levels part 012 uses, for messages and (combined with |) for symbols.
        Administrative = 5,
        Advanced = 6,
        AfterRunAllTasks = 7,
        AfterRunStart = 8,
        AllServices = 9,
        Apply = 10,
        AuditLevelDevice = 11,
        AuditLevelMonitor = 12,
        AuditLevelProject = 13,
        AuditLevelSecurity = 14,
        Change = 15,
        ChangesOnlyInAuditTrail = 16,
        CircumstancesUnderUserControl = 17,
        ConfigurationAll = 18,
        Confirm = 19,
        Control_Set_on = 20,
        Create = 21,
        CriticalProperty = 22,
        Data = 23,
        DataAll = 24,
        Debug = 25,
        Default = 26,
        Detail = 27,
        DetailStatus = 28,
        Device_Set = 29,
        Device_Set_Run = 30,
        DuringRun = 31,
        ErrorDescriptive = 32,
        Errors = 33,
        EventOpsConfig = 34,
        Expert = 35,
        FactoryService = 36,
        Failure = 37,
        HelpStatus = 38,
        History = 39,
        Info = 40,
        Information = 41,
        InitControl = 42,
        Insert = 43,
        Level7 = 44,
        Low = 45,
        ManualControl = 46,
        Message = 47,
        Method = 48,
        Never = 49,
        None = 0,
        Normal = 50,
        Off = 51,
        OnValueEditing = 52,
        Operational = 53,
        PreflightControl = 54,
        Qualification = 55,
        ResultCalc = 56,
        ReviewOptional = 57,
        Root = 58,
        SequenceControl = 59,
        Service = 60,
        ServiceInfo = 61,
        ServiceMode = 62,
        Silent_Application = 63,
        Silent_User = 64,
        Status = 65,
        StatusOnlyInAuditTrail = 66,
        SystemClear = 67,
        SystemError = 68,
        SystemInfo = 69,
        SystemWarmup = 70,
        TraceConfig = 71,
        TraceOptional = 72,
        User1 = 73,
        UserConfig = 74,
        UserInfo = 75,
        UserPriviliged = 76,
        Value = 77,
    }

    public enum Broadcast
    {
        GetFractionTrayDescription,
        AbortSequence,
        AcquisitionOff,
        AcquisitionOn,
        AcquisitionStarted,
        ChangeFlowrate,
        DelaySequence,
        Inject,
        InstrumentStreamConnect,
        NotReady,
        OnEnableStandby,
        OnSampleAcquisitionEnded,
        OnSampleAcquisitionStarted,
        ProgramFinished,
        ProgramStart,
        Ready,
        RealtimeSampleBegin,
        RealtimeSampleEnd,
        Run,
        SampleEnd,
        SampleStart,
        SequenceEnd,
        SequenceStart,
        SgOff,
        SgOn,
        StopSequence,
    }

    public enum StandardPropertyID
    {
        ModelNumber,
        ExpireLimit,
        LowerLimit,
        MasterChannel,
        ModelNo,
        PressureLowerLimit,
        PressureUpperLimit,
        Ready,
        SerialNo,
        SerialNumber,
        StandardSerialNumberPropertyID,
        StandardValue,
        Type,
        UnitSerialNr,
        UpperLimit,
        Value,
        WarningLimit,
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
        bool Writeable { get; set; }
        void LogValue();
        void LogError(string text);
        event SetPropertyEventHandler OnSetProperty;
        event SetPropertyEventHandler OnPreflightSetProperty;
    }

    public interface IIntProperty : IProperty
    {
        int? Value { get; }
        void Update(int? value);
        ITypeInt DataType { get; }
        string HelpText { get; set; }
        bool ExcludeFromSymbolTable { get; set; }
        bool RampSyntax { get; set; }
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
    }

    public interface IStringProperty : IProperty
    {
        string Value { get; }
        void Update(string value);
    }

    public interface ICommand : ISymbol
    {
        /// <summary>Data the driver keeps with the command.</summary>
        object CustomData { get; set; }
        IDevice Device { get; }
        IIntParameter AddParameter(string name, string helpText, ITypeInt type);
        IDoubleParameter AddParameter(string name, string helpText, ITypeDouble type);
        IParameter FindParameter(string name);
        event CommandEventHandler OnCommand;
        event CommandEventHandler OnPreflightCommand;
    }

    public interface IParameter
    {
    }

    public interface IIntParameter : IParameter
    {
        bool Required { get; set; }
        AuditLevel AuditLevel { get; set; }
    }

    public interface IDoubleParameter : IParameter
    {
        bool Required { get; set; }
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
        string Unit { get; set; }
        int Minimum { get; set; }
        int Maximum { get; set; }
        int[] LegalValues { get; set; }
    }

    public interface ITypeDouble : IDataType
    {
        string Unit { get; set; }
        int Digits { get; set; }
        double Maximum { get; set; }
        double[] LegalValues { get; set; }
        void AddNamedValue(string name, double value);
    }

    public interface ITypeString : IDataType
    {
    }

    public interface IDevice : ISymbol
    {
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type);
        IStringProperty CreateProperty(string name, string helpText, ITypeString type);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type);
        /// <summary>An int property with the values 0 (falseName) and 1 (trueName).</summary>
        IIntProperty CreateBooleanProperty(string name, string helpText, string falseName, string trueName);
        IStruct CreateStruct(string name, string helpText);
        IFlowHandler CreateFlowHandler(ITypeDouble flowType, int components, int flags);
        /// <summary>Shows this device under the owner in the symbol tree.</summary>
        void SetOwner(IDevice owner);
        /// <summary>The instruments the device belongs to (one bit per instrument).</summary>
        int InstrumentMap { get; }
        /// <summary>The device is not ready as soon as it says so, not only at the next check.</summary>
        bool ImmediateNotReady { get; set; }
        event BatchPreflightEventHandler OnBatchPreflightBegin;
        event BatchPreflightEventHandler OnBatchPreflightEnd;
        event RuntimeEventHandler OnSync;
        event BroadcastEventHandler OnPreflightBroadcast;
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

        public int HundredthSeconds { get { return (int)Math.Round(Minutes * 6000.0); } }

        public static bool operator >=(RetentionTime left, RetentionTime right)
        {
            return Compare(left, right) >= 0;
        }

        public static bool operator <=(RetentionTime left, RetentionTime right)
        {
            return Compare(left, right) <= 0;
        }

        /// <summary>The initial section comes before every time; then by minutes.</summary>
        private static int Compare(RetentionTime left, RetentionTime right)
        {
            if (left.Initial || right.Initial)
                return left.Initial == right.Initial ? 0 : (left.Initial ? -1 : 1);
            return left.Minutes.CompareTo(right.Minutes);
        }
    }

    public interface IRunContext
    {
        bool IsManual { get; }
        bool IsSample { get; }
        bool IsReadyCheck { get; }
        /// <summary>The steps of the program being preflighted (none outside a program).</summary>
        System.Collections.Generic.IEnumerable<IProgramStep> ProgramSteps { get; }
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
        public RetentionTime RetentionTime { get { return RunContext?.ProgramTime; } }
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
        public RetentionTime RetentionTime { get { return RunContext?.ProgramTime; } }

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
