/*
 * Sets up the calibration properties of a suppressor device and a nested set of byte handlers that
 * answer reads and writes from values held in memory. The constructor always registers the DAC
 * offset, DAC slope and ADC slope properties for current mode, and registers the three
 * voltage-mode properties only when the constant type is ConstantVoltage. Each registration is
 * skipped unless the firmware command data holds the matching current-history id. Each property is
 * given three getter/setter pairs on the nested handler object, one each for the current, previous
 * and factory entries. Writing a current entry passes the value through the base class simulation
 * helpers, while writing a previous or factory entry overwrites the stored field directly.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Adds device-specific slope and offset properties to CalibrationBase and keys each one by its
    /// current-history CalibrationId in PropertiesDictionary.
    /// </summary>
    internal class SuppressorCalibration : CalibrationBase
    {
        #region Private members

        /// <summary>
        /// Lowest slope a slope property accepts; all four slope properties share it.
        /// </summary>
        private static readonly double s_SlopeLowLimit = 0.5;

        /// <summary>
        /// Highest slope a slope property accepts, so the valid slope range is 0.5 to 1.5.
        /// </summary>
        private static readonly double s_SlopeHighLimit = 1.5;

        /// <summary>
        /// Precision passed to Ddk.CreateDouble for every slope property.
        /// </summary>
        private static readonly int s_SlopePrecision = 5;

        /// <summary>
        /// Lowest offset accepted by both offset properties, which is minus 2^24.
        /// </summary>
        private static readonly double s_OffsetLowLimit = -16777216;

        /// <summary>
        /// Highest offset accepted, which is plus 2^24, so the offset range is symmetric around
        /// zero.
        /// </summary>
        private static readonly double s_OffsetHighLimit = 16777216;

        /// <summary>
        /// Offset precision of zero, passed to Ddk.CreateDouble for both offset properties.
        /// </summary>
        private static readonly int s_OffsetPrecision = 0;

        #endregion

        #region Own members

        /// <summary>
        /// Created when the field is initialised, so the instance exists before the constructor
        /// body hands its methods to the property factories as delegates.
        /// </summary>
        private readonly SuppressorCalibrationEmulator m_Emulator = new SuppressorCalibrationEmulator();

        #endregion

        #region Constructors

        /// <summary>
        /// Passes LockDefaultDuration to the base, not a caller value. The constantType argument is
        /// read only here, to choose whether the voltage-mode properties are created.
        /// </summary>
        public SuppressorCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData, ConstantType constantType)
            : base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
        {
            // Set before any property is created, because every set-current handler passes
            // CommandsData to the base simulation helpers. If a handler ran while this was unset,
            // it would get a null dictionary.
            m_Emulator.CommandsData = commandsData;

            // Current-mode properties are created in a fixed order. Each one is added only if its
            // id is present in CommandsData, so a firmware with no matching entry ends up with
            // fewer properties instead of an error.
            CreateCurrentDacOffset();
            CreateCurrentDacSlope();
            CreateCurrentAdcSlope();

            // Any other constant type gets only the current-mode properties. The voltage helpers
            // are never called then, and the voltage fields in the handler object are not reached
            // through properties.
            if (constantType == ConstantType.ConstantVoltage)
            {
                CreateVoltageDacSlope();
                CreateVoltageDacOffset();
                CreateVoltageAdcSlope();
            }

            // Registers FirmwareCalibrationData.ToBytes and FromBytes with ByteConverterHelper.
            // This runs after all properties are created, and it runs again on every construction.
            ByteConverterHelper.SetCustomConverter(
                FirmwareCalibrationData.ToBytes,
                FirmwareCalibrationData.FromBytes);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Use this method ONLY FOR EMULATION!!!!
        /// </summary>
        private void CreateSlopeCommand()
        {
            // Converts the generic Slope id into the id under which the slope command is stored,
            // so the same value is used both to look up the data and as the dictionary key.
            CalibrationId calDataId = CalibrationIdHelper.GetCommandId(CalibrationId.Slope);

            // Without command data for this id, no command is registered and the method does
            // nothing.
            if (CommandsData.ContainsKey(calDataId))
            {
                // The indexer assignment replaces any existing entry for the id, so a repeated
                // call does not throw on a duplicate key. The handler only returns the default
                // command response and does not change any stored calibration value.
                CommandsDictionary[calDataId] = CreateCommand(
                    CalibrationBase.SlopeSuffix,
                    HelpId.ADCDACSlopeCalibration,
                    calDataId,
                    AuditLevel.Never,
                    m_Emulator.RunSlopeCalibration);
            }
        }

        /// <summary>
        /// Registers the current-mode ADC slope property with a bounded double value and three
        /// history handlers taken from the handler object.
        /// </summary>
        private void CreateCurrentAdcSlope()
        {
            // The current-history id serves both as the presence check in CommandsData and as the
            // key in PropertiesDictionary. The previous and factory entries ride on the same
            // property instead of getting their own keys.
            CalibrationId id = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Restricts the value to the range 0.5 to 1.5 with the slope precision, so values
                // outside that range are rejected by the DDK property, not by this class.
                var prop = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // The unit label comes from the UNIT_UCPERMV member, the same unit given to the
                // current-mode DAC slope.
                prop.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_UCPERMV);
                // The name is built from the ADC id plus the slope and current suffixes. The three
                // parameter blocks must stay in the order current, previous, factory, each pairing
                // a getter and setter with result and date help ids. SlopeDefault is passed as the
                // default value.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.ADC + CalibrationBase.SlopeSuffix + CalibrationBase.CurrentSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetAdcSlopeCurrent,
                        m_Emulator.SetAdcSlopeCurrent,
                        HelpId.ResultOfLastADCSlopeCalibration,
                        HelpId.DateOfLastADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetAdcSlopePrevious,
                        m_Emulator.SetAdcSlopePrevious,
                        HelpId.ResultOfPreviousADCSlopeCalibration,
                        HelpId.DateOfPreviousADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetAdcSlopeFactory,
                        m_Emulator.SetAdcSlopeFactory,
                        HelpId.ResultOfFactoryADCSlopeCalibration,
                        HelpId.DateOfFactoryADCSlopeCalibration));
            }
        }

        /// <summary>
        /// Registers the current-mode DAC offset property. Unlike the slope properties it sets no
        /// unit.
        /// </summary>
        private void CreateCurrentDacOffset()
        {
            // Offsets use GetOffsetHistoryId, not the slope variant, so this key does not collide
            // with the DAC slope key even though both use CalibrationId.DAC.
            CalibrationId id = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Range of minus to plus 2^24 with precision 0, so the offset is an integer-valued
                // double.
                var prop = Ddk.CreateDouble(s_OffsetLowLimit, s_OffsetHighLimit, s_OffsetPrecision);
                // The name is DAC plus the offset and current suffixes, with OffsetDefault as the
                // default. Only the current setter reaches the offset simulation helper; the
                // previous and factory setters store the value directly.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.DAC + CalibrationBase.OffsetSuffix + CalibrationBase.CurrentSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.OffsetDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacOffsetCurrent,
                        m_Emulator.SetDacOffsetCurrent,
                        HelpId.ResultOfLastDACOffsetCalibration,
                        HelpId.DateOfLastDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacOffsetPrevious,
                        m_Emulator.SetDacOffsetPrevious,
                        HelpId.ResultOfPreviousDACOffsetCalibration,
                        HelpId.DateOfPreviousDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacOffsetFactory,
                        m_Emulator.SetDacOffsetFactory,
                        HelpId.ResultOfFactoryDACOffsetCalibration,
                        HelpId.DateOfFactoryDACOffsetCalibration));
            }
        }

        /// <summary>
        /// Registers the current-mode DAC slope property, built the same way as the ADC slope but
        /// on the DAC id and DAC help ids.
        /// </summary>
        private void CreateCurrentDacSlope()
        {
            // Slope-history id for DAC. It is checked against CommandsData and is also the
            // dictionary key.
            CalibrationId id = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Same 0.5 to 1.5 range and precision as every other slope property.
                var prop = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // Same UNIT_UCPERMV unit label as the current-mode ADC slope.
                prop.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_UCPERMV);
                // The name is DAC plus the slope and current suffixes. The handlers come from the
                // DAC slope triple in the handler object, and only the current setter goes through
                // the slope simulation helper.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.DAC + CalibrationBase.SlopeSuffix + CalibrationBase.CurrentSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacSlopeCurrent,
                        m_Emulator.SetDacSlopeCurrent,
                        HelpId.ResultOfLastDACSlopeCalibration,
                        HelpId.DateOfLastDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacSlopePrevious,
                        m_Emulator.SetDacSlopePrevious,
                        HelpId.ResultOfPreviousDACSlopeCalibration,
                        HelpId.DateOfPreviousDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetDacSlopeFactory,
                        m_Emulator.SetDacSlopeFactory,
                        HelpId.ResultOfFactoryDACSlopeCalibration,
                        HelpId.DateOfFactoryDACSlopeCalibration));
            }
        }

        /// <summary>
        /// Registers the constant-voltage DAC slope property. The constructor calls it only for
        /// ConstantVoltage.
        /// </summary>
        private void CreateVoltageDacSlope()
        {
            // Uses VoltageDAC as the id source, so the key is separate from the current-mode DAC
            // slope even though the two share a naming stem.
            CalibrationId id = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Same slope range and precision as the current-mode slopes.
                var prop = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // The unit label comes from UNIT_UN instead of the unit used by the current-mode
                // slopes.
                prop.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_UN);
                // The name uses CalibrationId.DAC, not VoltageDAC, with the VoltageSuffix, so it
                // differs from the current-mode DAC slope only in its last suffix. The help ids
                // are the same ones the current-mode DAC slope uses.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.DAC + CalibrationBase.SlopeSuffix + CalibrationBase.VoltageSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacVoltageSlope,
                        m_Emulator.SetCurrentDacVoltageSlope,
                        HelpId.ResultOfLastDACSlopeCalibration,
                        HelpId.DateOfLastDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacVoltageSlope,
                        m_Emulator.SetPreviousDacVoltageSlope,
                        HelpId.ResultOfPreviousDACSlopeCalibration,
                        HelpId.DateOfPreviousDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacVoltageSlope,
                        m_Emulator.SetFactoryDacVoltageSlope,
                        HelpId.ResultOfFactoryDACSlopeCalibration,
                        HelpId.DateOfFactoryDACSlopeCalibration));
            }
        }

        /// <summary>
        /// Registers the constant-voltage DAC offset property, with no unit and the same integer
        /// range as the current-mode offset.
        /// </summary>
        private void CreateVoltageDacOffset()
        {
            // Offset-history id on VoltageDAC. Its presence in CommandsData decides whether the
            // property exists.
            CalibrationId id = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Shares the range and zero precision with the current-mode DAC offset.
                var prop = Ddk.CreateDouble(s_OffsetLowLimit, s_OffsetHighLimit, s_OffsetPrecision);
                // The name is DAC plus the offset and voltage suffixes, and it reuses the DAC
                // offset help ids. Its handlers come from the voltage offset triple, whose current
                // setter calls the offset simulation helper with VoltageDAC.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.DAC + CalibrationBase.OffsetSuffix + CalibrationBase.VoltageSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.OffsetDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacVoltageOffset,
                        m_Emulator.SetCurrentDacVoltageOffset,
                        HelpId.ResultOfLastDACOffsetCalibration,
                        HelpId.DateOfLastDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacVoltageOffset,
                        m_Emulator.SetPreviousDacVoltageOffset,
                        HelpId.ResultOfPreviousDACOffsetCalibration,
                        HelpId.DateOfPreviousDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacVoltageOffset,
                        m_Emulator.SetFactoryDacVoltageOffset,
                        HelpId.ResultOfFactoryDACOffsetCalibration,
                        HelpId.DateOfFactoryDACOffsetCalibration));
            }
        }

        /// <summary>
        /// Registers the constant-voltage ADC slope property. It is the last of the three
        /// properties created only under ConstantVoltage.
        /// </summary>
        private void CreateVoltageAdcSlope()
        {
            // Slope-history id built from VoltageADC, so the key is separate from the current-mode
            // ADC slope key.
            CalibrationId id = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(id))
            {
                // Same 0.5 to 1.5 slope range and precision as the other slope properties.
                var prop = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // Same UNIT_UN label as the constant-voltage DAC slope.
                prop.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.UNIT_UN);
                // The name is ADC plus the slope and voltage suffixes, with the ADC slope help
                // ids. Its current setter calls the slope simulation helper with VoltageADC.
                PropertiesDictionary[id] = CreateProperties(
                    CalibrationId.ADC + CalibrationBase.SlopeSuffix + CalibrationBase.VoltageSuffix,
                    prop,
                    id,
                    AuditLevel.Never,
                    false,
                    CalibrationBase.SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentAdcVoltageSlope,
                        m_Emulator.SetCurrentAdcVoltageSlope,
                        HelpId.ResultOfLastADCSlopeCalibration,
                        HelpId.DateOfLastADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousAdcVoltageSlope,
                        m_Emulator.SetPreviousAdcVoltageSlope,
                        HelpId.ResultOfPreviousADCSlopeCalibration,
                        HelpId.DateOfPreviousADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryAdcVoltageSlope,
                        m_Emulator.SetFactoryAdcVoltageSlope,
                        HelpId.ResultOfFactoryADCSlopeCalibration,
                        HelpId.DateOfFactoryADCSlopeCalibration));
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Holds a current, previous and factory FirmwareCalibrationData for each calibrated
        /// quantity and exposes byte-in, byte-out handlers over them. The getters build a response
        /// from a stored value, and the setters decode request bytes into a field.
        /// </summary>
        private class SuppressorCalibrationEmulator
        {
            #region Private members

            #region temp variables

            /// <summary>
            /// Scratch value shared by all four set-current handlers. Each of them overwrites it
            /// before reading it, so nothing carries over from one call to the next.
            /// </summary>
            private FirmwareCalibrationData m_TempData;

            #endregion

            #region ADC/DAC offset and slope values

            /// <summary>
            /// Each date is TestDate minus a multiple of TestDateDifference, so a larger multiplier
            /// gives an older date. For the DAC offset the multipliers 5, 6 and 7 make current
            /// newer than previous, and previous newer than factory.
            /// </summary>
            private FirmwareCalibrationData m_DacOffsetCurrent =
                new FirmwareCalibrationData(4, (uint)(CalibrationBase.TestDate - 5 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_DacOffsetPrevious =
                new FirmwareCalibrationData(6, (uint)(CalibrationBase.TestDate - 6 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_DacOffsetFactory =
                new FirmwareCalibrationData(5, (uint)(CalibrationBase.TestDate - 7 * CalibrationBase.TestDateDifference));

            /// <summary>
            /// The ADC slope entries use multipliers 2, 3 and 4, so their dates are newer than
            /// those of the DAC offset entries.
            /// </summary>
            private FirmwareCalibrationData m_AdcSlopeCurrent =
                new FirmwareCalibrationData(1, (uint)(CalibrationBase.TestDate - 2 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_AdcSlopePrevious =
                new FirmwareCalibrationData(3, (uint)(CalibrationBase.TestDate - 3 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_AdcSlopeFactory =
                new FirmwareCalibrationData(2, (uint)(CalibrationBase.TestDate - 4 * CalibrationBase.TestDateDifference));

            /// <summary>
            /// The DAC slope entries use multipliers 8, 9 and 10, so they are the oldest of the
            /// current-mode values.
            /// </summary>
            private FirmwareCalibrationData m_DacSlopeCurrent =
                new FirmwareCalibrationData(7, (uint)(CalibrationBase.TestDate - 8 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_DacSlopePrevious =
                new FirmwareCalibrationData(9, (uint)(CalibrationBase.TestDate - 9 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_DacSlopeFactory =
                new FirmwareCalibrationData(8, (uint)(CalibrationBase.TestDate - 10 * CalibrationBase.TestDateDifference));

            #endregion

            #region Constant voltage slope and offset values

            /// <summary>
            /// The constant-voltage DAC slope values 0.7, 1.2 and 1.8 are float literals. Their
            /// dates reuse multipliers 5, 6 and 7, so they match the DAC offset dates.
            /// </summary>
            private FirmwareCalibrationData m_CurrentDacVoltageSlope =
                new FirmwareCalibrationData(0.7f, (uint)(CalibrationBase.TestDate - 5 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_PreviousDacVoltageSlope =
                new FirmwareCalibrationData(1.2f, (uint)(CalibrationBase.TestDate - 6 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_FactoryDacVoltageSlope =
                new FirmwareCalibrationData(1.8f, (uint)(CalibrationBase.TestDate - 7 * CalibrationBase.TestDateDifference));

            /// <summary>
            /// The constant-voltage DAC offsets start at 32, 2000 and 4096, dated with multipliers
            /// 11, 12 and 13.
            /// </summary>
            private FirmwareCalibrationData m_CurrentDacVoltageOffset =
                new FirmwareCalibrationData(32, (uint)(CalibrationBase.TestDate - 11 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_PreviousDacVoltageOffset =
                new FirmwareCalibrationData(2000, (uint)(CalibrationBase.TestDate - 12 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_FactoryDacVoltageOffset =
                new FirmwareCalibrationData(4096, (uint)(CalibrationBase.TestDate - 13 * CalibrationBase.TestDateDifference));

            /// <summary>
            /// The constant-voltage ADC slope values 0.5, 1 and 2 are dated with multipliers 17, 18
            /// and 19, making them the oldest entries of all.
            /// </summary>
            private FirmwareCalibrationData m_CurrentAdcVoltageSlope =
                new FirmwareCalibrationData(0.5f, (uint)(CalibrationBase.TestDate - 17 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_PreviousAdcVoltageSlope =
                new FirmwareCalibrationData(1f, (uint)(CalibrationBase.TestDate - 18 * CalibrationBase.TestDateDifference));

            private FirmwareCalibrationData m_FactoryAdcVoltageSlope =
                new FirmwareCalibrationData(2, (uint)(CalibrationBase.TestDate - 19 * CalibrationBase.TestDateDifference));

            #endregion

            #endregion
            #region Internal members
            
            /// <summary>
            /// Assigned by the outer constructor and read only by the set-current handlers, which
            /// forward it to the base simulation helpers.
            /// </summary>
            internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

            #endregion

            #region Getters and setters emulation: ADC/DAC offset and slope

            /// <summary>
            /// Builds the read response for the request bytes from the stored current ADC slope,
            /// without changing any field.
            /// </summary>
            public byte[] GetAdcSlopeCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopeCurrent);
            }

            /// <summary>
            /// Unlike the previous and factory setters, this one does not write the decoded value
            /// into m_AdcSlopeCurrent itself.
            /// </summary>
            public byte[] SetAdcSlopeCurrent(byte[] data)
            {
                // The returned response is discarded. The call is made only to decode the request
                // into m_TempData.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // Hands the new value, the ADC id and the three ADC slope entries to the base
                // slope helper, which fills packetsList.
                CalibrationBase.GetSlopeSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.ADC,
                    m_TempData.Value,
                    m_AdcSlopeCurrent,
                    m_AdcSlopePrevious,
                    m_AdcSlopeFactory);

                // Joins the packets the helper produced into one byte array, which is what the
                // property layer receives as the reply.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous ADC slope.
            /// </summary>
            public byte[] GetAdcSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopePrevious);
            }

            /// <summary>
            /// Decodes the request directly into the previous entry and returns the helper's
            /// response. No simulation step runs.
            /// </summary>
            public byte[] SetAdcSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_AdcSlopePrevious);
            }

            /// <summary>
            /// Read response for the factory ADC slope.
            /// </summary>
            public byte[] GetAdcSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopeFactory);
            }

            /// <summary>
            /// Overwrites the factory ADC slope in place.
            /// </summary>
            public byte[] SetAdcSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_AdcSlopeFactory);
            }

            /// <summary>
            /// Read response for the current DAC slope.
            /// </summary>
            public byte[] GetDacSlopeCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopeCurrent);
            }

            /// <summary>
            /// Same flow as the ADC slope setter, but on the DAC slope triple.
            /// </summary>
            public byte[] SetDacSlopeCurrent(byte[] data)
            {
                // Only the decoded value is needed here, so the response is dropped.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // The DAC id chooses which command data the slope helper uses.
                CalibrationBase.GetSlopeSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.DAC,
                    m_TempData.Value,
                    m_DacSlopeCurrent,
                    m_DacSlopePrevious,
                    m_DacSlopeFactory);

                // Returns the concatenated packets as a single reply.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous DAC slope.
            /// </summary>
            public byte[] GetDacSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopePrevious);
            }

            /// <summary>
            /// Direct write into the previous DAC slope entry.
            /// </summary>
            public byte[] SetDacSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacSlopePrevious);
            }

            /// <summary>
            /// Read response for the factory DAC slope.
            /// </summary>
            public byte[] GetDacSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopeFactory);
            }

            /// <summary>
            /// Direct write into the factory DAC slope entry.
            /// </summary>
            public byte[] SetDacSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacSlopeFactory);
            }

            /// <summary>
            /// Read response for the current DAC offset.
            /// </summary>
            public byte[] GetDacOffsetCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetCurrent);
            }

            /// <summary>
            /// Offset counterpart of the current slope setters. It goes through the offset helper,
            /// not the slope helper.
            /// </summary>
            public byte[] SetDacOffsetCurrent(byte[] data)
            {
                // Decodes the incoming offset into the shared scratch value.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // Passes the DAC id, the new offset and the three DAC offset entries to the offset
                // simulation helper.
                CalibrationBase.GetOffsetSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.DAC,
                    m_TempData.Value,
                    m_DacOffsetCurrent,
                    m_DacOffsetPrevious,
                    m_DacOffsetFactory);

                // The reply is whatever the helper put in packetsList, joined into one array.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous DAC offset.
            /// </summary>
            public byte[] GetDacOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetPrevious);
            }

            /// <summary>
            /// Direct write into the previous DAC offset entry.
            /// </summary>
            public byte[] SetDacOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacOffsetPrevious);
            }

            /// <summary>
            /// Read response for the factory DAC offset.
            /// </summary>
            public byte[] GetDacOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetFactory);
            }

            /// <summary>
            /// Direct write into the factory DAC offset entry.
            /// </summary>
            public byte[] SetDacOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacOffsetFactory);
            }

            /// <summary>
            /// Use this method ONLY FOR EMULATION!!!!
            /// </summary>
            public byte[] RunSlopeCalibration(byte[] data)
            {
                // Returns the default command response for the request and leaves every stored
                // value unchanged.
                return CommunicationHelper.DefaultCommandResponse(data);
            }

            #endregion
            #region Getters and setters emulation: constant voltage DAC/ADC offset and slope

            /// <summary>
            /// Read response for the current constant-voltage DAC slope.
            /// </summary>
            public byte[] GetCurrentDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageSlope);
            }

            /// <summary>
            /// Voltage-mode slope setter, following the same decode, simulate and join steps as the
            /// current-mode ones.
            /// </summary>
            public byte[] SetCurrentDacVoltageSlope(byte[] data)
            {
                // Decodes into m_TempData, which is also used by the other three set-current
                // handlers.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // The VoltageDAC id keeps this apart from the current-mode DAC slope data in
                // CommandsData.
                CalibrationBase.GetSlopeSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.VoltageDAC,
                    m_TempData.Value,
                    m_CurrentDacVoltageSlope,
                    m_PreviousDacVoltageSlope,
                    m_FactoryDacVoltageSlope);

                // Returns the packets joined into one array.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous constant-voltage DAC slope.
            /// </summary>
            public byte[] GetPreviousDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacVoltageSlope);
            }

            /// <summary>
            /// Direct write into the previous constant-voltage DAC slope entry.
            /// </summary>
            public byte[] SetPreviousDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacVoltageSlope);
            }

            /// <summary>
            /// Read response for the factory constant-voltage DAC slope.
            /// </summary>
            public byte[] GetFactoryDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacVoltageSlope);
            }

            /// <summary>
            /// Direct write into the factory constant-voltage DAC slope entry.
            /// </summary>
            public byte[] SetFactoryDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacVoltageSlope);
            }

            /// <summary>
            /// Read response for the current constant-voltage DAC offset.
            /// </summary>
            public byte[] GetCurrentDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageOffset);
            }

            /// <summary>
            /// Voltage-mode offset setter, which routes through the offset helper.
            /// </summary>
            public byte[] SetCurrentDacVoltageOffset(byte[] data)
            {
                // Only the decoded value is kept. The response is not used.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // Uses the VoltageDAC id with the three voltage offset entries.
                CalibrationBase.GetOffsetSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.VoltageDAC,
                    m_TempData.Value,
                    m_CurrentDacVoltageOffset,
                    m_PreviousDacVoltageOffset,
                    m_FactoryDacVoltageOffset);

                // Single joined reply built from the helper's packets.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous constant-voltage DAC offset.
            /// </summary>
            public byte[] GetPreviousDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacVoltageOffset);
            }

            /// <summary>
            /// Direct write into the previous constant-voltage DAC offset entry.
            /// </summary>
            public byte[] SetPreviousDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacVoltageOffset);
            }

            /// <summary>
            /// Read response for the factory constant-voltage DAC offset.
            /// </summary>
            public byte[] GetFactoryDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacVoltageOffset);
            }

            /// <summary>
            /// Direct write into the factory constant-voltage DAC offset entry.
            /// </summary>
            public byte[] SetFactoryDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacVoltageOffset);
            }


            /// <summary>
            /// Read response for the current constant-voltage ADC slope.
            /// </summary>
            public byte[] GetCurrentAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentAdcVoltageSlope);
            }

            /// <summary>
            /// Voltage-mode ADC slope setter, following the same steps as the other set-current
            /// handlers.
            /// </summary>
            public byte[] SetCurrentAdcVoltageSlope(byte[] data)
            {
                // Decodes into the shared scratch value.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> packetsList = new List<byte[]>();
                // Uses the VoltageADC id and the three voltage ADC slope entries.
                CalibrationBase.GetSlopeSimulationData(
                    packetsList,
                    CommandsData,
                    CalibrationId.VoltageADC,
                    m_TempData.Value,
                    m_CurrentAdcVoltageSlope,
                    m_PreviousAdcVoltageSlope,
                    m_FactoryAdcVoltageSlope);

                // Returns the joined packets.
                return CommunicationHelper.PacketListToBytesArray(packetsList);
            }

            /// <summary>
            /// Read response for the previous constant-voltage ADC slope.
            /// </summary>
            public byte[] GetPreviousAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousAdcVoltageSlope);
            }

            /// <summary>
            /// Direct write into the previous constant-voltage ADC slope entry.
            /// </summary>
            public byte[] SetPreviousAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousAdcVoltageSlope);
            }

            /// <summary>
            /// Read response for the factory constant-voltage ADC slope.
            /// </summary>
            public byte[] GetFactoryAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryAdcVoltageSlope);
            }

            /// <summary>
            /// Direct write into the factory constant-voltage ADC slope entry. It is the last
            /// handler wired into the voltage ADC slope property.
            /// </summary>
            public byte[] SetFactoryAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryAdcVoltageSlope);
            }

            #endregion
        }

        #endregion
    }
}
