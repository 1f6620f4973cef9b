using System;
using System.Reflection;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Members carry no explicit values, so they are 0, 1 and 2 in declaration order; inserting one
    /// in the middle renumbers the rest.
    /// </summary>
    public enum PressureUpperLimit
    {
        Psi3000,
        Psi5000,
        Psi6000
    }

    public enum PressureUnitType
    {
        psi,
        MPa,
        bar,
        ATM,
        mmHg
    }

    /// <summary>
    /// Only two units exist; any flow value stored elsewhere is read against this setting, so
    /// switching it changes the scale of every value by a factor of 1000.
    /// </summary>
    public enum FlowrateUnitType
    {
        MilliLitersPerMin,
        MicroLitersPerMin
    }

    // Enum of analog out parameters used by the command macro generator.
    public enum AnalogOutCommandType
    {
        AnalogOutSource,
        Polarity,
        Offset_Level,
        Recorder_Range,
        Full_Scale,
        Recorder_Calibration,
        Mark
    }

    public enum DetectorCommandType
    {
        AutoZero,
        DataCollectionRate,
        RiseTime,
        DemoFilename,
        ModelVariant,
        SerialNo,       // for driver development use
        SetSerialNo,    // for driver development use
        ResetDataPlotting,
        DataPolarity
    }

    public enum CommonStringId
    {
        AcqOn,
        AcqOff,
        Analog_Out,
        Closed,
        Connected,
        ConnectMode,
        DemoFileName,
        DeviceType,
        Disconnected,
        Duration,
        False,
        FirmwareVersion,
        Function,
        Mode,
        ModelVariant,
        No,
        None,
        On,
        Off,
        Open,
        OperatingMode,
        Pressure,
        Prime,
        PumpDeviceName,
        SetSerialNo,
        Status,
        State,
        Simulation,
        True,
        Yes,
        System,
        PgmStart
    }

    // Calibration data index
    public enum CalibrationData
    {
        Result,
        Date,

        // use to increase the size of CalibrationData[]
        Count
    }

    // Index for Calibration history data (current, previous and factory)
    public enum CalibrationHistory
    {
        Current,
        Previous,
        Factory,

        // use to increase the size of CalibrationHistory[]
        Count
    }

    // Calibration Id
    public enum CalibrationId
    {
        None,
        pH,
        pHElectronic,
        FlowRate,
        Pressure,
        VoltageADC,
        VoltageDAC,
        CurrentADC,
        CurrentDAC,
        ADC,
        DAC,
        CourseFineRatioDAC,
        CoefficientLow,
        CoefficientHigh,
        OffsetLow,
        OffsetHigh,
        CellConstant,
        Cell,
        Fine,
        Mid,
        Coarse,
        Temperature,
        Temperature2,
        TemperatureReset,
        Electronic,
        HighFine,
        Extended,
        HighCoarse,
        Range1,
        Range2,
        Range3,
        Range4,
        Slope,
        Offset,
        Degas,
    };

    // These are used for configuration data
    public enum ConfigNode
    {
        None,
        AnalogOut,
        AnalogOut2,
        CD,
        CD1Main,
        CD1Total,
        CD2,
        CD2Main,
        CD2Total,
        CellHeater,
        ChannelB,
        ChannelD,
        ChannelE,
        Checked,
        Column_TC,
        Compartment_TC,
        EluentPreheater,
        Configuration,
        Connection,
        ControlFunctions,
        CR_TC,
        CR_TC2,
        CurrentLimit,
        Damper_TC,
        DcaFactor,
        DcaUnit,
        Demo,
        Detectors,
        Driver,
        FlowZero,
        ED,
        ED1DCAmpMain,
        ED1DCAmpTotal,
        ED1IntAmpMain,
        ED1IntAmpTotal,
        ED2,
        ED2DCAmpMain,
        ED2DCAmpTotal,
        ED2IntAmpMain,
        ED2IntAmpTotal,
        Electrolytics,
        ElectrolyticsChannel1,
        ElectrolyticsChannel2,
        EluentGenerator,
        EluentGenerator2,
        EluentGenerator3,
        Factor,
        FanRear,
        File,
        FirmwareVersion,
        Flow,
        General,
        HPValve1,
        HPValve2,
        HPValve3,
        IaFactor,
        IaUnit,
        InjectValve,
        InjectValveControlledBy,
        Location,
        LPValve1,
        LPValve2,
        Name,
        Maximum,
        Minimum,
        Mode,
        ModuleName,
        OneChannelBoard,
        PeristalticPump1,
        PeristalticPump2,
        Ph,
        Pressure,
        PressureChannel,
        PressureUnit,
        PS21,
        PS22,
        Option,
        Pump,
        Pump1,
        Pump2,
        Pump_Degas,
        PumpFlowPortLink,
        QD,
        QdBoardType,
        QD1Main,
        QD1Total,
        QD2,
        QD2Main,
        QD2Total,
        Record,
        Relay1,
        Relay2,
        Rfid,
        Scenario,
        Seconds,
        SelectedIndex,
        SerialNumber,
        SimulationMode,
        Speed,
        Suppressor,
        Suppressor2,
        Suppressor3,
        ThreeChannelBoard,
        TtlInput1,
        TtlInput2,
        TtlInput3,
        TtlInput4,
        TtlOut1,
        TtlOut2,
        Trend,
        TwoChannelBoard,
        Type,
        Unit,
        UsbAddress,
        Version,
        VoltageLimit,
    }

    // Enum of commands, it should not be moved
    public enum QDCommandType
    {
        CellControl,
        DataPointsReady,
        UploadData,
        FlushBuffer,
        Voltage,
        AppliedVoltage,
        TempCompensation,
        Current,
        TotalCurrent,
        CellSerialNo,
        SetCellSerialNo,
        CellRunningHours,
        CellActivationDate,
        CellInstalled,
        BoardType,
        CellType,
        CellStatus,
        HeadAmpStatus,
        DetectorLocation,
        Location,
        PreAmpSerialNo,
        SetPreAmpSerNo,
        QdReady,
        EnableWriting,
        ReadyForAcq
    }

    public enum EDCommandType
    {
        CellControl,
        CellStatus,
        Electrode,
        ElectrodeStatus,
        IntegratedDataReading,
        PdHElectrodePower,
        PhProperty,
        Waveform,
        DataPointsReady,
        RawDataPointsReady,
        UploadData,
        UploadRawData,
        FlushBuffer,
        DCVoltage,
        RunningWaveformNumber
    }

    // note: there is switch-case coding in the driver, don't change this!
    public enum FilterType
    {
        None,
        DownsamplingFilter,
        AverageFilter,
        FirFilterLong,
        SimpleAverageFilter
    }

    public enum ResourcesType
    {
        Resources,
        HelpId,
        Error,
        WellnessHelpId
    }

    // Note: Please don't change the order of this enum definition!
    public enum PumpFlowPortType
    {
        ICrPumpFlowPort,
        CEGPumpFlowPort,
        CCrPumpFlowPort1,
        CCrPumpFlowPort2,
        CCrPumpFlowPort3,
        CCrPumpFlowPort4,

        // please keep this at the end, this is used to increase the size of PumpflowPortInfo[]
        type_pfpCount
    }

    // Note: added for the flow adjustment in pump protocol.
    public enum PumpFlowPortGetFlowTime
    {
        None,
        Connect,
        Normal
    }

    public static class ConfigSendReceiveCmd
    {
        public const string GetModuleUsbAddress = "GetModuleUsbAddress";
        public const string GetSerialNumber_FirmwareVersion_HardwareOptions = "GetSerialNumber_FirmwareVersion_HardwareOptions";
        public const string StartDownloadFirmware = "StartDownloadFirmware";
        public const string DownloadFirmware = "DownloadFirmware";
        public const string EndDownloadFirmware = "EndDownloadFirmware";
        public const string EndGetSerialNumber_FirmwareVersion_HardwareOptions = "EndGetSerialNumber_FirmwareVersion_HardwareOptions";
        public const string FirmwareDownloaded = "FirmwareDownloaded";
        public const string IsModuleIdle = "IsModuleIdle";
        public const string GetEdSerialNumber = "EDSerialNumber";
        public const string GetQdSerialNumber = "QDSerialNumber";
        public const string GetSuppressorProductType = "SuppressorProductType";   // old API, not supported
        public const string GetSuppressor2ProductType = "Suppressor2ProductType"; // old API, not supported
        public const string GetRlay1Function = "Rlay1Function";
        public const string GetRlay2Function = "Rlay2Function";
        public const string GetCdSerialNumber = "CDSerialNumber";
        public const string GetUnitSet = "GetUnitSet";
        public const string GetVirtualModeFiles = "GetVirtualModeFiles";
    }

    public enum PumpMode
    {
        Off = 0,
        On = 1,
        Prime = 2
    }

    public enum OperatingMode
    {
        DirectControl = 0,
        Diagnostic = 1,
        Calibration = 2
    }

    // Note: The trend type doesn't support a float value, if required, need to change this
    // Note: The enum value has to match the ICS Configuration.ini SoftFunction ID
    public enum TrendFunction
    {
        Nothing = -1,
        TimeZero = 0,
        ProgramStart = 1,
        AcqOn = 2,
        AcqOff = 3
    };

    internal enum TemperatureState
    {
        NotReady,
        Ready
    };

    internal enum TemperatureStatus
    {
        Under_temperature,
        Over_temperature,
        At_setpoint
    };

    public enum TemperatureControlType
    {
        CompartmentTC,
        ColumnTC,
        CellHeater
    }

    public enum TemperatureOption
    {
        Mode,
        SetPoint,
        Actual,
        ReadyDelta,
        HeatsinkTemperature,
        Status,
        State,
        ControlValue,
        TECFrontFanControl,
        TECRearFanControl,
        DoorSwitchSensor,
        SetSerialNumber,
        SerialNumber,
        Display,
        ControlFrequency,
        ManualOverride,
        BlowerLowSpeedLimit,
        BlowerControlMode,
        BlowerControlValue
    };

    /// <summary>
    /// Takes a value in one unit and returns it in another, e.g. a pressure converted between the
    /// PressureUnitType units.
    /// </summary>
    public delegate double UnitConverter(double value);

    /// <summary>
    /// FromProperty decodes a value the user set; UpdateProperty pushes a value back to the symbol,
    /// so the two should round-trip.
    /// </summary>
    public interface IPropertyConverter<T>
    {
        T FromProperty(Symbols.SetPropertyEventArgs args);
        void UpdateProperty(Symbols.IProperty property, T value);
    }

    /// <summary>
    /// ToBytes and FromBytes are expected to be inverses for a fixed wire layout.
    /// </summary>
    public interface IByteConverter<T>
    {
        byte[] ToBytes(T value);

        T FromBytes(byte[] bytes);
    }

    /// <summary>
    /// Size is the number of bytes ToBytes produces, so callers can size buffers before
    /// serializing.
    /// </summary>
    public interface ITransmittable
    {
        byte[] ToBytes();
        int Size { get; }
    }

    public delegate void AdjustFlow(double newFlow, double maxFlow, string message);
    public delegate void AdjustPressure(PressureUpperLimit adjustPressureOption, string messageFormat);
    public delegate void PumpModeChanged(PumpMode newMode);
    public delegate void FlowRateChanged(float newFlowRate);

    public interface IPumpFlowClient
    {
        event AdjustFlow AdjustFlow;
    }

    public interface IPumpPressureClient
    {
        event AdjustPressure AdjustPressure;
    }

    public interface IPumpFlow
    {
        //Semi-microflow, CR, ED, and QD modules send ID Number (0x19) messages every two minutes or so.
        //The ID Number messages are used to maintain connections between non-pump modules and flow pumps.
        //When a module hasn't received a suitable ID Number message in 7.5 minutes it disconnects from the
        //pump. These close messages are sent by the ODS software every 5 minutes. If you don't have control
        //of a monitored flow pump's state, poll it every five minutes.
        //If you need the inertest in the monitored-only flow pump and don't want to (or can't) send the
        //monitored-only flow pump an ID Number message every 5 minutes, send a Read Monitored pump model
        //configuration message every 5 minutes. This message doesn't affect the current pump command queue.
        float FlowRate { get; set; } // semi micro has a maximum of 65 flow rate
        event FlowRateChanged FlowRateChange;

        PumpMode PumpMode { get; set; }
        event PumpModeChanged PumpModeChange;
    }

    public interface IPumpFlowV2 : IPumpFlow
    {
        bool VirtualPump { get; set; }
        FlowrateUnitType FlowRateUnitType { get; set; }
    }

    /// <summary>
    /// Binds a firmware status field to a reflected property on Target; DataSize is the byte count
    /// UpdateProperty expects in data.
    /// </summary>
    public interface IStatusBridge
    {
        PropertyInfo PropertyInfo { get; set; }
        object Target { get; set; }
        int DataSize { get; }
        void UpdateProperty(byte[] data);
        IPropertyConverter PropertyConverter { get; }
    }

    /// <summary>
    /// The Try methods return false instead of throwing when a value cannot be converted;
    /// FirmwareTransmitSize is the byte length on the wire.
    /// </summary>
    public interface IPropertyConverter
    {
        bool TryGetBytesFromProperty(Symbols.SetPropertyEventArgs args,
                                         out byte[] bytes);

        bool TryUpdatePropertyFromBytes(Symbols.IProperty property,
                                        byte[] bytes);

        int FirmwareTransmitSize { get; }
        Type FirmwareDataType { get; }
    }

    /// <summary>
    /// Filters form a chain through NextFilter; a null NextFilter ends the chain.
    /// </summary>
    public interface IDataFilter<T>
    {
        void AddPoint(T point);
        IDataFilter<T> NextFilter { get; set; }
    }

    /// <summary>
    /// acqNotYetOn is 0, so a fresh state starts before acquisition has been turned on.
    /// </summary>
    internal enum AcqState
    {
        acqNotYetOn,
        acqOn,
        acqOff
    }

    public interface IIcPumpFlowPortUser
    {
        IPumpFlowPort_User PumpFlowPortUser { get; set; }
        void InitPumpFlowPortUser();
        void RevokePumpFlowPortUser();
    }

    internal enum WfState
    {
        notYetStarted,
        started,
        completed
    }
}
