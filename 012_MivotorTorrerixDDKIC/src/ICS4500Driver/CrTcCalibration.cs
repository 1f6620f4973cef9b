/*
 * Registers one slope calibration command and up to six calibration value properties with the base
 * calibration class, adding each only when the firmware command table contains its identifier.
 * Each property gets three pairs of get and set handlers, for the current, previous and factory
 * values, and all of these handlers are methods of one nested emulator that keeps the values in
 * memory and answers with byte arrays. Reads return a reply built from the stored value. Writes to
 * previous and factory entries store the value directly, while writes to a current entry go
 * through a scratch buffer and a simulation helper that composes a multi-packet reply.
 */
using System.Collections.Generic;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Every property built here is keyed by its Current-history identifier. The shared limits
    /// below fix the accepted range and precision of the value types.
    /// </summary>
    internal class CrTcCalibration : CalibrationBase
    { 
        /// <summary>
        /// One emulator belongs to each calibration object, and its instance methods are handed out
        /// as delegates. The values it holds therefore live as long as this object, and every
        /// property that points at them shares them. As a field initializer it is constructed
        /// before the base constructor body runs.
        /// </summary>
        private readonly CrTcEmulator m_Emulator = new CrTcEmulator();

        /// <summary>
        /// These three slope settings are always passed together to Ddk.CreateDouble as low limit,
        /// high limit and precision, so slope properties accept 0.5 through 1.5 with five decimal
        /// places.
        /// </summary>
        private static readonly double s_SlopeLowLimit = 0.5;
        private static readonly double s_SlopeHighLimit = 1.5;
        private static readonly int s_SlopePrecision = 5;
        /// <summary>
        /// Offsets accept -16777216 through 16777216 and, with precision 0 below, only whole
        /// numbers; the range is symmetric around zero.
        /// </summary>
        private static readonly double s_OffsetLowLimit = -16777216.0;
        private static readonly double s_OffsetHighLimit = 16777216.0;
        private static readonly int s_OffsetPrecision = 0;

        #region Constructors

        /// <summary>
        /// Hands the command table and LockDefaultDuration to the base, then registers each entry.
        /// The Create calls are independent of one another, since each tests CommandsData for its
        /// own identifier and writes only its own key. A table that lacks some identifiers simply
        /// yields fewer commands or properties, and no error is raised.
        /// </summary>
        public CrTcCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner,
                               IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
            : base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
        {
            // This must be set before any current-value setter runs, because those setters pass
            // CommandsData on to the simulation helpers. Without this assignment they would
            // receive null.
            m_Emulator.CommandsData = commandsData;

            // Only the slope calibration gets a runnable command; all the other entries are value
            // properties.
            CreateSlopeCommand();

            CreateVoltageDacOffset();
            CreateVoltageDacSlope();

            CreateCurrentDacOffset();
            CreateCurrentDacSlope();

            CreateVoltageAdcSlope();
            CreateCurrentAdcSlope();
        }

        #endregion

        private void CreateSlopeCommand()
        {
            // Converts the generic Slope identifier into its command form. That form is then used
            // both for the membership test and as the key in CommandsDictionary.
            CalibrationId cmdId = CalibrationIdHelper.GetCommandId(CalibrationId.Slope);
            // With no matching entry, nothing is added and the slope command is absent.
            if (CommandsData.ContainsKey(cmdId))
                CommandsDictionary[cmdId] = CreateCommand(
                    SlopeSuffix, Properties.HelpId.ADCDACSlopeCalibration, cmdId,
                    AuditLevel.Level7, m_Emulator.RunSlopeCalibration);
        }

        #region Voltage DAC calibration

        private void CreateVoltageDacOffset()
        {
            // The same offset history identifier serves as the lookup key in CommandsData and as
            // the key in PropertiesDictionary, which keeps the two dictionaries aligned.
            CalibrationId offsetId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(offsetId))
            {
                // The offset value type uses the shared offset limits with precision 0 and, unlike
                // the slope types, is given no unit.
                ITypeDouble doubleType = Ddk.CreateDouble(s_OffsetLowLimit, s_OffsetHighLimit, s_OffsetPrecision);
                // The three parameter sets go in the order current, previous, factory. Each set
                // pairs emulator get and set handlers with the help ids for that level's result
                // and date. The voltage and current DAC offsets use identical help ids, so only
                // their handlers and keys tell them apart.
                PropertiesDictionary[offsetId] = CreateProperties(
                    CalibrationId.DAC + OffsetSuffix + VoltageSuffix, doubleType, offsetId,
                    AuditLevel.Level7, false, OffsetDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacVoltageOffset, m_Emulator.SetCurrentDacVoltageOffset,
                        Properties.HelpId.ResultOfLastDACOffsetCalibration,
                        Properties.HelpId.DateOfLastDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacVoltageOffset, m_Emulator.SetPreviousDacVoltageOffset,
                        Properties.HelpId.ResultOfPreviousDACOffsetCalibration,
                        Properties.HelpId.DateOfPreviousDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacVoltageOffset, m_Emulator.SetFactoryDacVoltageOffset,
                        Properties.HelpId.ResultOfFactoryDACOffsetCalibration,
                        Properties.HelpId.DateOfFactoryDACOffsetCalibration));
            }
        }

        private void CreateVoltageDacSlope()
        {
            CalibrationId slopeId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(slopeId))
            {
                // Slope types share the 0.5 to 1.5 range with five decimals; only their unit
                // differs by channel.
                ITypeDouble doubleType = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // Voltage-channel slopes carry the Volt unit, while the current-channel slopes
                // below carry MillA.
                doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Volt);
                // This follows the same three-level layout as the offset, with SlopeDefault as the
                // default. If a delegate pair were swapped between levels, that level would read
                // and write another level's stored field.
                PropertiesDictionary[slopeId] = CreateProperties(
                    CalibrationId.DAC + SlopeSuffix + VoltageSuffix, doubleType, slopeId,
                    AuditLevel.Level7, false, SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacVoltageSlope, m_Emulator.SetCurrentDacVoltageSlope,
                        Properties.HelpId.ResultOfLastDACSlopeCalibration,
                        Properties.HelpId.DateOfLastDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacVoltageSlope, m_Emulator.SetPreviousDacVoltageSlope,
                        Properties.HelpId.ResultOfPreviousDACSlopeCalibration,
                        Properties.HelpId.DateOfPreviousDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacVoltageSlope, m_Emulator.SetFactoryDacVoltageSlope,
                        Properties.HelpId.ResultOfFactoryDACSlopeCalibration,
                        Properties.HelpId.DateOfFactoryDACSlopeCalibration));
            }
        }

        #endregion

        #region Current DAC calibration

        private void CreateCurrentDacOffset()
        {
            // This mirrors the voltage DAC offset, but it looks up CalibrationId.CurrentDAC and
            // binds the emulator's current-channel offset fields.
            CalibrationId offsetId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(offsetId))
            {
                ITypeDouble doubleType = Ddk.CreateDouble(s_OffsetLowLimit, s_OffsetHighLimit, s_OffsetPrecision);
                // The name is built from the same DAC and offset parts with CurrentSuffix, so it
                // differs from the voltage offset only in its last part.
                PropertiesDictionary[offsetId] = CreateProperties(
                    CalibrationId.DAC + OffsetSuffix + CurrentSuffix, doubleType, offsetId,
                    AuditLevel.Level7, false, OffsetDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacCurrentOffset, m_Emulator.SetCurrentDacCurrentOffset,
                        Properties.HelpId.ResultOfLastDACOffsetCalibration,
                        Properties.HelpId.DateOfLastDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacCurrentOffset, m_Emulator.SetPreviousDacCurrentOffset,
                        Properties.HelpId.ResultOfPreviousDACOffsetCalibration,
                        Properties.HelpId.DateOfPreviousDACOffsetCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacCurrentOffset, m_Emulator.SetFactoryDacCurrentOffset,
                        Properties.HelpId.ResultOfFactoryDACOffsetCalibration,
                        Properties.HelpId.DateOfFactoryDACOffsetCalibration));
            }
        }

        private void CreateCurrentDacSlope()
        {
            CalibrationId slopeId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentDAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(slopeId))
            {
                // This uses the same slope limits and precision as every other slope property.
                ITypeDouble doubleType = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MillA);
                // The current, previous and factory handlers all point at the emulator's DAC
                // current-slope fields.
                PropertiesDictionary[slopeId] = CreateProperties(
                    CalibrationId.DAC + SlopeSuffix + CurrentSuffix, doubleType, slopeId,
                    AuditLevel.Level7, false, SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentDacCurrentSlope, m_Emulator.SetCurrentDacCurrentSlope,
                        Properties.HelpId.ResultOfLastDACSlopeCalibration,
                        Properties.HelpId.DateOfLastDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousDacCurrentSlope, m_Emulator.SetPreviousDacCurrentSlope,
                        Properties.HelpId.ResultOfPreviousDACSlopeCalibration,
                        Properties.HelpId.DateOfPreviousDACSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryDacCurrentSlope, m_Emulator.SetFactoryDacCurrentSlope,
                        Properties.HelpId.ResultOfFactoryDACSlopeCalibration,
                        Properties.HelpId.DateOfFactoryDACSlopeCalibration));
            }
        }

        #endregion

        #region Voltage ADC calibration

        private void CreateVoltageAdcSlope()
        {
            // The ADC side registers only slope properties, one per channel; this class creates no
            // ADC offset entry.
            CalibrationId slopeId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageADC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(slopeId))
            {
                ITypeDouble doubleType = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.Volt);
                // The name starts with CalibrationId.ADC instead of DAC, and the help ids switch
                // to the ADC set.
                PropertiesDictionary[slopeId] = CreateProperties(
                    CalibrationId.ADC + SlopeSuffix + VoltageSuffix, doubleType, slopeId,
                    AuditLevel.Level7, false, SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentAdcVoltageSlope, m_Emulator.SetCurrentAdcVoltageSlope,
                        Properties.HelpId.ResultOfLastADCSlopeCalibration,
                        Properties.HelpId.DateOfLastADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousAdcVoltageSlope, m_Emulator.SetPreviousAdcVoltageSlope,
                        Properties.HelpId.ResultOfPreviousADCSlopeCalibration,
                        Properties.HelpId.DateOfPreviousADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryAdcVoltageSlope, m_Emulator.SetFactoryAdcVoltageSlope,
                        Properties.HelpId.ResultOfFactoryADCSlopeCalibration,
                        Properties.HelpId.DateOfFactoryADCSlopeCalibration));
            }
        }

        #endregion

        #region Current ADC calibration

        private void CreateCurrentAdcSlope()
        {
            // This is the current-channel counterpart of the voltage ADC slope, keyed on
            // CalibrationId.CurrentADC.
            CalibrationId slopeId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.CurrentADC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(slopeId))
            {
                ITypeDouble doubleType = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                // MillA matches the unit used for the current DAC slope.
                doubleType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.MillA);
                PropertiesDictionary[slopeId] = CreateProperties(
                    CalibrationId.ADC + SlopeSuffix + CurrentSuffix, doubleType, slopeId,
                    AuditLevel.Level7, false, SlopeDefault,
                    new CalibrationPropertiesParams(
                        m_Emulator.GetCurrentAdcCurrentSlope, m_Emulator.SetCurrentAdcCurrentSlope,
                        Properties.HelpId.ResultOfLastADCSlopeCalibration,
                        Properties.HelpId.DateOfLastADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetPreviousAdcCurrentSlope, m_Emulator.SetPreviousAdcCurrentSlope,
                        Properties.HelpId.ResultOfPreviousADCSlopeCalibration,
                        Properties.HelpId.DateOfPreviousADCSlopeCalibration),
                    new CalibrationPropertiesParams(
                        m_Emulator.GetFactoryAdcCurrentSlope, m_Emulator.SetFactoryAdcCurrentSlope,
                        Properties.HelpId.ResultOfFactoryADCSlopeCalibration,
                        Properties.HelpId.DateOfFactoryADCSlopeCalibration));
            }
        }

        #endregion

        #region CrTcEmulator class

        /// <summary>
        /// Holds eighteen calibration values, three levels for each of six quantities, plus one
        /// scratch buffer. Every handler takes the raw request bytes and returns the raw response
        /// bytes, which is the shape the base class delegates are given here.
        /// </summary>
        private class CrTcEmulator
        {
            #region Fields

            /// <summary>
            /// This scratch buffer is shared by all four current-value setters. Each setter
            /// overwrites it with the incoming value and then reads only its Value, so it holds
            /// just the most recent such write.
            /// </summary>
            private FirmwareCalibrationData m_TempData;

            /// <summary>
            /// Seed values for the DAC current-slope levels. Each date is TestDate minus a multiple
            /// of TestDateDifference, and the multiplier runs from 2 on this field to 19 on the
            /// last one, so each field gets its own multiple. For example, the previous entry on
            /// the next line is TestDate - 3 * TestDateDifference. The cast to uint applies to the
            /// result of the subtraction.
            /// </summary>
            private FirmwareCalibrationData m_CurrentDacCurrentSlope = new FirmwareCalibrationData(0.5f, (uint)(TestDate - 2 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousDacCurrentSlope = new FirmwareCalibrationData(1f, (uint)(TestDate - 3 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryDacCurrentSlope = new FirmwareCalibrationData(2f, (uint)(TestDate - 4 * TestDateDifference));

            private FirmwareCalibrationData m_CurrentDacVoltageSlope = new FirmwareCalibrationData(0.7f, (uint)(TestDate - 5 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousDacVoltageSlope = new FirmwareCalibrationData(1.2f, (uint)(TestDate - 6 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryDacVoltageSlope = new FirmwareCalibrationData(1.8f, (uint)(TestDate - 7 * TestDateDifference));

            /// <summary>
            /// Offset seeds are whole numbers, in line with the precision 0 given to offset
            /// properties.
            /// </summary>
            private FirmwareCalibrationData m_CurrentDacCurrentOffset = new FirmwareCalibrationData(33f, (uint)(TestDate - 8 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousDacCurrentOffset = new FirmwareCalibrationData(2001f, (uint)(TestDate - 9 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryDacCurrentOffset = new FirmwareCalibrationData(4095f, (uint)(TestDate - 10 * TestDateDifference));

            private FirmwareCalibrationData m_CurrentDacVoltageOffset = new FirmwareCalibrationData(32f, (uint)(TestDate - 11 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousDacVoltageOffset = new FirmwareCalibrationData(2000f, (uint)(TestDate - 12 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryDacVoltageOffset = new FirmwareCalibrationData(4096f, (uint)(TestDate - 13 * TestDateDifference));

            /// <summary>
            /// ADC slope seeds continue the same date pattern, with multipliers 14 through 19.
            /// </summary>
            private FirmwareCalibrationData m_CurrentAdcCurrentSlope = new FirmwareCalibrationData(0.6f, (uint)(TestDate - 14 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousAdcCurrentSlope = new FirmwareCalibrationData(1.1f, (uint)(TestDate - 15 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryAdcCurrentSlope = new FirmwareCalibrationData(1.9f, (uint)(TestDate - 16 * TestDateDifference));

            private FirmwareCalibrationData m_CurrentAdcVoltageSlope = new FirmwareCalibrationData(0.5f, (uint)(TestDate - 17 * TestDateDifference));
            private FirmwareCalibrationData m_PreviousAdcVoltageSlope = new FirmwareCalibrationData(1f, (uint)(TestDate - 18 * TestDateDifference));
            private FirmwareCalibrationData m_FactoryAdcVoltageSlope = new FirmwareCalibrationData(2f, (uint)(TestDate - 19 * TestDateDifference));

            #endregion

            #region Properties

            /// <summary>
            /// Assigned by the outer constructor and read only by the current-value setters, which
            /// forward it to the simulation helpers.
            /// </summary>
            internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

            #endregion

            #region Methods

            public byte[] GetCurrentDacCurrentSlope(byte[] data)
            {
                // Every getter follows this pattern. It hands the request and the stored field to
                // DefaultGetResponse and returns that helper's bytes, and the getter itself
                // assigns nothing.
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacCurrentSlope);
            }

            /// <summary>
            /// Current-value setters do not write m_CurrentDacCurrentSlope themselves. Instead,
            /// they decode the request into m_TempData and let GetSlopeSimulationData build the
            /// reply packets from the new value and the three stored levels of this quantity.
            /// </summary>
            public byte[] SetCurrentDacCurrentSlope(byte[] data)
            {
                // The returned bytes are discarded here; only the filling of m_TempData is used.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                // Collects the individual reply packets before they are joined into one array.
                var resp = new List<byte[]>();
                // Passes CalibrationId.CurrentDAC, then the current, previous and factory fields
                // in that order. Every current-slope setter uses the same call shape with its own
                // identifier and fields.
                GetSlopeSimulationData(resp, CommandsData, CalibrationId.CurrentDAC, m_TempData.Value,
                                        m_CurrentDacCurrentSlope, m_PreviousDacCurrentSlope,
                                        m_FactoryDacCurrentSlope);

                // Joins the collected packets into the single byte array the handler returns.
                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousDacCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacCurrentSlope);
            }

            public byte[] SetPreviousDacCurrentSlope(byte[] data)
            {
                // Previous and factory setters write the decoded value straight into their own
                // field through ref and return the helper's response. No simulation data is
                // produced for them.
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacCurrentSlope);
            }

            public byte[] GetFactoryDacCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacCurrentSlope);
            }

            public byte[] SetFactoryDacCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacCurrentSlope);
            }

            public byte[] GetCurrentDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageSlope);
            }

            public byte[] SetCurrentDacVoltageSlope(byte[] data)
            {
                // This follows the same flow as SetCurrentDacCurrentSlope, but with the voltage
                // DAC identifier and the voltage slope fields.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                var resp = new List<byte[]>();
                GetSlopeSimulationData(resp, CommandsData, CalibrationId.VoltageDAC, m_TempData.Value,
                                        m_CurrentDacVoltageSlope, m_PreviousDacVoltageSlope,
                                        m_FactoryDacVoltageSlope);

                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacVoltageSlope);
            }

            public byte[] SetPreviousDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacVoltageSlope);
            }

            public byte[] GetFactoryDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacVoltageSlope);
            }

            public byte[] SetFactoryDacVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacVoltageSlope);
            }

            public byte[] GetCurrentDacCurrentOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacCurrentOffset);
            }

            public byte[] SetCurrentDacCurrentOffset(byte[] data)
            {
                // Offsets are routed to GetOffsetSimulationData instead of the slope helper;
                // otherwise the steps match the current-slope setters.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                var resp = new List<byte[]>();
                GetOffsetSimulationData(resp, CommandsData, CalibrationId.CurrentDAC, m_TempData.Value,
                                        m_CurrentDacCurrentOffset, m_PreviousDacCurrentOffset,
                                        m_FactoryDacCurrentOffset);

                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousDacCurrentOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacCurrentOffset);
            }

            public byte[] SetPreviousDacCurrentOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacCurrentOffset);
            }

            public byte[] GetFactoryDacCurrentOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacCurrentOffset);
            }

            public byte[] SetFactoryDacCurrentOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacCurrentOffset);
            }

            public byte[] GetCurrentDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageOffset);
            }

            public byte[] SetCurrentDacVoltageOffset(byte[] data)
            {
                // This is the voltage counterpart of the current DAC offset setter, passing
                // CalibrationId.VoltageDAC and the voltage offset fields.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                var resp = new List<byte[]>();
                GetOffsetSimulationData(resp, CommandsData, CalibrationId.VoltageDAC, m_TempData.Value,
                                        m_CurrentDacVoltageOffset, m_PreviousDacVoltageOffset,
                                        m_FactoryDacVoltageOffset);

                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacVoltageOffset);
            }

            public byte[] SetPreviousDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousDacVoltageOffset);
            }

            public byte[] GetFactoryDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryDacVoltageOffset);
            }

            public byte[] SetFactoryDacVoltageOffset(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryDacVoltageOffset);
            }

            public byte[] GetCurrentAdcCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentAdcCurrentSlope);
            }

            public byte[] SetCurrentAdcCurrentSlope(byte[] data)
            {
                // The ADC current slope goes through the slope helper with
                // CalibrationId.CurrentADC.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                var resp = new List<byte[]>();
                GetSlopeSimulationData(resp, CommandsData, CalibrationId.CurrentADC, m_TempData.Value,
                                        m_CurrentAdcCurrentSlope, m_PreviousAdcCurrentSlope,
                                        m_FactoryAdcCurrentSlope);

                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousAdcCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousAdcCurrentSlope);
            }

            public byte[] SetPreviousAdcCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousAdcCurrentSlope);
            }

            public byte[] GetFactoryAdcCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryAdcCurrentSlope);
            }

            public byte[] SetFactoryAdcCurrentSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryAdcCurrentSlope);
            }

            public byte[] GetCurrentAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CurrentAdcVoltageSlope);
            }

            public byte[] SetCurrentAdcVoltageSlope(byte[] data)
            {
                // The ADC voltage slope goes through the slope helper with
                // CalibrationId.VoltageADC.
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                var resp = new List<byte[]>();
                GetSlopeSimulationData(resp, CommandsData, CalibrationId.VoltageADC, m_TempData.Value,
                                        m_CurrentAdcVoltageSlope, m_PreviousAdcVoltageSlope,
                                        m_FactoryAdcVoltageSlope);

                return CommunicationHelper.PacketListToBytesArray(resp);
            }

            public byte[] GetPreviousAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_PreviousAdcVoltageSlope);
            }

            public byte[] SetPreviousAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_PreviousAdcVoltageSlope);
            }

            public byte[] GetFactoryAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FactoryAdcVoltageSlope);
            }

            public byte[] SetFactoryAdcVoltageSlope(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FactoryAdcVoltageSlope);
            }

            /// <summary>
            /// Bound to the slope calibration command. It answers with DefaultCommandResponse for
            /// the request and changes none of the stored calibration values.
            /// </summary>
            public byte[] RunSlopeCalibration(byte[] data)
            {
                return CommunicationHelper.DefaultCommandResponse(data);
            }

            #endregion
        }

        #endregion
    }
}
