/*
 * Registers cell calibration commands, and current, previous and factory value properties, with
 * the DDK for the Fine, Mid and Coarse offsets and slopes and for the cell constant, then answers
 * them from an in-memory emulator. The constructor hands the firmware command data to the base
 * class and shares it with the nested emulator; Create must then run to register everything. Each
 * command or property is made only when its calibration id is a key of that command data, and each
 * gets emulator methods as handlers. Those handlers turn request bytes into response bytes through
 * CommunicationHelper and keep the emulated values in the emulator's fields.
 */
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  /// <summary>
  /// Cd calibration commands and properties
  /// </summary>
  public class CdCalibration : CalibrationBase
  {
    #region Properties

    /// <summary>
    /// Name used when the slope command is registered; the constructor sets it to s_SlopeCommand
    /// and CreateSlopeCommand reads it, so another name must be set after construction and before
    /// Create.
    /// </summary>
    public string SlopeCommandName { get; set; }

    /// <summary>
    /// Offset counterpart of SlopeCommandName, read by CreateOffsetCommand during Create.
    /// </summary>
    public string OffsetCommandName { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor for Cd calibration creation.
    /// </summary>
    /// <param name="ddk">Ddk instance.</param>
    /// <param name="communicationProvider">Communication provider instance.</param>
    /// <param name="owner">Dataset device.</param>
    /// <param name="commandsData">Calibration commands data.</param>
    public CdCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
      : base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
    {
      // Instance field initializers run before the base constructor, so m_Emulator already exists
      // here; giving it CommandsData lets its simulation helpers get that command data with every
      // response they build.
      m_Emulator.CommandsData = CommandsData;

      OffsetCommandName = s_OffsetCommand;
      SlopeCommandName = s_SlopeCommand;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates calibration commands and properties.
    /// </summary>
    public void Create()
    {
      // Commands are registered first. Each Create step does nothing when its id is not a key of
      // CommandsData, so command data that lacks an id simply leaves that item out.
      CreateOffsetCommand();
      CreateSlopeCommand();

      // One offset value type, with range and digits from the base class, is shared by the Fine,
      // Mid and Coarse offset properties.
      var typeDouble = Ddk.CreateDouble(OffsetMin, OffsetMax, OffsetDigits);
      CreateFineOffsetProperties(typeDouble);
      CreateMidOffsetProperties(typeDouble);
      CreateCoarseOffsetProperties(typeDouble);

      // Slopes are limited to 0.0 to 1.0 with 10 digits; the variable is reused, so the three
      // slope property sets share this second type.
      typeDouble = Ddk.CreateDouble(s_SlopeMin, s_SlopeMax, s_SlopeDigits);
      CreateFineSlopeProperties(typeDouble);
      CreateMidSlopeProperties(typeDouble);
      CreateCoarseSlopeProperties(typeDouble);

      // The cell constant builds its own value type inside the method instead of taking one from
      // here.
      CreateCellConstantProperties();

      // Traces each CommandsDictionary entry with its id cast to int.
      foreach(var item in CommandsDictionary)
      {
        DriverHelper.DebugTrace("CD command CalibrationId: {0}, name {1}", (int)item.Key, item.Value);
      }

      foreach(var item in PropertiesDictionary)
      {
        // A property entry's value is indexable, and only its element 0 is written to the trace.
        DriverHelper.DebugTrace("CD properties CalibrationId: {0}, name {1}", (int)item.Key, item.Value[0]);
      }
    }

    /// <summary>
    /// Registers the offset command with m_Emulator.CellOffset as its handler at the EventOpsConfig
    /// audit level.
    /// </summary>
    private void CreateOffsetCommand()
    {
      // The id comes from CalibrationId.Cell rather than from a range, which matches a handler
      // that answers for Fine, Mid and Coarse together.
      var commandId = CalibrationIdHelper.GetOffsetCommandId(CalibrationId.Cell); 
      if( CommandsData.ContainsKey(commandId) )
      {
        CommandsDictionary[commandId] = CreateCommand(OffsetCommandName, WellnessHelpId.CellOffset, commandId, AuditLevel.EventOpsConfig, m_Emulator.CellOffset);
      }
    }

    /// <summary>
    /// Registers the slope command with m_Emulator.CellSlope as its handler; that handler also
    /// answers for the cell constant.
    /// </summary>
    private void CreateSlopeCommand()
    {
      var commandId = CalibrationIdHelper.GetSlopeCommandId(CalibrationId.Cell);
      if( CommandsData.ContainsKey(commandId) )
      {
        CommandsDictionary[commandId] = CreateCommand(SlopeCommandName, WellnessHelpId.CellSlope, commandId, AuditLevel.EventOpsConfig, m_Emulator.CellSlope);
      }
    }

    /// <summary>
    /// Creates the cell constant property set with its own type of 120.0 to 200.0 and 2 digits, and
    /// a default of 160.0. The three parameter objects pair emulator get and set handlers with help
    /// ids for the current, previous and factory values and their dates, in that order.
    /// </summary>
    private void CreateCellConstantProperties()
    {
      // The set is keyed by the Current history id; that one id decides whether all three of its
      // value properties are made.
      var cellConstantId = CalibrationIdHelper.GetHistoryId(CalibrationId.CellConstant, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(cellConstantId) )
      {
        // The property name is the enum member's name, so renaming CalibrationId.CellConstant
        // changes the registered name.
        var name = CalibrationId.CellConstant.ToString();
        var constantTypeDouble = Ddk.CreateDouble(s_ConstantMin, s_ConstantMax, s_ConstantDigits);
        PropertiesDictionary[cellConstantId] = CreateProperties(name, constantTypeDouble, cellConstantId, AuditLevel.EventOpsConfig, false, s_ConstantDefault,
            new CalibrationPropertiesParams(m_Emulator.GetConstantCurrent, m_Emulator.SetConstantCurrent, WellnessHelpId.CellConstantCurrentVal, WellnessHelpId.CellConstantCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetConstantPrevious, m_Emulator.SetConstantPrevious, WellnessHelpId.CellConstantPreviousVal, WellnessHelpId.CellConstantPreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetConstantFactory, m_Emulator.SetConstantFactory, WellnessHelpId.CellConstantFactoryVal, WellnessHelpId.CellConstantFactoryDate));
      }
    }

    /// <summary>
    /// Creates the Fine offset property set when its Current history id is in CommandsData. Its
    /// name is the enum name plus OffsetSuffix, its default is OffsetDefault, and it uses the
    /// offset type from Create. The current, previous and factory parameter objects each pair
    /// emulator handlers with help ids.
    /// </summary>
    private void CreateFineOffsetProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Fine.ToString() + OffsetSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, OffsetDefault,
            new CalibrationPropertiesParams(m_Emulator.GetFineOffsetCurrent, m_Emulator.SetFineOffsetCurrent, WellnessHelpId.FineOffsetCurrentVal, WellnessHelpId.FineOffsetCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetFineOffsetPrevious, m_Emulator.SetFineOffsetPrevious, WellnessHelpId.FineOffsetPreviousVal, WellnessHelpId.FineOffsetPreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetFineOffsetFactory, m_Emulator.SetFineOffsetFactory, WellnessHelpId.FineOffsetFactoryVal, WellnessHelpId.FineOffsetFactoryDate));
      }
    }

    /// <summary>
    /// Like the offset sets, but keyed by the slope history id, named with SlopeSuffix and
    /// defaulting to s_SlopeDefault; typeDouble is the slope type built in Create.
    /// </summary>
    private void CreateFineSlopeProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Fine.ToString() + SlopeSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, s_SlopeDefault,
            new CalibrationPropertiesParams(m_Emulator.GetFineSlopeCurrent, m_Emulator.SetFineSlopeCurrent, WellnessHelpId.FineSlopeCurrentVal, WellnessHelpId.FineSlopeCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetFineSlopePrevious, m_Emulator.SetFineSlopePrevious, WellnessHelpId.FineSlopePreviousVal, WellnessHelpId.FineSlopePreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetFineSlopeFactory, m_Emulator.SetFineSlopeFactory, WellnessHelpId.FineSlopeFactoryVal, WellnessHelpId.FineSlopeFactoryDate));
      }
    }

    /// <summary>
    /// Mid range version of CreateFineOffsetProperties, bound to the Mid offset records of the
    /// emulator.
    /// </summary>
    private void CreateMidOffsetProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Mid.ToString() + OffsetSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, OffsetDefault,
            new CalibrationPropertiesParams(m_Emulator.GetMidOffsetCurrent, m_Emulator.SetMidOffsetCurrent, WellnessHelpId.MidOffsetCurrentVal, WellnessHelpId.MidOffsetCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetMidOffsetPrevious, m_Emulator.SetMidOffsetPrevious, WellnessHelpId.MidOffsetPreviousVal, WellnessHelpId.MidOffsetPreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetMidOffsetFactory, m_Emulator.SetMidOffsetFactory, WellnessHelpId.MidOffsetFactoryVal, WellnessHelpId.MidOffsetFactoryDate));
      }
    }

    /// <summary>
    /// Mid range version of CreateFineSlopeProperties, bound to the Mid slope records.
    /// </summary>
    private void CreateMidSlopeProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Mid.ToString() + SlopeSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, s_SlopeDefault,
            new CalibrationPropertiesParams(m_Emulator.GetMidSlopeCurrent, m_Emulator.SetMidSlopeCurrent, WellnessHelpId.MidSlopeCurrentVal, WellnessHelpId.MidSlopeCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetMidSlopePrevious, m_Emulator.SetMidSlopePrevious, WellnessHelpId.MidSlopePreviousVal, WellnessHelpId.MidSlopePreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetMidSlopeFactory, m_Emulator.SetMidSlopeFactory, WellnessHelpId.MidSlopeFactoryVal, WellnessHelpId.MidSlopeFactoryDate));
      }
    }

    /// <summary>
    /// Coarse range version of CreateFineOffsetProperties, bound to the Coarse offset records.
    /// </summary>
    private void CreateCoarseOffsetProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Coarse.ToString() + OffsetSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, OffsetDefault,
            new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetCurrent, m_Emulator.SetCoarseOffsetCurrent, WellnessHelpId.CoarseOffsetCurrentVal, WellnessHelpId.CoarseOffsetCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetPrevious, m_Emulator.SetCoarseOffsetPrevious, WellnessHelpId.CoarseOffsetPreviousVal, WellnessHelpId.CoarseOffsetPreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetFactory, m_Emulator.SetCoarseOffsetFactory, WellnessHelpId.CoarseOffsetFactoryVal, WellnessHelpId.CoarseOffsetFactoryDate));
      }
    }

    /// <summary>
    /// Coarse range version of CreateFineSlopeProperties, bound to the Coarse slope records.
    /// </summary>
    private void CreateCoarseSlopeProperties(ITypeDouble typeDouble)
    {
      var propertyId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Current);
      if( CommandsData.ContainsKey(propertyId) )
      {
        var name = CalibrationId.Coarse.ToString() + SlopeSuffix;
        PropertiesDictionary[propertyId] = CreateProperties(name, typeDouble, propertyId, AuditLevel.EventOpsConfig, false, s_SlopeDefault,
            new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopeCurrent, m_Emulator.SetCoarseSlopeCurrent, WellnessHelpId.CoarseSlopeCurrentVal, WellnessHelpId.CoarseSlopeCurrentDate),
            new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopePrevious, m_Emulator.SetCoarseSlopePrevious, WellnessHelpId.CoarseSlopePreviousVal, WellnessHelpId.CoarseSlopePreviousDate),
            new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopeFactory, m_Emulator.SetCoarseSlopeFactory, WellnessHelpId.CoarseSlopeFactoryVal, WellnessHelpId.CoarseSlopeFactoryDate));
      }
    }

    #endregion

    #region Private definitions

    /// <summary>
    /// Emulates the firmware side of these commands. It keeps a current, previous and factory
    /// record, each a value and a date, for every offset, slope and the cell constant, and each
    /// handler takes request bytes and returns response bytes.
    /// </summary>
    private class CdCalibrationEmulator
    {
      #region Properties

      /// <summary>
      /// Set by the outer constructor and passed to every simulation helper call, so it must be set
      /// before any handler runs.
      /// </summary>
      internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

      #endregion

      #region Command Simulators

      /// <summary>
      /// Offset records start at 0.0 and slope records at 1.0. Each date is TestDate minus a
      /// multiple of TestDateDifference that grows by one from current to previous to factory, for
      /// example 11, 12 and 13 here.
      /// </summary>
      private FirmwareCalibrationData m_FineOffsetCurrent = new FirmwareCalibrationData(0.0f, TestDate - (11 * TestDateDifference));
      private FirmwareCalibrationData m_FineOffsetPrevious = new FirmwareCalibrationData(0.0f, TestDate - (12 * TestDateDifference));
      private FirmwareCalibrationData m_FineOffsetFactory = new FirmwareCalibrationData(0.0f, TestDate - (13 * TestDateDifference));

      private FirmwareCalibrationData m_FineSlopeCurrent = new FirmwareCalibrationData(1.0f, TestDate - (14 * TestDateDifference));
      private FirmwareCalibrationData m_FineSlopePrevious = new FirmwareCalibrationData(1.0f, TestDate - (15 * TestDateDifference));
      private FirmwareCalibrationData m_FineSlopeFactory = new FirmwareCalibrationData(1.0f, TestDate - (16 * TestDateDifference));

      private FirmwareCalibrationData m_MidOffsetCurrent = new FirmwareCalibrationData(0.0f, TestDate - (17 * TestDateDifference));
      private FirmwareCalibrationData m_MidOffsetPrevious = new FirmwareCalibrationData(0.0f, TestDate - (18 * TestDateDifference));
      private FirmwareCalibrationData m_MidOffsetFactory = new FirmwareCalibrationData(0.0f, TestDate - (19 * TestDateDifference));

      private FirmwareCalibrationData m_MidSlopeCurrent = new FirmwareCalibrationData(1.0f, TestDate - (20 * TestDateDifference));
      private FirmwareCalibrationData m_MidSlopePrevious = new FirmwareCalibrationData(1.0f, TestDate - (21 * TestDateDifference));
      private FirmwareCalibrationData m_MidSlopeFactory = new FirmwareCalibrationData(1.0f, TestDate - (22 * TestDateDifference));

      /// <summary>
      /// Across all 21 records the multiples run from 2 to 22, with each used once: Coarse takes 5
      /// to 10 and the cell constant 2 to 4.
      /// </summary>
      private FirmwareCalibrationData m_CoarseOffsetCurrent = new FirmwareCalibrationData(0.0f, TestDate - (5 * TestDateDifference));
      private FirmwareCalibrationData m_CoarseOffsetPrevious = new FirmwareCalibrationData(0.0f, TestDate - (6 * TestDateDifference));
      private FirmwareCalibrationData m_CoarseOffsetFactory = new FirmwareCalibrationData(0.0f, TestDate - (7 * TestDateDifference));

      private FirmwareCalibrationData m_CoarseSlopeCurrent = new FirmwareCalibrationData(1.0f, TestDate - (8 * TestDateDifference));
      private FirmwareCalibrationData m_CoarseSlopePrevious = new FirmwareCalibrationData(1.0f, TestDate - (9 * TestDateDifference));
      private FirmwareCalibrationData m_CoarseSlopeFactory = new FirmwareCalibrationData(1.0f, TestDate - (10 * TestDateDifference));

      /// <summary>
      /// The cell constant records start at 0.0.
      /// </summary>
      private FirmwareCalibrationData m_ConstantCurrent = new FirmwareCalibrationData(0.0f, TestDate - (2 * TestDateDifference));
      private FirmwareCalibrationData m_ConstantPrevious = new FirmwareCalibrationData(0.0f, TestDate - (3 * TestDateDifference));
      private FirmwareCalibrationData m_ConstantFactory = new FirmwareCalibrationData(0.0f, TestDate - (4 * TestDateDifference));

      /// <summary>
      /// Answers the offset command by collecting simulation packets for the Fine, Mid and Coarse
      /// offsets into one list and joining them into a single byte array; the request bytes are not
      /// read. The value passed for each range is its current value plus 1.0, so a Fine current of
      /// 0.0 gives 1.0.
      /// </summary>
      public byte[] CellOffset(byte[] data)
      {
        var responses = new List<byte[]>();
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Fine, m_FineOffsetCurrent.Value + 1.0f, m_FineOffsetCurrent, m_FineOffsetPrevious, m_FineOffsetFactory);
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Mid, m_MidOffsetCurrent.Value + 1.0f, m_MidOffsetCurrent, m_MidOffsetPrevious, m_MidOffsetFactory);
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Coarse, m_CoarseOffsetCurrent.Value + 1.0f, m_CoarseOffsetCurrent, m_CoarseOffsetPrevious, m_CoarseOffsetFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      /// <summary>
      /// Works like CellOffset for the three slopes, where an initial 1.0 passes 2.0. It then also
      /// appends the cell constant packets through GetSimulationData, so the slope command's answer
      /// covers the constant too.
      /// </summary>
      public byte[] CellSlope(byte[] data)
      {
        var responses = new List<byte[]>();
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Fine, m_FineSlopeCurrent.Value + 1.0f, m_FineSlopeCurrent, m_FineSlopePrevious, m_FineSlopeFactory);
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Mid, m_MidSlopeCurrent.Value + 1.0f, m_MidSlopeCurrent, m_MidSlopePrevious, m_MidSlopeFactory);
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Coarse, m_CoarseSlopeCurrent.Value + 1.0f, m_CoarseSlopeCurrent, m_CoarseSlopePrevious, m_CoarseSlopeFactory);
        GetSimulationData(responses, CommandsData, CalibrationId.CellConstant, m_ConstantCurrent.Value + 1.0f, m_ConstantCurrent, m_ConstantPrevious, m_ConstantFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      /// <summary>
      /// Get handlers build their response from the request and the matching stored record through
      /// DefaultGetResponse.
      /// </summary>
      public byte[] GetFineOffsetCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineOffsetCurrent);
      }

      /// <summary>
      /// Scratch record shared by every Set...Current handler. Each request is decoded into it and
      /// only its Value is used afterwards, so it holds whatever the last such request carried.
      /// </summary>
      private FirmwareCalibrationData m_TempData;

      /// <summary>
      /// Unlike the previous and factory setters, this one does not decode into
      /// m_FineOffsetCurrent. The decoded value goes with all three Fine offset records to
      /// GetOffsetSimulationData, and the answer is the joined packets, not the result of
      /// DefaultSetResponse.
      /// </summary>
      public byte[] SetFineOffsetCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Fine, m_TempData.Value, m_FineOffsetCurrent, m_FineOffsetPrevious, m_FineOffsetFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetFineOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineOffsetPrevious);
      }

      /// <summary>
      /// Previous and factory setters decode the request straight into their own record by ref and
      /// return the bytes from DefaultSetResponse.
      /// </summary>
      public byte[] SetFineOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_FineOffsetPrevious);
      }

      public byte[] GetFineOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineOffsetFactory);
      }

      public byte[] SetFineOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_FineOffsetFactory);
      }

      public byte[] GetFineSlopeCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineSlopeCurrent);
      }

      /// <summary>
      /// Uses the same two steps as SetFineOffsetCurrent, with the slope helper and the Fine slope
      /// records.
      /// </summary>
      public byte[] SetFineSlopeCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Fine, m_TempData.Value, m_FineSlopeCurrent, m_FineSlopePrevious, m_FineSlopeFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetFineSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineSlopePrevious);
      }

      public byte[] SetFineSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_FineSlopePrevious);
      }

      public byte[] GetFineSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_FineSlopeFactory);
      }

      public byte[] SetFineSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_FineSlopeFactory);
      }

      public byte[] GetMidOffsetCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidOffsetCurrent);
      }

      /// <summary>
      /// Mid offset version of SetFineOffsetCurrent, also passing through m_TempData.
      /// </summary>
      public byte[] SetMidOffsetCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Mid, m_TempData.Value, m_MidOffsetCurrent, m_MidOffsetPrevious, m_MidOffsetFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetMidOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidOffsetPrevious);
      }

      public byte[] SetMidOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_MidOffsetPrevious);
      }

      public byte[] GetMidOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidOffsetFactory);
      }

      public byte[] SetMidOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_MidOffsetFactory);
      }

      public byte[] GetMidSlopeCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidSlopeCurrent);
      }

      /// <summary>
      /// Mid slope version of SetFineSlopeCurrent.
      /// </summary>
      public byte[] SetMidSlopeCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Mid, m_TempData.Value, m_MidSlopeCurrent, m_MidSlopePrevious, m_MidSlopeFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetMidSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidSlopePrevious);
      }

      public byte[] SetMidSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_MidSlopePrevious);
      }

      public byte[] GetMidSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_MidSlopeFactory);
      }

      public byte[] SetMidSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_MidSlopeFactory);
      }

      public byte[] GetCoarseOffsetCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseOffsetCurrent);
      }

      /// <summary>
      /// Coarse offset version of SetFineOffsetCurrent.
      /// </summary>
      public byte[] SetCoarseOffsetCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetOffsetSimulationData(responses, CommandsData, CalibrationId.Coarse, m_TempData.Value, m_CoarseOffsetCurrent, m_CoarseOffsetPrevious, m_CoarseOffsetFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);

      }

      public byte[] GetCoarseOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseOffsetPrevious);
      }

      public byte[] SetCoarseOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_CoarseOffsetPrevious);
      }

      public byte[] GetCoarseOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseOffsetFactory);
      }

      public byte[] SetCoarseOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_CoarseOffsetFactory);
      }

      public byte[] GetCoarseSlopeCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseSlopeCurrent);
      }

      /// <summary>
      /// Coarse slope version of SetFineSlopeCurrent.
      /// </summary>
      public byte[] SetCoarseSlopeCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetSlopeSimulationData(responses, CommandsData, CalibrationId.Coarse, m_TempData.Value, m_CoarseSlopeCurrent, m_CoarseSlopePrevious, m_CoarseSlopeFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetCoarseSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseSlopePrevious);
      }

      public byte[] SetCoarseSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_CoarseSlopePrevious);
      }

      public byte[] GetCoarseSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_CoarseSlopeFactory);
      }

      public byte[] SetCoarseSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_CoarseSlopeFactory);
      }

      public byte[] GetConstantCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ConstantCurrent);
      }

      /// <summary>
      /// Uses GetSimulationData, the general helper that CellSlope also calls for the constant,
      /// rather than the offset or slope helper.
      /// </summary>
      public byte[] SetConstantCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

        var responses = new List<byte[]>();
        GetSimulationData(responses, CommandsData, CalibrationId.CellConstant, m_TempData.Value, m_ConstantCurrent, m_ConstantPrevious, m_ConstantFactory);

        return CommunicationHelper.PacketListToBytesArray(responses);
      }

      public byte[] GetConstantPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ConstantPrevious);
      }

      public byte[] SetConstantPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_ConstantPrevious);
      }

      public byte[] GetConstantFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_ConstantFactory);
      }

      public byte[] SetConstantFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_ConstantFactory);
      }
      #endregion
    }

    public static readonly string OffsetDummyLoad = "CellOffsetDummyLoad";
    public static readonly string SlopeConstant = "CellSlopeConstant";

    /// <summary>
    /// Defaults copied into OffsetCommandName and SlopeCommandName by the constructor.
    /// </summary>
    private static readonly string s_OffsetCommand = "CellOffset";
    private static readonly string s_SlopeCommand = "CellSlope";

    /// <summary>
    /// Range, default and digit count of slope values; Create uses them for the slope type, and
    /// every slope property set uses the default.
    /// </summary>
    private static readonly double s_SlopeMin = 0.0;
    private static readonly double s_SlopeMax = 1.0;
    private static readonly double s_SlopeDefault = 0.0;
    private static readonly int s_SlopeDigits = 10;

    /// <summary>
    /// Cell constant range of 120.0 to 200.0 with 2 digits; the default of 160.0 lies midway, since
    /// (120 + 200) / 2 = 160.
    /// </summary>
    private static readonly double s_ConstantMin = 120.0;
    private static readonly double s_ConstantMax = 200.0;
    private static readonly double s_ConstantDefault = 160.0;
    private static readonly int s_ConstantDigits = 2;

    /// <summary>
    /// One emulator for each calibration instance. Its methods become handlers when Create runs, so
    /// every command and property of this instance shares its records and m_TempData.
    /// </summary>
    private readonly CdCalibrationEmulator m_Emulator = new CdCalibrationEmulator();

    #endregion
  }
}
