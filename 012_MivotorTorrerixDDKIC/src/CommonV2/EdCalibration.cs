/*
 * Builds the pH and pH-electronic calibration commands, their history properties and a
 * calibration-result property for a device. Each one is registered only when the firmware command
 * table passed in holds its calibration id. Create binds every command handler and property getter
 * or setter to one nested emulator, which answers with simulated firmware responses built from
 * per-slot value and date records. The pH slope command gets a preflight hook that reads the
 * result property, and CreateStatusCommands adds a poll that keeps that property current. The
 * result poll is added only if Create has already made the result property.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

  using Symbols;

  using System;
  using System.Collections.Generic;
  using System.Diagnostics;

  using CmHelpers;

  using Mivotor.Torrerix.DDK.IC.Common;
  using Mivotor.Torrerix.DDK.IC.Common.Communication;
  using Mivotor.Torrerix.DDK.IC.Common.Properties;

  using Resources = Mivotor.Torrerix.DDK.IC.Common.Properties.Resources;

  /// <summary>
  /// CommandsData, CommandsDictionary, PropertiesDictionary, Ddk, Device, the suffix and
  /// offset-range members and CreateCommand/CreateProperties are not declared in this class and
  /// come through the CalibrationBase inheritance chain.
  /// </summary>
  public class EdCalibration : CalibrationBase
  {
    /// <summary>
    /// Integer codes of the pH calibration result. The result property is created from this type so
    /// that the codes show as these names. pHSlopFailed and pHOffsetFailed compare the property
    /// value against these codes.
    /// </summary>
    private enum pHCalibrationResult
    {
      Pass = 0,
      OffsetFailed = 1,
      SlopeFailed = 2
    }

    /// <summary>
    /// Handed to the base constructor as its lock-duration argument: three seconds.
    /// </summary>
    private static readonly TimeSpan s_LockDuration = TimeSpan.FromSeconds(3.0);

    /// <summary>
    /// Decimal digits used by both slope properties, the pH-electronic slope and the pH slope.
    /// </summary>
    private static readonly int s_SlopeDigits = 6;

    /// <summary>
    /// Limits of the pH offset property, shown in the pH unit set in CreatePhOffsetProperties. The
    /// pH-electronic offset uses the inherited OffsetMin and OffsetMax instead.
    /// </summary>
    private static readonly double s_pHOffsetMin = -60.3;
    private static readonly double s_pHOffsetMax = 60.3;

    /// <summary>
    /// Range of the pH slope property, plus the default value passed to CreateProperties for it.
    /// </summary>
    private static readonly double s_pHSlopeMin = 0.0;
    private static readonly double s_pHSlopeMax = 84.27;
    internal static readonly double s_pHSlopeDefault = 59.17;
    /// <summary>
    /// Unit text for the pH slope, formed by appending "/pH" to the name of the pH physical unit.
    /// </summary>
    private static readonly string s_phSlopeUnit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.unitPH) + "/pH";

    /// <summary>
    /// Range and default of the one parameter taken by both the pH and the pH-electronic slope
    /// commands, shown with two decimals.
    /// </summary>
    private static readonly double s_pHSlopeParamMin = 0.0;
    private static readonly double s_pHSlopeParamMax = 14.0;
    internal static readonly double s_pHSlopeParamDefault = 10.0;

    /// <summary>
    /// Range and default of the pH-electronic slope property. The emulator's electronic slope
    /// records also start at 1, which matches this default.
    /// </summary>
    private static readonly double s_pHElectronicSlopeMin = 0.5;
    private static readonly double s_pHElectronicSlopeMax = 2.0;
    internal static readonly double s_pHElectronicSlopeDefault = 1.0;

    /// <summary>
    /// Name under which the calibration result property is created.
    /// </summary>
    private static readonly string s_pHCalibrationResult = "pHCalibrationResult";

    /// <summary>
    /// Command object of the pH slope calibration, kept so its preflight event can be hooked. It
    /// stays null when the firmware table lacks the pH slope command id.
    /// </summary>
    private ICommand pHSlopeCommand { get; set; }

    /// <summary>
    /// True only when the result property exists and holds SlopeFailed. It reads false before
    /// Create has run, and on a device without a pH result id.
    /// </summary>
    public bool pHSlopFailed
    {
      get { return pHCalibrationResultProperty != null && pHCalibrationResultProperty.Value == (int)pHCalibrationResult.SlopeFailed; }
    }

    /// <summary>
    /// True only when the result property exists and holds OffsetFailed. PreflightpHSlope checks
    /// this flag before each pH slope run.
    /// </summary>
    public bool pHOffsetFailed
    {
      get { return pHCalibrationResultProperty != null && pHCalibrationResultProperty.Value == (int)pHCalibrationResult.OffsetFailed; }
    }

    /// <summary>
    /// Set only by CreatePhCalibrationResultSymbol and afterwards updated by the status poll. Null
    /// means the firmware table has no pH result id.
    /// </summary>
    private IIntProperty pHCalibrationResultProperty { get; set; }
    /// <summary>
    /// Id of the result getter command, which is polled in CreateStatusCommands and answered by the
    /// emulator.
    /// </summary>
    private CalibrationId phCalibrationResultId { get; set; }

    /// <summary>
    /// A single emulator per instance. Its methods are bound as delegates in the Create* builders,
    /// so all commands and properties read and write the same records.
    /// </summary>
    private readonly EdCalibrationEmulator m_Emulator = new EdCalibrationEmulator();

    /// <summary>
    /// Simulated firmware side: each method takes request bytes and returns response bytes. Each
    /// calibration quantity has a current and a previous record, and the pH-electronic quantities
    /// also have a factory record.
    /// </summary>
    private class EdCalibrationEmulator
    {
      /// <summary>
      /// Firmware command table, set by the outer constructor and handed to each
      /// GetOffsetSimulationData and GetSlopeSimulationData call.
      /// </summary>
      internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData
      {
        get;
        set;
      }

      /// <summary>
      /// Result code returned to result reads. It starts at 0, which is Pass in the outer enum.
      /// </summary>
      private short m_pHCalibrationResult = 0;

      /// <summary>
      /// Scratch record. The Set...Current handlers decode the written value into it before passing
      /// that value on to the simulation.
      /// </summary>
      private FirmwareCalibrationData m_TempData;

      /// <summary>
      /// Each record pairs a value with a date of TestDate minus a multiple of TestDateDifference.
      /// Within a group, current gets the smallest multiple, previous the next and factory the
      /// largest (here 2, 3 and 4), so every slot starts with its own date.
      /// </summary>
      private FirmwareCalibrationData m_pHElectronicOffsetCurrent = new FirmwareCalibrationData(0, (uint)(TestDate - TestDateDifference * 2));
      private FirmwareCalibrationData m_pHElectronicOffsetFactory = new FirmwareCalibrationData(0, (uint)(TestDate - TestDateDifference * 4));
      private FirmwareCalibrationData m_pHElectronicOffsetPrevious = new FirmwareCalibrationData(0, (uint)(TestDate - TestDateDifference * 3));

      /// <summary>
      /// Slopes start at 1 rather than 0. The multiples 5, 6 and 7 continue the sequence, so no two
      /// records in the emulator share a date.
      /// </summary>
      private FirmwareCalibrationData m_pHElectronicSlopeCurrent = new FirmwareCalibrationData(1, (uint)(TestDate - TestDateDifference * 5));
      private FirmwareCalibrationData m_pHElectronicSlopeFactory = new FirmwareCalibrationData(1, (uint)(TestDate - TestDateDifference * 7));
      private FirmwareCalibrationData m_pHElectronicSlopePrevious = new FirmwareCalibrationData(1, (uint)(TestDate - TestDateDifference * 6));

      /// <summary>
      /// The pH offset and the pH slope have no factory record, so their simulation calls get only
      /// current and previous.
      /// </summary>
      private FirmwareCalibrationData m_pHOffsetCurrent = new FirmwareCalibrationData(0, (uint)(TestDate - TestDateDifference * 8));
      private FirmwareCalibrationData m_pHOffsetPrevious = new FirmwareCalibrationData(0, (uint)(TestDate - TestDateDifference * 9));

      private FirmwareCalibrationData m_pHSlopeCurrent = new FirmwareCalibrationData(1, (uint)(TestDate - TestDateDifference * 10));
      private FirmwareCalibrationData m_pHSlopePrevious = new FirmwareCalibrationData(1, (uint)(TestDate - TestDateDifference * 11));

      /// <summary>
      /// Handler of the pH-electronic offset command; it does not read the request bytes. The new
      /// value is the current value plus one (a current value of 0 is run with 1), and the packet
      /// list that results is joined into one response array.
      /// </summary>
      public byte[] pHElectronicOffset(byte[] data)
      {
        List<byte[]> result = new List<byte[]> ();
        GetOffsetSimulationData (result, CommandsData, CalibrationId.pHElectronic, m_pHElectronicOffsetCurrent.Value + 1,
                                 m_pHElectronicOffsetCurrent, m_pHElectronicOffsetPrevious, m_pHElectronicOffsetFactory);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      /// <summary>
      /// Same as the offset handler, but it goes through the slope simulation: a current slope of 1
      /// is run with 2.
      /// </summary>
      public byte[] pHElectronicSlope(byte[] data)
      {
        List<byte[]> result = new List<byte[]> ();
        GetSlopeSimulationData(result, CommandsData, CalibrationId.pHElectronic, m_pHElectronicSlopeCurrent.Value + 1,
                               m_pHElectronicSlopeCurrent, m_pHElectronicSlopePrevious, m_pHElectronicSlopeFactory);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      /// <summary>
      /// pH offset command handler. It works like the electronic one but passes no factory record.
      /// </summary>
      public byte[] pHOffset(byte[] data)
      {
        List<byte[]> result = new List<byte[]> ();
        GetOffsetSimulationData(result, CommandsData, CalibrationId.pH, m_pHOffsetCurrent.Value + 1,
                                m_pHOffsetCurrent, m_pHOffsetPrevious);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      /// <summary>
      /// pH slope command handler. Like the other handlers, it ignores the request bytes and runs
      /// with the current value plus one.
      /// </summary>
      public byte[] pHSlope(byte[] data)
      {
        List<byte[]> result = new List<byte[]> ();
        GetSlopeSimulationData(result, CommandsData, CalibrationId.pH, m_pHSlopeCurrent.Value + 1,
                               m_pHSlopeCurrent, m_pHSlopePrevious);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      /// <summary>
      /// Reads answer with the stored record as it is. Writes to previous and factory records store
      /// the decoded value directly.
      /// </summary>
      public byte[] GetpHOffsetCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHOffsetCurrent);
      }

      /// <summary>
      /// A write to the current record is not stored directly. The value is decoded into m_TempData
      /// and run through the offset simulation, so writing current takes the same path as running
      /// the command, with the written value in place of current plus one.
      /// </summary>
      public byte[] SetpHOffsetCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
        List<byte[]> result = new List<byte[]> ();
        GetOffsetSimulationData(result, CommandsData, CalibrationId.pH, m_TempData.Value,
                                m_pHOffsetCurrent, m_pHOffsetPrevious);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      public byte[] GetpHOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHOffsetPrevious);
      }

      public byte[] SetpHOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHOffsetPrevious);
      }

      public byte[] GetpHSlopeCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHSlopeCurrent);
      }

      /// <summary>
      /// Current pH slope writes take the same route as current offset writes, through the slope
      /// simulation with the decoded value.
      /// </summary>
      public byte[] SetpHSlopeCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
        List<byte[]> result = new List<byte[]> ();
        GetSlopeSimulationData(result, CommandsData, CalibrationId.pH, m_TempData.Value,
                               m_pHSlopeCurrent, m_pHSlopePrevious);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      public byte[] GetpHSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHSlopePrevious);
      }

      public byte[] SetpHSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHSlopePrevious);
      }

      public byte[] GetpHElectronicOffsetCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicOffsetCurrent);
      }

      /// <summary>
      /// Electronic current offset writes also go through the simulation, with all three electronic
      /// offset records.
      /// </summary>
      public byte[] SetpHElectronicOffsetCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
        List<byte[]> result = new List<byte[]> ();
        GetOffsetSimulationData(result, CommandsData, CalibrationId.pHElectronic, m_TempData.Value,
                                m_pHElectronicOffsetCurrent, m_pHElectronicOffsetPrevious, m_pHElectronicOffsetFactory);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      public byte[] GetpHElectronicOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicOffsetPrevious);
      }

      public byte[] SetpHElectronicOffsetPrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHElectronicOffsetPrevious);
      }

      public byte[] GetpHElectronicOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicOffsetFactory);
      }

      public byte[] SetpHElectronicOffsetFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHElectronicOffsetFactory);
      }


      public byte[] GetpHElectronicSlopeCurrent(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicSlopeCurrent);
      }

      /// <summary>
      /// Electronic current slope writes go through the slope simulation, with all three electronic
      /// slope records.
      /// </summary>
      public byte[] SetpHElectronicSlopeCurrent(byte[] data)
      {
        CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
        List<byte[]> result = new List<byte[]> ();
        GetSlopeSimulationData(result, CommandsData, CalibrationId.pHElectronic, m_TempData.Value,
                               m_pHElectronicSlopeCurrent, m_pHElectronicSlopePrevious, m_pHElectronicSlopeFactory);
        return CommunicationHelper.PacketListToBytesArray(result);
      }

      public byte[] GetpHElectronicSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicSlopePrevious);
      }

      public byte[] SetpHElectronicSlopePrevious(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHElectronicSlopePrevious);
      }

      public byte[] GetpHElectronicSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHElectronicSlopeFactory);
      }

      public byte[] SetpHElectronicSlopeFactory(byte[] data)
      {
        return CommunicationHelper.DefaultSetResponse(data, ref m_pHElectronicSlopeFactory);
      }

      /// <summary>
      /// Answers result reads with m_pHCalibrationResult. CreatePhCalibrationResultSymbol registers
      /// it for the result getter command.
      /// </summary>
      public byte[] GetpHCalibrationResult(byte[] data)
      {
        return CommunicationHelper.DefaultGetResponse(data, m_pHCalibrationResult);
      }
    }


    /// <summary>
    /// Passes the firmware table and the three-second lock duration to the base class. It then
    /// gives the emulator the CommandsData that the base holds, so the emulator's handlers have it
    /// once the Create* builders bind them.
    /// </summary>
    public EdCalibration(IDDK ddk
                         , ICommunicationProvider communicationProvider
                         , IDevice owner
                         , IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
      : base(ddk, communicationProvider, owner, commandsData, s_LockDuration)
    {
      m_Emulator.CommandsData = CommandsData;
    }

    /// <summary>
    /// Builds the commands, then the properties, then the result property, and then logs what was
    /// registered. Each builder checks its own derived id in CommandsData and does nothing when
    /// that id is absent, so a partial firmware table yields only the matching entries.
    /// </summary>
    public void Create()
    {

      CreatePhElectronicOffsetCommand();
      CreatePhElectronicSlopeCommand();
      CreatePhOffsetCommand();
      CreatePhSlopeCommand();

      CreatePhElectronicOffsetProperties();
      CreatePhElectronicSlopeProperties();
      CreatePhOffsetProperties();
      CreatePhSlopeProperties();

      CreatePhCalibrationResultSymbol();

      // Logs each registered command and property with its id written as an integer. For
      // properties, only the first entry of the registered array is written.
      foreach (var commandPair in CommandsDictionary)
      {
        Trace.WriteLine(String.Format("ED command CalibrationId: {0}, name {1}", (int)commandPair.Key, commandPair.Value));
      }
      foreach (var propertiesPair in PropertiesDictionary)
      {
        Trace.WriteLine(String.Format("ED properties CalibrationId: {0}, name {1}", (int)propertiesPair.Key, propertiesPair.Value[0]));
      }
    }

    /// <summary>
    /// Registers the pH-electronic offset command under the offset command id derived from
    /// pHElectronic. The command takes no parameter, and the emulator's pHElectronicOffset answers
    /// it.
    /// </summary>
    private void CreatePhElectronicOffsetCommand()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetOffsetCommandId(CalibrationId.pHElectronic);
      if (CommandsData.ContainsKey(calibrationId))
      {
        CommandsDictionary[calibrationId] = CreateCommand(CalibrationId.pHElectronic.ToString() + OffsetSuffix,
                                                 WellnessHelpId.pHElectronicOffset,
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 m_Emulator.pHElectronicOffset
        );
      }
    }

    /// <summary>
    /// Built like the offset command, but with one double parameter from 0 to 14, shown with two
    /// decimals and with a default of 10. The parameter is named after the command plus the
    /// Parameter suffix.
    /// </summary>
    private void CreatePhElectronicSlopeCommand()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetSlopeCommandId(CalibrationId.pHElectronic);
      if (CommandsData.ContainsKey(calibrationId))
      {
        String commandName = CalibrationId.pHElectronic.ToString() + SlopeSuffix;

        CommandsDictionary[calibrationId] = CreateCommand(commandName,
                                                 WellnessHelpId.pHElectronicSlope,
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 m_Emulator.pHElectronicSlope,
                                                 new CalibrationCommandParameterInfo(commandName + Parameter,
                                                                                     WellnessHelpId.pHElectronicSlopeParam,
                                                                                     Ddk.CreateDouble(s_pHSlopeParamMin, s_pHSlopeParamMax, 2),
                                                                                     s_pHSlopeParamDefault
                                                                                    )
        );
      }

    }

    /// <summary>
    /// Registers the parameterless pH offset command, which the emulator's pHOffset answers.
    /// </summary>
    private void CreatePhOffsetCommand()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetOffsetCommandId(CalibrationId.pH);
      if (CommandsData.ContainsKey(calibrationId))
      {
        CommandsDictionary[calibrationId] = CreateCommand(CalibrationId.pH.ToString() + OffsetSuffix,
                                                 WellnessHelpId.pHOffset,
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 m_Emulator.pHOffset
        );
      }
    }

    /// <summary>
    /// Builds the same parameter as the electronic slope command but under the pH slope id, and it
    /// also hooks the preflight handler.
    /// </summary>
    private void CreatePhSlopeCommand()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetSlopeCommandId(CalibrationId.pH);
      if (CommandsData.ContainsKey(calibrationId))
      {

         String commandName = CalibrationId.pH.ToString() + SlopeSuffix;

        CommandsDictionary[calibrationId] = CreateCommand(commandName,
                                                 WellnessHelpId.pHSlope,
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 m_Emulator.pHSlope,
                                                 new CalibrationCommandParameterInfo(commandName + Parameter,
                                                                                     WellnessHelpId.pHSlopeParam,
                                                                                     Ddk.CreateDouble(s_pHSlopeParamMin, s_pHSlopeParamMax, 2),
                                                                                     s_pHSlopeParamDefault
                                                                                    )
        );

        // The created command is kept and hooked, so every pH slope run first passes through
        // PreflightpHSlope.
        pHSlopeCommand = CommandsDictionary[calibrationId].Command;
        pHSlopeCommand.OnPreflightCommand += PreflightpHSlope;
      }
    }

    /// <summary>
    /// Registers the pH-electronic offset history under its Current history id, using the inherited
    /// offset range and digits and a default of 0. Its current, previous and factory slots are each
    /// wired to an emulator getter and setter.
    /// </summary>
    private void CreatePhElectronicOffsetProperties()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Current);
      if (CommandsData.ContainsKey(calibrationId))
      {
        PropertiesDictionary[calibrationId] = CreateProperties(CalibrationId.pHElectronic.ToString() + OffsetSuffix,
                                                 Ddk.CreateDouble(OffsetMin, OffsetMax, OffsetDigits),
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 false,
                                                 0,
                    //current
                                                 new CalibrationPropertiesParams(m_Emulator.GetpHElectronicOffsetCurrent
                                                                               , m_Emulator.SetpHElectronicOffsetCurrent
                                                                               , WellnessHelpId.pHElectronicOffsetCurrentVal
                                                                               , WellnessHelpId.pHElectronicOffsetCurrentDate
                                                 )
                    //previous
                                                 , new CalibrationPropertiesParams(m_Emulator.GetpHElectronicOffsetPrevious
                                                                               , m_Emulator.SetpHElectronicOffsetPrevious
                                                                               , WellnessHelpId.pHElectronicOffsetPreviousVal
                                                                               , WellnessHelpId.pHElectronicOffsetPreviousDate
                                                 )
                    //factory
                                                 , new CalibrationPropertiesParams(m_Emulator.GetpHElectronicOffsetFactory
                                                                               , m_Emulator.SetpHElectronicOffsetFactory
                                                                               , WellnessHelpId.pHElectronicOffsetFactoryVal
                                                                               , WellnessHelpId.pHElectronicOffsetFactoryDate
                                                 )
        );
      }
    }

    /// <summary>
    /// Same shape as the electronic offset, but with the electronic slope range of 0.5 to 2.0, six
    /// digits and a default of 1.
    /// </summary>
    private void CreatePhElectronicSlopeProperties()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Current);
      if (CommandsData.ContainsKey(calibrationId))
      {
        PropertiesDictionary[calibrationId] = CreateProperties(CalibrationId.pHElectronic.ToString() + SlopeSuffix,
                                                Ddk.CreateDouble(s_pHElectronicSlopeMin, s_pHElectronicSlopeMax, s_SlopeDigits),
                                                calibrationId,
                                                AuditLevel.Root,
                                                false,
                                                s_pHElectronicSlopeDefault,
                    //current
                                                new CalibrationPropertiesParams(m_Emulator.GetpHElectronicSlopeCurrent
                                                                              , m_Emulator.SetpHElectronicSlopeCurrent
                                                                              , WellnessHelpId.pHElectronicSlopeCurrentVal
                                                                              , WellnessHelpId.pHElectronicSlopeCurrentDate
                                                )
                    //previous
                                                ,
                                                new CalibrationPropertiesParams(m_Emulator.GetpHElectronicSlopePrevious
                                                                              , m_Emulator.SetpHElectronicSlopePrevious
                                                                              , WellnessHelpId.pHElectronicSlopePreviousVal
                                                                              , WellnessHelpId.pHElectronicSlopePreviousDate
                                                )
                    //factory
                                                ,
                                                new CalibrationPropertiesParams(m_Emulator.GetpHElectronicSlopeFactory
                                                                              , m_Emulator.SetpHElectronicSlopeFactory
                                                                              , WellnessHelpId.pHElectronicSlopeFactoryVal
                                                                              , WellnessHelpId.pHElectronicSlopeFactoryDate
                                                )
        );
      }
    }

    /// <summary>
    /// The pH offset gets its own range and the pH unit. It has only current and previous slots,
    /// because its emulator group has no factory record.
    /// </summary>
    private void CreatePhOffsetProperties()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pH, CalibrationHistory.Current);
      if (CommandsData.ContainsKey(calibrationId))
      {
        var type = Ddk.CreateDouble(s_pHOffsetMin,
                                    s_pHOffsetMax,
                                    OffsetDigits);

        type.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.unitPH);

        PropertiesDictionary[calibrationId] = CreateProperties(CalibrationId.pH.ToString() + OffsetSuffix,
                                                 type,
                                                 calibrationId,
                                                 AuditLevel.Root,
                                                 false,
                                                 0,
                    //current
                                                 new CalibrationPropertiesParams(m_Emulator.GetpHOffsetCurrent
                                                                               , m_Emulator.SetpHOffsetCurrent
                                                                               , WellnessHelpId.pHOffsetCurrentVal
                                                                               , WellnessHelpId.pHOffsetCurrentDate
                                                 )
                    //previous
                                                 , new CalibrationPropertiesParams(m_Emulator.GetpHOffsetPrevious
                                                                             , m_Emulator.SetpHOffsetPrevious
                                                                             , WellnessHelpId.pHOffsetPreviousVal
                                                                             , WellnessHelpId.pHOffsetPreviousDate
                                                 )
        );
      }
    }

    /// <summary>
    /// The pH slope uses a range of 0 to 84.27 in the pH-per-pH unit, six digits and a default of
    /// 59.17. Like the pH offset, it has only current and previous slots.
    /// </summary>
    private void CreatePhSlopeProperties()
    {
      CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pH, CalibrationHistory.Current);
      if (CommandsData.ContainsKey(calibrationId))
      {
        var type = Ddk.CreateDouble(s_pHSlopeMin,
                                    s_pHSlopeMax,
                                    s_SlopeDigits);
        type.Unit = s_phSlopeUnit;

        PropertiesDictionary[calibrationId] = CreateProperties(CalibrationId.pH.ToString() + SlopeSuffix,
                                                type,
                                                calibrationId,
                                                AuditLevel.Root,
                                                false,
                                                s_pHSlopeDefault,

                    //current
                                                new CalibrationPropertiesParams(m_Emulator.GetpHSlopeCurrent
                                                                              , m_Emulator.SetpHSlopeCurrent
                                                                              , WellnessHelpId.pHSlopeCurrentVal
                                                                              , WellnessHelpId.pHSlopeCurrentDate
                                                )
                    //previous
                                                , new CalibrationPropertiesParams(m_Emulator.GetpHSlopePrevious
                                                                            , m_Emulator.SetpHSlopePrevious
                                                                            , WellnessHelpId.pHSlopePreviousVal
                                                                            , WellnessHelpId.pHSlopePreviousDate
                                                )
        );
      }
    }

    /// <summary>
    /// Creates the result as a named-value int property built from the enum, so 0, 1 and 2 show as
    /// Pass, OffsetFailed and SlopeFailed. The property starts at 0.
    /// </summary>
    private void CreatePhCalibrationResultSymbol()
    {
      phCalibrationResultId = CalibrationIdHelper.GetResultId(CalibrationId.pH);
      if (CommandsData.ContainsKey(phCalibrationResultId))
      {
        pHCalibrationResultProperty = Common.DriverHelper.CreateNamedValueIntProperty(Ddk,
                                                                               Device,
                                                                               s_pHCalibrationResult,
                                                                               HelpId.pHCalibrationResult,
                                                                               typeof(pHCalibrationResult));
        pHCalibrationResultProperty.AuditLevel = AuditLevel.Root;
        pHCalibrationResultProperty.Update(0);

        // Binds the emulator's result handler to the firmware getter command of the result id.
        EmulatorHelper.Add(CommandsData[phCalibrationResultId].Getter(), m_Emulator.GetpHCalibrationResult);
      }
    }

    /// <summary>
    /// Runs before each pH slope command. If the last polled result was OffsetFailed, it writes a
    /// warning to the audit trail. It only adds that warning and does not use args.
    /// </summary>
    private void PreflightpHSlope(CommandEventArgs args)
    {
      if (pHOffsetFailed)
      {
        Device.AuditMessage(AuditLevel.Warning, Resources.pHSlopeIgnoredDueTopHOffsetFailed);
      }
    }

    /// <summary>
    /// Adds a poll of the result getter to the base status commands. A null response is skipped, so
    /// the property keeps its last value. Otherwise the response is converted to a short and
    /// written into the property; a value of 1, for example, makes pHOffsetFailed true.
    /// </summary>
    protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      List<IFirmwareCommand> commands = new List<IFirmwareCommand>();
      commands.AddRange(base.CreateStatusCommands());

      if (pHCalibrationResultProperty != null)
        commands.Add(new FirmwareCommand(CommandsData[phCalibrationResultId].Getter(), x => { if (x != null) { short value = DriverHelper.ConvertValue<short, short>(x); pHCalibrationResultProperty.Update(value); }; } ));

      return commands;
    }
  }
}
