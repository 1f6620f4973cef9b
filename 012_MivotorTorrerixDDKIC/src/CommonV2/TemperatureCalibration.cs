/*
 * Builds the temperature calibration symbols of a device for two heaters, Temperature and
 * Temperature2: a heater calibration command for each, a reset command, current/previous/factory
 * offset and slope properties, and four read-only high/low adjustment properties. Each symbol is
 * created only when its id is present in the commands dictionary given to the constructor. The
 * same dictionary is handed to the nested emulator, so its simulated byte responses are built
 * against the same commands. CreateStatusCommands adds update queries only for the high/low
 * properties that Create has already registered, so Create must run before the status commands are
 * built.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  using System;
  using System.Collections.Generic;
  using Common;
  using Common.Properties;
  using Communication;
  using Symbols;

  /// <summary>
  /// Manages the calibration the Temperature.
  /// </summary>
  public class TemperatureCalibration : CalibrationBase
  {
    #region Private fields

    /// <summary>
    /// Values that OnResetCommand writes through the current slope and current offset setters of
    /// each heater: slope 1 and offset 0.
    /// </summary>
    private readonly FirmwareCalibrationData m_SlopeReset = new FirmwareCalibrationData(1);
    private readonly FirmwareCalibrationData m_OffsetReset = new FirmwareCalibrationData(0);

    /// <summary>
    /// One emulator per calibration instance. Its methods are passed as get/set and run callbacks,
    /// so all emulated values live in this object.
    /// </summary>
    private readonly TemperatureCalibrationEmulator m_Emulator = new TemperatureCalibrationEmulator();

    /// <summary>
    /// Filled by CreateProperty only for ids whose result command exists. CreateStatusCommands
    /// reads it to add one update query per property.
    /// </summary>
    private IDictionary<CalibrationId, IDoubleProperty> m_HighLowProperties = new Dictionary<CalibrationId, IDoubleProperty>();

    #endregion // Private fields

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="TemperatureCalibration" /> class.
    /// </summary>
    /// <param name="ddk">DDK of the device.</param>
    /// <param name="communicationProvider">The communication provider.</param>
    /// <param name="owner">The owner of the calibration.</param>
    /// <param name="commandsData">The action dictionary to use.</param>
    public TemperatureCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
      : base(ddk, communicationProvider, owner, commandsData, s_LockDuration)
    {
      // Audit levels of every command and property are derived from SymbolsLevel when Create runs.
      // Setting it after Create does not change symbols that already exist.
      this.SymbolsLevel = SymbolsLevel.Default;
      // The emulator's simulation helpers need this dictionary to build their response packets. It
      // must therefore be assigned before any emulator callback can run.
      m_Emulator.CommandsData = commandsData;
    }

    #endregion // Construction and Destruction

    #region Public methods

    /// <summary>
    /// Creates the symbols for temperature calibrations.
    /// </summary>
    /// <param name="useParameters">Indicates to create parameters into heater commmand.</param>
    public void Create(bool useParameters)
    {
      // Each step checks CommandsData on its own and silently skips ids that are absent, so a
      // device may end up with only part of these symbols.
      CreateHeatersCommand(useParameters);
      CreateResetCommand();
      CreateOffsetProperties();
      CreateSlopeProperties();
      CreateHighLowProperties();
    }

    #endregion  // Public methods

    #region Private methods

    /// <summary>
    /// The reset command is created unconditionally. Whether a heater is actually reset is decided
    /// later, per heater, in ResetSlopOffset.
    /// </summary>
    private void CreateResetCommand()
    {
      var resetCommand = Device.CreateCommand(s_ResetCommandName, HelpId.TemperatureCalibrationReset);
      resetCommand.AuditLevel = DriverHelper.GetAuditLevel(this.SymbolsLevel);
      resetCommand.OnCommand += OnResetCommand;
    }

    private void CreateHeatersCommand(bool useParameters)
    {
      // Both heaters share the same ranges and defaults but use distinct parameter names and
      // separate emulator run callbacks, so their simulated calibrations stay independent.
      CreateHeaterCommand(useParameters, CalibrationIdHelper.GetCommandId(CalibrationId.Temperature), s_CommandName, new[] { s_ParameterNameHeaterSet1, s_ParameterNameHeaterSet2, s_ParameterNameHeaterMeasured1, s_ParameterNameHeaterMeasured2 }, m_Emulator.RunCalibration);
      CreateHeaterCommand(useParameters, CalibrationIdHelper.GetCommandId(CalibrationId.Temperature2), s_CommandName2, new[] { s_ParameterNameHeater2Set1, s_ParameterNameHeater2Set2, s_ParameterNameHeater2Measured1, s_ParameterNameHeater2Measured2 }, m_Emulator.RunCalibration2);
    }

    private void CreateHeaterCommand(bool useParameters, CalibrationId calibrationId, string commandName, string[] parameterNames, Func<byte[], byte[]> runCalibration)
    {
      // The parameter array below indexes names 0 to 3, so exactly four names are required. Any
      // other count throws before anything is created.
      if (parameterNames.Length != s_ParametersLength)
      {
        throw new InvalidOperationException("Invalid parametersName");
      }

      // The command is created only when CommandsData contains the heater's id; otherwise the
      // method returns without creating anything.
      if (this.CommandsData.ContainsKey(calibrationId) && parameterNames.Length == s_ParametersLength)
      {
        // Stays null when useParameters is false, and the command is then created without
        // parameters.
        CalibrationCommandParameterInfo[] parameters = null;
        if (useParameters)
        {
          // Set points accept 0 to 70 and measured values 0 to 90, both with 3 digits of
          // precision.
          var typeValueSet = this.Ddk.CreateDouble(s_ParameterLimitHeaterSetMin, s_ParameterLimitHeaterSetMax, s_ParameterLimitHeaterSetPrecision);
          var typeValueMeasured = this.Ddk.CreateDouble(s_ParameterLimitHeaterMeasuredMin, s_ParameterLimitHeaterMeasuredMax, s_ParameterLimitHeaterMeasuredPrecision);
          // Both value types carry the Centigrade unit name, so set and measured parameters are
          // shown in degrees Celsius.
          typeValueSet.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Centigrade);
          typeValueMeasured.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Centigrade);

          // Order is set point 1, set point 2, measured 1, measured 2. Set points default to 40
          // and measured values to 45, so a run with defaults reads 5 degrees above each set
          // point.
          parameters = new[] 
          { 
            new CalibrationCommandParameterInfo(parameterNames[0], HelpId.TemperatureSetPoint1Parameter, typeValueSet, s_ParameterHeaterSet1Default),
            new CalibrationCommandParameterInfo(parameterNames[1], HelpId.TemperatureSetPoint2Parameter, typeValueSet, s_ParameterHeaterSet2Default),
            new CalibrationCommandParameterInfo(parameterNames[2], HelpId.TemperatureActual1Parameter, typeValueMeasured, s_ParameterHeaterMeasured1Default),
            new CalibrationCommandParameterInfo(parameterNames[3], HelpId.TemperatureActual2Parameter, typeValueMeasured, s_ParameterHeaterMeasured2Default)
          };
        }

        // The indexer overwrites any earlier entry for this id, so calling Create twice replaces
        // the stored command rather than throwing.
        CommandsDictionary[calibrationId] = CreateCommand(commandName, HelpId.HeaterCalibrationCommand, calibrationId, DriverHelper.GetAuditLevel(this.SymbolsLevel), runCalibration, parameters);
      }
    }

    /// <summary>
    /// Offsets for both heaters range from -50 to 50 with 6 digits and default to 0.
    /// </summary>
    private void CreateOffsetProperties()
    {
      // Rows are current, previous and factory, in that order. Each row holds the getter first and
      // the setter second, matching the index pairs used by the overload below.
      CreateOffsetProperties(CalibrationId.Temperature, s_OffsetPropertyMin, s_OffsetPropertyMax, s_OffsetPropertyPrecision, s_OffsetPropertyDefault, new Func<byte[], byte[]>[][]
        { 
          new Func<byte[], byte[]>[] { m_Emulator.GetCurrentTemperatureOffset, m_Emulator.SetCurrentTemperatureOffset }, 
          new Func<byte[], byte[]>[] { m_Emulator.GetPreviousTemperatureOffset, m_Emulator.SetPreviousTemperatureOffset },
          new Func<byte[], byte[]>[] { m_Emulator.GetFactoryTemperatureOffset, m_Emulator.SetFactoryTemperatureOffset }
        }
      );

      CreateOffsetProperties(CalibrationId.Temperature2, s_OffsetPropertyMin, s_OffsetPropertyMax, s_OffsetPropertyPrecision, s_OffsetPropertyDefault, new Func<byte[], byte[]>[][]
        { 
          new Func<byte[], byte[]>[] { m_Emulator.GetCurrentTemperature2Offset, m_Emulator.SetCurrentTemperature2Offset }, 
          new Func<byte[], byte[]>[] { m_Emulator.GetPreviousTemperature2Offset, m_Emulator.SetPreviousTemperature2Offset },
          new Func<byte[], byte[]>[] { m_Emulator.GetFactoryTemperature2Offset, m_Emulator.SetFactoryTemperature2Offset }
        }
      );
    }

    /// <summary>
    /// Validates only the first three rows, each of which must be non-null and hold at least two
    /// callbacks. An outer array with fewer than three rows throws IndexOutOfRangeException, and a
    /// null array throws NullReferenceException.
    /// </summary>
    private void CreateOffsetProperties(CalibrationId id, double min, double max, int digit, double defaultValue, Func<byte[], byte[]>[][] emulaters, AuditLevel level = AuditLevels.Calibration)
    {
      for (int i = 0; i < 3; i++)
      {
        if ((emulaters[i] == null) || (emulaters[i].Length < 2))
        {
          throw new InvalidOperationException("Invalid emulaters");
        }
      }

      // All three history levels are created together, and only when the current offset id is
      // present. The result is keyed by that current id.
      var offsetCurrentId = CalibrationIdHelper.GetOffsetHistoryId(id, CalibrationHistory.Current);
      if (this.CommandsData.ContainsKey(offsetCurrentId))
      {
        var type = this.Ddk.CreateDouble(min, max, digit);
        // The property name is the id followed by OffsetSuffix. The audit level combines
        // SymbolsLevel with the level argument, which defaults to Calibration.
        this.PropertiesDictionary[offsetCurrentId] = this.CreateProperties(id + CalibrationBase.OffsetSuffix, type, offsetCurrentId, DriverHelper.GetAuditLevel(this.SymbolsLevel, level), false, defaultValue,
          new CalibrationPropertiesParams(emulaters[0][0], emulaters[0][1], HelpId.ResultLastHeaterTemperatureOffsetCalibration, HelpId.DateLastHeaterTermperatureOffsetCalibration),
          new CalibrationPropertiesParams(emulaters[1][0], emulaters[1][1], HelpId.ResultPreviousHeaterTemperatureOffsetCalibration, HelpId.DatePreviousHeaterTemperatureOffsetCalibration),
          new CalibrationPropertiesParams(emulaters[2][0], emulaters[2][1], HelpId.ResultFactoryHeaterTemperatureOffsetCalibration, HelpId.DateFactoryHeaterTemperatureOffsetCalibration));
      }
    }

    /// <summary>
    /// Slopes for both heaters range from 0.8 to 1.2 with 6 digits and default to 1.
    /// </summary>
    private void CreateSlopeProperties()
    {
      CreateSlopeProperties(CalibrationId.Temperature, s_SlopePropertyMin, s_SlopePropertyMax, s_SlopePropertyPrecision, s_SlopePropertyDefault, new Func<byte[], byte[]>[][]
        { 
          new Func<byte[], byte[]>[] { m_Emulator.GetCurrentTemperatureSlope, m_Emulator.SetCurrentTemperatureSlope }, 
          new Func<byte[], byte[]>[] { m_Emulator.GetPreviousTemperatureSlope, m_Emulator.SetPreviousTemperatureSlope },
          new Func<byte[], byte[]>[] { m_Emulator.GetFactoryTemperatureSlope, m_Emulator.SetFactoryTemperatureSlope }
        }
      );

      CreateSlopeProperties(CalibrationId.Temperature2, s_SlopePropertyMin, s_SlopePropertyMax, s_SlopePropertyPrecision, s_SlopePropertyDefault, new Func<byte[], byte[]>[][]
        { 
          new Func<byte[], byte[]>[] { m_Emulator.GetCurrentTemperature2Slope, m_Emulator.SetCurrentTemperature2Slope }, 
          new Func<byte[], byte[]>[] { m_Emulator.GetPreviousTemperature2Slope, m_Emulator.SetPreviousTemperature2Slope },
          new Func<byte[], byte[]>[] { m_Emulator.GetFactoryTemperature2Slope, m_Emulator.SetFactoryTemperature2Slope }
        }
      );
    }

    /// <summary>
    /// Mirrors the offset overload, but gates on and keys by the current slope history id and uses
    /// SlopeSuffix and the slope help ids.
    /// </summary>
    private void CreateSlopeProperties(CalibrationId id, double min, double max, int digit, double defaultValue, Func<byte[], byte[]>[][] emulaters, AuditLevel level = AuditLevels.Calibration)
    {
      for (int i = 0; i < 3; i++)
      {
        if ((emulaters[i] == null) || (emulaters[i].Length < 2))
        {
          throw new InvalidOperationException("Invalid emulaters");
        }
      }

      // Presence of the current slope id gates the creation of the current, previous and factory
      // slope properties together.
      var slopesCurrentId = CalibrationIdHelper.GetSlopeHistoryId(id, CalibrationHistory.Current);
      if (this.CommandsData.ContainsKey(slopesCurrentId))
      {
        var type = this.Ddk.CreateDouble(min, max, digit);
        this.PropertiesDictionary[slopesCurrentId] = this.CreateProperties(id + CalibrationBase.SlopeSuffix, type, slopesCurrentId, DriverHelper.GetAuditLevel(this.SymbolsLevel, level), false, defaultValue,
          new CalibrationPropertiesParams(emulaters[0][0], emulaters[0][1], HelpId.ResultLastHeaterTemperatureSlopeCalibration, HelpId.DateLastHeaterTermperatureSlopeCalibration),
          new CalibrationPropertiesParams(emulaters[1][0], emulaters[1][1], HelpId.ResultPreviousHeaterTemperatureSlopeCalibration, HelpId.DatePreviousHeaterTemperatureSlopeCalibration),
          new CalibrationPropertiesParams(emulaters[2][0], emulaters[2][1], HelpId.ResultFactoryHeaterTemperatureSlopeCalibration, HelpId.DateFactoryHeaterTemperatureSlopeCalibration));
      }
    }

    /// <summary>
    /// Coefficients accept 0.5 to 1.5 and offsets -5 to 10, all with 6 digits and the
    /// OptimizationReadOnly audit level. The returned properties are discarded here because
    /// CreateProperty already stores them.
    /// </summary>
    private void CreateHighLowProperties()
    {
      this.CreateProperty(CalibrationId.CoefficientLow, s_CoefficientLowName, HelpId.ColumnTcCoefficientLow, s_CoefficientMin, s_CoefficientMax, s_CoefficientDigit, m_Emulator.GetCoefficientLow, m_Emulator.SetCoefficientLow, AuditLevels.OptimizationReadOnly);
      this.CreateProperty(CalibrationId.CoefficientHigh, s_CoefficientHighName, HelpId.ColumnTcCoefficientHigh, s_CoefficientMin, s_CoefficientMax, s_CoefficientDigit, m_Emulator.GetCoefficientHigh, m_Emulator.SetCoefficientHigh, AuditLevels.OptimizationReadOnly);
      this.CreateProperty(CalibrationId.OffsetLow, s_OffsetLowName, HelpId.ColumnTcOffsetLow, s_OffsetMin, s_OffsetMax, s_OffsetDigit, m_Emulator.GetOffsetLow, m_Emulator.SetOffsetLow, AuditLevels.OptimizationReadOnly);
      this.CreateProperty(CalibrationId.OffsetHigh, s_OffsetHighName, HelpId.ColumnTcOffsetHigh, s_OffsetMin, s_OffsetMax, s_OffsetDigit, m_Emulator.GetOffsetHigh, m_Emulator.SetOffsetHigh, AuditLevels.OptimizationReadOnly);
    }

    /// <summary>
    /// Gates on the result id derived from id. When it exists, creates the device property,
    /// registers the emulator getter and setter on that command's infos, and records the property
    /// under id. Returns null when the command is absent.
    /// </summary>
    private IDoubleProperty CreateProperty(CalibrationId id, string name, string helpMessage, double min, double max, int digit, Func<byte[], byte[]> getter, Func<byte[], byte[]> setter, AuditLevel level)
    {
      CalibrationId commandId = CalibrationIdHelper.GetResultId(id);
      if (this.CommandsData.ContainsKey(commandId))
      {
        var type = this.Ddk.CreateDouble(min, max, digit);
        var property = this.Device.CreateProperty(name, helpMessage, type);
        property.AuditLevel = level;
        // Starts at 0, matching the initial value of the emulator's high/low fields.
        property.Update(0d);
        EmulatorHelper.Add(this.CommandsData[commandId].CommandInfos, getter, setter);
        m_HighLowProperties[id] = property;
        return property;
      }

      return null;
    }

    /// <summary>
    /// Creates the status queries for the calibration values.
    /// </summary>
    /// <returns>The created status queries.</returns>
    protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      // Base status queries come first, followed by one query per high/low property.
      var fc = new List<IFirmwareCommand>();
      fc.AddRange(base.CreateStatusCommands());

      IFirmwareCommand command = null;
      foreach (var item in m_HighLowProperties.Keys)
      {
        // Each property is queried as a float. A null command is skipped, so a missing entry does
        // not break the list.
        command = DriverHelper.CreateUpdateCommand<float>(m_HighLowProperties[item], this.Device, item, this.CommandsData);
        if (command != null)
        {
          fc.Add(command);
        }
      }

      return fc;
    }

    /// <summary>
    /// Resets both heaters in turn; the event arguments are not used.
    /// </summary>
    private void OnResetCommand(CommandEventArgs arguments)
    {
      this.ResetSlopOffset(CalibrationId.Temperature);
      this.ResetSlopOffset(CalibrationId.Temperature2);
    }
    
    private void ResetSlopOffset(CalibrationId calibrationCommandId)
    {
      // Gated on the heater's command id, but the slope and offset ids are then read with the
      // indexer. Their entries must also exist, or a KeyNotFoundException is thrown.
      if (this.CommandsData.ContainsKey(CalibrationIdHelper.GetCommandId(calibrationCommandId)))
      {
        //Reset HistoryCurrent
        var slopesCurrentId = CalibrationIdHelper.GetSlopeHistoryId(calibrationCommandId, CalibrationHistory.Current);
        var slopesSetter = this.CommandsData[slopesCurrentId].Setter();
        var offsetsCurrentId = CalibrationIdHelper.GetOffsetHistoryId(calibrationCommandId, CalibrationHistory.Current);
        var offsetsSetter = this.CommandsData[offsetsCurrentId].Setter();

        // Both setters go in one SetData call, writing slope 1 and offset 0 into the current
        // history of this heater.
        SetData(new Dictionary<IFirmwareCommandInfo, FirmwareCalibrationData>
        {
          { slopesSetter, m_SlopeReset },
          { offsetsSetter, m_OffsetReset }
        });
      }
    }

    #endregion // Private methods

    #region Private fields

    /// <summary>
    /// Passed to the base constructor as the lock duration of three seconds.
    /// </summary>
    private static readonly TimeSpan s_LockDuration = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Number of heater parameter names that CreateHeaterCommand requires.
    /// </summary>
    private static readonly int s_ParametersLength = 4;
    //Heater Command
    private static readonly double s_ParameterLimitHeaterSetMin = 0;
    private static readonly double s_ParameterLimitHeaterSetMax = 70;
    private static readonly int s_ParameterLimitHeaterSetPrecision = 3;
    private static readonly double s_ParameterLimitHeaterMeasuredMin = 0;
    private static readonly double s_ParameterLimitHeaterMeasuredMax = 90;
    private static readonly int s_ParameterLimitHeaterMeasuredPrecision = 3;
    private static readonly double s_ParameterHeaterMeasured1Default = 45;
    private static readonly double s_ParameterHeaterMeasured2Default = 45;
    private static readonly double s_ParameterHeaterSet1Default = 40;
    private static readonly double s_ParameterHeaterSet2Default = 40;
    /// <summary>
    /// Device property names for the two high/low coefficient properties.
    /// </summary>
    private static readonly string s_CoefficientLowName = "ColAirAdjustLoSlope";
    private static readonly string s_CoefficientHighName = "ColAirAdjustHiSlope";
    private static readonly double s_CoefficientMin = 0.5;
    private static readonly double s_CoefficientMax = 1.5;
    private static readonly int s_CoefficientDigit = 6;
    /// <summary>
    /// Device property names for the two high/low offset properties.
    /// </summary>
    private static readonly string s_OffsetLowName = "ColAirAdjustLoOffset";
    private static readonly string s_OffsetHighName = "ColAirAdjustHiOffset";
    private static readonly double s_OffsetMin = -5;
    private static readonly double s_OffsetMax = 10;
    private static readonly int s_OffsetDigit = 6;
    
    /// <summary>
    /// Parameter names of the first heater's command; order must match the set/measured layout in
    /// CreateHeaterCommand.
    /// </summary>
    private static readonly string s_ParameterNameHeaterSet1 = "HeaterSet1";
    private static readonly string s_ParameterNameHeaterSet2 = "HeaterSet2";
    private static readonly string s_ParameterNameHeaterMeasured1 = "HeaterMeasured1";
    private static readonly string s_ParameterNameHeaterMeasured2 = "HeaterMeasured2";

    /// <summary>
    /// Parameter names of the second heater's command, in the same order.
    /// </summary>
    private static readonly string s_ParameterNameHeater2Set1 = "Heater2Set1";
    private static readonly string s_ParameterNameHeater2Set2 = "Heater2Set2";
    private static readonly string s_ParameterNameHeater2Measured1 = "Heater2Measured1";
    private static readonly string s_ParameterNameHeater2Measured2 = "Heater2Measured2";

    /// <summary>
    /// Symbol names of the two heater commands and of the reset command.
    /// </summary>
    private static readonly string s_CommandName = "Heater";
    private static readonly string s_CommandName2 = "Heater2";
    private static readonly string s_ResetCommandName = "ResetSlopeAndOffset";

    //Slope
    private static readonly double s_SlopePropertyMin = 0.8;
    private static readonly double s_SlopePropertyMax = 1.2;
    private static readonly int s_SlopePropertyPrecision = 6;
    private static readonly double s_SlopePropertyDefault = 1;
    //Offset
    private static readonly double s_OffsetPropertyMin = -50;
    private static readonly double s_OffsetPropertyMax = 50;
    private static readonly int s_OffsetPropertyPrecision = 6;
    private static readonly double s_OffsetPropertyDefault = 0;

    #endregion // Private fields

    #region Public properties

    /// <summary>
    /// Gets or sets the symbols level.
    /// </summary>
    /// <value>
    /// The symbols level.
    /// </value>
    public SymbolsLevel SymbolsLevel
    {
      // Auto-property that the constructor sets to SymbolsLevel.Default.
      get;
      set;
    }    

    #endregion // Public properties

    #region TemperatureCalibrationEmulator

    /// <summary>
    /// Emulates firmware answers. It holds current, previous and factory slope and offset for each
    /// heater plus four high/low doubles, and turns byte requests into byte responses.
    /// </summary>
    private class TemperatureCalibrationEmulator
    {
      /// <summary>
      /// Only the outer class assigns this, and only via the setter. All simulation helpers read
      /// it.
      /// </summary>
      internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { private get; set; }

      #region Run calibration

      /// <summary>
      /// Ignores the request data and simulates a calibration whose new offset and slope are the
      /// current values plus 1. With the initial fields that gives -1 + 1 = 0 for the offset and
      /// 0.8 + 1, about 1.8, for the slope.
      /// </summary>
      public byte[] RunCalibration(byte[] data)
      {
        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetOffsetSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature,
          m_CurrentTemperatureOffset.Value + 1,
          m_CurrentTemperatureOffset,
          m_PreviousTemperatureOffset,
          m_FactoryTemperatureOffset);

        CalibrationBase.GetSlopeSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature,
          m_CurrentTemperatureSlope.Value + 1,
          m_CurrentTemperatureSlope,
          m_PreviousTemperatureSlope,
          m_FactoryTemperatureSlope);

        // The offset packets come first, then the slope packets, concatenated into one byte array.
        return responses.PacketListToBytesArray();
      }

      /// <summary>
      /// Same as RunCalibration but for the second heater's fields and the Temperature2 id.
      /// </summary>
      public byte[] RunCalibration2(byte[] data)
      {
        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetOffsetSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature2,
          m_CurrentTemperature2Offset.Value + 1,
          m_CurrentTemperature2Offset,
          m_PreviousTemperature2Offset,
          m_FactoryTemperature2Offset);

        CalibrationBase.GetSlopeSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature2,
          m_CurrentTemperature2Slope.Value + 1,
          m_CurrentTemperature2Slope,
          m_PreviousTemperature2Slope,
          m_FactoryTemperature2Slope);

        return responses.PacketListToBytesArray();
      }
      #endregion // Run calibration

      #region Temperature

      /// <summary>
      /// Initial emulated values for heater 1: slopes 0.8, 1 and 1.2 and offsets -1, 0 and 1 for
      /// current, previous and factory.
      /// </summary>
      private FirmwareCalibrationData m_CurrentTemperatureSlope = new FirmwareCalibrationData(0.8f);
      private FirmwareCalibrationData m_PreviousTemperatureSlope = new FirmwareCalibrationData(1);
      private FirmwareCalibrationData m_FactoryTemperatureSlope = new FirmwareCalibrationData(1.2f);
      private FirmwareCalibrationData m_CurrentTemperatureOffset = new FirmwareCalibrationData(-1);
      private FirmwareCalibrationData m_PreviousTemperatureOffset = new FirmwareCalibrationData(0);
      private FirmwareCalibrationData m_FactoryTemperatureOffset = new FirmwareCalibrationData(1);

      /// <summary>
      /// Scratch value shared by all four current-value setters. Each call decodes the requested
      /// value into it and overwrites what the previous call left.
      /// </summary>
      private FirmwareCalibrationData m_TempData;

      public byte[] GetCurrentTemperatureSlope(byte[] data)
      {
        return data.DefaultGetResponse(m_CurrentTemperatureSlope);
      }

      /// <summary>
      /// Decodes the requested value into m_TempData and ignores the default set response. The
      /// reply is built by the slope simulation helper, with the current field passed in both the
      /// current and the factory position.
      /// </summary>
      public byte[] SetCurrentTemperatureSlope(byte[] data)
      {
        data.DefaultSetResponse(ref m_TempData);

        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetSlopeSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature,
          m_TempData.Value,
          m_CurrentTemperatureSlope,
          m_PreviousTemperatureSlope,
          m_CurrentTemperatureSlope);

        return responses.PacketListToBytesArray();
      }

      public byte[] GetPreviousTemperatureSlope(byte[] data)
      {
        return data.DefaultGetResponse(m_PreviousTemperatureSlope);
      }

      /// <summary>
      /// Previous and factory setters decode straight into their field and return the default set
      /// response, with no simulation packets.
      /// </summary>
      public byte[] SetPreviousTemperatureSlope(byte[] data)
      {
        return data.DefaultSetResponse(ref m_PreviousTemperatureSlope);
      }

      public byte[] GetFactoryTemperatureSlope(byte[] data)
      {
        return data.DefaultGetResponse(m_FactoryTemperatureSlope);
      }

      public byte[] SetFactoryTemperatureSlope(byte[] data)
      {
        return data.DefaultSetResponse(ref m_FactoryTemperatureSlope);
      }

      public byte[] GetCurrentTemperatureOffset(byte[] data)
      {
        return data.DefaultGetResponse(m_CurrentTemperatureOffset);
      }

      /// <summary>
      /// Like SetCurrentTemperatureSlope, but uses the offset simulation helper and the offset
      /// fields of heater 1.
      /// </summary>
      public byte[] SetCurrentTemperatureOffset(byte[] data)
      {
        data.DefaultSetResponse(ref m_TempData);

        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetOffsetSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature,
          m_TempData.Value,
          m_CurrentTemperatureOffset,
          m_PreviousTemperatureOffset,
          m_CurrentTemperatureOffset);

        return responses.PacketListToBytesArray();
      }

      public byte[] GetPreviousTemperatureOffset(byte[] data)
      {
        return data.DefaultGetResponse(m_PreviousTemperatureOffset);
      }

      public byte[] SetPreviousTemperatureOffset(byte[] data)
      {
        return data.DefaultSetResponse(ref m_PreviousTemperatureOffset);
      }

      public byte[] GetFactoryTemperatureOffset(byte[] data)
      {
        return data.DefaultGetResponse(m_FactoryTemperatureOffset);
      }

      public byte[] SetFactoryTemperatureOffset(byte[] data)
      {
        return data.DefaultSetResponse(ref m_FactoryTemperatureOffset);
      }

      /// <summary>
      /// Heater 2 starts with the same values as heater 1 but keeps separate fields, so changes to
      /// one heater never show in the other.
      /// </summary>
      private FirmwareCalibrationData m_CurrentTemperature2Slope = new FirmwareCalibrationData(0.8f);
      private FirmwareCalibrationData m_PreviousTemperature2Slope = new FirmwareCalibrationData(1);
      private FirmwareCalibrationData m_FactoryTemperature2Slope = new FirmwareCalibrationData(1.2f);
      private FirmwareCalibrationData m_CurrentTemperature2Offset = new FirmwareCalibrationData(-1);
      private FirmwareCalibrationData m_PreviousTemperature2Offset = new FirmwareCalibrationData(0);
      private FirmwareCalibrationData m_FactoryTemperature2Offset = new FirmwareCalibrationData(1);

      public byte[] GetCurrentTemperature2Slope(byte[] data)
      {
        return data.DefaultGetResponse(m_CurrentTemperature2Slope);
      }

      /// <summary>
      /// Heater 2 counterpart of SetCurrentTemperatureSlope, using the Temperature2 id and the
      /// second heater's slope fields.
      /// </summary>
      public byte[] SetCurrentTemperature2Slope(byte[] data)
      {
        data.DefaultSetResponse(ref m_TempData);

        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetSlopeSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature2,
          m_TempData.Value,
          m_CurrentTemperature2Slope,
          m_PreviousTemperature2Slope,
          m_CurrentTemperature2Slope);

        return responses.PacketListToBytesArray();
      }

      public byte[] GetPreviousTemperature2Slope(byte[] data)
      {
        return data.DefaultGetResponse(m_PreviousTemperature2Slope);
      }

      public byte[] SetPreviousTemperature2Slope(byte[] data)
      {
        return data.DefaultSetResponse(ref m_PreviousTemperature2Slope);
      }

      public byte[] GetFactoryTemperature2Slope(byte[] data)
      {
        return data.DefaultGetResponse(m_FactoryTemperature2Slope);
      }

      public byte[] SetFactoryTemperature2Slope(byte[] data)
      {
        return data.DefaultSetResponse(ref m_FactoryTemperature2Slope);
      }

      public byte[] GetCurrentTemperature2Offset(byte[] data)
      {
        return data.DefaultGetResponse(m_CurrentTemperature2Offset);
      }

      /// <summary>
      /// Heater 2 counterpart of SetCurrentTemperatureOffset, using the Temperature2 id and the
      /// second heater's offset fields.
      /// </summary>
      public byte[] SetCurrentTemperature2Offset(byte[] data)
      {
        data.DefaultSetResponse(ref m_TempData);

        List<byte[]> responses = new List<byte[]>();

        CalibrationBase.GetOffsetSimulationData(
          responses,
          CommandsData,
          CalibrationId.Temperature2,
          m_TempData.Value,
          m_CurrentTemperature2Offset,
          m_PreviousTemperature2Offset,
          m_CurrentTemperature2Offset);

        return responses.PacketListToBytesArray();
      }

      public byte[] GetPreviousTemperature2Offset(byte[] data)
      {
        return data.DefaultGetResponse(m_PreviousTemperature2Offset);
      }

      public byte[] SetPreviousTemperature2Offset(byte[] data)
      {
        return data.DefaultSetResponse(ref m_PreviousTemperature2Offset);
      }

      public byte[] GetFactoryTemperature2Offset(byte[] data)
      {
        return data.DefaultGetResponse(m_FactoryTemperature2Offset);
      }

      public byte[] SetFactoryTemperature2Offset(byte[] data)
      {
        return data.DefaultSetResponse(ref m_FactoryTemperature2Offset);
      }       
      #endregion // Temperature

      #region HighLow

      /// <summary>
      /// High/low values are plain doubles starting at 0. Unlike the heater values they have no
      /// history and no simulation packets.
      /// </summary>
      private double m_CoefficientLow = 0;
      private double m_CoefficientHigh = 0;
      private double m_OffsetLow = 0;
      private double m_OffsetHigh = 0;

      /// <summary>
      /// Getters answer with the stored double, and setters decode the request straight into the
      /// matching field.
      /// </summary>
      public byte[] GetCoefficientLow(byte[] data)
      {
        return data.DefaultGetResponse(m_CoefficientLow);
      }

      public byte[] SetCoefficientLow(byte[] data)
      {
        return data.DefaultSetResponse(ref m_CoefficientLow);
      }

      public byte[] GetCoefficientHigh(byte[] data)
      {
        return data.DefaultGetResponse(m_CoefficientHigh);
      }

      public byte[] SetCoefficientHigh(byte[] data)
      {
        return data.DefaultSetResponse(ref m_CoefficientHigh);
      }

      public byte[] GetOffsetLow(byte[] data)
      {
        return data.DefaultGetResponse(m_OffsetLow);
      }

      public byte[] SetOffsetLow(byte[] data)
      {
        return data.DefaultSetResponse(ref m_OffsetLow);
      }

      public byte[] GetOffsetHigh(byte[] data)
      {
        return data.DefaultGetResponse(m_OffsetHigh);
      }

      public byte[] SetOffsetHigh(byte[] data)
      {
        return data.DefaultSetResponse(ref m_OffsetHigh);
      }
      #endregion // HighLow
    }
    #endregion TemperatureCalibrationEmulator    
  }
}
