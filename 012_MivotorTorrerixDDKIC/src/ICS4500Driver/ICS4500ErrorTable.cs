#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;

using Error = Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.Error;

#endregion

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Static lookup from the ushort code an instrument reports to the driver error and the level
    /// it is handled at: Ignore, Message, Warning, Service or AbortBatch. Codes are not contiguous;
    /// 13, 18, 21, 27, 35 and others have no entry. Lookups for such codes should use TryGetValue,
    /// since the indexer throws KeyNotFoundException. The collection initializer calls Add for each
    /// pair, so a repeated key throws ArgumentException while the type initializes. Every later
    /// access to the class then fails with TypeInitializationException, so check new codes against
    /// the existing keys. Code 0 is the only Ignore entry. Codes 235 to 244 are the only Service
    /// entries. Code 10 both aborts the batch and is listed in s_AlwaysLogErrorCodes, so it is
    /// logged whether or not logging was requested.
    /// </summary>
    internal static class ICS4500ErrorTable
    {
        /// <summary>
        /// This field is the single source for code 10, used both as the always-log list entry and
        /// as a dictionary key, so changing it moves both together. It is static readonly rather
        /// than const, so its value comes from a static initializer, and those run in textual
        /// order. It must stay declared above s_AlwaysLogErrorCodes and Errors. If it moved below
        /// them, both would read the default 0 instead of 10. The list would then hold 0, and the
        /// dictionary would get a second key 0 beside the NoError entry, so type initialization
        /// would throw.
        /// </summary>
        private static readonly ushort s_AbortsSequenceFromTablet = 10;

        /// <summary>
        /// Error Codes that should be logged even if the user doesn't request logging.
        /// </summary>
        public static readonly IList<ushort> s_AlwaysLogErrorCodes = new List<ushort>
        {
            s_AbortsSequenceFromTablet // Enables investigating customer issues with instrument Lockouts
        };

        /// <summary>
        /// Error mapping between completion codes from peripherals and
        /// TriSys errors with standard behaviors that have corresponding
        /// strings from the mockup - for enhanced traceability
        /// </summary>
        public static readonly Dictionary<UInt16, DriverError> Errors = new Dictionary<UInt16, DriverError>
        {
            { 0, new DriverError(Error.NoError, DriverErrorLevel.Ignore) },
            // 1 - LEAK HIGH - Leak sensor wet and fault occurred
            { 1, new DriverError(Error.LeakSensorWet, DriverErrorLevel.Warning)},
            // 2 - LEAK LOW - Leak sensor dry and fault occurred
            { 2, new DriverError(Error.LeakSensorDry, DriverErrorLevel.Message)},
            // 3 - LOAD_INJECT_VALVE_ERROR - Load/Inject valve error
            { 3, new DriverError(Error.LoadInjectValveError, DriverErrorLevel.AbortBatch)},
            // 4 - LOAD_INJECT_VALVE_ERROR_CLEARED - Load/Inject valve error cleared
            { 4, new DriverError(Error.LoadInjectValveErrorCleared, DriverErrorLevel.Message)},
            // 5 - LOAD_INJECT_VALVE_BUSY - Load/Inject valve was busy for 200ms, retrying
            { 5, new DriverError(Error.LoadInjectValveBusy, DriverErrorLevel.Warning)},
            // 6 - HIGH_PRESSURE_VALVE1_ERROR - High pressure valve 1 error
            { 6, new DriverError(Error.HighPressureValve1Error, DriverErrorLevel.AbortBatch)},
            // 7 - HIGH_PRESSURE_VALVE1_ERROR_CLEARED - High pressure valve 1 error cleared
            { 7, new DriverError(Error.HighPressureValve1ErrorCleared, DriverErrorLevel.Message)},
            // 8 - HIGH_PRESSURE_VALVE1_BUSY - High pressure valve 1 was busy for 200ms, retrying
            { 8, new DriverError(Error.HighPressureValve1Busy, DriverErrorLevel.Warning)},
            // 9 - I2C_BUS_SERIOUS_PROBLEM - Pump board I2C bus serious error
            { 9, new DriverError(Error.I2CBusSeriousProblem, DriverErrorLevel.AbortBatch)},
            // 10 - ABORTS_SEQUENCE_FROM_TABLET - Aborts sequence from tablet - to diagnose customer problems with Lockouts
            { s_AbortsSequenceFromTablet, new DriverError(Error.AbortsSequenceFromTablet, DriverErrorLevel.AbortBatch)},
            // 11 - COLUMN_BLOWER_DISCONNECTED - Column Blower Disconnected
            { 11, new DriverError(Error.ColumnBlowerDisconnected, DriverErrorLevel.AbortBatch)},
            // 12 - PUMP_IS_UNLINKED - Pump does not have a Link - needs one in the vacuum chamber in this mode
            { 12, new DriverError(Error.PumpIsUnlinked, DriverErrorLevel.AbortBatch)},
            // 14 - SUPPRESSOR_OVER_VOLTAGE - Power amplifier over voltage fault
            { 14, new DriverError(Error.SuppressorOverVoltage, DriverErrorLevel.AbortBatch)},
            // 15 - SUPPRESSOR_OVER_CURRENT - Power amplifier over current fault
            { 15, new DriverError(Error.SuppressorOverCurrent, DriverErrorLevel.AbortBatch)},
            // 16 - SUPPRESSOR_OVER_POWER - Power amplifier over power fault
            { 16, new DriverError(Error.SuppressorOverPower, DriverErrorLevel.AbortBatch)},
            // 17 - SUPPRESSOR_STOP_FOR_FLOW_RATE - Suppressor stops for flowrate < 0.05 ml/min
            { 17, new DriverError(Error.SuppressorStopForFlowRate, DriverErrorLevel.Warning)},
            // 19 - SUPPRESSOR_ERROR_CLEARED - Suppressor error cleared
            { 19, new DriverError(Error.SuppressorErrorCleared, DriverErrorLevel.Message)},
            // 20 - SUPPRESSOR_NOT_INSTALLED - Suppressor not installed error
            { 20, new DriverError(Error.SuppressorNotInstalled, DriverErrorLevel.AbortBatch)},
            // 22 - SUPPRESSOR_TYPE_CHANGE - Suppressor type change
            { 22, new DriverError(Error.SuppressorTypeChange, DriverErrorLevel.Warning)},
            // 23 - SUPPRESSOR_DISCONNECTED - Suppressor disconnected
            { 23, new DriverError(Error.SuppressorDisconnected, DriverErrorLevel.AbortBatch)},
            // 24 - SUPPRESSOR_RECONNECTED - Suppressor reconnected and previous error not included
            { 24, new DriverError(Error.SuppressorReconnected, DriverErrorLevel.Message)},
            // 25 - CONNECTORA_WRONG_DEVICE - Connector A wrong device
            { 25, new DriverError(Error.ConnectorAWrongDevice, DriverErrorLevel.Warning)},
            // 26 - FPGA_NOT_CONFIGURED - FPGA not Configured error
            { 26, new DriverError(Error.FpgaNotConfigured, DriverErrorLevel.AbortBatch)},
            // 28 - SUPPRESSOR2_OVER_VOLTAGE - Suppressor 2 Power amplifier over voltage fault
            { 28, new DriverError(Error.Suppressor2OverVoltage, DriverErrorLevel.AbortBatch)},
            // 29 - SUPPRESSOR2_OVER_CURRENT - Suppressor 2 Power amplifier over current fault
            { 29, new DriverError(Error.Suppressor2OverCurrent, DriverErrorLevel.AbortBatch)},
            // 30 - SUPPRESSOR2_OVER_POWER - Suppressor 2 Power amplifier over power fault
            { 30, new DriverError(Error.Suppressor2OverPower, DriverErrorLevel.AbortBatch)},
            // 31 - SUPPRESSOR2_STOP_FOR_FLOW_RATE - Suppressor stop for flow rate < 0.05 ml/min
            { 31, new DriverError(Error.Suppressor2StopForFlowRate, DriverErrorLevel.Warning)},
            // 33 - SUPPRESSOR2_ERROR_CLEARED - Suppressor 2 error cleared
            { 33, new DriverError(Error.Suppressor2ErrorCleared, DriverErrorLevel.Message)},
            // 34 - SUPPRESSOR2_NOT_INSTALLED - Suppressor 2 not installed error
            { 34, new DriverError(Error.Suppressor2NotInstalled, DriverErrorLevel.AbortBatch)},
            // 36 - SUPPRESSOR2_TYPE_CHANGE - Suppressor 2 type change
            { 36, new DriverError(Error.Suppressor2TypeChange, DriverErrorLevel.Warning)},
            // 42 - CDCELL_DATA_COLLECTION_NOT_ENOUGH_DATA - not enough data points to meet timing
            { 42, new DriverError(Error.CDCellDataCollectionNotEnoughDataForRequest, DriverErrorLevel.Warning)},
            // 43 - CDCELL_INCOMPATIBLE_INSTALLED - Installed CD incompatible with FPGA version
            { 43, new DriverError(Error.CDIncompatibleInstalled, DriverErrorLevel.Warning)},
            // 49 - EDCELL_WORKING_ELECTRODE_DISCONNECTED - Electrode working electrode is disconnected
            { 49, new DriverError(Error.EDCellWorkingElectrodeDisconnected, DriverErrorLevel.AbortBatch)},
            // 50 - EDCELL_WORKING_ELECTRODE_RECONNECTED  - Electrode working electrode is reconnected
            { 50, new DriverError(Error.EDCellWorkingElectrodeReconnected, DriverErrorLevel.Message)},
            // 51 - EDCELL_REFERENCE_ELECTRODE_DISCONNECTED  - Electrode reference electrode is disconnected
            { 51, new DriverError(Error.EDCellReferenceElectrodeDisconnected, DriverErrorLevel.AbortBatch)},
            // 52 - EDCELL_REFERENCE_ELECTRODE_RECONNECTED  - Electrode reference electrode is reconnected
            { 52, new DriverError(Error.EDCellReferenceElectrodeReconnected, DriverErrorLevel.Message)},
            // 53 - EDPH_OFFSET_CALIBRATION_FAILED  - Electrode pH offset calibration failed
            { 53, new DriverError(Error.EDpHOffsetCalibrationFailed, DriverErrorLevel.Warning)},
            // 54 - EDPH_SLOPE_CALIBRATION_FAILED  - Electrode pH slope calibration failed
            { 54, new DriverError(Error.EDpHSlopeCalibrationFailed, DriverErrorLevel.Warning)},
            // 55 - EDCELL_CURRENT_EXCEEDS_LIMITS_WARNING - Electrode signal current exceeds warning limits
            { 55, new DriverError(Error.EDCellCurrentExceedsLimitsError, DriverErrorLevel.Warning)},
            // 56 - EDCELL_CURRENT_LIMITS_ERROR_CLEARED  - Electrode signal current error cleared
            { 56, new DriverError(Error.EDCellCurrentExceedsLimitsErrorCleared, DriverErrorLevel.Message)},
            // 57 - EDCELL_OFF_FOR_ZERO_FLOW  - Electrode off for Zero Flowrate
            { 57, new DriverError(Error.EDCellOffForZeroFlow, DriverErrorLevel.AbortBatch)},
            // 58 - EDCELL_INCOMPATIBLE_INSTALLED  - Electrode incompatible with FPGA version
            { 58, new DriverError(Error.EDIncompatibleInstalled, DriverErrorLevel.Warning)},
            // 64 - QDCELL_OFF_FOR_ZERO_FLOW  - Quad Out turned off for Zero Flowrate
            { 64, new DriverError(Error.QDCellOffForZeroFlow, DriverErrorLevel.AbortBatch)},
            // 65 - QDCELL_OPTION_DISCONNECTED  - Quad Out option disconnected
            { 65, new DriverError(Error.QDCellOptionDisconnected, DriverErrorLevel.AbortBatch)},
            // 66 - QDCELL_OPTION_RECONNECTED  - Quad Out option reconnected
            { 66, new DriverError(Error.QDCellOptionReconnected, DriverErrorLevel.Message)},
            // 67 - QDCELL_SERIAL_NUMBER_INVALID  - Quad Out option serial number invalid
            { 67, new DriverError(Error.QDCSerialNumberInvalid, DriverErrorLevel.Warning)},
            // 68 - QDCELL_INCOMPATIBLE_INSTALLED - Quad Out incompatible with FPGA version
            { 68, new DriverError(Error.QDIncompatibleInstalled, DriverErrorLevel.Warning)},
            // 75 - EG_OVERCURRENT - Electrolytic generator disabled due to over current condition
            { 75, new DriverError(Error.EGOverCurrent, DriverErrorLevel.AbortBatch)},
            // 76 - EG_OVERVOLTAGE - Electrolytic generator disabled due to over voltage condition
            { 76, new DriverError(Error.EGOverVoltage, DriverErrorLevel.AbortBatch)},
            // 77 - EG_OVERPOWER - Electrolytic generator disabled due to over voltage+current condition
            { 77, new DriverError(Error.EGOverPower, DriverErrorLevel.AbortBatch)},
            // 78 - EG_INVALID_CONC - Invalid concentration value specified by driver API command
            { 78, new DriverError(Error.EGInvalidConcentration, DriverErrorLevel.AbortBatch)},
            // 79 - EG_INVALID_FLOW - Invalid flowrate value specified by driver API command
            { 79, new DriverError(Error.EGInvalidFlowrate, DriverErrorLevel.AbortBatch)},
            // 80 - EG_CAL_ERROR - Electrolytic generator calibration or OVP self-test failure
            { 80, new DriverError(Error.EGCalibrationError, DriverErrorLevel.AbortBatch)},
            // 81 - EG_CART_DISCONNECTED - Regen cartridge disconnect error
            { 81, new DriverError(Error.EGCartridgeDisconnected, DriverErrorLevel.AbortBatch)},
            // 82 - EG_SERNUM_INVALID - Electrolytic Generator invalid serial number
            { 82, new DriverError(Error.EGInvalidSerialNumber, DriverErrorLevel.AbortBatch)},
            // 83 - EG_ACTIVATION_DATE_INVALID - Electrolytic Generator invalid activation date
            { 83, new DriverError(Error.EGInvalidActivationDate, DriverErrorLevel.AbortBatch)},
            // 84 - EG_IONCOUNT_INVALID - Electrolytic Generator invalid ion count
            { 84, new DriverError(Error.EGInvalidIonCount, DriverErrorLevel.AbortBatch)},
            // 85 - EG_CART_WRONG_TYPE - Electrolytic Generator wrong cartridge type
            { 85, new DriverError(Error.EGWrongCartridgeError, DriverErrorLevel.AbortBatch)},
            // 86 - EG_CART_RECONNECTED - Electrolytic Generator reconnected
            { 86, new DriverError(Error.EGCartridgeReconnected, DriverErrorLevel.Message)},
            // 87 - EG_ERROR_CLEARED - Electrolytic Generator errors cleared
            { 87, new DriverError(Error.EGErrorCleared, DriverErrorLevel.Message)},
            // 89 - EG_1WIRE_ACCESS_ERROR - EG 1Wire Disconnect Error
            { 89, new DriverError(Error.EG1OneWireAccessError, DriverErrorLevel.AbortBatch)},
            // 90 - EG2_1WIRE_ACCESS_ERROR - EG2 1Wire Disconnect Error
            { 90, new DriverError(Error.EG2OneWireAccessError, DriverErrorLevel.AbortBatch)},
            // 91 - EG3_1WIRE_ACCESS_ERROR - EG3 1Wire Disconnect Error
            { 91, new DriverError(Error.EG3OneWireAccessError, DriverErrorLevel.AbortBatch)},
            // 94 - EG2_OVERCURRENT - Electrolytic generator disabled due to over current condition
            { 94, new DriverError(Error.EG2OverCurrent, DriverErrorLevel.AbortBatch)},
            // 95 - EG2_OVERVOLTAGE - Electrolytic generator disabled due to over voltage condition
            { 95, new DriverError(Error.EG2OverVoltage, DriverErrorLevel.AbortBatch)},
            // 96 - EG2_OVERPOWER - Electrolytic generator disabled due to over voltage+current condition
            { 96, new DriverError(Error.EG2OverPower, DriverErrorLevel.AbortBatch)},
            // 97 - EG2_INVALID_CONC - Invalid concentration value specified by driver API command
            { 97, new DriverError(Error.EG2InvalidConcentration, DriverErrorLevel.AbortBatch)},
            // 98 - EG2_INVALID_FLOW - Invalid flowrate value specified by driver API command
            { 98, new DriverError(Error.EG2InvalidFlowrate, DriverErrorLevel.AbortBatch)},
            // 99 - EG2_CAL_ERROR - Electrolytic generator calibration or OVP self-test failure
            { 99, new DriverError(Error.EG2CalibrationError, DriverErrorLevel.AbortBatch)},
            // 100 - EG2_CART_DISCONNECTED - Regen cartridge disconnect error
            { 100, new DriverError(Error.EG2CartridgeDisconnected, DriverErrorLevel.AbortBatch)},
            // 101 - EG2_SERNUM_INVALID - Electrolytic Generator invalid serial number
            { 101, new DriverError(Error.EG2InvalidSerialNumber, DriverErrorLevel.AbortBatch)},
            // 102 - EG2_ACTIVATION_DATE_INVALID - Electrolytic Generator invalid activation date
            { 102, new DriverError(Error.EG2InvalidActivationDate, DriverErrorLevel.AbortBatch)},
            // 103 - EG2_IONCOUNT_INVALID - Electrolytic Generator invalid ion count
            { 103, new DriverError(Error.EG2InvalidIonCount, DriverErrorLevel.AbortBatch)},
            // 104 - EG2_CART_WRONG_TYPE - Electrolytic Generator wrong cartridge type
            { 104, new DriverError(Error.EG2WrongCartridgeError, DriverErrorLevel.AbortBatch)},
            // 105 - EG2_CART_RECONNECTED - Electrolytic Generator reconnected
            { 105, new DriverError(Error.EG2CartridgeReconnected, DriverErrorLevel.Message)},
            // 106 - EG2_ERROR_CLEARED - Electrolytic Generator errors cleared
            { 106, new DriverError(Error.EG2ErrorCleared, DriverErrorLevel.Message)},
            // 113 - EG3_OVERCURRENT - Electrolytic generator disabled due to over current condition
            { 113, new DriverError(Error.EG3OverCurrent, DriverErrorLevel.AbortBatch)},
            // 114 - EG3_OVERVOLTAGE - Electrolytic generator disabled due to over voltage condition
            { 114, new DriverError(Error.EG3OverVoltage, DriverErrorLevel.AbortBatch)},
            // 115 - EG3_OVERPOWER - Electrolytic generator disabled due to over voltage+current condition
            { 115, new DriverError(Error.EG3OverPower, DriverErrorLevel.AbortBatch)},
            // 116 - EG3_INVALID_CONC - Invalid concentration value specified by driver API command
            { 116, new DriverError(Error.EG3InvalidConcentration, DriverErrorLevel.AbortBatch)},
            // 117 - EG3_INVALID_FLOW - Invalid flowrate value specified by driver API command
            { 117, new DriverError(Error.EG3InvalidFlowrate, DriverErrorLevel.AbortBatch)},
            // 118 - EG3_CAL_ERROR - Electrolytic generator calibration or OVP self-test failure
            { 118, new DriverError(Error.EG3CalibrationError, DriverErrorLevel.AbortBatch)},
            // 119 - EG3_CART_DISCONNECTED - Regen cartridge disconnect error
            { 119, new DriverError(Error.EG3CartridgeDisconnected, DriverErrorLevel.AbortBatch)},
            // 120 - EG3_SERNUM_INVALID - Electrolytic Generator invalid serial number
            { 120, new DriverError(Error.EG3InvalidSerialNumber, DriverErrorLevel.AbortBatch)},
            // 121 - EG3_ACTIVATION_DATE_INVALID - Electrolytic Generator invalid activation date
            { 121, new DriverError(Error.EG3InvalidActivationDate, DriverErrorLevel.AbortBatch)},
            // 122 - EG3_IONCOUNT_INVALID - Electrolytic Generator invalid ion count
            { 122, new DriverError(Error.EG3InvalidIonCount, DriverErrorLevel.AbortBatch)},
            // 123 - EG3_CART_WRONG_TYPE - Electrolytic Generator wrong cartridge type
            { 123, new DriverError(Error.EG3WrongCartridgeError, DriverErrorLevel.AbortBatch)},
            // 124 - EG3_CART_RECONNECTED - Electrolytic Generator reconnected
            { 124, new DriverError(Error.EG3CartridgeReconnected, DriverErrorLevel.Message)},
            // 125 - EG3_ERROR_CLEARED - Electrolytic Generator errors cleared
            { 125, new DriverError(Error.EG3ErrorCleared, DriverErrorLevel.Message)},
            // 130 - CRTC_INVALID_SERIAL_NO - CRTC invalid serial number
            { 130, new DriverError(Error.CRTCInvalidSerialNo, DriverErrorLevel.AbortBatch)},
            // 131 - CRTC_STOPS_FOR_ZERO_FLOW - CRTC stops for zero flow rate
            { 131, new DriverError(Error.CRTCStopsForZeroFlow, DriverErrorLevel.Warning)},
            // 132 - CRTC_OVER_CURRENT - CRTC Over Current error
            { 132, new DriverError(Error.CRTCOverCurrent, DriverErrorLevel.AbortBatch)},
            // 133 - CRTC_SHORT_CIRCUIT - CRTC Short Circuit error
            { 133, new DriverError(Error.CRTCShortCircuit, DriverErrorLevel.AbortBatch)},
            // 140 - CRTC2_INVALID_SERIAL_NO - CRTC invalid serial number
            { 140, new DriverError(Error.CRTC2InvalidSerialNo, DriverErrorLevel.AbortBatch)},
            // 141 - CRTC2_STOPS_FOR_ZERO_FLOW - CRTC stops for zero flow rate
            { 141, new DriverError(Error.CRTC2StopsForZeroFlow, DriverErrorLevel.Warning)},
            // 142 - CRTC2_OVER_CURRENT - CRTC Over Current error
            { 142, new DriverError(Error.CRTC2OverCurrent, DriverErrorLevel.AbortBatch)},
            // 143 - CRTC2_SHORT_CIRCUIT - CRTC Short Circuit error
            { 143, new DriverError(Error.CRTC2ShortCircuit, DriverErrorLevel.AbortBatch)},
            // 149 - AUX500_OVERCURRENT - AUX500 OVERCURRENT error
            { 149, new DriverError(Error.AUX500OverCurrent, DriverErrorLevel.AbortBatch)},
            // 150 - AUX500_OVERVOLTAGE - AUX500 OVERVOLTAGE error
            { 150, new DriverError(Error.AUX500OverVoltage, DriverErrorLevel.AbortBatch)},
            // 151 - AUX500_OVERPOWER - AUX500 OVERPOWER error
            { 151, new DriverError(Error.AUX500OverPower, DriverErrorLevel.AbortBatch)},
            // 152 - AUX500_ZERO_FLOW - CRTC stop for zero flow rate
            { 152, new DriverError(Error.AUX500StopZeroFlow, DriverErrorLevel.AbortBatch)},
            // 153 - AUX500_CONFIGURATION - AUX500 CONFIGURATION error
            { 153, new DriverError(Error.AUX500ConfigurationChange, DriverErrorLevel.Message)},
            // 159 - AUX250_OVERCURRENT - AUX250 OVERCURRENT error
            { 159, new DriverError(Error.AUX250OverCurrent, DriverErrorLevel.AbortBatch)},
            // 160 - AUX250_OVERVOLTAGE - AUX250 OVERVOLTAGE error
            { 160, new DriverError(Error.AUX250OverVoltage, DriverErrorLevel.AbortBatch)},
            // 161 - AUX250_OVERPOWER - AUX250 OVERPOWER error
            { 161, new DriverError(Error.AUX250OverPower, DriverErrorLevel.AbortBatch)},
            // 162 - AUX250_ZERO_FLOW - CRTC stops for zero flow rate
            { 162, new DriverError(Error.AUX250StopZeroFlow, DriverErrorLevel.AbortBatch)},
            // 163 - AUX250_CONFIGURATION - AUX250 CONFIGURATION error
            { 163, new DriverError(Error.AUX250ConfigurationChange, DriverErrorLevel.Message)},
            // 169 - CRTC_EPM_MEMORY_RESET - CRTC EPM Memory Block Reset to Defaults
            { 169, new DriverError(Error.CRTCEpmMemoryResetToDefault, DriverErrorLevel.Warning)},
            // 170 - CRTC_EPM_MISSING - CRTC EPM Memory Disconnected
            { 170, new DriverError(Error.CRTCEpmDisconnected, DriverErrorLevel.AbortBatch)},
            // 171 - CRTC_EPM_RECONNECTED - CRTC EPM Memory Reconnected
            { 171, new DriverError(Error.CRTCEpmReconnected, DriverErrorLevel.Message)},
            // 172 - CRTC_EPM2_MEMORY_RESET - CRTC EPM2 Memory Block Reset to Defaults
            { 172, new DriverError(Error.CRTCEpm2MemoryResetToDefault, DriverErrorLevel.Warning)},
            // 173 - CRTC_SUPPRESSOR2_MISSING - CRTC EPM2 Memory Disconnected
            { 173, new DriverError(Error.CRTCSuppressor2Disconnected, DriverErrorLevel.AbortBatch)},
            // 174 - CRTC_SUPPRESSOR2_RECONNECTED - CRTC EPM2 Memory Reconnected
            { 174, new DriverError(Error.CRTCSuppressor2Reconnected, DriverErrorLevel.Message)},
            // 188 - RESET_TO_FACT_DEFAULTS - Flash Memory Reset to Defaults
            { 188, new DriverError(Error.FlashMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 189 - CDCELL_RESET_TO_FACT_DEFAULTS - CD Cell EPM Memory Block Reset to Defaults
            { 189, new DriverError(Error.CDCellMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 190 - EDCELL_RESET_TO_FACT_DEFAULTS - ED Cell EPM Memory Block Reset to Defaults
            { 190, new DriverError(Error.EDCellMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 191 - QDCELL_RESET_TO_FACT_DEFAULTS - QD Cell EPM Memory Block Reset to Defaults
            { 191, new DriverError(Error.QDCellMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 192 - QD1WIRE_RESET_TO_FACT_DEFAULTS - QD Cell 1Wire Memory Block Reset to Defaults
            { 192, new DriverError(Error.QD1WireMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 193 - THREECHANNEL_RESET_TO_FACT_DEFAULTS - ThreeChannel Cell EPM Memory Block Reset to Defaults
            { 193, new DriverError(Error.ThreeChannelBoardMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 194 - TWOCHANNEL_RESET_TO_FACT_DEFAULTS - TwoChannel Cell EPM Memory Block Reset to Defaults
            { 194, new DriverError(Error.TwoChannelBoardMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 195 - EG_1WIRE_RESET_TO_FACT_DEFAULTS - EG 1Wire Memory Block Reset to Defaults
            { 195, new DriverError(Error.EG1WireMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 196 - EG2_1WIRE_RESET_TO_FACT_DEFAULTS - EG2 1Wire Memory Block Reset to Defaults
            { 196, new DriverError(Error.EG21WireMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 197 - EG3_1WIRE_RESET_TO_FACT_DEFAULTS - EG3 1Wire Memory Block Reset to Defaults
            { 197, new DriverError(Error.EG31WireMemoryResetToDefaults, DriverErrorLevel.Warning)},
             // 198 - COLUMNHEATER_RESET_TO_FACT_DEFAULTS - ColumnHeater Cell EPM Memory Block Reset to Defaults
            { 198, new DriverError(Error.ColumnHeaterMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 199 - COMPARTMENT_RESET_TO_FACT_DEFAULTS - Compartment Cell EPM Memory Block Reset to Defaults
            { 199, new DriverError(Error.CompartmentMemoryResetToDefaults, DriverErrorLevel.Warning)},
            // 206 - CDCELL_OVER_SAFE_TEMP - Cell Pcb over safe temperature
            { 206, new DriverError(Error.CDCellOverSafeTemperature, DriverErrorLevel.AbortBatch)},
            // 207 - CDCELL_NO_MIN_TEMP - Cell Pcb temp cannot be lower than -5 deg c, stop
            { 207, new DriverError(Error.CDCellTemperatureTooLow, DriverErrorLevel.AbortBatch)},
            // 211 - COMPARTMENT_PELTIER_OVERTEMP - Compartment temperature sensor exceeds safe temperature
            { 211, new DriverError(Error.CompartmentPeltierExceedsSafeTemperature, DriverErrorLevel.AbortBatch)},
            // 212 - COMPARTMENT_CALIBRATION_ERROR - Compartment temperature calibration error
            { 212, new DriverError(Error.CompartmentTemperatureCalibrationError, DriverErrorLevel.AbortBatch)},
            // 213 - COMPARTMENT_NO_MIN_TEMP - Compartment Pcb temp cannot be lower than -5 deg c, stop
            { 213, new DriverError(Error.CompartmentTemperatureTooLow, DriverErrorLevel.AbortBatch)},
            // 214 - COMPARTMENT_DOOR_OPEN - Compartment door opened
            { 214, new DriverError(Error.CompartmentDoorOpened, DriverErrorLevel.Warning)},
            // 215 - COMPARTMENT_DOOR_CLOSE - Compartment door closed
            { 215, new DriverError(Error.CompartmentDoorClosed, DriverErrorLevel.Message)},
            // 219 - COLUMNHEATER_OVER_SAFE_TEMP - ColumnHeater sensor exceeds safe temperature
            { 219, new DriverError(Error.ColumnHeaterExceedsSafeTemperature, DriverErrorLevel.AbortBatch)},
            // 220 - COLUMNHEATER_CALIBRATION_ERROR - ColumnHeater calibration error
            { 220, new DriverError(Error.ColumnHeaterTemperatureCalibrationError, DriverErrorLevel.AbortBatch)},
            // 221 - COLUMNHEATER_NO_MIN_TEMP - Compartment Pcb temp cannot be lower than -5 deg c, stop
            { 221, new DriverError(Error.ColumnHeaterTemperatureTooLow, DriverErrorLevel.AbortBatch)},
            // 222 - COLUMN_DOOR_OPEN - Column door opened
            { 222, new DriverError(Error.ColumnDoorOpened, DriverErrorLevel.Warning)},
            // 223 - COLUMN_DOOR_CLOSE - Column door closed
            { 223, new DriverError(Error.ColumnDoorClosed, DriverErrorLevel.Message)},
            // 224 - COLUMN_SENSOR_ERROR - Temperature sensor of Column Heater error
            { 224, new DriverError(Error.ColumnSensorError, DriverErrorLevel.AbortBatch)},
            // 225 - COMPARTMENT_SENSOR_ERROR - Compartment sensor error
            { 225, new DriverError(Error.CompartmentSensorError, DriverErrorLevel.AbortBatch)},
            // 226 - AMBIENT_SENSOR_ERROR - Ambient sensor error
            { 226, new DriverError(Error.AmbientSensorError, DriverErrorLevel.AbortBatch)},
            // 227 - EXCHANGEABLE_COLUMN_RFID_SCANNED - RFID tag scan completed after column door closure
            { 227, new DriverError(Error.RfidScanInitiatedByDoorClosure, DriverErrorLevel.Message)},
            // 228 - RFID_EXCHANGABLE_COLUMN_NONHAEMO - Installed exchangeable column is NOT haemo or kaptD-HypCarb
            { 228, new DriverError(Error.RfidProductTypeNotRecognized, DriverErrorLevel.Warning)},
            // 229 - EXCHANGABLE_COLUMN_RFID_NOID - RFID scan command executed when no RFID found in the Column RFID reader
            { 229, new DriverError(Error.RfidNoRFIDTagsFound, DriverErrorLevel.Warning)},
            // 230 - EXCHANGABLE_COLUMN_RFID_WRITEERR - RFID write failure for exchangeable column RFID
            { 230, new DriverError(Error.RfidWriteFailed, DriverErrorLevel.Warning)},
            // 231 - EXCHANGABLE_COLUMN_RFID_READERR: RFID read failed for exchangeable column
            { 231, new DriverError(Error.RfidReadFailed, DriverErrorLevel.Warning)},
            // 232 - EXCHANGABLE_COLUMN_RFID_USERB__BLOCK_ACCESS_FAILED - Failure occurred when attempting to get access to the User configured area of the RFID Tag
            { 232, new DriverError(Error.RfidUserDataAccessFailed, DriverErrorLevel.Message)},
            // 233 - EXCHANGABLE_COLUMN_RFID_REQ_DENIED: Failure occurred during column RFID read or write command because the EEPROM data block Access is disabled
            { 233, new DriverError(Error.RfidCommandWhenMemoryAccessDisabled, DriverErrorLevel.Message)},
            // 234 - EXCHANGABLE_COLUMN_RFID_WRONG_STATE - Failure occurred during column RFID read or write command because the EEPROM data block is not ready for exchange yet
            { 234, new DriverError(Error.RfidCommandWhenNotReady, DriverErrorLevel.Message)},
            // 235 - EXCHANGABLE_COLUMN_RFID_TAG01_BLOCK_CHECK - Tag 01 may not have block check
            { 235, new DriverError(Error.RfidTag01BlockCheckAsserted, DriverErrorLevel.Service)},
            // 236 - EXCHANGABLE_COLUMN_RFID_TAG02_BLOCK_CHECK - Tag 02 may not have block check
            { 236, new DriverError(Error.RfidTag02BlockCheckAsserted, DriverErrorLevel.Service)},
            // 237 - EXCHANGABLE_COLUMN_RFID_TAG03_BLOCK_CHECK - Tag 03 may not have block check
            { 237, new DriverError(Error.RfidTag03BlockCheckAsserted, DriverErrorLevel.Service)},
            // 238 - EXCHANGABLE_COLUMN_RFID_TAG04_BLOCK_CHECK - Tag 04 may not have block check
            { 238, new DriverError(Error.RfidTag04BlockCheckAsserted, DriverErrorLevel.Service)},
            // 239 - EXCHANGABLE_COLUMN_RFID_TAG05_BLOCK_CHECK - Tag 05 may not have block check
            { 239, new DriverError(Error.RfidTag05BlockCheckAsserted, DriverErrorLevel.Service)},
            // 240 - EXCHANGABLE_COLUMN_RFID_TAG06_BLOCK_CHECK - Tag 06 may not have block check
            { 240, new DriverError(Error.RfidTag06BlockCheckAsserted, DriverErrorLevel.Service)},
            // 241 - EXCHANGABLE_COLUMN_RFID_TAG07_BLOCK_CHECK - Tag 07 may not have block check
            { 241, new DriverError(Error.RfidTag07BlockCheckAsserted, DriverErrorLevel.Service)},
            // 242 - EXCHANGABLE_COLUMN_RFID_TAG08_BLOCK_CHECK - Tag 08 may not have block check
            { 242, new DriverError(Error.RfidTag08BlockCheckAsserted, DriverErrorLevel.Service)},
            // 243 - EXCHANGABLE_COLUMN_RFID_TAG09_BLOCK_CHECK - Tag 09 may not have block check
            { 243, new DriverError(Error.RfidTag09BlockCheckAsserted, DriverErrorLevel.Service)},
            // 244 - EXCHANGABLE_COLUMN_RFID_TAG10_BLOCK_CHECK - Tag 10 may not have block check
            { 244, new DriverError(Error.RfidTag10BlockCheckAsserted, DriverErrorLevel.Service)},
            // 245 - EXCHANGABLE_COLUMN_RFID_WRITE_ABORT_ERROR - RFID had a write abort error during a write
            { 245, new DriverError(Error.RfidWriteAborted, DriverErrorLevel.Message)},
            // 246 - EXCHANGABLE_COLUMN_RFID_READ_ABORT_ERROR - RFID had a read abort error during a read
            { 246, new DriverError(Error.RfidReadAborted, DriverErrorLevel.Message)},
            // 247 - EXCHANGABLE_COLUMN_RFID_SCAN_ABORTED - RFID had a scan abort error during an RFID scan
            { 247, new DriverError(Error.RfidScanAborted, DriverErrorLevel.Message)}
        };
    }
}
