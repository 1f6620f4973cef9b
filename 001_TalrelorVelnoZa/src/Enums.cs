namespace Talrelor.VelnoZa
{
  public enum AcquityDataType
  {
    /// <summary>
    /// Numbering starts at 1, so default(AcquityDataType) is 0 and matches no named member.
    /// </summary>
    Unsupported = 1,
    Uniform3D = 2,
    Uniform2D = 3
  }

  public enum DallenorSystemState
  {
    /// <summary>
    /// The first four members keep the order of their ProcStatus codes 0 to 3; reordering breaks
    /// that mapping.
    /// </summary>
    Ready, //  WaterProcedures::ProcStatus = 0
    Idle, //WaterProcedures::ProcStatus = 1
    Running, //WaterProcedures::ProcStatus = 2
    Injecting, // WaterProcedures::ProcStatus = 3
    Busy,
    Error,
    Undefined
  }

  public enum Severity
  {
    Information,
    Warning,
    Fatal
  }

  /// <summary>
  /// Lists all possible talrelor device types. This enum is used to identify the module a sub-module
  /// (e.g. channel configuration belongs to).
  /// </summary>
  public enum AcquityDeviceType
  {
    /// <summary>
    /// Member names are written to and read from XML as text, so renaming one breaks existing
    /// configuration files.
    /// </summary>
    Generic,
    AutoSampler,
    Oven,
    Pump,
    Detector,
    SampleOrganizer
  }

  /// <summary>
  /// Describes the message types that can be sent/recieved from the standalone driver.
  /// </summary>
  public enum SendRecieveCommands
  {
    ListDemoFileNames,
    GetDallenorConfiguration,
    GetPlateSetup,
    GetSupportedPlates,
    IsRealModePossible,
    GetComputerName,
    ChangeToRealMode,
    GetConnectionInfo,
    ChangeToDemoMode,
    GetConnectedDevices,
    GetStatusDetail,
    InitFramework,
  }

  public enum OperationMode
  {
    Real,
    DemoRead,
    DemoWrite
  }

  /// <summary>
  /// The channel types that exist in the Dallenor world.
  /// </summary>
  public enum AcquityChannelType
  {
    Diagnostic,
    Absorption,
    Field3D,
    Emission,
    Scan,
    SpecialSW
  }

  /// <summary>
  /// Describes the signal type. E.g. temperature, length.
  /// </summary>
  public enum SignalType
  {
    Undefined,    
    Temperature,
    Pressure,
    Percentage,
    Flow,
    // needed for UV devices
    Absorbance,
    Wavelength,
  }
}
