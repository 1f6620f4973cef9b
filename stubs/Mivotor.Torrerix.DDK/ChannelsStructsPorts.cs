// Stand-in for more of the DDK's symbol and driver API (Mivotor.Torrerix.Symbols,
// Mivotor.Torrerix.DDK) that part 012 calls: double properties and ramps, channels and their data,
// structs, flow handlers, ports, run contexts and program steps. Only members the parts call; the
// in-memory controller in Host/ implements them.
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK;

namespace Mivotor.Torrerix.Symbols
{
    /// <summary>Audit levels the instrument controller keeps under these names.</summary>
    public static class AuditLevels
    {
        public const AuditLevel Calibration = AuditLevel.Service;
        public const AuditLevel OptimizationReadOnly = AuditLevel.Expert;
    }

    /// <summary>The most verbose audit level (tracing).</summary>
    public static class VerboseAuditLevels
    {
        public const AuditLevel Audit0 = AuditLevel.Debug;
    }

    /// <summary>Audit levels that also require a logon permission.</summary>
    public static class LogonPermissionLevel
    {
        public const AuditLevel Administrator = AuditLevel.Administrative;
    }

    public interface IDoubleProperty : IProperty
    {
        double? Value { get; }
        void Update(double? value);
        ITypeDouble DataType { get; }
        string HelpText { get; set; }
        bool ExcludeFromSymbolTable { get; set; }
        bool RampSyntax { get; set; }
        event SetRampEventHandler OnSetRamp;
        event SetRampEventHandler OnPreflightSetRamp;
    }

    public class SetDoublePropertyEventArgs : SetPropertyEventArgs
    {
        public double? NewValue { get; set; }
    }

    public class SetStringPropertyEventArgs : SetPropertyEventArgs
    {
        public string NewValue { get; set; }
    }

    /// <summary>A ramp of a property: from the program time over Duration.</summary>
    public class SetRampEventArgs : EventArgs
    {
        public IRunContext RunContext { get; set; }
        public RetentionTime RetentionTime { get; set; }
        public RetentionTime Duration { get; set; }
    }

    public class SetDoubleRampEventArgs : SetRampEventArgs
    {
        public double? StartValue { get; set; }
        public double? EndValue { get; set; }
    }

    public delegate void SetRampEventHandler(SetRampEventArgs args);

    /// <summary>A group of properties under one name on a device (e.g. Device.Pressure.LowerLimit).</summary>
    public interface IStruct : ISymbol
    {
        IDoubleProperty CreateProperty(string name, string helpText, ITypeDouble type);
        IIntProperty CreateProperty(string name, string helpText, ITypeInt type);
        IStringProperty CreateProperty(string name, string helpText, ITypeString type);
        IDoubleProperty CreateStandardProperty(StandardPropertyID id, ITypeDouble type);
        IStringProperty CreateStandardProperty(StandardPropertyID id, ITypeString type);
        IIntProperty CreateStandardProperty(StandardPropertyID id, ITypeInt type);
        IProperty DefaultGetProperty { get; set; }
        IProperty DefaultSetProperty { get; set; }
    }

    /// <summary>The flow of a pump: nominal (set) and actual flow, and the solvent components.</summary>
    public interface IFlowHandler
    {
        IDoubleProperty FlowNominalProperty { get; }
        IDoubleProperty FlowValueProperty { get; }
        IDoubleProperty[] ComponentProperties { get; }
    }

    public class FlowHandlerPreflightData
    {
        public FlowHandlerPreflightData(int components)
        {
        }

        public bool bCurveSetInThisTimestamp;
        public bool bCurveSetInThisPGM;
        public bool bAtLeastOneSolventSetAtThisTimeStep;
        public bool bTimestampWithoutCurveSetting;
    }

    /// <summary>A data point of a channel: retention (ms) and value.</summary>
    public class DataPointEx
    {
        public DataPointEx(double retention, double data)
        {
            Retention = retention;
            Data = data;
        }

        public double Retention { get; set; }
        public double Data { get; set; }
    }

    /// <summary>A detector channel: a device whose data points the controller records.</summary>
    public interface IChannel : IDevice
    {
        IIntProperty TimeStepDivisorProperty { get; }
        IIntProperty TimeStepFactorProperty { get; }
        IIntProperty AverageProperty { get; }
        IDoubleProperty SignalFactorProperty { get; }
        IDoubleProperty SignalProperty { get; }
        IDoubleProperty StepProperty { get; }
        IDoubleProperty MaxAutoStepProperty { get; }
        IIntProperty AcquisitionStateProperty { get; }
        ICommand AcquisitionOnCommand { get; }
        ICommand AcquisitionOffCommand { get; }
        string PhysicalQuantity { get; set; }
        bool NeedsIntegration { get; set; }
        event DataFinishedEventHandler OnDataFinished;
        void UpdateData(int firstPoint, int[] data);
        void UpdateDataEx(DataPointEx[] data);
        void NoMoreData();
        void CreateNoiseDriftCalculator(double defaultNoiseLimit, double defaultDriftLimit, double noiseMin, double noiseMax, int noiseDigits,
            double driftMin, double driftMax, int driftDigits);
    }

    public class DataFinishedEventArgs : EventArgs
    {
    }

    public delegate void DataFinishedEventHandler(DataFinishedEventArgs args);

    public class BatchPreflightEventArgs : EventArgs
    {
        public BatchPreflightEventArgs(IBatchPreflight batchPreflight)
        {
            BatchPreflight = batchPreflight;
        }

        public IBatchPreflight BatchPreflight { get; }
    }

    /// <summary>The batch (sequence) being preflighted: one entry per injection.</summary>
    public interface IBatchPreflight
    {
        IEnumerable<IBatchEntry> Entries { get; }
    }

    public interface IBatchEntry
    {
        IRunContext RunContext { get; }
    }

    public delegate void BatchPreflightEventHandler(BatchPreflightEventArgs args);

    public class RuntimeEventArgs : EventArgs
    {
        public RuntimeEventArgs(RetentionTime retentionTime)
        {
        }
    }

    public delegate void RuntimeEventHandler(RuntimeEventArgs args);

    public interface IProgramStep
    {
    }

    public interface IPropertyAssignmentStep : IProgramStep
    {
        IProperty Property { get; }
    }

    public interface ICommandStep : IProgramStep
    {
        ICommand Command { get; }
    }

    /// <summary>Extra attributes of a device definition, for older servers.</summary>
    public interface IAttributeDefinition
    {
        void AddInt(short id, int value);
    }
}

namespace Mivotor.Torrerix.DDK
{
    using Mivotor.Torrerix.Symbols;

    public enum PortTypes
    {
        PumpFlowPortUser,
        PumpFlowPortProvider,
        InputPort,
    }

    public interface IPort
    {
    }

    /// <summary>A driver that owns ports (e.g. remote inject inputs).</summary>
    public interface IPortProvidingDriver
    {
        void InitPorts(IDDK ddk);
    }

    /// <summary>A driver that uses the ports of other drivers (e.g. a pump's flow).</summary>
    public interface IPortUsingDriver
    {
    }

    /// <summary>An input (TTL, inject valve) that other drivers can wait for.</summary>
    public interface IInputPort_Provider : IPort
    {
        void Update(bool state);
    }

    public enum PumpFlowPort_MessageEN
    {
        Connect,
        Disconnect,
        eDisconnect,
        eError,
        eFlow0,
        eLeaks,
        eNewFlow,
        ePrime,
        eStart,
    }

    /// <summary>pumpMessage is a <see cref="PumpFlowPort_MessageEN"/> value.</summary>
    public delegate void PumpMessageEventHandler(IPort port, int pumpMessage);
    public delegate void SetFlowRateEventHandler(IPort port, float flowRate);
    public delegate void PreflightSetFlowRateEventHandler(IPort port, IRunContext runContext, float flowRate);

    /// <summary>A detector's view of a pump's flow.</summary>
    public interface IPumpFlowPort_User : IPort
    {
        float GetFlowRate();
        bool IsVirtualMode();
        event PumpMessageEventHandler OnPumpMessage;
        event SetFlowRateEventHandler OnSetFlowRate;
        event PreflightSetFlowRateEventHandler PreflightOnSetFlowRate;
    }

    /// <summary>A pump publishing its flow.</summary>
    public interface IPumpFlowPort_Provider : IPort
    {
        void FirePumpMessage(PumpFlowPort_MessageEN message);
    }

    /// <summary>Answer to IDDK.RequestPropertyValue.</summary>
    public class RequestPropertyValueArgs : EventArgs
    {
        public RequestPropertyValueArgs(bool found, string value)
        {
            Found = found;
            Value = value;
        }

        public bool Found { get; }
        public string Value { get; }
    }

    /// <summary>Version of the instrument controller the driver runs in.</summary>
    public class ServerVersionInfo
    {
        public ServerVersionInfo(int fileMajorPart)
        {
            FileMajorPart = fileMajorPart;
        }

        public int FileMajorPart { get; }
    }

    public delegate void RequestPropertyValueCallback(RequestPropertyValueArgs args);
}
