/*
 * Builds fixed lookup tables that turn the keys each instrument component uses (pump, power
 * supply, temperature, detector, eluent generator, suppressor, CrTc, RFID and analog-out keys,
 * plus calibration ids) into command descriptors. Each descriptor pairs a firmware command taken
 * from Commands.s_Dictionary with the converter for its value. The static factory methods at the
 * top build every entry. The readonly static fields below call them from their initializers, which
 * run once when the class is first used. A factory returns null when the command id is None or
 * unknown. Such a key is still stored, but its value is null, so readers must tell a missing key
 * apart from a null value.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{

    /// <summary>
    /// Static class with the command data of the instrument components.
    /// Each entry maps a key to the related firmware command and the
    /// converter for its value.
    /// </summary>
    internal static class ICS4500CommandsData
    {
        /// <summary>
        /// Builds a property descriptor whose converter is chosen by the type argument through
        /// PropertyConverterHelper.GetConverter. The type argument sets how the firmware value is
        /// converted. For example,
        /// CreatePropertyCommandData&lt;float&gt;(CommandId.Ps21CurrentLimit) pairs that command
        /// with the float converter, and the &lt;short&gt; calls used for Mode keys get the short
        /// converter. Changing a type argument in a table changes how that value is converted.
        /// </summary>
        public static CommandData CreatePropertyCommandData<TFirmwareType>(CommandId commandId)
        {
            // The converter is fetched before CreateCommandData runs, so it is looked up even when
            // the command id is None or unknown and the result is null.
            return CreateCommandData(commandId, PropertyConverterHelper.GetConverter<TFirmwareType>());
        }

        /// <summary>
        /// Overload for values that no plain numeric type covers. The tables use it for serial
        /// numbers, id strings and product data such as type, lot number and best-used-by date. The
        /// caller supplies the converter, and unlike the byte overload further down, no check
        /// rejects a null converter here.
        /// </summary>
        public static CommandData CreatePropertyCommandData(CommandId commandId, IPropertyConverter converter)
        {
            // Passes straight through, so the None and unknown-id rules of CreateCommandData apply
            // to it unchanged.
            return CreateCommandData(commandId, converter);
        }

        /// <summary>
        /// Builds a descriptor with a null converter. The tables use it for entries that trigger an
        /// action instead of carrying a value: AutoZero, FlushBuffer and the analog-out Mark. Any
        /// code that reads or writes a value through these entries has to cope with the missing
        /// converter.
        /// </summary>
        static internal CommandData CreateCommandCommandData<TFirmwareType>(CommandId commandId)
        {
            // The null passed here is the only difference from a property entry. The command
            // lookup itself follows the same None and unknown-id rules.
            return CreateCommandData(commandId, null);
        }

        /// <summary>
        /// Shared core of every CommandData factory. It has three outcomes: null for
        /// CommandId.None, a new CommandData when Commands.s_Dictionary knows the id, and null
        /// otherwise. Because it runs inside static field initializers, it never throws for an
        /// unknown id. An exception here would stop the whole class from initializing.
        /// </summary>
        static internal CommandData CreateCommandData(CommandId commandId, IPropertyConverter converter)
        {
            // Tables list keys such as TemperatureOption.State or EDCommandType.DCVoltage with
            // CommandId.None. This early return gives those keys an entry whose value is null, so
            // the key exists in the table but has no command behind it.
            if (commandId == CommandId.None) return null;

            // Checking the key first means an id absent from Commands.s_Dictionary yields null
            // instead of a KeyNotFoundException from the indexer. A lookup failure during type
            // initialization would otherwise make every table in this class unreachable.
            if (Commands.s_Dictionary.ContainsKey(commandId))
            {
                // A new CommandData is made on each call. Several tables list
                // CommandId.OneWireDataReady (the electrolytics group, both suppressors and both
                // CrTc channels), so each of them holds its own CommandData object wrapping the
                // same Commands.s_Dictionary entry.
                return new CommandData(Commands.s_Dictionary[commandId], converter);
            }

            // Reached only for a non-None id that Commands.s_Dictionary does not hold. The table
            // entry is still added, with a null value.
            return null;
        }

        /// <summary>
        /// Convenience overload used by every calibration table. It picks the byte converter for
        /// the type through ByteConverterHelper.GetConverter and defers to the checked overload
        /// below. If the helper yields null for the type, that overload throws. Since the calls sit
        /// in field initializers, the class then fails to initialize.
        /// </summary>
        private static FirmwareByteCommandData<TFirmwareType> CreateByteCommandData<TFirmwareType>(CommandId commandId)
        {
            // The converter is resolved before the command lookup, so the null-converter check
            // below runs even for ids that would otherwise produce a null entry.
            return CreateByteCommandData<TFirmwareType>(commandId, ByteConverterHelper.GetConverter<TFirmwareType>());
        }

        /// <summary>
        /// Builds a typed descriptor for commands exchanged as raw bytes, such as the
        /// FirmwareCalibrationData entries. It requires a converter, returns null for an id
        /// Commands.s_Dictionary does not know, and otherwise delegates construction to
        /// FirmwareByteCommandData&lt;T&gt;.Create. This overload has no early return for
        /// CommandId.None, unlike CreateCommandData.
        /// </summary>
        static internal FirmwareByteCommandData<TFirmwareType> CreateByteCommandData<TFirmwareType>(CommandId commandId, IByteConverter<TFirmwareType> converter)
        {
            // Only this byte path rejects a null converter. The property factories accept null and
            // store it.
            if (converter == null)
                throw new System.ArgumentNullException("converter");

            // With no None check, the ColumnTc TemperatureReset entry, which passes
            // CommandId.None, gets a value only if Commands.s_Dictionary holds None as a key.
            // Otherwise its value is null.
            if (Commands.s_Dictionary.ContainsKey(commandId))
            {
                // The instance comes from the static Create factory rather than a constructor, so
                // how the command and converter are stored is decided inside
                // FirmwareByteCommandData.
                return FirmwareByteCommandData<TFirmwareType>.Create(Commands.s_Dictionary[commandId], converter);
            }

            // A null here still becomes a table entry. A reader of a calibration table can find
            // the key present and the descriptor absent.
            return null;
        }

        #region Instrument Components

        #region Auxiliary Pump

        /// <summary>
        /// Table for auxiliary pump 1 with four keys: Mode, OnDuration, SignalFrequency (int) and
        /// SignalDutyCycle. Pump 2's table uses a different key set, so code shared between the two
        /// pumps cannot assume a key exists in both. Indexing either table with a key it lacks
        /// throws KeyNotFoundException, while ContainsKey or TryGetValue reports the absence. Like
        /// every table here, readonly only fixes the reference, and the dictionary itself stays
        /// mutable and shared by all callers.
        /// </summary>
        static internal readonly IDictionary<AuxiliaryPump.CommandKey, CommandData> s_AuxiliaryPump1Dictionary = new Dictionary<AuxiliaryPump.CommandKey, CommandData>
        {
            {AuxiliaryPump.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump1Mode)},
            {AuxiliaryPump.CommandKey.OnDuration, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump1OnDuration)},
            {AuxiliaryPump.CommandKey.SignalFrequency, CreatePropertyCommandData<int>(CommandId.AuxiliaryPump1SignalFrequency)},
            {AuxiliaryPump.CommandKey.SignalDutyCycle, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump1SignalDutyCycle)}
        };

        /// <summary>
        /// Table for auxiliary pump 2: FlowRate (int), Mode, OnDuration and OffDuration. Only Mode
        /// and OnDuration are common to both pump tables. SignalFrequency and SignalDutyCycle exist
        /// only for pump 1, and FlowRate and OffDuration only for pump 2.
        /// </summary>
        static internal readonly IDictionary<AuxiliaryPump.CommandKey, CommandData> s_AuxiliaryPump2Dictionary = new Dictionary<AuxiliaryPump.CommandKey, CommandData>
        {
            {AuxiliaryPump.CommandKey.FlowRate, CreatePropertyCommandData<int>(CommandId.AuxiliaryPump2FlowRate)},
            {AuxiliaryPump.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump2Mode)},
            {AuxiliaryPump.CommandKey.OnDuration, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump2OnDuration)},
            {AuxiliaryPump.CommandKey.OffDuration, CreatePropertyCommandData<short>(CommandId.AuxiliaryPump2OffDuration)}
        };

        #endregion

        #region Power Supply PS21

        /// <summary>
        /// Table for power supply channel PS21. It has eight PowerSupplyChannel keys: Mode as short
        /// and every limit, set point and instantaneous reading as float. The instantaneous keys
        /// map to the plain Ps21Current and Ps21Voltage commands. PS22 below uses the same keys and
        /// types, so one channel-handling routine can pick either table and index it the same way.
        /// </summary>
        static internal readonly IDictionary<PowerSupplyChannel.CommandKey, CommandData> s_Ps21Dictionary = new Dictionary<PowerSupplyChannel.CommandKey, CommandData>
        {
            {PowerSupplyChannel.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.Ps21Mode)},
            {PowerSupplyChannel.CommandKey.CurrentLimit, CreatePropertyCommandData<float>(CommandId.Ps21CurrentLimit)},
            {PowerSupplyChannel.CommandKey.VoltageLimit, CreatePropertyCommandData<float>(CommandId.Ps21VoltageLimit)},
            {PowerSupplyChannel.CommandKey.PowerLimit, CreatePropertyCommandData<float>(CommandId.Ps21PowerLimit)},
            {PowerSupplyChannel.CommandKey.CurrentSetPoint, CreatePropertyCommandData<float>(CommandId.Ps21CurrentSetPoint)},
            {PowerSupplyChannel.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.Ps21VoltageSetPoint)},
            {PowerSupplyChannel.CommandKey.InstantaneousCurrent, CreatePropertyCommandData<float>(CommandId.Ps21Current)},
            {PowerSupplyChannel.CommandKey.InstantaneousVoltage, CreatePropertyCommandData<float>(CommandId.Ps21Voltage)}
        };

        #endregion

        #region Power Supply PS22

        /// <summary>
        /// Same eight keys and value types as PS21, pointing at the Ps22 commands. Only PS22 has a
        /// calibration table further down (s_Ps22CalDictionary). Calibration code keyed by channel
        /// finds nothing for PS21 in this class.
        /// </summary>
        static internal readonly IDictionary<PowerSupplyChannel.CommandKey, CommandData> s_Ps22Dictionary = new Dictionary<PowerSupplyChannel.CommandKey, CommandData>
        {
            {PowerSupplyChannel.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.Ps22Mode)},
            {PowerSupplyChannel.CommandKey.CurrentLimit, CreatePropertyCommandData<float>(CommandId.Ps22CurrentLimit)},
            {PowerSupplyChannel.CommandKey.VoltageLimit, CreatePropertyCommandData<float>(CommandId.Ps22VoltageLimit)},
            {PowerSupplyChannel.CommandKey.PowerLimit, CreatePropertyCommandData<float>(CommandId.Ps22PowerLimit)},
            {PowerSupplyChannel.CommandKey.CurrentSetPoint, CreatePropertyCommandData<float>(CommandId.Ps22CurrentSetPoint)},
            {PowerSupplyChannel.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.Ps22VoltageSetPoint)},
            {PowerSupplyChannel.CommandKey.InstantaneousCurrent, CreatePropertyCommandData<float>(CommandId.Ps22Current)},
            {PowerSupplyChannel.CommandKey.InstantaneousVoltage, CreatePropertyCommandData<float>(CommandId.Ps22Voltage)}
        };

        #endregion

        #region Temperature Cell

        /// <summary>
        /// Temperature table for the cell, with seven TemperatureOption keys. State and ReadyDelta
        /// are built from CommandId.None, so their values are always null. ControlValue uses an int
        /// converter while Mode and Status use short. Readers should handle a null CommandData for
        /// State and ReadyDelta, because ContainsKey alone returns true for them.
        /// </summary>
        static internal readonly IDictionary<TemperatureOption, CommandData> s_CellTcDictionary = new Dictionary<TemperatureOption, CommandData>
        {
            {TemperatureOption.Mode, CreatePropertyCommandData<short>(CommandId.CellTcMode)},
            {TemperatureOption.SetPoint, CreatePropertyCommandData<float>(CommandId.CellTcSetPoint)},
            {TemperatureOption.Actual, CreatePropertyCommandData<float>(CommandId.CellTcActual)},
            {TemperatureOption.Status, CreatePropertyCommandData<short>(CommandId.CellTcStatus)},
            {TemperatureOption.State, CreatePropertyCommandData<float>(CommandId.None)},
            {TemperatureOption.ControlValue, CreatePropertyCommandData<int>(CommandId.CellTcControl)},
            {TemperatureOption.ReadyDelta, CreatePropertyCommandData<float>(CommandId.None)}
        };

        #endregion

        #region Column Temperature

        /// <summary>
        /// Column temperature table with thirteen keys. Beyond the seven keys it shares with the
        /// cell table, it adds SerialNumber (through the serial-number converter), Display,
        /// DoorSwitchSensor and three blower keys. The blower low-speed limit is a float, and the
        /// blower mode and value are shorts. State and ReadyDelta again map to None and so hold
        /// null.
        /// </summary>
        static internal readonly IDictionary<TemperatureOption, CommandData> s_ColumnTcDictionary = new Dictionary<TemperatureOption, CommandData>
        {
            {TemperatureOption.SerialNumber, CreatePropertyCommandData(CommandId.ColumnTcSerialNumber, PropertyConverterHelper.SerialNumberConverter)},
            {TemperatureOption.Mode, CreatePropertyCommandData<short>(CommandId.ColumnTcMode)},
            {TemperatureOption.SetPoint, CreatePropertyCommandData<float>(CommandId.ColumnTcSetPoint)},
            {TemperatureOption.Actual, CreatePropertyCommandData<float>(CommandId.ColumnTcActual)},
            {TemperatureOption.Status, CreatePropertyCommandData<short>(CommandId.ColumnTcStatus)},
            {TemperatureOption.State, CreatePropertyCommandData<float>(CommandId.None)},
            {TemperatureOption.ControlValue, CreatePropertyCommandData<int>(CommandId.ColumnTcControl)},
            {TemperatureOption.ReadyDelta, CreatePropertyCommandData<float>(CommandId.None)},
            {TemperatureOption.Display, CreatePropertyCommandData<float>(CommandId.ColumnTcDisplay)},
            {TemperatureOption.DoorSwitchSensor, CreatePropertyCommandData<short>(CommandId.ColumnTcDoorSwitchSensor)},
            {TemperatureOption.BlowerLowSpeedLimit, CreatePropertyCommandData<float>(CommandId.ColumnTcBlowerLowSpeedLimit)},
            {TemperatureOption.BlowerControlMode, CreatePropertyCommandData<short>(CommandId.ColumnTcBlowerControlMode)},
            {TemperatureOption.BlowerControlValue, CreatePropertyCommandData<short>(CommandId.ColumnTcBlowerControlValue)}
        };

        #endregion

        #region Compartment Temperature

        /// <summary>
        /// Compartment temperature table with twelve keys. It shares the same seven core keys as
        /// the cell and column tables, including the null State and ReadyDelta entries. It adds
        /// control frequency, manual override, separate front and rear fan control, and a door
        /// switch sensor, all read as short. It has no SerialNumber or blower keys, unlike the
        /// column table.
        /// </summary>
        static internal readonly IDictionary<TemperatureOption, CommandData> s_CompartmentTcDictionary = new Dictionary<TemperatureOption, CommandData>
        {
            {TemperatureOption.Mode, CreatePropertyCommandData<short>(CommandId.CompartmentTcMode)},
            {TemperatureOption.SetPoint, CreatePropertyCommandData<float>(CommandId.CompartmentTcSetPoint)},
            {TemperatureOption.Actual, CreatePropertyCommandData<float>(CommandId.CompartmentTcActual)},
            {TemperatureOption.Status, CreatePropertyCommandData<short>(CommandId.CompartmentTcStatus)},
            {TemperatureOption.State, CreatePropertyCommandData<float>(CommandId.None)},
            {TemperatureOption.ControlValue, CreatePropertyCommandData<int>(CommandId.CompartmentTcControl)},
            {TemperatureOption.ReadyDelta, CreatePropertyCommandData<float>(CommandId.None)},
            {TemperatureOption.ControlFrequency, CreatePropertyCommandData<short>(CommandId.CompartmentTcControlFrequency)},
            {TemperatureOption.ManualOverride, CreatePropertyCommandData<short>(CommandId.CompartmentTcManualOverride)},
            {TemperatureOption.TECFrontFanControl, CreatePropertyCommandData<short>(CommandId.CompartmentTcFrontFanControl)},
            {TemperatureOption.TECRearFanControl, CreatePropertyCommandData<short>(CommandId.CompartmentTcRearFanControl)},
            {TemperatureOption.DoorSwitchSensor, CreatePropertyCommandData<short>(CommandId.CompartmentTcDoorSwitchSensor)}
        };

        #endregion

        #region Conductivity Detector

        /// <summary>
        /// Detector-common keys for the conductivity detector. AutoZero is an action entry with no
        /// converter. Data rate and rise time are floats, and polarity is a short. ModelVariant and
        /// SerialNo use the id-string and serial-number converters. The QD common table below has
        /// the same six keys, and the ED common table has no DataPolarity.
        /// </summary>
        static internal readonly IDictionary<DetectorCommandType, CommandData> s_CdCommonDictionary = new Dictionary<DetectorCommandType, CommandData>
        {
            {DetectorCommandType.AutoZero, CreateCommandCommandData<int>(CommandId.CdAutoZero)},
            {DetectorCommandType.DataCollectionRate, CreatePropertyCommandData<float>(CommandId.CdDataRate)},
            {DetectorCommandType.RiseTime, CreatePropertyCommandData<float>(CommandId.CdRiseTime)},
            {DetectorCommandType.DataPolarity, CreatePropertyCommandData<short>(CommandId.CdDataPolarity)},
            {DetectorCommandType.ModelVariant, CreatePropertyCommandData(CommandId.CdModelVariant, PropertyConverterHelper.IdStringConverter)},
            {DetectorCommandType.SerialNo, CreatePropertyCommandData(CommandId.CdSerialNo, PropertyConverterHelper.SerialNumberConverter)}
        };

        /// <summary>
        /// Keys specific to the conductivity detector, typed by CdCommandType. FlushBuffer is an
        /// action entry with a null converter, the conductivity readings and temperature
        /// compensation are floats, and CellControl is a short. The trailing comma after the last
        /// entry is legal in a C# collection initializer and adds nothing.
        /// </summary>
        static internal readonly IDictionary<CdCommandType, CommandData> s_CdDictionary = new Dictionary<CdCommandType, CommandData>
        {
            {CdCommandType.CellControl, CreatePropertyCommandData<short>(CommandId.CdCellControl)}, 
            {CdCommandType.FlushBuffer, CreateCommandCommandData<short>(CommandId.CdFlushBuffer)},
            {CdCommandType.Conductivity, CreatePropertyCommandData<float>(CommandId.CdConductivity)},
            {CdCommandType.TotalConductivity, CreatePropertyCommandData<float>(CommandId.CdTotalConductivity)},
            {CdCommandType.TempCompensation, CreatePropertyCommandData<float>(CommandId.CdTempCompensation)},
        };

        #endregion

        #region Electrochemical Detector

        /// <summary>
        /// Detector-common keys for the electrochemical detector. It has five entries, the CD set
        /// without DataPolarity. A routine that reads DataPolarity for any detector must look it up
        /// with ContainsKey or TryGetValue here, since the indexer would throw.
        /// </summary>
        static internal readonly IDictionary<DetectorCommandType, CommandData> s_EdCommonDictionary = new Dictionary<DetectorCommandType, CommandData>
        {
            {DetectorCommandType.AutoZero, CreateCommandCommandData<int>(CommandId.EdAutoZero)},
            {DetectorCommandType.DataCollectionRate, CreatePropertyCommandData<float>(CommandId.EdDataRate)},
            {DetectorCommandType.RiseTime, CreatePropertyCommandData<float>(CommandId.EdRiseTime)},
            {DetectorCommandType.SerialNo, CreatePropertyCommandData(CommandId.EdSerialNo, PropertyConverterHelper.SerialNumberConverter)},
            {DetectorCommandType.ModelVariant, CreatePropertyCommandData(CommandId.EdModelVariant, PropertyConverterHelper.IdStringConverter)}
        };

        /// <summary>
        /// Keys specific to the electrochemical detector. CellStatus is fed by the
        /// EdElectrodeStatus command, and Electrode and ElectrodeStatus by the reference-electrode
        /// commands, so key names and command names differ. DCVoltage is built from CommandId.None
        /// and always holds null. FlushBuffer has no converter, and PhProperty is the only float
        /// value.
        /// </summary>
        static internal readonly IDictionary<EDCommandType, CommandData> s_EdDictionary = new Dictionary<EDCommandType, CommandData>
        {
            {EDCommandType.CellControl, CreatePropertyCommandData<short>(CommandId.EdCellControl)},
            {EDCommandType.CellStatus, CreatePropertyCommandData<short>(CommandId.EdElectrodeStatus)},
            {EDCommandType.Electrode, CreatePropertyCommandData<short>(CommandId.EdReferenceElectrode)},
            {EDCommandType.ElectrodeStatus, CreatePropertyCommandData<short>(CommandId.EdReferenceElectrodeStatus)},
            {EDCommandType.PdHElectrodePower, CreatePropertyCommandData<short>(CommandId.EdPdHControl)},
            {EDCommandType.PhProperty, CreatePropertyCommandData<float>(CommandId.EdCellpH)},
            {EDCommandType.Waveform, CreatePropertyCommandData<short>(CommandId.EdWaveform)},
            {EDCommandType.FlushBuffer, CreateCommandCommandData<short>(CommandId.EdFlushBuffer)},
            {EDCommandType.DCVoltage, CreatePropertyCommandData<short>(CommandId.None)},
            {EDCommandType.RunningWaveformNumber, CreatePropertyCommandData<short>(CommandId.EdRunningWaveformNumber)}
        };

        #endregion

        #region QD Detector

        /// <summary>
        /// Detector-common keys for the QD detector. It has the same six keys, converters and value
        /// types as the conductivity detector table, pointing at the Qd commands, so both can be
        /// served by the same detector-common code.
        /// </summary>
        static internal readonly IDictionary<DetectorCommandType, CommandData> s_QdCommonDictionary = new Dictionary<DetectorCommandType, CommandData>
        {
            {DetectorCommandType.AutoZero, CreateCommandCommandData<int>(CommandId.QdAutoZero)},
            {DetectorCommandType.DataCollectionRate, CreatePropertyCommandData<float>(CommandId.QdDataRate)},
            {DetectorCommandType.RiseTime, CreatePropertyCommandData<float>(CommandId.QdRiseTime)},
            {DetectorCommandType.DataPolarity, CreatePropertyCommandData<short>(CommandId.QdDataPolarity)},
            {DetectorCommandType.ModelVariant, CreatePropertyCommandData(CommandId.QdModelVariant, PropertyConverterHelper.IdStringConverter)},
            {DetectorCommandType.SerialNo, CreatePropertyCommandData(CommandId.QdSerialNo, PropertyConverterHelper.SerialNumberConverter)}
        };

        /// <summary>
        /// Keys specific to the QD detector. AppliedVoltage reads QdRequestedVoltage, while Voltage
        /// reads QdVoltage. The cell keys use the QdC commands: the serial number through the
        /// serial-number converter, running hours and activation date as uint, and CellInstalled
        /// from the connect-status command as short. FlushBuffer is an action entry with no
        /// converter.
        /// </summary>
        static internal readonly IDictionary<QDCommandType, CommandData> s_QdDictionary = new Dictionary<QDCommandType, CommandData>
        {
            {QDCommandType.CellControl, CreatePropertyCommandData<short>(CommandId.QdCellControl)},
            {QDCommandType.AppliedVoltage, CreatePropertyCommandData<float>(CommandId.QdRequestedVoltage)},
            {QDCommandType.Voltage, CreatePropertyCommandData<float>(CommandId.QdVoltage)},
            {QDCommandType.FlushBuffer, CreateCommandCommandData<short>(CommandId.QdFlushBuffer)},
            {QDCommandType.Current, CreatePropertyCommandData<float>(CommandId.QdCurrent)},
            {QDCommandType.TotalCurrent, CreatePropertyCommandData<float>(CommandId.QdTotalCurrent)},
            {QDCommandType.TempCompensation, CreatePropertyCommandData<float>(CommandId.QdTempCompensation)},
            {QDCommandType.CellSerialNo, CreatePropertyCommandData(CommandId.QdCSerialNo, PropertyConverterHelper.SerialNumberConverter)},
            {QDCommandType.CellRunningHours, CreatePropertyCommandData<uint>(CommandId.QdCRunningHours)},
            {QDCommandType.CellActivationDate, CreatePropertyCommandData<uint>(CommandId.QdCActivationDate)},
            {QDCommandType.CellInstalled, CreatePropertyCommandData<short>(CommandId.QdCConnectStatus)}
        };

        #endregion

        #region Eluent Generator

        /// <summary>
        /// Group-level keys for the eluent generator hardware, separate from the per-cartridge
        /// tables below. It reads the eluent type and the one-wire ready flag as shorts, and serial
        /// numbers for the three-channel and the two-or-one-channel board through the serial-number
        /// converter. OneWireDataReady shares its command id with the suppressor and CrTc tables.
        /// </summary>
        static internal readonly IDictionary<ElectrolyticsGroup.CommandKey, CommandData> s_ElectrolyticsGroupDictionary = new Dictionary<ElectrolyticsGroup.CommandKey, CommandData>
        {
            { ElectrolyticsGroup.CommandKey.EluentTypeSeen, CreatePropertyCommandData<short>(CommandId.EluentTypeSeen) },
            { ElectrolyticsGroup.CommandKey.OneWireDataReady,  CreatePropertyCommandData<short>(CommandId.OneWireDataReady) },
            { ElectrolyticsGroup.CommandKey.Channel3BoardSerialNo, CreatePropertyCommandData(CommandId.ThreeChannelBoardSerialNo, PropertyConverterHelper.SerialNumberConverter) },
            { ElectrolyticsGroup.CommandKey.Channel2Or1BoardSerialNo, CreatePropertyCommandData(CommandId.TwoChannelBoardSerialNo, PropertyConverterHelper.SerialNumberConverter) }
        };

        /// <summary>
        /// Eluent generator cartridge 1 table with thirteen keys. Counts and dates (ion count,
        /// activation date, expiration date) are uint, concentrations, current and voltage are
        /// float, and option, type and mode are short. EgcNumber goes through the serial-number
        /// converter. The tables for cartridges 2 and 3 repeat these keys and types, differing only
        /// in the Egc1, Egc2 or Egc3 command prefix.
        /// </summary>
        static internal readonly IDictionary<EluentGenerator.CommandKey, CommandData> s_Egc1Dictionary = new Dictionary<EluentGenerator.CommandKey, CommandData>
        {
            {EluentGenerator.CommandKey.EgcOption, CreatePropertyCommandData<short>(CommandId.Egc1Option)},
            {EluentGenerator.CommandKey.EgcType, CreatePropertyCommandData<short>(CommandId.Egc1Type)},
            {EluentGenerator.CommandKey.EgcIonCount, CreatePropertyCommandData<uint>(CommandId.Egc1IonCount)},
            {EluentGenerator.CommandKey.EgcNumber, CreatePropertyCommandData(CommandId.Egc1Number, PropertyConverterHelper.SerialNumberConverter)},
            {EluentGenerator.CommandKey.EgcMode, CreatePropertyCommandData<short>(CommandId.Egc1Mode)},
            {EluentGenerator.CommandKey.EgcGradientConc, CreatePropertyCommandData<float>(CommandId.Egc1GradientConc)},
            {EluentGenerator.CommandKey.EgcInstantaneousConc, CreatePropertyCommandData<float>(CommandId.Egc1InstantaneousConc)},
            {EluentGenerator.CommandKey.EgcCurrent, CreatePropertyCommandData<float>(CommandId.Egc1Current)},
            {EluentGenerator.CommandKey.EgcVoltage, CreatePropertyCommandData<float>(CommandId.Egc1Voltage)},
            {EluentGenerator.CommandKey.EgcActivationDate, CreatePropertyCommandData<uint>(CommandId.Egc1ActivationDate)},
            {EluentGenerator.CommandKey.EgcExpirationDate, CreatePropertyCommandData<uint>(CommandId.Egc1ExpirationDate)},
            {EluentGenerator.CommandKey.EgcUnadjustedConc, CreatePropertyCommandData<float>(CommandId.Egc1UnadjustedConc)},
            {EluentGenerator.CommandKey.EgcAdjustedConc, CreatePropertyCommandData<float>(CommandId.Egc1AdjustedConc)}
        };

        /// <summary>
        /// Cartridge 2 variant of the eluent generator table, with the same thirteen keys and value
        /// types as cartridge 1. A caller picks this table by channel and then indexes it with the
        /// same EluentGenerator.CommandKey values.
        /// </summary>
        static internal readonly IDictionary<EluentGenerator.CommandKey, CommandData> s_Egc2Dictionary = new Dictionary<EluentGenerator.CommandKey, CommandData>
        {
            {EluentGenerator.CommandKey.EgcOption, CreatePropertyCommandData<short>(CommandId.Egc2Option)},
            {EluentGenerator.CommandKey.EgcType, CreatePropertyCommandData<short>(CommandId.Egc2Type)},
            {EluentGenerator.CommandKey.EgcIonCount, CreatePropertyCommandData<uint>(CommandId.Egc2IonCount)},
            {EluentGenerator.CommandKey.EgcNumber, CreatePropertyCommandData(CommandId.Egc2Number, PropertyConverterHelper.SerialNumberConverter)},
            {EluentGenerator.CommandKey.EgcMode, CreatePropertyCommandData<short>(CommandId.Egc2Mode)},
            {EluentGenerator.CommandKey.EgcGradientConc, CreatePropertyCommandData<float>(CommandId.Egc2GradientConc)},
            {EluentGenerator.CommandKey.EgcInstantaneousConc, CreatePropertyCommandData<float>(CommandId.Egc2InstantaneousConc)},
            {EluentGenerator.CommandKey.EgcCurrent, CreatePropertyCommandData<float>(CommandId.Egc2Current)},
            {EluentGenerator.CommandKey.EgcVoltage, CreatePropertyCommandData<float>(CommandId.Egc2Voltage)},
            {EluentGenerator.CommandKey.EgcActivationDate, CreatePropertyCommandData<uint>(CommandId.Egc2ActivationDate)},
            {EluentGenerator.CommandKey.EgcExpirationDate, CreatePropertyCommandData<uint>(CommandId.Egc2ExpirationDate)},
            {EluentGenerator.CommandKey.EgcUnadjustedConc, CreatePropertyCommandData<float>(CommandId.Egc2UnadjustedConc)},
            {EluentGenerator.CommandKey.EgcAdjustedConc, CreatePropertyCommandData<float>(CommandId.Egc2AdjustedConc)}
        };

        /// <summary>
        /// Cartridge 3 variant of the eluent generator table. When a key is added for one
        /// cartridge, it has to be added to all three tables, or shared code indexing the others
        /// will throw KeyNotFoundException.
        /// </summary>
        static internal readonly IDictionary<EluentGenerator.CommandKey, CommandData> s_Egc3Dictionary = new Dictionary<EluentGenerator.CommandKey, CommandData>
        {
            {EluentGenerator.CommandKey.EgcOption, CreatePropertyCommandData<short>(CommandId.Egc3Option)},
            {EluentGenerator.CommandKey.EgcType, CreatePropertyCommandData<short>(CommandId.Egc3Type)},
            {EluentGenerator.CommandKey.EgcIonCount, CreatePropertyCommandData<uint>(CommandId.Egc3IonCount)},
            {EluentGenerator.CommandKey.EgcNumber, CreatePropertyCommandData(CommandId.Egc3Number, PropertyConverterHelper.SerialNumberConverter)},
            {EluentGenerator.CommandKey.EgcMode, CreatePropertyCommandData<short>(CommandId.Egc3Mode)},
            {EluentGenerator.CommandKey.EgcGradientConc, CreatePropertyCommandData<float>(CommandId.Egc3GradientConc)},
            {EluentGenerator.CommandKey.EgcInstantaneousConc, CreatePropertyCommandData<float>(CommandId.Egc3InstantaneousConc)},
            {EluentGenerator.CommandKey.EgcCurrent, CreatePropertyCommandData<float>(CommandId.Egc3Current)},
            {EluentGenerator.CommandKey.EgcVoltage, CreatePropertyCommandData<float>(CommandId.Egc3Voltage)},
            {EluentGenerator.CommandKey.EgcActivationDate, CreatePropertyCommandData<uint>(CommandId.Egc3ActivationDate)},
            {EluentGenerator.CommandKey.EgcExpirationDate, CreatePropertyCommandData<uint>(CommandId.Egc3ExpirationDate)},
            {EluentGenerator.CommandKey.EgcUnadjustedConc, CreatePropertyCommandData<float>(CommandId.Egc3UnadjustedConc)},
            {EluentGenerator.CommandKey.EgcAdjustedConc, CreatePropertyCommandData<float>(CommandId.Egc3AdjustedConc)}
        };

        #endregion

        #region Suppressor

        /// <summary>
        /// First suppressor table with seventeen keys. CurrentSetPoint is a short while
        /// VoltageSetPoint is a float, and PowerMode and RealTimeInjectionCounts are int. The five
        /// product-data keys use the ProductDataHelper converters, with ProductId going through
        /// RenameIdConverter. The CrTc tables use IdConverter for the same key. ReadOneWireData
        /// reads a block command as a short, and OneWireDataReady is the same command used by the
        /// CrTc and eluent group tables.
        /// </summary>
        static internal readonly IDictionary<Suppressor.CommandKey, CommandData> s_SuppressorDictionary = new Dictionary<Suppressor.CommandKey, CommandData>
        {
            {Suppressor.CommandKey.Type, CreatePropertyCommandData<short>(CommandId.SuppressorType)},
            {Suppressor.CommandKey.CurrentSetPoint, CreatePropertyCommandData<short>(CommandId.SuppressorCurrentSetPoint)},
            {Suppressor.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.SuppressorVoltageSetPoint)},
            {Suppressor.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.SuppressorMode)},
            {Suppressor.CommandKey.Current, CreatePropertyCommandData<float>(CommandId.SuppressorMeasuredCurrent)},
            {Suppressor.CommandKey.Voltage, CreatePropertyCommandData<float>(CommandId.SuppressorVoltage)},
            {Suppressor.CommandKey.PowerMode, CreatePropertyCommandData<int>(CommandId.SuppressorPowerMode)},
            {Suppressor.CommandKey.OptionInstalled, CreatePropertyCommandData<short>(CommandId.SuppressorOption)},
            {Suppressor.CommandKey.ProductId, CreatePropertyCommandData(CommandId.SuppressorProductId, ProductDataHelper.RenameIdConverter)},
            {Suppressor.CommandKey.ProductType, CreatePropertyCommandData(CommandId.SuppressorProductType, ProductDataHelper.TypeConverter)},
            {Suppressor.CommandKey.BestUsedByDate, CreatePropertyCommandData(CommandId.SuppressorInstallationDate, ProductDataHelper.BestUsedByDateConverter)},
            {Suppressor.CommandKey.SerialNumber, CreatePropertyCommandData(CommandId.SuppressorSerialNo, ProductDataHelper.SerialNoConverter)},
            {Suppressor.CommandKey.LotNumber, CreatePropertyCommandData(CommandId.SuppressorLotNo, ProductDataHelper.LotNoConverter)},
            { Suppressor.CommandKey.ReadOneWireData,  CreatePropertyCommandData<short>(CommandId.SppressorBlockData) },
            { Suppressor.CommandKey.OneWireDataReady,  CreatePropertyCommandData<short>(CommandId.OneWireDataReady) },
            { Suppressor.CommandKey.RealTimeInjectionCounts,  CreatePropertyCommandData<int>(CommandId.SuppressorInjectionCounts) },
            { Suppressor.CommandKey.RealTimeMaxDataSeen,  CreatePropertyCommandData<float>(CommandId.SuppressorMaxDataSeen) }
        };

        /// <summary>
        /// Second suppressor table with the same seventeen keys, converters and value types as the
        /// first, pointing at the Suppressor2 commands. Only OneWireDataReady uses the identical
        /// command id in both suppressor tables, so both channels observe the same ready flag.
        /// </summary>
        static internal readonly IDictionary<Suppressor.CommandKey, CommandData> s_Suppressor2Dictionary = new Dictionary<Suppressor.CommandKey, CommandData>
        {
            {Suppressor.CommandKey.Type, CreatePropertyCommandData<short>(CommandId.Suppressor2Type)},
            {Suppressor.CommandKey.CurrentSetPoint, CreatePropertyCommandData<short>(CommandId.Suppressor2CurrentSetPoint)},
            {Suppressor.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.Suppressor2VoltageSetPoint)},
            {Suppressor.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.Suppressor2Mode)},
            {Suppressor.CommandKey.Current, CreatePropertyCommandData<float>(CommandId.Suppressor2MeasuredCurrent)},
            {Suppressor.CommandKey.Voltage, CreatePropertyCommandData<float>(CommandId.Suppressor2Voltage)},
            {Suppressor.CommandKey.PowerMode, CreatePropertyCommandData<int>(CommandId.Suppressor2PowerMode)},
            {Suppressor.CommandKey.OptionInstalled, CreatePropertyCommandData<short>(CommandId.Suppressor2Option)},
            {Suppressor.CommandKey.ProductId, CreatePropertyCommandData(CommandId.Suppressor2ProductId, ProductDataHelper.RenameIdConverter)},
            {Suppressor.CommandKey.ProductType, CreatePropertyCommandData(CommandId.Suppressor2ProductType, ProductDataHelper.TypeConverter)},
            {Suppressor.CommandKey.BestUsedByDate, CreatePropertyCommandData(CommandId.Suppressor2InstallationDate, ProductDataHelper.BestUsedByDateConverter)},
            {Suppressor.CommandKey.SerialNumber, CreatePropertyCommandData(CommandId.Suppressor2SerialNo, ProductDataHelper.SerialNoConverter)},
            {Suppressor.CommandKey.LotNumber, CreatePropertyCommandData(CommandId.Suppressor2LotNo, ProductDataHelper.LotNoConverter)},
            { Suppressor.CommandKey.ReadOneWireData,  CreatePropertyCommandData<short>(CommandId.Sppressor2BlockData) },
            { Suppressor.CommandKey.OneWireDataReady,  CreatePropertyCommandData<short>(CommandId.OneWireDataReady) },
            { Suppressor.CommandKey.RealTimeInjectionCounts,  CreatePropertyCommandData<int>(CommandId.Suppressor2InjectionCounts) },
            { Suppressor.CommandKey.RealTimeMaxDataSeen,  CreatePropertyCommandData<float>(CommandId.Suppressor2MaxDataSeen) }
        };

        #endregion

        #region CrTc

        /// <summary>
        /// First CrTc table with sixteen keys. It differs from the suppressor set by having
        /// OperatingMode, instantaneous current and voltage, a current-limit set point and
        /// RealTimeMaxCurrentSeen. It uses EpcSerialNumber rather than SerialNumber, and ProductId
        /// converts through IdConverter. Current, voltage and max-current values are float, and
        /// injection counts are int.
        /// </summary>
        static internal readonly IDictionary<CrTc.CommandKey, CommandData> s_CrTcDictionary = new Dictionary<CrTc.CommandKey, CommandData>
        {
            {CrTc.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.CrTcMode)},
            {CrTc.CommandKey.InstCurrent, CreatePropertyCommandData<float>(CommandId.CrTcInstCurrent)},
            {CrTc.CommandKey.InstVoltage, CreatePropertyCommandData<float>(CommandId.CrTcInstVoltage)},
            {CrTc.CommandKey.OperatingMode, CreatePropertyCommandData<short>(CommandId.CrTcOperatingMode)},
            {CrTc.CommandKey.CurrentLimitSetPoint, CreatePropertyCommandData<float>(CommandId.CrTcCurrentLimitSetPoint)},
            {CrTc.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.CrTcVoltageSetPoint)},
            {CrTc.CommandKey.OptionInstalled, CreatePropertyCommandData<short>(CommandId.CrTcOption)},
            {CrTc.CommandKey.ProductId, CreatePropertyCommandData(CommandId.CrTcProductId, ProductDataHelper.IdConverter)},
            {CrTc.CommandKey.ProductType, CreatePropertyCommandData(CommandId.CrTcProductType, ProductDataHelper.TypeConverter)},
            {CrTc.CommandKey.BestUsedByDate, CreatePropertyCommandData(CommandId.CrTcInstallationDate, ProductDataHelper.BestUsedByDateConverter)},
            {CrTc.CommandKey.EpcSerialNumber, CreatePropertyCommandData(CommandId.CrTcEpcSerialNo, ProductDataHelper.SerialNoConverter)},
            {CrTc.CommandKey.LotNumber, CreatePropertyCommandData(CommandId.CrTcLotNo, ProductDataHelper.LotNoConverter)},
            { CrTc.CommandKey.ReadOneWireData,  CreatePropertyCommandData<short>(CommandId.Crtc1BlockData) },
            { CrTc.CommandKey.OneWireDataReady,  CreatePropertyCommandData<short>(CommandId.OneWireDataReady) },
            { CrTc.CommandKey.RealTimeInjectionCounts,  CreatePropertyCommandData<int>(CommandId.CrTcInjectionCounts) },
            { CrTc.CommandKey.RealTimeMaxCurrentSeen, CreatePropertyCommandData<float>(CommandId.CrTcMaxCurrentSeen) }
        };

        /// <summary>
        /// Second CrTc table with the same sixteen keys and types as the first, pointing at the
        /// CrTc2 commands. OneWireDataReady again shares one command id with the first channel and
        /// both suppressors.
        /// </summary>
        static internal readonly IDictionary<CrTc.CommandKey, CommandData> s_CrTc2Dictionary = new Dictionary<CrTc.CommandKey, CommandData>
        {
            {CrTc.CommandKey.Mode, CreatePropertyCommandData<short>(CommandId.CrTc2Mode)},
            {CrTc.CommandKey.InstCurrent, CreatePropertyCommandData<float>(CommandId.CrTc2InstCurrent)},
            {CrTc.CommandKey.InstVoltage, CreatePropertyCommandData<float>(CommandId.CrTc2InstVoltage)},
            {CrTc.CommandKey.OperatingMode, CreatePropertyCommandData<short>(CommandId.CrTc2OperatingMode)},
            {CrTc.CommandKey.CurrentLimitSetPoint, CreatePropertyCommandData<float>(CommandId.CrTc2CurrentLimitSetPoint)},
            {CrTc.CommandKey.VoltageSetPoint, CreatePropertyCommandData<float>(CommandId.CrTc2VoltageSetPoint)},
            {CrTc.CommandKey.OptionInstalled, CreatePropertyCommandData<short>(CommandId.CrTc2Option)},
            {CrTc.CommandKey.ProductId, CreatePropertyCommandData(CommandId.CrTc2ProductId, ProductDataHelper.IdConverter)},
            {CrTc.CommandKey.ProductType, CreatePropertyCommandData(CommandId.CrTc2ProductType, ProductDataHelper.TypeConverter)},
            {CrTc.CommandKey.BestUsedByDate, CreatePropertyCommandData(CommandId.CrTc2InstallationDate, ProductDataHelper.BestUsedByDateConverter)},
            {CrTc.CommandKey.EpcSerialNumber, CreatePropertyCommandData(CommandId.CrTc2EpcSerialNo, ProductDataHelper.SerialNoConverter)},
            {CrTc.CommandKey.LotNumber, CreatePropertyCommandData(CommandId.CrTc2LotNo, ProductDataHelper.LotNoConverter)},
            { CrTc.CommandKey.ReadOneWireData,  CreatePropertyCommandData<short>(CommandId.Crtc2BlockData) },
            { CrTc.CommandKey.OneWireDataReady,  CreatePropertyCommandData<short>(CommandId.OneWireDataReady) },
            { CrTc.CommandKey.RealTimeInjectionCounts,  CreatePropertyCommandData<int>(CommandId.CrTc2InjectionCounts) },
            { CrTc.CommandKey.RealTimeMaxCurrentSeen, CreatePropertyCommandData<float>(CommandId.CrTc2MaxCurrentSeen) }
        };

        #endregion

        #region RFID

        /// <summary>
        /// RFID table keyed by plain int, which holds 132 entries with keys running without gaps
        /// from 0 to 131. Keys 0 to 49 are ten tag groups of five (product id, type, date, serial,
        /// lot), so tag n starts at 5*(n-1); for example, tag 3 covers 10 to 14, with RfPid3 at 10
        /// and RfLotNo3 at 14. Per-tag runs of ten follow, where tag n sits at base plus n-1: user
        /// data at 51, assigned at 62, injection counts at 81 (tag 4 at 84), volumes at 91, flow at
        /// 101, temperature at 111 and pressure at 121. Lookup is by key, so the position of 73 to
        /// 75 and 80 at the end has no effect.
        /// </summary>
        static internal readonly IDictionary<int, CommandData> s_RfidDictionary = new Dictionary<int, CommandData>
        {
             {0, CreatePropertyCommandData(CommandId.RfPid1, ProductDataHelper.IdConverter)},
            {1, CreatePropertyCommandData(CommandId.RfType1, ProductDataHelper.TypeConverter)},
            {2, CreatePropertyCommandData(CommandId.RfDate1, ProductDataHelper.BestUsedByDateConverter)},
            {3, CreatePropertyCommandData(CommandId.RfSerNo1, ProductDataHelper.SerialNoConverter)},
            {4, CreatePropertyCommandData(CommandId.RfLotNo1, ProductDataHelper.LotNoConverter)},
            {5, CreatePropertyCommandData(CommandId.RfPid2, ProductDataHelper.IdConverter)},
            {6, CreatePropertyCommandData(CommandId.RfType2, ProductDataHelper.TypeConverter)},
            {7, CreatePropertyCommandData(CommandId.RfDate2, ProductDataHelper.BestUsedByDateConverter)},
            {8, CreatePropertyCommandData(CommandId.RfSerNo2, ProductDataHelper.SerialNoConverter)},
            {9, CreatePropertyCommandData(CommandId.RfLotNo2, ProductDataHelper.LotNoConverter)},
            {10, CreatePropertyCommandData(CommandId.RfPid3, ProductDataHelper.IdConverter)},
            {11, CreatePropertyCommandData(CommandId.RfType3, ProductDataHelper.TypeConverter)},
            {12, CreatePropertyCommandData(CommandId.RfDate3, ProductDataHelper.BestUsedByDateConverter)},
            {13, CreatePropertyCommandData(CommandId.RfSerNo3, ProductDataHelper.SerialNoConverter)},
            {14, CreatePropertyCommandData(CommandId.RfLotNo3, ProductDataHelper.LotNoConverter)},
            {15, CreatePropertyCommandData(CommandId.RfPid4, ProductDataHelper.IdConverter)},
            {16, CreatePropertyCommandData(CommandId.RfType4, ProductDataHelper.TypeConverter)},
            {17, CreatePropertyCommandData(CommandId.RfDate4, ProductDataHelper.BestUsedByDateConverter)},
            {18, CreatePropertyCommandData(CommandId.RfSerNo4, ProductDataHelper.SerialNoConverter)},
            {19, CreatePropertyCommandData(CommandId.RfLotNo4, ProductDataHelper.LotNoConverter)},
            {20, CreatePropertyCommandData(CommandId.RfPid5, ProductDataHelper.IdConverter)},
            {21, CreatePropertyCommandData(CommandId.RfType5, ProductDataHelper.TypeConverter)},
            {22, CreatePropertyCommandData(CommandId.RfDate5, ProductDataHelper.BestUsedByDateConverter)},
            {23, CreatePropertyCommandData(CommandId.RfSerNo5, ProductDataHelper.SerialNoConverter)},
            {24, CreatePropertyCommandData(CommandId.RfLotNo5, ProductDataHelper.LotNoConverter)},
            {25, CreatePropertyCommandData(CommandId.RfPid6, ProductDataHelper.IdConverter)},
            {26, CreatePropertyCommandData(CommandId.RfType6, ProductDataHelper.TypeConverter)},
            {27, CreatePropertyCommandData(CommandId.RfDate6, ProductDataHelper.BestUsedByDateConverter)},
            {28, CreatePropertyCommandData(CommandId.RfSerNo6, ProductDataHelper.SerialNoConverter)},
            {29, CreatePropertyCommandData(CommandId.RfLotNo6, ProductDataHelper.LotNoConverter)},
            {30, CreatePropertyCommandData(CommandId.RfPid7, ProductDataHelper.IdConverter)},
            {31, CreatePropertyCommandData(CommandId.RfType7, ProductDataHelper.TypeConverter)},
            {32, CreatePropertyCommandData(CommandId.RfDate7, ProductDataHelper.BestUsedByDateConverter)},
            {33, CreatePropertyCommandData(CommandId.RfSerNo7, ProductDataHelper.SerialNoConverter)},
            {34, CreatePropertyCommandData(CommandId.RfLotNo7, ProductDataHelper.LotNoConverter)},
            {35, CreatePropertyCommandData(CommandId.RfPid8, ProductDataHelper.IdConverter)},
            {36, CreatePropertyCommandData(CommandId.RfType8, ProductDataHelper.TypeConverter)},
            {37, CreatePropertyCommandData(CommandId.RfDate8, ProductDataHelper.BestUsedByDateConverter)},
            {38, CreatePropertyCommandData(CommandId.RfSerNo8, ProductDataHelper.SerialNoConverter)},
            {39, CreatePropertyCommandData(CommandId.RfLotNo8, ProductDataHelper.LotNoConverter)},
            {40, CreatePropertyCommandData(CommandId.RfPid9, ProductDataHelper.IdConverter)},
            {41, CreatePropertyCommandData(CommandId.RfType9, ProductDataHelper.TypeConverter)},
            {42, CreatePropertyCommandData(CommandId.RfDate9, ProductDataHelper.BestUsedByDateConverter)},
            {43, CreatePropertyCommandData(CommandId.RfSerNo9, ProductDataHelper.SerialNoConverter)},
            {44, CreatePropertyCommandData(CommandId.RfLotNo9, ProductDataHelper.LotNoConverter)},
            {45, CreatePropertyCommandData(CommandId.RfPid10, ProductDataHelper.IdConverter)},
            {46, CreatePropertyCommandData(CommandId.RfType10, ProductDataHelper.TypeConverter)},
            {47, CreatePropertyCommandData(CommandId.RfDate10, ProductDataHelper.BestUsedByDateConverter)},
            {48, CreatePropertyCommandData(CommandId.RfSerNo10, ProductDataHelper.SerialNoConverter)},
            {49, CreatePropertyCommandData(CommandId.RfLotNo10, ProductDataHelper.LotNoConverter)},
            {50, CreatePropertyCommandData<short>(CommandId.RfRescan)},
            {51, CreatePropertyCommandData<short>(CommandId.RfidRamUserData1)},
            {52, CreatePropertyCommandData<short>(CommandId.RfidRamUserData2)},
            {53, CreatePropertyCommandData<short>(CommandId.RfidRamUserData3)},
            {54, CreatePropertyCommandData<short>(CommandId.RfidRamUserData4)},
            {55, CreatePropertyCommandData<short>(CommandId.RfidRamUserData5)},
            {56, CreatePropertyCommandData<short>(CommandId.RfidRamUserData6)},
            {57, CreatePropertyCommandData<short>(CommandId.RfidRamUserData7)},
            {58, CreatePropertyCommandData<short>(CommandId.RfidRamUserData8)},
            {59, CreatePropertyCommandData<short>(CommandId.RfidRamUserData9)},
            {60, CreatePropertyCommandData<short>(CommandId.RfidRamUserData10)},
            {61, CreatePropertyCommandData<double>(CommandId.RfidInjectVolume)},
            {62, CreatePropertyCommandData<short>(CommandId.RfidAssigned1)},
            {63, CreatePropertyCommandData<short>(CommandId.RfidAssigned2)},
            {64, CreatePropertyCommandData<short>(CommandId.RfidAssigned3)},
            {65, CreatePropertyCommandData<short>(CommandId.RfidAssigned4)},
            {66, CreatePropertyCommandData<short>(CommandId.RfidAssigned5)},
            {67, CreatePropertyCommandData<short>(CommandId.RfidAssigned6)},
            {68, CreatePropertyCommandData<short>(CommandId.RfidAssigned7)},
            {69, CreatePropertyCommandData<short>(CommandId.RfidAssigned8)},
            {70, CreatePropertyCommandData<short>(CommandId.RfidAssigned9)},
            {71, CreatePropertyCommandData<short>(CommandId.RfidAssigned10)},
            {72, CreatePropertyCommandData<short>(CommandId.RfidReady)},
            {76, CreatePropertyCommandData<ushort>(CommandId.RfidMemoryAccessEnable)},
            {77, CreatePropertyCommandData<ushort>(CommandId.RfidScanUserData)},
            {78, CreatePropertyCommandData<short>(CommandId.RfidSaveUserData)},
            {79, CreatePropertyCommandData<short>(CommandId.RfidTagDataStale)},
            {81, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections1)},
            {82, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections2)},
            {83, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections3)},
            {84, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections4)},
            {85, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections5)},
            {86, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections6)},
            {87, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections7)},
            {88, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections8)},
            {89, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections9)},
            {90, CreatePropertyCommandData<ushort>(CommandId.RfidNumberInjections10)},
            {91, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections1)},
            {92, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections2)},
            {93, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections3)},
            {94, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections4)},
            {95, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections5)},
            {96, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections6)},
            {97, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections7)},
            {98, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections8)},
            {99, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections9)},
            {100, CreatePropertyCommandData<uint>(CommandId.RfidVolumeInjections10)},
            {101, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen1)},
            {102, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen2)},
            {103, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen3)},
            {104, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen4)},
            {105, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen5)},
            {106, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen6)},
            {107, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen7)},
            {108, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen8)},
            {109, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen9)},
            {110, CreatePropertyCommandData<uint>(CommandId.RfidMaxFlowRateSeen10)},
            {111, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen1)},
            {112, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen2)},
            {113, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen3)},
            {114, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen4)},
            {115, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen5)},
            {116, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen6)},
            {117, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen7)},
            {118, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen8)},
            {119, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen9)},
            {120, CreatePropertyCommandData<ushort>(CommandId.RfidMaxTemperatureSeen10)},
            {121, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen1)},
            {122, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen2)},
            {123, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen3)},
            {124, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen4)},
            {125, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen5)},
            {126, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen6)},
            {127, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen7)},
            {128, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen8)},
            {129, CreatePropertyCommandData<ushort>(CommandId.RfidMaxPressureSeen9)},
            {130, CreatePropertyCommandData<short>(CommandId.RfidMaxPressureSeen10)},
            {80, CreatePropertyCommandData<short>(CommandId.RfidRegion)},
            {131, CreatePropertyCommandData<short>(CommandId.RfidApprove)},
            {73, CreatePropertyCommandData<short>(CommandId.RfOption)},
            {74, CreatePropertyCommandData<short>(CommandId.RfModVer)},
            {75, CreatePropertyCommandData<short>(CommandId.RfModSerNo)}
        };

        #endregion

        #endregion

        #region Calibrations

        #region Conductivity Detector Calibrations

        /// <summary>
        /// Calibration table for the conductivity detector, keyed by CalibrationId values computed
        /// by CalibrationIdHelper from a base id and, for history entries, a CalibrationHistory. It
        /// holds 23 entries: cell slope and offset commands, current, previous and factory cell
        /// constants, and offset and slope history for the Fine, Mid and Coarse ranges. Lookups
        /// must build the key with the same helper method and arguments. Because the collection
        /// initializer calls Add, two helper calls yielding the same id would throw and stop the
        /// class from initializing.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_CdCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetSlopeCommandId(CalibrationId.Cell), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdSlopeCellConstantCal)},
            {CalibrationIdHelper.GetOffsetCommandId(CalibrationId.Cell), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdOffsetDummyLoadCal)},
            {CalibrationIdHelper.GetHistoryId(CalibrationId.CellConstant, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCellConstantCurrent)},
            {CalibrationIdHelper.GetHistoryId(CalibrationId.CellConstant, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCellConstantPrevious)},
            {CalibrationIdHelper.GetHistoryId(CalibrationId.CellConstant, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCellConstantFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdFineSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdMidSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CdCoarseSlopeFactory)}
        };

        #endregion 
 
        #region Electrochemical Detector Calibrations

        /// <summary>
        /// Calibration table for the electrochemical detector with 15 entries. It has offset and
        /// slope commands for pH and for pH electronic, and a pH calibration result. pH history
        /// covers current and previous only, while pH electronic history also has a factory slot. A
        /// lookup of a pH factory key therefore finds nothing and must not use the indexer.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_EdCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetOffsetCommandId(CalibrationId.pH), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdPhOffsetCal)},
            {CalibrationIdHelper.GetSlopeCommandId(CalibrationId.pH), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdPhSlopeCal)},
            {CalibrationIdHelper.GetOffsetCommandId(CalibrationId.pHElectronic), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdPhElectronicOffsetCal)},
            {CalibrationIdHelper.GetSlopeCommandId(CalibrationId.pHElectronic), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdPhElectronicSlopeCal)},
            {CalibrationIdHelper.GetResultId(CalibrationId.pH), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHCalibrationResult)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pH, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pH, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHOffsetPrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pH, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pH, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHSlopePrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.pHElectronic, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EdpHElectronicSlopeFactory)}
        };

        #endregion

        #region QD Detector Calibrations

        /// <summary>
        /// Calibration table for the QD detector with 32 entries. It starts with a fine offset
        /// command that maps to QdCellRange1 and an electronic command that maps to
        /// QdCellCoarseCal, so key names and command names differ. These are followed by offset and
        /// slope history (current, previous, factory) for VoltageDAC, Fine, Coarse, Extended and
        /// Mid, six entries each.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_QdCalCommandsData = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetOffsetCommandId(CalibrationId.Fine), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCellRange1)},
            {CalibrationIdHelper.GetCommandId(CalibrationId.Electronic), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCellCoarseCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdVoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdFineSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdCoarseSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Extended, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Extended, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Extended, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Extended, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Extended, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Extended, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdExtendedSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Mid, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Mid, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.QdMidSlopeFactory)}
        };

        #endregion

        #region Eluent Generator Calibrations

        /// <summary>
        /// Calibration table for eluent generator cartridge 1 with 13 entries. A slope command
        /// (EgSlopeCal), result keys for Fine, Coarse and Offset, and DAC offset and slope history
        /// cover current, previous and factory. ADC history has slope entries only, so an ADC
        /// offset history key is absent. Cartridges 2 and 3 below follow the same key layout.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Egc1CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.EgSlopeCal)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Fine), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1FineDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Coarse), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1CoarseDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Offset), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1OffsetCalMode)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1DacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1AdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1AdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc1AdcSlopeFactory)}
        };

        /// <summary>
        /// Cartridge 2 calibration table, with keys laid out exactly as in cartridge 1. The slope
        /// command maps to Eg2SlopeCal and the rest to the Egc2 commands. A caller selects the
        /// table by channel and reuses the same CalibrationIdHelper keys.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Egc2CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Eg2SlopeCal)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Fine), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2FineDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Coarse), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2CoarseDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Offset), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2OffsetCalMode)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2DacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2AdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2AdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc2AdcSlopeFactory)}
        };

        /// <summary>
        /// Cartridge 3 calibration table, with the same 13 keys as the other two cartridges and its
        /// slope command on Eg3SlopeCal. Keeping the three tables aligned lets one calibration
        /// routine work for every cartridge.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Egc3CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Eg3SlopeCal)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Fine), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3FineDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Coarse), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3CoarseDac)},
            {CalibrationIdHelper.GetResultId(CalibrationId.Offset), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3OffsetCalMode)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3DacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3AdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3AdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Egc3AdcSlopeFactory)}
        };
 
        #endregion

        #region Suppressor Calibrations

        /// <summary>
        /// Calibration table for the first suppressor with 19 entries. A slope command is followed
        /// by DAC offset and slope history, ADC slope history, VoltageDAC offset and slope history,
        /// and VoltageADC slope history, each with current, previous and factory slots. ADC and
        /// VoltageADC carry slope history only.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_SuppressorCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorSlopeCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorAdcSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.SuppressorVoltageAdcSlopeFactory)}
        };

        /// <summary>
        /// Calibration table for the second suppressor with 18 entries, all history keys: DAC
        /// offset and slope, ADC slope, VoltageDAC offset and slope, and VoltageADC slope. It holds
        /// no key built by GetCommandId, so a slope-command lookup for this channel has to go
        /// through ContainsKey or TryGetValue.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Suppressor2CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2DacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2AdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2AdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Suppressor2AdcSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopeFactory)}
        };

        #endregion

        #region CRTC Calibrations

        /// <summary>
        /// Calibration table for the first CrTc with 19 entries. A slope command is followed by
        /// offset and slope history for VoltageDAC and CurrentDAC, and slope-only history for
        /// VoltageADC and CurrentADC. Each history key has current, previous and factory slots,
        /// giving 6 + 6 + 3 + 3 plus the command.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_CrtcCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrtcSlopeCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcVoltageAdcSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTcCurrentAdcSlopeFactory)}
        };

        /// <summary>
        /// Calibration table for the second CrTc, with the same 19 keys as the first and its slope
        /// command on Crtc2SlopeCal. Its voltage DAC and voltage ADC command ids also appear in
        /// s_Suppressor2CalDictionary, so those entries in the two tables wrap the same firmware
        /// commands.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Crtc2CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Crtc2SlopeCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2VoltageAdcSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CrTc2CurrentAdcSlopeFactory)}
        };

        #endregion

        #region Pump Degas Calibrations

        /// <summary>
        /// Calibration table for the pump degas channel with only two command entries, slope and
        /// offset, and no history keys. History lookups for this channel find nothing.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_PumpDegasCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.PumpDegasSlopeCal)},
            {CalibrationIdHelper.GetCommandId(CalibrationId.Offset), CreateByteCommandData<FirmwareCalibrationData>(CommandId.PumpDegasOffsetCal)}
        };

        #endregion

        #region Power Supply PS22 Calibrations

        /// <summary>
        /// Calibration table for power supply PS22 with 10 entries. A slope command is followed by
        /// VoltageDAC offset and slope history and VoltageADC slope history, each with current,
        /// previous and factory slots.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_Ps22CalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Slope), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22SlopeCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageDacSlopeFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageAdcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageAdcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.Ps22VoltageAdcSlopeFactory)}
        };

        #endregion

        #region Column Tc Calibrations

        /// <summary>
        /// Calibration table for column temperature with 19 entries. It has commands for
        /// Temperature and Temperature2 plus a TemperatureReset command built from CommandId.None.
        /// Result keys cover the low and high coefficients and offsets. Offset and slope history
        /// have current, previous and factory slots for each of the two temperature ids. Through
        /// CreateByteCommandData, TemperatureReset gets a value only if Commands.s_Dictionary has a
        /// None key.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_ColumnTcCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Temperature), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTC1Cal)},
            {CalibrationIdHelper.GetCommandId(CalibrationId.Temperature2), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTC2Cal)},
            {CalibrationIdHelper.GetCommandId(CalibrationId.TemperatureReset), CreateByteCommandData<FirmwareCalibrationData>(CommandId.None)},
            {CalibrationIdHelper.GetResultId(CalibrationId.CoefficientLow), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcCoefficientLow)},
            {CalibrationIdHelper.GetResultId(CalibrationId.CoefficientHigh), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcCoefficientHigh)},
            {CalibrationIdHelper.GetResultId(CalibrationId.OffsetLow), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffsetLow)},
            {CalibrationIdHelper.GetResultId(CalibrationId.OffsetHigh), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffsetHigh)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset1Current)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset1Previous)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset1Factory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope1Current)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope1Previous)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope1Factory)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature2, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset2Current)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature2, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset2Previous)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature2, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcOffset2Factory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature2, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope2Current)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature2, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope2Previous)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature2, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.ColumnTcSlope2Factory)}
        };

        #endregion 
 
        #region Compartment Tc Calibrations

        /// <summary>
        /// Calibration table for compartment temperature with 7 entries: one Temperature command
        /// and offset and slope history for current, previous and factory. It has no Temperature2,
        /// reset or result keys, unlike the column table.
        /// </summary>
        static internal readonly IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> s_CompartmentTcCalDictionary = new Dictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>>
        {
            {CalibrationIdHelper.GetCommandId(CalibrationId.Temperature), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTCCal)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcOffsetCurrent)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcOffsetPrevious)},
            {CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Temperature, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcOffsetFactory)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Current), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcSlopeCurrent)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Previous), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcSlopePrevious)},
            {CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Temperature, CalibrationHistory.Factory), CreateByteCommandData<FirmwareCalibrationData>(CommandId.CompartmentTcSlopeFactory)}
        };

        #endregion

        #endregion

        #region AnalogOut Output

        /// <summary>
        /// Table for analog output 1 with six keys. Range is a float, and source, polarity, offset
        /// level and calibration are shorts. Mark is an action entry with a null converter. Analog
        /// output 2 below uses the same keys and types, so one routine can serve either output by
        /// choosing the table.
        /// </summary>
        static internal readonly IDictionary<AnalogOutCommandType, CommandData> s_AnalogOut1Dictionary = new Dictionary<AnalogOutCommandType, CommandData>
        {
            {AnalogOutCommandType.AnalogOutSource, CreatePropertyCommandData<short>(CommandId.AnalogOut1Source)}, 
            { AnalogOutCommandType.Polarity, CreatePropertyCommandData<short>(CommandId.AnalogOut1Polarity) },
            { AnalogOutCommandType.Offset_Level, CreatePropertyCommandData<short>(CommandId.AnalogOut1Offset) },
            { AnalogOutCommandType.Recorder_Range, CreatePropertyCommandData<float>(CommandId.AnalogOut1Range) },
            { AnalogOutCommandType.Recorder_Calibration, CreatePropertyCommandData<short>(CommandId.AnalogOut1Calib) },
            { AnalogOutCommandType.Mark, CreateCommandCommandData<short>(CommandId.AnalogOut1Mark) }
        };

        /// <summary>
        /// Table for analog output 2, matching output 1 key for key and type for type but pointing
        /// at the AnalogOut2 commands. Mark again carries no converter. Adding a key to one output
        /// table without the other makes shared code throw on the indexer for the other output.
        /// </summary>
        static internal readonly IDictionary<AnalogOutCommandType, CommandData> s_AnalogOut2Dictionary = new Dictionary<AnalogOutCommandType, CommandData>
        {
            {AnalogOutCommandType.AnalogOutSource, CreatePropertyCommandData<short>(CommandId.AnalogOut2Source)},
             { AnalogOutCommandType.Polarity, CreatePropertyCommandData<short>(CommandId.AnalogOut2Polarity) },
             { AnalogOutCommandType.Offset_Level, CreatePropertyCommandData<short>(CommandId.AnalogOut2Offset) },
            { AnalogOutCommandType.Recorder_Range, CreatePropertyCommandData<float>(CommandId.AnalogOut2Range) },
            { AnalogOutCommandType.Recorder_Calibration, CreatePropertyCommandData<short>(CommandId.AnalogOut2Calib) },
            { AnalogOutCommandType.Mark, CreateCommandCommandData<short>(CommandId.AnalogOut2Mark) }
        };
        #endregion
    }
}
