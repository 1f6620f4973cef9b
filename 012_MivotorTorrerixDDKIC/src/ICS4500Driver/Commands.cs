/*
 * Defines the table that turns each driver-side CommandId into the firmware command descriptors
 * sent for it. CommandId supplies the keys. Commands holds numeric ids and names for the commands
 * that other code refers to by constant. s_Dictionary pairs each key with a sequence built either
 * by FirmwareCommandInfo.CreateSingle, which names an explicit CommandType, or by CreatePair,
 * which takes only an id and a name. A lookup goes CommandId to s_Dictionary to descriptors, and
 * None is mapped to null rather than to a descriptor. The enum's declaration order also carries
 * meaning, because its members take the implicit values 0 to 652 in the order they are written.
 */
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    #region Command Enums

    /// <summary>
    /// Command mappings to dictionary or partial END pins for Driver.
    /// MANDATORY: Nothing is mandatory for implementation.
    /// READ: Never.
    /// WRITE: Never.
    /// </summary>
    /// <remarks>
    /// Commands enum items are important, as some commands
    /// in firmware fire partial END interrupt. The items
    /// must be added in exactly the same order as commands 
    /// are added in Firmware Command Book's "FirmwareCommandsDefinitionICS4500" Excel file.
    /// </remarks>
    internal enum CommandId
    {
        /// <summary>
        /// Do not use (for exceptional cases).
        /// </summary>
        None,
        /// <summary>
        /// Connect has the implicit value 1, directly after None's 0. Each later member is one more
        /// than the member above it, so inserting a member anywhere shifts the value of everything
        /// below it. The dictionary gives Connect a Handshake command with id 0x0001, so the enum
        /// value and the firmware id match here only by chance.
        /// </summary>
        Connect,
        /// <summary>
        /// AutoResponseMode has the value 2, but its Handshake id is 0x0003. Handshake ids are not
        /// consecutive, so no firmware id can be derived from an enum value. The id must always be
        /// read from the s_Dictionary entry.
        /// </summary>
        AutoResponseMode,
        /// <summary>
        /// This is the first Control command, with value 3 and id 0x0000. Up to QdCellCoarseCal the
        /// control id equals the enum value minus 3; for example, CdSlopeCellConstantCal is 4,
        /// giving 0x0001. That offset does not hold beyond that point, so do not compute ids from
        /// ordinals.
        /// </summary>
        CdOffsetDummyLoadCal,
        CdSlopeCellConstantCal,
        /// <summary>
        /// The four ED pH calibrations (values 5 to 8) take the consecutive Control ids 0x0002 to
        /// 0x0005. Their order here follows those ids, so the electronic offset and slope
        /// calibrations come before the plain pH offset and slope calibrations.
        /// </summary>
        EdPhElectronicOffsetCal,
        EdPhElectronicSlopeCal,
        EdPhOffsetCal,
        EdPhSlopeCal,
        /// <summary>
        /// ColumnTC1Cal (value 9, id 0x0006) and ColumnTC2Cal (0x0007) are the Control calibrations
        /// for the two column heater sensors. They correspond to the
        /// ColumnTcOffset1/ColumnTcOffset2 and Slope1/Slope2 value sets further down.
        /// </summary>
        ColumnTC1Cal,
        ColumnTC2Cal,
        CompartmentTCCal,
        /// <summary>
        /// The slope calibrations for the electrical modules run as Control ids 0x0009 to 0x0010 in
        /// this order: 3C EG, EG3, suppressor, CRTC, then the 2C EG2, suppressor 2 and CRTC2, and
        /// finally PS22. Reordering these members would break the order that the remarks say must
        /// match the firmware book.
        /// </summary>
        EgSlopeCal,
        Eg3SlopeCal,
        SuppressorSlopeCal,
        CrtcSlopeCal,
        Eg2SlopeCal,
        Suppressor2SlopeCal,
        Crtc2SlopeCal,
        Ps22SlopeCal,
        /// <summary>
        /// The three pump degas calibrations take Control ids 0x0011 to 0x0013. Their settings
        /// appear later as PumpDegasOption, PumpDegasStatus and PumpDegasMode.
        /// </summary>
        PumpDegasSlopeCal,
        PumpDegasOffsetCal,
        PumpDegasFieldCal,
        /// <summary>
        /// QdCellRange1 (value 23, id 0x0014) and QdCellCoarseCal (value 24, id 0x0015) come before
        /// the other QD ranges. The member order follows the control ids, not the range numbers in
        /// the names.
        /// </summary>
        QdCellRange1,
        QdCellCoarseCal,
        /// <summary>
        /// No Control entry uses 0x0016, so QdCellRange2 (value 25) maps to 0x0017. From here the
        /// value-to-id offset is 2 instead of 3; QdCellRange4 is value 27 and id 0x0019.
        /// </summary>
        QdCellRange2,
        QdCellRange3,
        QdCellRange4,        
        /// <summary>
        /// This member has the value 28. It is the first of four Read commands, whose ids run
        /// 0x0032 to 0x0035 for suppressor 1, suppressor 2, CRTC 1 and CRTC 2 user data blocks. The
        /// number 0x0032 is also s_Rlay2FunctionId (50), so an id is only distinct together with
        /// its CommandType.
        /// </summary>
        SppressorBlockData,
        Sppressor2BlockData,
        Crtc1BlockData,
        Crtc2BlockData,
        /// <summary>
        /// SerialNumber has the value 32 and uses s_SerialNumberId (0) through CreatePair. The
        /// version members that follow use CreateSingle with CommandType.Get, so only the serial
        /// number of this group gets a pair descriptor.
        /// </summary>
        SerialNumber,
        /// <summary>
        /// The three firmware version parts are Get-only and take ids 1, 2 and 3 from the Commands
        /// constants. Values read through them come back as three separate commands, not as one
        /// combined version value.
        /// </summary>
        FirmwareMajorVersion,
        FirmwareMinorVersion,
        FirmwareBuildVersion,
        /// <summary>
        /// The boot block major, minor and build versions mirror the firmware version members with
        /// Get ids 4, 5 and 6. Their names in Commands are spaced phrases rather than the short
        /// forms used for ids 0 to 3.
        /// </summary>
        BootBlockMajorVersion,
        BootBlockMinorVersion,
        BootBlockBuildVersion,
        /// <summary>
        /// BootBlockIdString uses s_BootBlockId (7). BootBlockUniqueId uses the literal 0x0008, so
        /// the Get ids for SerialNumber to BootBlockUniqueId form the unbroken run 0 to 8.
        /// </summary>
        BootBlockIdString,
        BootBlockUniqueId,
        /// <summary>
        /// Each valve starts with an Option member, created with CreateSingle(Get). This is
        /// followed by its type and set position, both created by CreatePair, and then its actual
        /// position as Get. The load/inject valve uses ids 0x0009 to 0x000C.
        /// </summary>
        LoadInjectValveOption,
        LoadInjectValveType,
        LoadInjectValveSetPos,
        LoadInjectValveActualPos,
        /// <summary>
        /// High pressure valve 1 repeats the load/inject valve pattern one slot later, with ids
        /// 0x000D to 0x0010. Option is 0x000D and the actual position is 0x0010.
        /// </summary>
        HighPressureValve1Option,
        HighPressureValve1Type,
        HighPressureValve1SetPos,
        HighPressureValve1ActualPos,
        /// <summary>
        /// Each low pressure valve has only an Option (Get) and a Mode (pair). Valve 1 uses 0x0011
        /// and 0x0012, and valve 2 uses 0x0013 and 0x0014.
        /// </summary>
        LowPressureValve1Option,
        LowPressureValve1Mode,
        LowPressureValve2Option,
        LowPressureValve2Mode,
        /// <summary>
        /// Each analog output takes six consecutive ids: polarity, source, offset, range, mark and
        /// calibration. Output 1 uses 0x0015 to 0x001A. Output n starts at 0x0015 + 6(n−1), so
        /// output 2 starts at 0x001B.
        /// </summary>
        AnalogOut1Polarity,
        AnalogOut1Source,
        AnalogOut1Offset,
        AnalogOut1Range,
        /// <summary>
        /// AnalogOut1Mark is the only member of the output 1 group created as
        /// CreateSingle(CommandType.Set), at id 0x0019. The other five are CreatePair entries.
        /// </summary>
        AnalogOut1Mark,
        AnalogOut1Calib,
        AnalogOut2Polarity,
        AnalogOut2Source,
        AnalogOut2Offset,
        AnalogOut2Range,
        AnalogOut2Mark,
        AnalogOut2Calib,
        /// <summary>
        /// Each TTL input takes three ids: Mode and Function (pairs) and State (Get). Input n mode
        /// is 0x0021 + 3(n−1). For example, input 4 gives 0x0021 + 9 = 0x002A, and its state is
        /// 0x002C.
        /// </summary>
        TtlInput1Mode,
        TtlInput1Function,
        TtlInput1State,
        TtlInput2Mode,
        TtlInput2Function,
        TtlInput2State,
        TtlInput3Mode,
        TtlInput3Function,
        TtlInput3State,
        TtlInput4Mode,
        TtlInput4Function,
        TtlInput4State,
        /// <summary>
        /// The TTL output states are pairs at 0x002D and 0x002E. Unlike the input states, they are
        /// not created as Get-only.
        /// </summary>
        TtlOutput1State,
        TtlOutput2State,
        /// <summary>
        /// The relay state ids 0x002F and 0x0031 are hex literals, while the function ids come from
        /// s_Rlay1FunctionId (48 = 0x0030) and s_Rlay2FunctionId (50 = 0x0032). Together they
        /// interleave into the run 0x002F to 0x0032.
        /// </summary>
        RlayOutput1State,
        RlayOutput1Function,
        RlayOutput2State,
        RlayOutput2Function,
        /// <summary>
        /// CD detector settings begin with CdOption as Get 0x0033. CdSerialNo uses
        /// s_CdSerialNumberId, which is 52 (0x0034), so it fills the slot between the option and
        /// CdModelVariant at 0x0035.
        /// </summary>
        CdOption,
        CdSerialNo,
        CdModelVariant,
        /// <summary>
        /// CdConductivity (0x0036) and CdTotalConductivity (0x0037) are Get-only readings. The rise
        /// time and control that follow are pairs.
        /// </summary>
        CdConductivity,
        CdTotalConductivity,
        CdRiseTime,
        CdCellControl,
        /// <summary>
        /// This starts the Current/Previous/Factory triple used for most calibration values in this
        /// enum. The CD cell constant uses 0x003A to 0x003C, so the three variants of one value sit
        /// on consecutive ids.
        /// </summary>
        CdCellConstantCurrent,
        CdCellConstantPrevious,
        CdCellConstantFactory,
        CdTempCompensation,
        /// <summary>
        /// No entry here uses 0x003E, so CdDataRate follows CdTempCompensation (0x003D) at 0x003F.
        /// </summary>
        CdDataRate,
        /// <summary>
        /// CdAutoZero (0x0040) and CdFlushBuffer (0x0041) are Set-only actions created with
        /// CreateSingle. They have no matching read.
        /// </summary>
        CdAutoZero,
        CdFlushBuffer,
        /// <summary>
        /// The CD range calibration is fine/mid/coarse × offset/slope × current/previous/factory,
        /// which gives 18 members on ids 0x0042 to 0x0053. As an example, CdCoarseSlopeFactory is
        /// the 18th member, so its id is 0x0042 + 17 = 0x0053.
        /// </summary>
        CdFineOffsetCurrent,
        CdFineOffsetPrevious,
        CdFineOffsetFactory,
        CdFineSlopeCurrent,
        CdFineSlopePrevious,
        CdFineSlopeFactory,
        CdMidOffsetCurrent,
        CdMidOffsetPrevious,
        CdMidOffsetFactory,
        CdMidSlopeCurrent,
        CdMidSlopePrevious,
        CdMidSlopeFactory,
        CdCoarseOffsetCurrent,
        CdCoarseOffsetPrevious,
        CdCoarseOffsetFactory,
        CdCoarseSlopeCurrent,
        CdCoarseSlopePrevious,
        CdCoarseSlopeFactory,
        /// <summary>
        /// CdDataPolarity (0x0054) closes the CD group. The cell heater follows immediately at
        /// 0x0055.
        /// </summary>
        CdDataPolarity,
        /// <summary>
        /// The cell heater group uses ids 0x0055 to 0x005A. Option, Actual and Status are Get-only,
        /// while Mode, SetPoint and Control are pairs. No entry here uses 0x005B to 0x0060, so
        /// EdOption starts at 0x0061.
        /// </summary>
        CellTcOption,
        CellTcMode,
        CellTcSetPoint,
        CellTcActual,
        CellTcStatus,
        CellTcControl,
        /// <summary>
        /// The ED detector starts with EdOption as Get 0x0061. EdSerialNo uses s_EdSerialNumberId
        /// (98 = 0x0062), fitting between the option and EdModelVariant at 0x0063.
        /// </summary>
        EdOption,
        EdSerialNo,
        EdModelVariant,
        EdElectrodeStatus,
        EdCellpH,
        EdReferenceElectrode,
        EdReferenceElectrodeStatus,
        EdPdHControl,
        EdCellControl,
        /// <summary>
        /// EdDataRate is 0x006A, and EdRiseTime jumps to 0x006D. EdWaveform is 0x006E and
        /// EdAutoZero is 0x0071, so the ED ids have gaps that the enum does not reflect.
        /// </summary>
        EdDataRate,
        EdRiseTime,
        EdWaveform,
        /// <summary>
        /// EdAutoZero (0x0071) and EdFlushBuffer (0x0072) are Set-only, matching the CD and QD auto
        /// zero and flush members.
        /// </summary>
        EdAutoZero,
        EdFlushBuffer,
        /// <summary>
        /// The ED pH electronic offset and slope each have a full Current/Previous/Factory triple,
        /// on ids 0x0073 to 0x0078. EdpHCalibrationResult (0x0079) follows directly after them.
        /// </summary>
        EdpHElectronicOffsetCurrent,
        EdpHElectronicOffsetPrevious,
        EdpHElectronicOffsetFactory,
        EdpHElectronicSlopeCurrent,
        EdpHElectronicSlopePrevious,
        EdpHElectronicSlopeFactory,
        EdpHCalibrationResult,
        /// <summary>
        /// The plain pH offset and slope have only Current and Previous, with no Factory variant,
        /// on ids 0x007A to 0x007D. Code that loops over triples must not assume a factory value
        /// here.
        /// </summary>
        EdpHOffsetCurrent,
        EdpHOffsetPrevious,
        EdpHSlopeCurrent,
        EdpHSlopePrevious,
        /// <summary>
        /// EdRunningWaveformNumber (0x007E) and EdRunningWaveform (0x007F) close the ED group.
        /// QdOption begins right after at 0x0080.
        /// </summary>
        EdRunningWaveformNumber,
        EdRunningWaveform,
        /// <summary>
        /// The QD detector starts with QdOption as Get 0x0080. QdSerialNo uses s_QdSerialNumberId
        /// (129 = 0x0081), ahead of QdModelVariant at 0x0082.
        /// </summary>
        QdOption,
        QdSerialNo,
        QdModelVariant,
        QdCurrent,
        QdTotalCurrent,
        QdRiseTime,
        QdCellControl,
        QdVoltage,
        QdTempCompensation,
        /// <summary>
        /// QdDataRate is 0x008A because no entry here uses 0x0089 after QdTempCompensation
        /// (0x0088). This is the same kind of gap as in the CD group.
        /// </summary>
        QdDataRate,
        QdAutoZero,
        QdFlushBuffer,
        /// <summary>
        /// The QD voltage DAC offset and slope triples take 0x008D to 0x0092. They come before the
        /// range calibrations.
        /// </summary>
        QdVoltageDacOffsetCurrent,
        QdVoltageDacOffsetPrevious,
        QdVoltageDacOffsetFactory,
        QdVoltageDacSlopeCurrent,
        QdVoltageDacSlopePrevious,
        QdVoltageDacSlopeFactory,
        /// <summary>
        /// QD has four ranges (fine, medium, coarse, extended), each with offset and slope triples.
        /// That gives 24 members on 0x0093 to 0x00AA. As an example, QdExtendedSlopeFactory is
        /// 0x0093 + 23 = 0x00AA.
        /// </summary>
        QdFineOffsetCurrent,
        QdFineOffsetPrevious,
        QdFineOffsetFactory,
        QdFineSlopeCurrent,
        QdFineSlopePrevious,
        QdFineSlopeFactory,
        /// <summary>
        /// The enum uses Mid, while the dictionary names these "QD medium …". Code that matches on
        /// names must use the dictionary text, not the member name.
        /// </summary>
        QdMidOffsetCurrent,
        QdMidOffsetPrevious,
        QdMidOffsetFactory,
        QdMidSlopeCurrent,
        QdMidSlopePrevious,
        QdMidSlopeFactory,
        QdCoarseOffsetCurrent,
        QdCoarseOffsetPrevious,
        QdCoarseOffsetFactory,
        QdCoarseSlopeCurrent,
        QdCoarseSlopePrevious,
        QdCoarseSlopeFactory,
        QdExtendedOffsetCurrent,
        QdExtendedOffsetPrevious,
        QdExtendedOffsetFactory,
        QdExtendedSlopeCurrent,
        QdExtendedSlopePrevious,
        QdExtendedSlopeFactory,
        /// <summary>
        /// The QD cell entries use ids 0x00AB to 0x00AE. Serial number, activation date and running
        /// hours are pairs, while QdCConnectStatus is Get-only.
        /// </summary>
        QdCSerialNo,
        QdCActivationDate,
        QdCRunningHours,
        QdCConnectStatus,
        /// <summary>
        /// QdDataPolarity (0x00AF) and QdRequestedVoltage (0x00B0) close the QD group. The pump
        /// starts at 0x00B1.
        /// </summary>
        QdDataPolarity,
        QdRequestedVoltage,
        /// <summary>
        /// PumpMode (0x00B1) and FlowRate (0x00B2) are hex literals. The pressure limits that
        /// follow come from s_PressureUpperLimitId (179 = 0x00B3) and s_PressureLowerLimitId (180 =
        /// 0x00B4).
        /// </summary>
        PumpMode,
        FlowRate,
        PressureUpperLimit,
        PressureLowerLimit,
        /// <summary>
        /// PressureInstantaneous is Get-only at 181 (0x00B5). No entry here uses 0x00B6, so
        /// PumpCheck is 183.
        /// </summary>
        PressureInstantaneous,
        PumpCheck,
        PumpPrimeFlowRate,
        PumpPrimeDuration,
        /// <summary>
        /// PumpSerialNumber uses 637 (0x027D), far outside the pump's 0x00B1 to 0x00BC ids. Its
        /// position in the enum does not follow its numeric id.
        /// </summary>
        PumpSerialNumber,
        /// <summary>
        /// PumpDegasOption is the literal 0x00BA (186). It is followed by s_PumpDegasStatusId (187)
        /// and s_PumpDegasModeId (188), so option, status and mode are consecutive.
        /// </summary>
        PumpDegasOption,
        PumpDegasStatus,
        PumpDegasMode,
        /// <summary>
        /// The column heater starts with its serial number as Get 0x00C5, unlike the detectors,
        /// whose serial numbers are pairs. The mode, set point and control ids run 0x00C6 to
        /// 0x00CA.
        /// </summary>
        ColumnTcSerialNumber,
        ColumnTcMode,
        ColumnTcSetPoint,
        ColumnTcActual,
        ColumnTcStatus,
        ColumnTcControl,
        /// <summary>
        /// The two column heater sensors each have offset and slope triples. That gives 12 members
        /// on 0x00CB to 0x00D6, with sensor 2 starting at 0x00CB + 6 = 0x00D1.
        /// </summary>
        ColumnTcOffset1Current,
        ColumnTcOffset1Previous,
        ColumnTcOffset1Factory,
        ColumnTcSlope1Current,
        ColumnTcSlope1Previous,
        ColumnTcSlope1Factory,
        ColumnTcOffset2Current,
        ColumnTcOffset2Previous,
        ColumnTcOffset2Factory,
        ColumnTcSlope2Current,
        ColumnTcSlope2Previous,
        ColumnTcSlope2Factory,
        /// <summary>
        /// ColumnTcDisplay is Get 0x00D7. ColumnTcDoorSwitchSensor uses s_ColumnCompartmentDoorId
        /// (216 = 0x00D8), right before CompartmentTcOption at 0x00D9.
        /// </summary>
        ColumnTcDisplay,
        ColumnTcDoorSwitchSensor,
        /// <summary>
        /// The low and high coefficient and offset members use ids 0x0219 to 0x021C, far from the
        /// rest of the column heater ids. They keep their place here next to the other column
        /// heater settings.
        /// </summary>
        ColumnTcCoefficientLow,
        ColumnTcOffsetLow,
        ColumnTcCoefficientHigh,
        ColumnTcOffsetHigh,
        /// <summary>
        /// The thermal compartment uses ids 0x00D9 to 0x00E8, with the same
        /// Option/Mode/SetPoint/Actual/Status/Control layout as the cell heater.
        /// </summary>
        CompartmentTcOption,
        CompartmentTcMode,
        CompartmentTcSetPoint,
        CompartmentTcActual,
        CompartmentTcStatus,
        CompartmentTcControl,
        /// <summary>
        /// The compartment offset and slope triples take 0x00DF to 0x00E4, with a single sensor,
        /// unlike the column heater's two.
        /// </summary>
        CompartmentTcOffsetCurrent,
        CompartmentTcOffsetPrevious,
        CompartmentTcOffsetFactory,
        CompartmentTcSlopeCurrent,
        CompartmentTcSlopePrevious,
        CompartmentTcSlopeFactory,
        /// <summary>
        /// Control frequency, manual override and the front and rear fans use 0x00E5 to 0x00E8. The
        /// door switch uses s_DetectorCompartmentDoorId (233 = 0x00E9), which follows them
        /// directly.
        /// </summary>
        CompartmentTcControlFrequency,
        CompartmentTcManualOverride,
        CompartmentTcFrontFanControl,
        CompartmentTcRearFanControl,
        CompartmentTcDoorSwitchSensor,
        /// <summary>
        /// ThreeChannelBoardOption is Get 0x00EA. The board serial number uses s_3CSerialNumberId
        /// (236 = 0x00EC). No entry here uses 0x00EB.
        /// </summary>
        ThreeChannelBoardOption,
        ThreeChannelBoardSerialNo,
        /// <summary>
        /// The first eluent generator cartridge uses ids 237 (0x00ED) to 0x0104, in the same order
        /// as these members. The exception is the expiration date at 605.
        /// </summary>
        Egc1Option,
        Egc1Type,
        Egc1IonCount,
        Egc1Number,
        Egc1Mode,
        /// <summary>
        /// Egc1GradientConc is the literal 0x00F2 (242). It sits between s_Egc1ModeId (241) and
        /// s_Egc1InstantaneousConcId (243), keeping the run unbroken.
        /// </summary>
        Egc1GradientConc,
        Egc1InstantaneousConc,
        Egc1Current,
        Egc1Voltage,
        Egc1ActivationDate,
        /// <summary>
        /// The three cartridge expiration dates use 605, 606 and 607 (0x025D to 0x025F) for EGC1,
        /// EGC2 and EGC3. They are placed in the enum beside each activation date, not by id.
        /// </summary>
        Egc1ExpirationDate,
        Egc1UnadjustedConc,
        /// <summary>
        /// Egc1AdjustedConc is the Get literal 0x00F8 (248), between unadjusted concentration (247)
        /// and fine DAC (249). The unadjusted value is a pair, while the adjusted value is only
        /// read.
        /// </summary>
        Egc1AdjustedConc,
        Egc1FineDac,
        Egc1CoarseDac,
        Egc1OffsetCalMode,
        /// <summary>
        /// The EGC1 calibration has DAC offset, DAC slope and ADC slope triples, giving nine
        /// members on 0x00FC (252) to 0x0104. They start right after s_Egc1OffsetCalModeId (251).
        /// </summary>
        Egc1DacOffsetCurrent,
        Egc1DacOffsetPrevious,
        Egc1DacOffsetFactory,
        Egc1DacSlopeCurrent,
        Egc1DacSlopePrevious,
        Egc1DacSlopeFactory,
        Egc1AdcSlopeCurrent,
        Egc1AdcSlopePrevious,
        Egc1AdcSlopeFactory,
        /// <summary>
        /// Suppressor 1 continues the run at s_SuppressorOptionId 261 (0x0105). The dictionary
        /// passes a literal name here rather than s_SuppressorOptionName.
        /// </summary>
        SuppressorOption,
        SuppressorDetMode,
        SuppressorType,
        SuppressorCurrentSetPoint,
        /// <summary>
        /// SuppressorVoltageSetPoint uses 546 (0x0222). This is directly below the suppressor
        /// voltage DAC calibration at 0x0223, not next to the current set point at 264.
        /// </summary>
        SuppressorVoltageSetPoint,
        SuppressorMode,
        SuppressorVoltage,
        /// <summary>
        /// SuppressorPowerMode is 623 (0x026F) and Suppressor2PowerMode is 624 (0x0270). The two
        /// power modes are adjacent ids even though they are far apart in the enum.
        /// </summary>
        SuppressorPowerMode,
        SuppressorMeasuredCurrent,
        /// <summary>
        /// The suppressor 1-wire details use 611 to 0x0267 contiguously: product ID, serial number,
        /// lot number, product type and installed date, all as Get.
        /// </summary>
        SuppressorProductId,
        SuppressorSerialNo,
        SuppressorLotNo,
        SuppressorProductType,
        SuppressorInstallationDate,
        /// <summary>
        /// Injection counts and max seen values of the four consumables interleave on 760 to 767.
        /// For example, SU 760, SU2 761, SU max 762, SU2 max 763, and then the same pattern for
        /// CRTC and CRTC2 on 764 to 767.
        /// </summary>
        SuppressorInjectionCounts,
        SuppressorMaxDataSeen,
        /// <summary>
        /// The suppressor DAC and ADC triples take 0x010C (268) to 0x0114. They follow
        /// s_SuppressorMeasuredCurrentId (267) without a gap.
        /// </summary>
        SuppressorDacOffsetCurrent,
        SuppressorDacOffsetPrevious,
        SuppressorDacOffsetFactory,
        SuppressorDacSlopeCurrent,
        SuppressorDacSlopePrevious,
        SuppressorDacSlopeFactory,
        SuppressorAdcSlopeCurrent,
        SuppressorAdcSlopePrevious,
        SuppressorAdcSlopeFactory,
        /// <summary>
        /// Suppressor 1 also has voltage DAC offset, DAC slope and ADC slope triples on 0x0223 to
        /// 0x022B. Suppressor 2 has no matching members.
        /// </summary>
        SuppressorVoltageDacOffsetCurrent,
        SuppressorVoltageDacOffsetPrevious,
        SuppressorVoltageDacOffsetFactory,
        SuppressorVoltageDacSlopeCurrent,
        SuppressorVoltageDacSlopePrevious,
        SuppressorVoltageDacSlopeFactory,
        SuppressorVoltageAdcSlopeCurrent,
        SuppressorVoltageAdcSlopePrevious,
        SuppressorVoltageAdcSlopeFactory,
        /// <summary>
        /// The first CRTC uses s_CrTcOptionId 277 (0x0115) to 280 for option, mode, current and
        /// voltage. The literal ids 0x0119 to 0x011B follow for current limit, voltage set point
        /// and operating mode.
        /// </summary>
        CrTcOption,
        CrTcMode,
        CrTcInstCurrent,
        CrTcInstVoltage,
        CrTcCurrentLimitSetPoint,
        CrTcVoltageSetPoint,
        CrTcOperatingMode,
        /// <summary>
        /// The CRTC 1-wire details are Get-only on 0x0280 to 0x0284, in the same order as the
        /// suppressor's 1-wire group.
        /// </summary>
        CrTcProductId,
        CrTcEpcSerialNo,
        CrTcLotNo,
        CrTcProductType,
        CrTcInstallationDate,
        CrTcInjectionCounts,
        CrTcMaxCurrentSeen,
        /// <summary>
        /// The CRTC calibration has voltage and current DACs (offset and slope) and voltage and
        /// current ADC slopes. That is six triples, so 18 members on 0x011C to 0x012D;
        /// CrTcCurrentAdcSlopeFactory is 0x011C + 17.
        /// </summary>
        CrTcVoltageDacOffsetCurrent,
        CrTcVoltageDacOffsetPrevious,
        CrTcVoltageDacOffsetFactory,
        CrTcVoltageDacSlopeCurrent,
        CrTcVoltageDacSlopePrevious,
        CrTcVoltageDacSlopeFactory,
        CrTcCurrentDacOffsetCurrent,
        CrTcCurrentDacOffsetPrevious,
        CrTcCurrentDacOffsetFactory,
        CrTcCurrentDacSlopeCurrent,
        CrTcCurrentDacSlopePrevious,
        CrTcCurrentDacSlopeFactory,
        CrTcVoltageAdcSlopeCurrent,
        CrTcVoltageAdcSlopePrevious,
        CrTcVoltageAdcSlopeFactory,
        CrTcCurrentAdcSlopeCurrent,
        CrTcCurrentAdcSlopePrevious,
        CrTcCurrentAdcSlopeFactory,
        /// <summary>
        /// EG3 uses 305 (0x0131) to 0x0148 in the same member layout as EGC1. Its expiration date
        /// is 607.
        /// </summary>
        Egc3Option,
        Egc3Type,
        Egc3IonCount,
        Egc3Number,
        Egc3Mode,
        Egc3GradientConc,
        Egc3InstantaneousConc,
        Egc3Current,
        Egc3Voltage,
        Egc3ActivationDate,
        Egc3ExpirationDate,
        Egc3UnadjustedConc,
        Egc3AdjustedConc,
        Egc3FineDac,
        Egc3CoarseDac,
        Egc3OffsetCalMode,
        Egc3DacOffsetCurrent,
        Egc3DacOffsetPrevious,
        Egc3DacOffsetFactory,
        Egc3DacSlopeCurrent,
        Egc3DacSlopePrevious,
        Egc3DacSlopeFactory,
        Egc3AdcSlopeCurrent,
        Egc3AdcSlopePrevious,
        Egc3AdcSlopeFactory,
        /// <summary>
        /// The one- and two-channel options are Get 0x0149 and 0x014A. The board serial number uses
        /// s_2CBoardSerialNumberId (331 = 0x014B), shared by the 2C and 1C boards according to its
        /// name.
        /// </summary>
        OneChannelOption,
        TwoChannelOption,
        TwoChannelBoardSerialNo,
        /// <summary>
        /// The channel D and E types are pairs on 332 and 333. EGC2 follows at 334.
        /// </summary>
        ChannelDType,
        ChannelEType,
        /// <summary>
        /// EGC2 uses 334 (0x014E) to 0x0165 with the EGC1 layout. Its expiration date is 606.
        /// </summary>
        Egc2Option,
        Egc2Type,
        Egc2IonCount,
        Egc2Number,
        Egc2Mode,
        Egc2GradientConc,
        Egc2InstantaneousConc,
        Egc2Current,
        Egc2Voltage,
        Egc2ActivationDate,
        Egc2ExpirationDate,
        Egc2UnadjustedConc,
        Egc2AdjustedConc,
        Egc2FineDac,
        Egc2CoarseDac,
        Egc2OffsetCalMode,
        Egc2DacOffsetCurrent,
        Egc2DacOffsetPrevious,
        Egc2DacOffsetFactory,
        Egc2DacSlopeCurrent,
        Egc2DacSlopePrevious,
        Egc2DacSlopeFactory,
        Egc2AdcSlopeCurrent,
        Egc2AdcSlopePrevious,
        Egc2AdcSlopeFactory,
        /// <summary>
        /// Suppressor 2 starts at s_Suppressor2OptionId 358 (0x0166), immediately after EGC2's last
        /// id 0x0165. It lacks suppressor 1's voltage DAC/ADC triples.
        /// </summary>
        Suppressor2Option,
        Suppressor2DetMode,
        Suppressor2Type,
        /// <summary>
        /// The suppressor 2 current set point is 361, while its voltage set point is 557 (0x022D).
        /// This mirrors suppressor 1's split between 264 and 546.
        /// </summary>
        Suppressor2CurrentSetPoint,
        Suppressor2VoltageSetPoint,
        Suppressor2Mode,
        Suppressor2Voltage,
        Suppressor2PowerMode,
        Suppressor2MeasuredCurrent,
        /// <summary>
        /// Suppressor 2 1-wire details run 617 to 0x026D. Product type uses
        /// s_Suppressor2ProductTypeId 620 (0x026C), between lot number 0x026B and installed date
        /// 0x026D.
        /// </summary>
        Suppressor2ProductId,
        Suppressor2SerialNo,
        Suppressor2LotNo,
        Suppressor2ProductType,
        Suppressor2InstallationDate,
        Suppressor2InjectionCounts,
        Suppressor2MaxDataSeen,
        Suppressor2DacOffsetCurrent,
        Suppressor2DacOffsetPrevious,
        Suppressor2DacOffsetFactory,
        Suppressor2DacSlopeCurrent,
        Suppressor2DacSlopePrevious,
        Suppressor2DacSlopeFactory,
        Suppressor2AdcSlopeCurrent,
        Suppressor2AdcSlopePrevious,
        Suppressor2AdcSlopeFactory,
        /// <summary>
        /// CRTC2 uses 374 (0x0176) to 377 for option, mode, current and voltage. Like CRTC, it
        /// continues with literal ids 0x017A to 0x017C.
        /// </summary>
        CrTc2Option,
        CrTc2Mode,
        CrTc2InstCurrent,
        CrTc2InstVoltage,
        CrTc2CurrentLimitSetPoint,
        CrTc2VoltageSetPoint,
        CrTc2OperatingMode,
        /// <summary>
        /// The CRTC2 1-wire details are Get-only on 0x0286 to 0x028A.
        /// </summary>
        CrTc2ProductId,
        CrTc2EpcSerialNo,
        CrTc2LotNo,
        CrTc2ProductType,
        CrTc2InstallationDate,
        CrTc2InjectionCounts,
        CrTc2MaxCurrentSeen,
        /// <summary>
        /// The CRTC2 calibration has the same 18-member layout as CRTC on 0x017D to 0x018E.
        /// </summary>
        CrTc2VoltageDacOffsetCurrent,
        CrTc2VoltageDacOffsetPrevious,
        CrTc2VoltageDacOffsetFactory,
        CrTc2VoltageDacSlopeCurrent,
        CrTc2VoltageDacSlopePrevious,
        CrTc2VoltageDacSlopeFactory,
        CrTc2CurrentDacOffsetCurrent,
        CrTc2CurrentDacOffsetPrevious,
        CrTc2CurrentDacOffsetFactory,
        CrTc2CurrentDacSlopeCurrent,
        CrTc2CurrentDacSlopePrevious,
        CrTc2CurrentDacSlopeFactory,
        CrTc2VoltageAdcSlopeCurrent,
        CrTc2VoltageAdcSlopePrevious,
        CrTc2VoltageAdcSlopeFactory,
        CrTc2CurrentAdcSlopeCurrent,
        CrTc2CurrentAdcSlopePrevious,
        CrTc2CurrentAdcSlopeFactory,
        /// <summary>
        /// PS21 uses option 0x0192 (402), and then the Commands ids 403 to 410 for mode, limits,
        /// set points and readings. It has no calibration members.
        /// </summary>
        Ps21Option,
        Ps21Mode,
        Ps21CurrentLimit,
        Ps21VoltageLimit,
        Ps21PowerLimit,
        Ps21CurrentSetPoint,
        Ps21VoltageSetPoint,
        Ps21Current,
        Ps21Voltage,
        /// <summary>
        /// PS22 repeats the PS21 layout on 0x019B (411) to 419. It adds voltage DAC and ADC
        /// triples, which PS21 does not have.
        /// </summary>
        Ps22Option,
        Ps22Mode,
        Ps22CurrentLimit,
        Ps22VoltageLimit,
        Ps22PowerLimit,
        Ps22CurrentSetPoint,
        Ps22VoltageSetPoint,
        Ps22Current,
        Ps22Voltage,
        /// <summary>
        /// The PS22 voltage DAC offset, DAC slope and ADC slope triples take 0x01A4 to 0x01AC.
        /// These are the values that Ps22SlopeCal works with.
        /// </summary>
        Ps22VoltageDacOffsetCurrent,
        Ps22VoltageDacOffsetPrevious,
        Ps22VoltageDacOffsetFactory,
        Ps22VoltageDacSlopeCurrent,
        Ps22VoltageDacSlopePrevious,
        Ps22VoltageDacSlopeFactory,
        Ps22VoltageAdcSlopeCurrent,
        Ps22VoltageAdcSlopePrevious,
        Ps22VoltageAdcSlopeFactory,
        /// <summary>
        /// Auxiliary pump 1 uses option 0x01AD (429), then 430 to 435 for flow rate, mode, on and
        /// off durations, signal frequency and duty cycle.
        /// </summary>
        AuxiliaryPump1Option,
        AuxiliaryPump1FlowRate,
        AuxiliaryPump1Mode,
        AuxiliaryPump1OnDuration,
        AuxiliaryPump1OffDuration,
        AuxiliaryPump1SignalFrequency,
        AuxiliaryPump1SignalDutyCycle,
        /// <summary>
        /// Auxiliary pump 2 uses option 0x01B4 (436) and 437 to 440. It has no signal frequency or
        /// duty cycle members.
        /// </summary>
        AuxiliaryPump2Option,
        AuxiliaryPump2FlowRate,
        AuxiliaryPump2Mode,
        AuxiliaryPump2OnDuration,
        AuxiliaryPump2OffDuration,
        /// <summary>
        /// The system group uses 448 for operating mode, 451 for leak status and 454 for leak
        /// abort. Operating mode and leak status are Get-only, while leak abort is a pair.
        /// </summary>
        OperatingMode,
        LeakStatus,
        LeakAbort,
        /// <summary>
        /// PressureUnit is the literal 0x01C9 (457). It sits just below s_EluentBottleLevelId
        /// (458).
        /// </summary>
        PressureUnit,
        EluentBottleLevel,
        AmbientTemp,
        EgDegasOption,
        CrdOption,
        /// <summary>
        /// MemoryAccess uses s_MemoryAccessId 463 (0x01CF). The valve wear counters start at the
        /// next id, 0x01D0.
        /// </summary>
        MemoryAccess,
        /// <summary>
        /// The inject valve and high pressure valve 1 each have counter, warning and expire pairs.
        /// Together they use 0x01D0 to 0x01D5.
        /// </summary>
        InjectValveCounter,
        InjectValveWarning,
        InjectValveExpire,
        HighPresValve1Counter,
        HighPresValve1Warning,
        HighPresValve1Expire,
        /// <summary>
        /// LockTabletScreen (0x01DD) and ResetPlot (0x022F) are Set-only actions, with no read
        /// counterpart here.
        /// </summary>
        LockTabletScreen,
        ResetPlot,
        /// <summary>
        /// RfOption is 505 (0x01F9). The RFID module version and serial number use 771 and 772, so
        /// these three members are grouped by purpose, not by id.
        /// </summary>
        RfOption,
        RfModVer,
        RfModSerNo,
        /// <summary>
        /// RfStatus is 0x01FA. The ten RFID device slots follow from 0x01FB.
        /// </summary>
        RfStatus,
        /// <summary>
        /// Each of the ten RFID slots has product number, serial number and lot number. That is 30
        /// members on 0x01FB to 0x0218. Slot n starts at 0x01FB + 3(n−1); for slot 10 that is
        /// 0x01FB + 27 = 0x0216.
        /// </summary>
        RfPid1,
        RfSerNo1,
        RfLotNo1,
        RfPid2,
        RfSerNo2,
        RfLotNo2,
        RfPid3,
        RfSerNo3,
        RfLotNo3,
        RfPid4,
        RfSerNo4,
        RfLotNo4,
        RfPid5,
        RfSerNo5,
        RfLotNo5,
        RfPid6,
        RfSerNo6,
        RfLotNo6,
        RfPid7,
        RfSerNo7,
        RfLotNo7,
        RfPid8,
        RfSerNo8,
        RfLotNo8,
        RfPid9,
        RfSerNo9,
        RfLotNo9,
        RfPid10,
        RfSerNo10,
        RfLotNo10,
        /// <summary>
        /// Product type and install-by date alternate per slot on 0x0232 to 0x0245. Slot n's type
        /// is 0x0232 + 2(n−1); for example, slot 10's type is 0x0244.
        /// </summary>
        RfType1,
        RfDate1,
        RfType2,
        RfDate2,
        RfType3,
        RfDate3,
        RfType4,
        RfDate4,
        RfType5,
        RfDate5,
        RfType6,
        RfDate6,
        RfType7,
        RfDate7,
        RfType8,
        RfDate8,
        RfType9,
        RfDate9,
        RfType10,
        RfDate10,
        /// <summary>
        /// RfRescan is a pair at 0x0278. It is grouped here after the per-slot data, not by id.
        /// </summary>
        RfRescan,
        /// <summary>
        /// The injection increment, measurement start and eluent type seen members are Set-only on
        /// 0x0271 to 0x0273.
        /// </summary>
        IncrementInjection,
        StartMeasurements,
        EluentTypeSeen,
        /// <summary>
        /// OneWireDataReady is Get 682 (0x02AA), and SaveOneWireData is Set 0x02AB, the next id.
        /// </summary>
        OneWireDataReady,
        SaveOneWireData,
        /// <summary>
        /// The RFID RAM user data slot n uses id 0x029A + n. Slot 1 is 0x029B and slot 10 is
        /// 0x02A4.
        /// </summary>
        RfidRamUserData1,
        RfidRamUserData2,
        RfidRamUserData3,
        RfidRamUserData4,
        RfidRamUserData5,
        RfidRamUserData6,
        RfidRamUserData7,
        RfidRamUserData8,
        RfidRamUserData9,
        RfidRamUserData10,
        /// <summary>
        /// RfidInjectVolume is a pair at 0x02BE, outside the neighbouring RFID id runs.
        /// </summary>
        RfidInjectVolume,
        /// <summary>
        /// The RFID assigned slot n uses id 0x0248 + n, on 0x0249 to 0x0252.
        /// </summary>
        RfidAssigned1,
        RfidAssigned2,
        RfidAssigned3,
        RfidAssigned4,
        RfidAssigned5,
        RfidAssigned6,
        RfidAssigned7,
        RfidAssigned8,
        RfidAssigned9,
        RfidAssigned10,
        /// <summary>
        /// The RFID ready, memory access enable, scan and save members use 0x02A8, 0x02A6, 0x02C1
        /// and 0x02A9. This is not ascending, so the enum order here does not follow the ids.
        /// RfidTagDataStale is Get-only at 0x02A5.
        /// </summary>
        RfidReady,
        RfidMemoryAccessEnable,
        RfidScanUserData,
        RfidSaveUserData,
        RfidTagDataStale,
        /// <summary>
        /// ColumnTcOption is Get 0x02BB and sits apart from the other ColumnTc members. Its
        /// dictionary name reads "RFID Column heater option".
        /// </summary>
        ColumnTcOption,
        /// <summary>
        /// ColumnTcBlowerLowSpeedLimit is a pair at 0x02C3, directly before the per-slot RFID
        /// statistics.
        /// </summary>
        ColumnTcBlowerLowSpeedLimit,
        /// <summary>
        /// Five blocks of ten Get-only RFID statistics follow: injection number, injection volume,
        /// max flow rate, max temperature and max pressure. Block k (0-based), slot n uses 0x02C4 +
        /// 10k + (n−1); for example, RfidMaxPressureSeen10 is 0x02C4 + 40 + 9 = 0x02F5.
        /// </summary>
        RfidNumberInjections1,
        RfidNumberInjections2,
        RfidNumberInjections3,
        RfidNumberInjections4,
        RfidNumberInjections5,
        RfidNumberInjections6,
        RfidNumberInjections7,
        RfidNumberInjections8,
        RfidNumberInjections9,
        RfidNumberInjections10,
        RfidVolumeInjections1,
        RfidVolumeInjections2,
        RfidVolumeInjections3,
        RfidVolumeInjections4,
        RfidVolumeInjections5,
        RfidVolumeInjections6,
        RfidVolumeInjections7,
        RfidVolumeInjections8,
        RfidVolumeInjections9,
        RfidVolumeInjections10,
        RfidMaxFlowRateSeen1,
        RfidMaxFlowRateSeen2,
        RfidMaxFlowRateSeen3,
        RfidMaxFlowRateSeen4,
        RfidMaxFlowRateSeen5,
        RfidMaxFlowRateSeen6,
        RfidMaxFlowRateSeen7,
        RfidMaxFlowRateSeen8,
        RfidMaxFlowRateSeen9,
        RfidMaxFlowRateSeen10,
        RfidMaxTemperatureSeen1,
        RfidMaxTemperatureSeen2,
        RfidMaxTemperatureSeen3,
        RfidMaxTemperatureSeen4,
        RfidMaxTemperatureSeen5,
        RfidMaxTemperatureSeen6,
        RfidMaxTemperatureSeen7,
        RfidMaxTemperatureSeen8,
        RfidMaxTemperatureSeen9,
        RfidMaxTemperatureSeen10,
        RfidMaxPressureSeen1,
        RfidMaxPressureSeen2,
        RfidMaxPressureSeen3,
        RfidMaxPressureSeen4,
        RfidMaxPressureSeen5,
        RfidMaxPressureSeen6,
        RfidMaxPressureSeen7,
        RfidMaxPressureSeen8,
        RfidMaxPressureSeen9,
        RfidMaxPressureSeen10,
        /// <summary>
        /// The blower control mode is a pair at 0x02F6, and its control value is Get-only at
        /// 0x02F7. Together with ids 760 to 768 these fill 0x02F6 to 0x0300 without gaps.
        /// </summary>
        ColumnTcBlowerControlMode,
        ColumnTcBlowerControlValue,
        /// <summary>
        /// RfidRegion is 0x02C2. RfidApprove is the last member, with value 652 and id 0x0300
        /// (768).
        /// </summary>
        RfidRegion,
        RfidApprove
    }

    #endregion

    /// <summary>
    /// Holds decimal ids and names for commands that s_Dictionary and possibly other code refer to
    /// by constant, followed by the lookup table itself. The constants use decimal and the
    /// dictionary literals use hex; for example, 48 here is 0x0030. The collection initializer
    /// calls Add for each entry, so a repeated CommandId key throws while the static field is
    /// initialized, and Commands then fails with a TypeInitializationException.
    /// </summary>
    internal static class Commands
    {
        /// <summary>
        /// Id 0 in the Get/Set id space. Control id 0x0000 is a different command, so these ids are
        /// only distinct together with the CommandType or creation method the dictionary uses for
        /// them.
        /// </summary>
        public const ushort s_SerialNumberId = 0;
        /// <summary>
        /// Passed with s_SerialNumberId to CreatePair. The four short names for ids 0 to 3 are used
        /// exactly as written.
        /// </summary>
        public const string s_SerialNumberName = "sernumb";

        /// <summary>
        /// Ids 1 to 3 are read through CreateSingle(CommandType.Get) in the dictionary. The value 1
        /// is also the Handshake id of connect and the Control id of the CD slope calibration.
        /// </summary>
        public const ushort s_MajorVersionId = 1;
        public const string s_MajorVersionName = "fwmajor";

        public const ushort s_MinorVersionId = 2;
        public const string s_MinorVersionName = "fwminor";

        public const ushort s_BuildVersionId = 3;
        public const string s_BuildVersionName = "fwbuild";

        /// <summary>
        /// The boot block ids 4 to 6 continue the version run after the firmware build version (3).
        /// Their names are spaced phrases, unlike the short names above.
        /// </summary>
        public const ushort s_BootBlockMajorVersionId = 4;
        public const string s_BootBlockMajorVersionName = "boot block major version";

        public const ushort s_BootBlockMinorVersionId = 5;
        public const string s_BootBlockMinorVersionName = "boot block minor version";

        public const ushort s_BootBlockBuildVersionId = 6;
        public const string s_BootBlockBuildVersionName = "boot block build version";

        /// <summary>
        /// This holds id 7 even though the name lacks the usual Id suffix. The next Get id, 0x0008
        /// for the unique id, is a literal in the dictionary.
        /// </summary>
        public const ushort s_BootBlockId = 7;
        public const string s_BootBlockIdName = "bbidstr";

        /// <summary>
        /// 48 is 0x0030, between RLYOUT 1 state (0x002F) and RLYOUT 2 state (0x0031).
        /// </summary>
        public const ushort s_Rlay1FunctionId = 48;
        public const string s_Rlay1Function = "Relay 1 Function";

        /// <summary>
        /// 50 is 0x0032. The same number is the Read id for suppressor 1 block data, which is a
        /// different command type.
        /// </summary>
        public const ushort s_Rlay2FunctionId = 50;
        public const string s_Rlay2Function = "Relay 2 Function";

        /// <summary>
        /// 52 is 0x0034, between CD option (0x0033) and CD Id (0x0035).
        /// </summary>
        public const ushort s_CdSerialNumberId = 52;
        public const string s_CdSerialNumberName = "CD serial number";

        /// <summary>
        /// 98 is 0x0062, between ED option (0x0061) and ED Id (0x0063).
        /// </summary>
        public const ushort s_EdSerialNumberId = 98;
        public const string s_EdSerialNumberName = "ED serial number";

        /// <summary>
        /// 129 is 0x0081, between QD option (0x0080) and QD Id (0x0082).
        /// </summary>
        public const ushort s_QdSerialNumberId = 129;
        public const string s_QdSerialNumberName = "QD serial number";

        /// <summary>
        /// 179 is 0x00B3, right after flow rate (0x00B2). The lower limit at 180 is 0x00B4.
        /// </summary>
        public const ushort s_PressureUpperLimitId = 179;
        public const string s_PressureUpperLimitName = "pressure limit high";

        public const ushort s_PressureLowerLimitId = 180;
        public const string s_PressureLowerLimitName = "pressure limit low";

        /// <summary>
        /// 181 is 0x00B5. The dictionary uses this id as Get-only, unlike the two limits above it,
        /// which are pairs.
        /// </summary>
        public const ushort s_PressureInstantaneousId = 181;
        public const string s_PressureInstantaneousName = "pump instantaneous";

        /// <summary>
        /// 183, 184 and 185 are 0x00B7 to 0x00B9. The dictionary has no entry at 182.
        /// </summary>
        public const ushort s_PumpCheckId = 183;
        public const string s_PumpCheckName = "pump check enable";

        public const ushort s_PumpPrimeFlowRateId = 184;
        public const string s_PumpPrimeFlowRateName = "pump prime rate";

        public const ushort s_PumpPrimeDurationId = 185;
        public const string s_PumpPrimeDurationName = "pump prime duration";

        /// <summary>
        /// 187 and 188 follow the degas option literal 0x00BA (186). Status is Get-only and mode is
        /// a pair.
        /// </summary>
        public const ushort s_PumpDegasStatusId = 187;
        public const string s_PumpDegasStatusName = "LP degas status";

        public const ushort s_PumpDegasModeId = 188;
        public const string s_PumpDegasModeName = "LP degas mode";

        /// <summary>
        /// 637 is 0x027D, well above the pump ids 0x00B1 to 0x00BC.
        /// </summary>
        public const ushort s_PumpSerialNumberId = 637;
        public const string s_PumpSerialNumberName = "pump serial number";

        /// <summary>
        /// 771 and 772 are 0x0303 and 0x0304, just above RfidApprove's 0x0300.
        /// </summary>
        public const ushort s_RfModVerId = 771;
        public const string s_RfModVerName = "Rfid module version";

        public const ushort s_RfModSerNoId = 772;
        public const string s_RfModSerNoName = "Rfid module serial number";

        /// <summary>
        /// 216 is 0x00D8, right after the column heater display temperature at 0x00D7. It is
        /// Get-only.
        /// </summary>
        public const ushort s_ColumnCompartmentDoorId = 216;
        public const string s_ColumnCompartmentDoorName = "CH door switch sensor";

        /// <summary>
        /// 233 is 0x00E9, after the compartment rear fan at 0x00E8. It is Get-only, like the column
        /// door sensor.
        /// </summary>
        public const ushort s_DetectorCompartmentDoorId = 233;
        public const string s_DetectorCompartmentDoorName = "Detector compartment door switch sensor";

        /// <summary>
        /// 236 is 0x00EC. The 3C option is 0x00EA.
        /// </summary>
        public const ushort s_3CSerialNumberId = 236;
        public const string s_3CSerialNumberName = "3C board serial number";

        /// <summary>
        /// 237 is 0x00ED. From here to 440, the EG, suppressor, CRTC, power supply and auxiliary
        /// pump ids are mostly consecutive. The gaps are 0x012E to 0x0130 and 399 to 401.
        /// </summary>
        public const ushort s_Egc1OptionId = 237;
        public const string s_Egc1OptionName = "EG1 option";

        public const ushort s_Egc1TypeId = 238;
        public const string s_Egc1TypeName = "3C EG cartridge type";

        public const ushort s_Egc1IonCountId = 239;
        public const string s_Egc1IonCountName = "3C EG ion count";

        public const ushort s_Egc1NumberId = 240;
        public const string s_Egc1NumberName = "3C EG cartridge serial number";

        public const ushort s_Egc1ModeId = 241;
        public const string s_Egc1ModeName = "3C EG mode";

        /// <summary>
        /// 243 is 0x00F3. The gradient concentration literal 0x00F2 (242) sits just before it.
        /// </summary>
        public const ushort s_Egc1InstantaneousConcId = 243;
        public const string s_Egc1InstantaneousConcName = "3C EG concentration";

        public const ushort s_Egc1CurrentId = 244;
        public const string s_Egc1CurrentName = "3C EG current";

        public const ushort s_Egc1VoltageId = 245;
        public const string s_Egc1VoltageName = "3C EG voltage";

        public const ushort s_Egc1ActivationDateId = 246;
        public const string s_Egc1ActivationDateName = "3C EG cartridge activation date";

        /// <summary>
        /// 605 is 0x025D. 606 (EGC2) and 607 (EGC3) follow it.
        /// </summary>
        public const ushort s_Egc1ExpirationDateId = 605;
        public const string s_Egc1ExpirationDateName = "3C EG cartridge expiration date";

        /// <summary>
        /// 247 is 0x00F7. The adjusted concentration is the literal 0x00F8, read with Get.
        /// </summary>
        public const ushort s_Egc1UnadjustedConcId = 247;
        public const string s_Egc1UnadjustedConcName = "3C EG unadjusted concentration";

        public const ushort s_Egc1FineDacId = 249;
        public const string s_Egc1FineDacName = "3C EG fine DAC";

        public const ushort s_Egc1CoarseDacId = 250;
        public const string s_Egc1CoarseDacName = "3C EG coarse DAC";

        /// <summary>
        /// 251 is 0x00FB. The DAC offset current literal 0x00FC (252) continues the run.
        /// </summary>
        public const ushort s_Egc1OffsetCalModeId = 251;
        public const string s_Egc1OffsetCalModeName = "3C EG offset cal mode";

        /// <summary>
        /// 261 is 0x0105. The dictionary pairs this id with a literal name instead of
        /// s_SuppressorOptionName.
        /// </summary>
        public const ushort s_SuppressorOptionId = 261;
        public const string s_SuppressorOptionName = "3C SU option";

        /// <summary>
        /// This is the numeric id 262 despite lacking the Id suffix. It is passed as the first
        /// argument to CreatePair.
        /// </summary>
        public const ushort s_SuppressorDetMode = 262;
        public const string s_SuppressorDetModeName = "3C SU detection mode";

        public const ushort s_SuppressorTypeId = 263;
        public const string s_SuppressorTypeName = "3C SU type";

        public const ushort s_SuppressorCurrentSetPointId = 264;
        public const string s_SuppressorCurrentSetPointName = "3C SU current set point";

        public const ushort s_SuppressorModeId = 265;
        public const string s_SuppressorModeName = "3C SU mode";

        public const ushort s_SuppressorVoltageId = 266;
        public const string s_SuppressorVoltageName = "3C SU voltage";

        public const ushort s_SuppressorMeasuredCurrentId = 267;
        public const string s_SuppressorMeasuredCurrentName = "3C SU current actual";

        /// <summary>
        /// 760 is 0x02F8. The suppressor 2 count (761) sits between this and the suppressor max
        /// seen (762).
        /// </summary>
        public const ushort s_SuppressorInjectionCountsId = 760;
        public const string s_SuppressorInjectionCountsName = "3C SU injection counts";

        public const ushort s_SuppressorMaxDataSeenId = 762;
        public const string s_SuppressorMaxDataSeenName = "3C SU max current/voltage seen";

        /// <summary>
        /// 277 is 0x0115, right after the suppressor ADC slope factory at 0x0114.
        /// </summary>
        public const ushort s_CrTcOptionId = 277;
        public const string s_CrTcOptionName = "2C CRTC option";

        /// <summary>
        /// 374 is 0x0176, right after suppressor 2's ADC slope factory at 0x0175.
        /// </summary>
        public const ushort s_CrTc2OptionId = 374;
        public const string s_CrTc2OptionName = "2C CRTC2 option";

        /// <summary>
        /// 546 is 0x0222, just below the voltage DAC offset current literal 0x0223.
        /// </summary>
        public const ushort s_SuppressorVoltageSetPointId = 546;
        public const string s_SuppressorVoltageSetPointName = "3C SU voltage set point";

        /// <summary>
        /// 623 is 0x026F. The suppressor 2 power mode follows at 624.
        /// </summary>
        public const ushort s_SuppressorPowerModeId = 623;
        public const string s_SuppressorPowerModeName = "3C SU power mode";

        /// <summary>
        /// 611 is 0x0263. With the literals 0x0264, 0x0265 and 0x0267, it forms a run with the
        /// product type at 614 (0x0266).
        /// </summary>
        public const ushort s_SuppressorProductIdId = 611;
        public const string s_SuppressorProductIdName = "3C SU 1-wire product ID";

        public const ushort s_SuppressorProductTypeId = 614;
        public const string s_SuppressorProductTypeName = "3C SU 1-wire product type";

        /// <summary>
        /// 278 to 280 continue from the CRTC option at 277. The current limit literal follows at
        /// 0x0119 (281).
        /// </summary>
        public const ushort s_CrTcModeId = 278;
        public const string s_CrTcModeName = "3C CRTC mode";

        public const ushort s_CrTcInstCurrentId = 279;
        public const string s_CrTcInstCurrentName = "3C CRTC current";

        public const ushort s_CrTcInstVoltageId = 280;
        public const string s_CrTcInstVoltageName = "3C CRTC voltage actual";

        /// <summary>
        /// 764 and 766 hold the CRTC count and max current. The CRTC2 values interleave at 765 and
        /// 767.
        /// </summary>
        public const ushort s_CrTcInjectionCountsId = 764;
        public const string s_CrTcInjectionCountsName = "3C CRTC injection counts";

        public const ushort s_CrTcMaxCurrentSeenId = 766;
        public const string s_CrTcMaxCurrentSeenName = "3C CRTC max current seen";

        /// <summary>
        /// 305 is 0x0131. The EG3 gradient concentration literal 0x0136 (310) falls between its
        /// mode (309) and concentration (311).
        /// </summary>
        public const ushort s_Egc3OptionId = 305;
        public const string s_Egc3OptionName = "EG3 option";

        public const ushort s_Egc3TypeId = 306;
        public const string s_Egc3TypeName = "EG3 cartridge type";

        public const ushort s_Egc3IonCountId = 307;
        public const string s_Egc3IonCountName = "EG3 ion count";

        public const ushort s_Egc3NumberId = 308;
        public const string s_Egc3NumberName = "EG3 cartridge serial number";

        public const ushort s_Egc3ModeId = 309;
        public const string s_Egc3ModeName = "EG3 mode";

        public const ushort s_Egc3InstantaneousConcId = 311;
        public const string s_Egc3InstantaneousConcName = "EG3 concentration";

        public const ushort s_Egc3CurrentId = 312;
        public const string s_Egc3CurrentName = "EG3 current";

        public const ushort s_Egc3VoltageId = 313;
        public const string s_Egc3VoltageName = "EG3 voltage";

        public const ushort s_Egc3ActivationDateId = 314;
        public const string s_Egc3ActivationDateName = "EG3 cartridge activation date";

        /// <summary>
        /// 607 is 0x025F, the last of the three expiration date ids.
        /// </summary>
        public const ushort s_Egc3ExpirationDateId = 607;
        public const string s_Egc3ExpirationDateName = "EG3 cartridge expiration date";

        public const ushort s_Egc3UnadjustedConcId = 315;
        public const string s_Egc3UnadjustedConcName = "EG3 unadjusted concentration";

        public const ushort s_Egc3FineDacId = 317;
        public const string s_Egc3FineDacName = "EG3 fine DAC";

        public const ushort s_Egc3CoarseDacId = 318;
        public const string s_Egc3CoarseDacName = "EG3 coarse DAC";

        public const ushort s_Egc3OffsetCalModeId = 319;
        public const string s_Egc3OffsetCalModeName = "EG3 offset cal mode";

        /// <summary>
        /// 331 is 0x014B, after the two-channel option at 0x014A.
        /// </summary>
        public const ushort s_2CBoardSerialNumberId = 331;
        public const string s_2CBoardSerialNumberName = "2C/1C board serial number";

        public const ushort s_ChannelDTypeId = 332;
        public const string s_ChannelDTypeName = "2C Channel D type";

        public const ushort s_ChannelETypeId = 333;
        public const string s_ChannelETypeName = "2C Channel E type";

        /// <summary>
        /// 334 is 0x014E. The EGC2 gradient literal 0x0153 (339) sits between mode 338 and
        /// concentration 340.
        /// </summary>
        public const ushort s_Egc2OptionId = 334;
        public const string s_Egc2OptionName = "2C EG option";

        public const ushort s_Egc2TypeId = 335;
        public const string s_Egc2TypeName = "2C EG cartridge type";

        public const ushort s_Egc2IonCountId = 336;
        public const string s_Egc2IonCountName = "2C EG ion count";

        public const ushort s_Egc2NumberId = 337;
        public const string s_Egc2NumberName = "2C EG cartridge serial number";

        public const ushort s_Egc2ModeId = 338;
        public const string s_Egc2ModeName = "2C EG mode";

        public const ushort s_Egc2InstantaneousConcId = 340;
        public const string s_Egc2InstantaneousConcName = "2C EG concentration";

        public const ushort s_Egc2CurrentId = 341;
        public const string s_Egc2CurrentName = "2C EG current";

        public const ushort s_Egc2VoltageId = 342;
        public const string s_Egc2VoltageName = "2C EG voltage";

        public const ushort s_Egc2ActivationDateId = 343;
        public const string s_Egc2ActivationDateName = "2C EG cartridge activation date";

        /// <summary>
        /// 606 is 0x025E, between the EGC1 and EG3 expiration dates.
        /// </summary>
        public const ushort s_Egc2ExpirationDateId = 606;
        public const string s_Egc2ExpirationDateName = "EG2 cartridge expiration date";

        public const ushort s_Egc2UnadjustedConcId = 344;
        public const string s_Egc2UnadjustedConcName = "2C EG unadjusted concentration";

        public const ushort s_Egc2FineDacId = 346;
        public const string s_Egc2FineDacName = "2C EG fine DAC";

        public const ushort s_Egc2CoarseDacId = 347;
        public const string s_Egc2CoarseDacName = "2C EG coarse DAC";

        public const ushort s_Egc2OffsetCalModeId = 348;
        public const string s_Egc2OffsetCalModeName = "2C EG offset cal mode";

        /// <summary>
        /// 358 is 0x0166, following EGC2's ADC slope factory at 0x0165.
        /// </summary>
        public const ushort s_Suppressor2OptionId = 358;
        public const string s_Suppressor2OptionName = "SU2 option";

        public const ushort s_Suppressor2DetModeId = 359;
        public const string s_Suppressor2DetModeName = "SU2 detection mode";

        public const ushort s_Suppressor2TypeId = 360;
        public const string s_Suppressor2TypeName = "SU2 type";

        public const ushort s_Suppressor2CurrentSetPointId = 361;
        public const string s_Suppressor2CurrentSetPointName = "SU2 current set point";

        public const ushort s_Suppressor2ModeId = 362;
        public const string s_Suppressor2ModeName = "SU2 mode";

        public const ushort s_Suppressor2VoltageId = 363;
        public const string s_Suppressor2VoltageName = "SU2 voltage";

        public const ushort s_Suppressor2MeasuredCurrentId = 364;
        public const string s_Suppressor2MeasuredCurrentName = "SU2 current actual";

        /// <summary>
        /// 761 and 763 hold suppressor 2's counts. They are interleaved with suppressor 1's 760 and
        /// 762.
        /// </summary>
        public const ushort s_Suppressor2InjectionCountsId = 761;
        public const string s_Suppressor2InjectionCountsName = "SU2 injection counts";

        public const ushort s_Suppressor2MaxDataSeenId = 763;
        public const string s_Suppressor2MaxDataSeenName = "SU2 max current/voltage seen";

        /// <summary>
        /// 557 is 0x022D, separate from the suppressor 2 current set point at 361.
        /// </summary>
        public const ushort s_Suppressor2VoltageSetPointId = 557;
        public const string s_Suppressor2VoltageSetPointName = "SU2 voltage set point";

        public const ushort s_Suppressor2PowerModeId = 624;
        public const string s_Suppressor2PowerModeName = "SU2 power mode";

        /// <summary>
        /// 617 is 0x0269. The serial and lot literals 0x026A and 0x026B follow, and then the
        /// product type at 620 (0x026C).
        /// </summary>
        public const ushort s_Suppressor2ProductIdId = 617;
        public const string s_Suppressor2ProductIdName = "SU2 1-wire product ID";

        public const ushort s_Suppressor2ProductTypeId = 620;
        public const string s_Suppressor2ProductTypeName = "SU2 1-wire product type";

        /// <summary>
        /// 375 to 377 follow CRTC2's option at 374. The current limit literal is 0x017A (378).
        /// </summary>
        public const ushort s_CrTc2ModeId = 375;
        public const string s_CrTc2ModeName = "2C CRTC2 mode";

        public const ushort s_CrTc2InstCurrentId = 376;
        public const string s_CrTc2InstCurrentName = "2C CRTC2 current";

        public const ushort s_CrTc2InstVoltageId = 377;
        public const string s_CrTc2InstVoltageName = "2C CRTC2 voltage actual";

        public const ushort s_CrTc2InjectionCountsId = 765;
        public const string s_CrTc2InjectionCountsName = "2C CRTC2 injection counts";

        public const ushort s_CrTc2MaxCurrentSeenId = 767;
        public const string s_CrTc2MaxCurrentSeenName = "2C CRTC2 max current seen";

        /// <summary>
        /// 403 is 0x0193, one above the PS21 option literal 0x0192. The ids up to the PS21 voltage
        /// at 410 are consecutive.
        /// </summary>
        public const ushort s_Ps21ModeId = 403;
        public const string s_Ps21ModeName = "PS21 PS mode";

        public const ushort s_Ps21CurrentLimitId = 404;
        public const string s_Ps21CurrentLimitName = "PS21 current limit";

        public const ushort s_Ps21VoltageLimitId = 405;
        public const string s_Ps21VoltageLimitName = "PS21 voltage limit";

        public const ushort s_Ps21PowerLimitId = 406;
        public const string s_Ps21PowerLimitName = "PS21 power limit";

        public const ushort s_Ps21CurrentSetPointId = 407;
        public const string s_Ps21CurrentSetPointName = "PS21 current set point";

        public const ushort s_Ps21VoltageSetPointId = 408;
        public const string s_Ps21VoltageSetPointName = "PS21 voltage set point";

        public const ushort s_Ps21CurrentId = 409;
        public const string s_Ps21CurrentName = "PS21 current";

        public const ushort s_Ps21VoltageId = 410;
        public const string s_Ps21VoltageName = "PS21 voltage";


        /// <summary>
        /// 412 is 0x019C, one above the PS22 option literal 0x019B. The PS22 voltage at 419 is
        /// followed by the DAC literal 0x01A4.
        /// </summary>
        public const ushort s_Ps22ModeId = 412;
        public const string s_Ps22ModeName = "PS22 PS mode";

        public const ushort s_Ps22CurrentLimitId = 413;
        public const string s_Ps22CurrentLimitName = "PS22 current limit";

        public const ushort s_Ps22VoltageLimitId = 414;
        public const string s_Ps22VoltageLimitName = "PS22 voltage limit";

        public const ushort s_Ps22PowerLimitId = 415;
        public const string s_Ps22PowerLimitName = "PS22 power limit";

        public const ushort s_Ps22CurrentSetPointId = 416;
        public const string s_Ps22CurrentSetPointName = "PS22 current set point";

        public const ushort s_Ps22VoltageSetPointId = 417;
        public const string s_Ps22VoltageSetPointName = "PS22 voltage set point";

        public const ushort s_Ps22CurrentId = 418;
        public const string s_Ps22CurrentName = "PS22 current";

        public const ushort s_Ps22VoltageId = 419;
        public const string s_Ps22VoltageName = "PS22 voltage";

        /// <summary>
        /// 430 is 0x01AE, one above the auxiliary pump 1 option literal 0x01AD. 435 is its last id.
        /// </summary>
        public const ushort s_AuxiliaryPump1FlowRateId = 430;
        public const string s_AuxiliaryPump1FlowRateName = "SW pump flow rate";

        public const ushort s_AuxiliaryPump1ModeId = 431;
        public const string s_AuxiliaryPump1ModeName = "SW pump mode";

        public const ushort s_AuxiliaryPump1OnDurationId = 432;
        public const string s_AuxiliaryPump1OnDurationName = "SW pump on duration";

        public const ushort s_AuxiliaryPump1OffDurationId = 433;
        public const string s_AuxiliaryPump1OffDurationName = "SW pump off duration";

        public const ushort s_AuxiliaryPump1SignalFrequencyId = 434;
        public const string s_AuxiliaryPump1SignalFrequencyName = "SW pump signal frequency";

        public const ushort s_AuxiliaryPump1SignalDutyCycleId = 435;
        public const string s_AuxiliaryPump1SignalDutyCycleName = "SW pump signal duty cycle";

        /// <summary>
        /// 437 is 0x01B5, one above the pump 2 option literal 0x01B4. 440 is its last id.
        /// </summary>
        public const ushort s_AuxiliaryPump2FlowRateId = 437;
        public const string s_AuxiliaryPump2FlowRateName = "PP2 flow rate";

        public const ushort s_AuxiliaryPump2ModeId = 438;
        public const string s_AuxiliaryPump2ModeName = "PP2 mode";

        public const ushort s_AuxiliaryPump2OnDurationId = 439;
        public const string s_AuxiliaryPump2OnDurationName = "PP2 on duration";

        public const ushort s_AuxiliaryPump2OffDurationId = 440;
        public const string s_AuxiliaryPump2OffDurationName = "PP2 off duration";

        /// <summary>
        /// 448 is 0x01C0. The dictionary reads it with Get only.
        /// </summary>
        public const ushort s_OperatingModeId = 448;
        public const string s_OperatingModeName = "SYS mode";

        /// <summary>
        /// 451 is 0x01C3 and is Get-only. The leak abort id 454 (0x01C6) is a pair.
        /// </summary>
        public const ushort s_LeakStatusId = 451;
        public const string s_LeakStatusName = "SYS leak";

        public const ushort s_LeakAbortId = 454;
        public const string s_LeakAbortName = "SYS leak abort";

        /// <summary>
        /// 458 is 0x01CA, directly after the pressure unit literal 0x01C9.
        /// </summary>
        public const ushort s_EluentBottleLevelId = 458;
        public const string s_EluentBottleLevelName = "SYS eluent bottle level";

        public const ushort s_AmbientTempId = 460;
        public const string s_AmbientTempName = "SYS ambient temp";

        /// <summary>
        /// 461 and 462 are Get-only option ids. They are followed by memory access at 463.
        /// </summary>
        public const ushort s_EgDegasOptionId = 461;
        public const string s_EgDegasOptionName = "SYS EG degas option";

        public const ushort s_CrdOptionId = 462;
        public const string s_CrdOptionName = "SYS CRD option";

        /// <summary>
        /// 463 is 0x01CF. The valve wear counter literals start at 0x01D0.
        /// </summary>
        public const ushort s_MemoryAccessId = 463;
        public const string s_MemoryAccessName = "En/disable memory access";

        /// <summary>
        /// 505 is 0x01F9. RFID status follows at 0x01FA.
        /// </summary>
        public const ushort s_RfOptionId = 505;
        public const string s_RfOptionName = "Rfid option";

        /// <summary>
        /// 682 is 0x02AA. The save command literal 0x02AB is the next id and is Set-only.
        /// </summary>
        public const ushort s_OneWireReadyId = 682;
        public const string s_OneWireReadyName = "1-wire data ready";

        #region Command Dictionary

        /// <summary>
        /// Firmware commands according to the command specification list.
        /// </summary>
        public readonly static IDictionary<CommandId, IEnumerable<IFirmwareCommandInfo>> s_Dictionary =
            new Dictionary<CommandId, IEnumerable<IFirmwareCommandInfo>>
            {
            { CommandId.None , null },
            { CommandId.Connect, FirmwareCommandInfo.CreateSingle(CommandType.Handshake, 0x0001, "connect")},
            { CommandId.AutoResponseMode, FirmwareCommandInfo.CreateSingle(CommandType.Handshake, 0x0003, "auto response mode") },

            { CommandId.CdOffsetDummyLoadCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0000, "CD offset & dummy load calibration") },
            { CommandId.CdSlopeCellConstantCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0001, "CD slope & cell constant calibration") },
            { CommandId.EdPhElectronicOffsetCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0002, "ED pH electronic offset calibration") },
            { CommandId.EdPhElectronicSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0003, "ED pH electronic slope calibration") },
            { CommandId.EdPhOffsetCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0004, "ED pH offset calibration") },
            { CommandId.EdPhSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0005, "ED pH slope calibration") },
            { CommandId.ColumnTC1Cal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0006, "Column heater calibration") },
            { CommandId.ColumnTC2Cal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0007, "Column heater 2 calibration") },
            { CommandId.CompartmentTCCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0008, "Thermal compartment calibration") },
            { CommandId.EgSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0009, "3C EG slope calibration") },
            { CommandId.Eg3SlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000A, "3C EG3 slope calibration") },
            { CommandId.SuppressorSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000B, "3C Suppressor slope calibration") },
            { CommandId.CrtcSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000C, "3C CRTC slope calibration") },
            { CommandId.Eg2SlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000D, "2C EG2 slope calibration") },
            { CommandId.Suppressor2SlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000E, "2C/1C Suppressor slope calibration") },
            { CommandId.Crtc2SlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x000F, "2C CRTC2 slope calibration") },
            { CommandId.Ps22SlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0010, "PS22 slope calibration") },
            { CommandId.PumpDegasSlopeCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0011, "Pump degas slope calibration") },
            { CommandId.PumpDegasOffsetCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0012, "Pump degas offset calibration") },
            { CommandId.PumpDegasFieldCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0013, "Pump degas field calibration") },
            { CommandId.QdCellRange1, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0014, "QD cell Range 1 slope/offset calibration") },
            { CommandId.QdCellCoarseCal, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0015, "QD cell DAC calibration") },
            { CommandId.QdCellRange2, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0017, "QD cell Range 2 slope/offset calibration") },
            { CommandId.QdCellRange3, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0018, "QD cell Range 3 slope/offset calibration") },
            { CommandId.QdCellRange4, FirmwareCommandInfo.CreateSingle(CommandType.Control, 0x0019, "QD cell Range 4 slope/offset calibration") },

            { CommandId.SppressorBlockData, FirmwareCommandInfo.CreateSingle(CommandType.Read, 0x0032, "Read suppressor 1 user data blocks")},
            { CommandId.Sppressor2BlockData, FirmwareCommandInfo.CreateSingle(CommandType.Read, 0x0033, "Read suppressor 2 user data blocks")},
            { CommandId.Crtc1BlockData, FirmwareCommandInfo.CreateSingle(CommandType.Read, 0x0034, "Read CRTC 1 user data blocks")},
            { CommandId.Crtc2BlockData, FirmwareCommandInfo.CreateSingle(CommandType.Read, 0x0035, "Read CRTC 2 user data blocks")},

            { CommandId.SerialNumber, FirmwareCommandInfo.CreatePair(s_SerialNumberId, s_SerialNumberName) },
            { CommandId.FirmwareMajorVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_MajorVersionId, s_MajorVersionName)},
            { CommandId.FirmwareMinorVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_MinorVersionId, s_MinorVersionName)},
            { CommandId.FirmwareBuildVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_BuildVersionId, s_BuildVersionName)},
            { CommandId.BootBlockMajorVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_BootBlockMajorVersionId, s_BootBlockMajorVersionName)},
            { CommandId.BootBlockMinorVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_BootBlockMinorVersionId, s_BootBlockMinorVersionName)},
            { CommandId.BootBlockBuildVersion, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_BootBlockBuildVersionId, s_BootBlockBuildVersionName)},
            { CommandId.BootBlockIdString, FirmwareCommandInfo.CreateSingle(
                CommandType.Get, s_BootBlockId, s_BootBlockIdName)},
            { CommandId.BootBlockUniqueId, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0008, "bbid")},
            { CommandId.LoadInjectValveOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0009, "LIV option") },
            { CommandId.LoadInjectValveType, FirmwareCommandInfo.CreatePair(0x000A, "LIV type") },
            { CommandId.LoadInjectValveSetPos, FirmwareCommandInfo.CreatePair(0x000B, "LIV set position") },
            { CommandId.LoadInjectValveActualPos, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x000C, "LIV actual position") },
            { CommandId.HighPressureValve1Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x000D, "HPV 1 option") },
            { CommandId.HighPressureValve1Type, FirmwareCommandInfo.CreatePair(0x000E, "HPV 1 type") },
            { CommandId.HighPressureValve1SetPos, FirmwareCommandInfo.CreatePair(0x000F, "HPV 1 set position") },
            { CommandId.HighPressureValve1ActualPos, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0010, "HPV 1 position") },
            { CommandId.LowPressureValve1Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0011, "LPV 1 option") },
            { CommandId.LowPressureValve1Mode, FirmwareCommandInfo.CreatePair(0x0012, "LPV 1 mode") },
            { CommandId.LowPressureValve2Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0013, "LPV 2 option") },
            { CommandId.LowPressureValve2Mode, FirmwareCommandInfo.CreatePair(0x0014, "LPV 2 mode") },
            { CommandId.AnalogOut1Polarity, FirmwareCommandInfo.CreatePair(0x0015, "AOUT 1 polarity") },
            { CommandId.AnalogOut1Source, FirmwareCommandInfo.CreatePair(0x0016, "AOUT 1 source") },
            { CommandId.AnalogOut1Offset, FirmwareCommandInfo.CreatePair(0x0017, "AOUT 1 offset") },
            { CommandId.AnalogOut1Range, FirmwareCommandInfo.CreatePair(0x0018, "AOUT 1 range") },
            { CommandId.AnalogOut1Mark, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0019,"AOUT 1 mark") },
            { CommandId.AnalogOut1Calib, FirmwareCommandInfo.CreatePair(0x001A, "AOUT 1 cal") },
            { CommandId.AnalogOut2Polarity, FirmwareCommandInfo.CreatePair(0x001B, "AOUT 2 polarity") },
            { CommandId.AnalogOut2Source, FirmwareCommandInfo.CreatePair(0x001C, "AOUT 2 source") },
            { CommandId.AnalogOut2Offset, FirmwareCommandInfo.CreatePair(0x001D, "AOUT 2 offset") },
            { CommandId.AnalogOut2Range, FirmwareCommandInfo.CreatePair(0x001E, "AOUT 2 range") },
            { CommandId.AnalogOut2Mark, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x001F, "AOUT 2 mark") },
            { CommandId.AnalogOut2Calib, FirmwareCommandInfo.CreatePair(0x0020, "AOUT 2 cal") },
            { CommandId.TtlInput1Mode, FirmwareCommandInfo.CreatePair(0x0021, "TTLIN 1 mode") },
            { CommandId.TtlInput1Function, FirmwareCommandInfo.CreatePair(0x0022, "TTLIN 1 function") },
            { CommandId.TtlInput1State, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0023, "TTLIN 1 state") },
            { CommandId.TtlInput2Mode, FirmwareCommandInfo.CreatePair(0x0024, "TTLIN 2 mode") },
            { CommandId.TtlInput2Function, FirmwareCommandInfo.CreatePair(0x0025, "TTLIN 2 function") },
            { CommandId.TtlInput2State, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0026, "TTLIN 2 state") },
            { CommandId.TtlInput3Mode, FirmwareCommandInfo.CreatePair(0x0027, "TTLIN 3 mode") },
            { CommandId.TtlInput3Function, FirmwareCommandInfo.CreatePair(0x0028, "TTLIN 3 function") },
            { CommandId.TtlInput3State, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0029, "TTLIN 3 state") },
            { CommandId.TtlInput4Mode, FirmwareCommandInfo.CreatePair(0x002A, "TTLIN 4 mode") },
            { CommandId.TtlInput4Function, FirmwareCommandInfo.CreatePair(0x002B, "TTLIN 4 function") },
            { CommandId.TtlInput4State, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x002C, "TTLIN 4 state") },
            { CommandId.TtlOutput1State, FirmwareCommandInfo.CreatePair(0x002D, "TTLOUT 1 state") },
            { CommandId.TtlOutput2State, FirmwareCommandInfo.CreatePair(0x002E, "TTLOUT 2 state") },
            { CommandId.RlayOutput1State, FirmwareCommandInfo.CreatePair(0x002F, "RLYOUT 1 state") },
            { CommandId.RlayOutput1Function, FirmwareCommandInfo.CreatePair(s_Rlay1FunctionId, s_Rlay1Function) },
            { CommandId.RlayOutput2State, FirmwareCommandInfo.CreatePair(0x0031, "RLYOUT 2 state") },
            { CommandId.RlayOutput2Function, FirmwareCommandInfo.CreatePair(s_Rlay2FunctionId, s_Rlay2Function) },
            { CommandId.CdOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0033, "CD option") },
            { CommandId.CdSerialNo, FirmwareCommandInfo.CreatePair(s_CdSerialNumberId, s_CdSerialNumberName) },
            { CommandId.CdModelVariant, FirmwareCommandInfo.CreatePair(0x0035, "CD Id") },
            { CommandId.CdConductivity, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0036, "CD conductivity") },
            { CommandId.CdTotalConductivity, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0037, "CD total conductivity") },
            { CommandId.CdRiseTime, FirmwareCommandInfo.CreatePair(0x0038, "CD rise time") },
            { CommandId.CdCellControl, FirmwareCommandInfo.CreatePair(0x0039, "CD control") },
            { CommandId.CdCellConstantCurrent, FirmwareCommandInfo.CreatePair(0x003A, "CD constant current") },
            { CommandId.CdCellConstantPrevious, FirmwareCommandInfo.CreatePair(0x003B, "CD constant previous") },
            { CommandId.CdCellConstantFactory, FirmwareCommandInfo.CreatePair(0x003C, "CD constant factory") },
            { CommandId.CdTempCompensation, FirmwareCommandInfo.CreatePair(0x003D, "CD temp compensation") },
            { CommandId.CdDataRate, FirmwareCommandInfo.CreatePair(0x003F, "CD data rate") },
            { CommandId.CdAutoZero, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0040, "CD auto zero") },
            { CommandId.CdFlushBuffer, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0041, "CD flush buffer") },
            { CommandId.CdFineOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0042, "CD fine offset current") },
            { CommandId.CdFineOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0043, "CD fine offset previous") },
            { CommandId.CdFineOffsetFactory, FirmwareCommandInfo.CreatePair(0x0044, "CD fine offset factory") },
            { CommandId.CdFineSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0045, "CD fine slope current") },
            { CommandId.CdFineSlopePrevious, FirmwareCommandInfo.CreatePair(0x0046,"CD fine slope previous") },
            { CommandId.CdFineSlopeFactory, FirmwareCommandInfo.CreatePair(0x0047,"CD fine slope factory") },
            { CommandId.CdMidOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0048, "CD mid offset current") },
            { CommandId.CdMidOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0049, "CD mid offset previous") },
            { CommandId.CdMidOffsetFactory, FirmwareCommandInfo.CreatePair(0x004A, "CD mid offset factory") },
            { CommandId.CdMidSlopeCurrent, FirmwareCommandInfo.CreatePair(0x004B, "CD mid slope current") },
            { CommandId.CdMidSlopePrevious, FirmwareCommandInfo.CreatePair(0x004C, "CD mid slope previous") },
            { CommandId.CdMidSlopeFactory, FirmwareCommandInfo.CreatePair(0x004D, "CD mid slope factory") },
            { CommandId.CdCoarseOffsetCurrent, FirmwareCommandInfo.CreatePair(0x004E, "CD coarse offset current") },
            { CommandId.CdCoarseOffsetPrevious, FirmwareCommandInfo.CreatePair(0x004F, "CD coarse offset previous") },
            { CommandId.CdCoarseOffsetFactory, FirmwareCommandInfo.CreatePair(0x0050,"CD coarse offset factory") },
            { CommandId.CdCoarseSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0051, "CD coarse slope current") },
            { CommandId.CdCoarseSlopePrevious, FirmwareCommandInfo.CreatePair(0x0052, "CD coarse slope previous") },
            { CommandId.CdCoarseSlopeFactory, FirmwareCommandInfo.CreatePair(0x0053, "CD coarse slope factory") },
            { CommandId.CdDataPolarity, FirmwareCommandInfo.CreatePair(0x0054, "CD data polarity") },
            { CommandId.CellTcOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0055, "CDC heater option") },
            { CommandId.CellTcMode, FirmwareCommandInfo.CreatePair(0x0056, "CDC heater mode") },
            { CommandId.CellTcSetPoint, FirmwareCommandInfo.CreatePair(0x0057, "CDC heater set temperature") },
            { CommandId.CellTcActual, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0058, "CDC heater temperature") },
            { CommandId.CellTcStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0059, "CDC heater status") },
            { CommandId.CellTcControl, FirmwareCommandInfo.CreatePair(0x005A, "CDC heater control") },
            { CommandId.EdOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0061, "ED option") },
            { CommandId.EdSerialNo, FirmwareCommandInfo.CreatePair(s_EdSerialNumberId, s_EdSerialNumberName) },
            { CommandId.EdModelVariant, FirmwareCommandInfo.CreatePair(0x0063, "ED Id") },
            { CommandId.EdElectrodeStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0064, "ED electrode status") },
            { CommandId.EdCellpH, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0065, "ED pH") },
            { CommandId.EdReferenceElectrode, FirmwareCommandInfo.CreatePair(0x0066, "ED reference type") },
            { CommandId.EdReferenceElectrodeStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0067, "ED reference status") },
            { CommandId.EdPdHControl, FirmwareCommandInfo.CreatePair(0x0068, "ED PdH control") },
            { CommandId.EdCellControl, FirmwareCommandInfo.CreatePair(0x0069, "ED control") },
            { CommandId.EdDataRate, FirmwareCommandInfo.CreatePair(0x006A, "ED data rate") },
            { CommandId.EdRiseTime, FirmwareCommandInfo.CreatePair(0x006D, "ED rise time") },
            { CommandId.EdWaveform, FirmwareCommandInfo.CreatePair(0x006E, "ED waveform") },
            { CommandId.EdAutoZero, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0071, "ED autozero") },
            { CommandId.EdFlushBuffer, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0072, "ED flush buffer") },
            { CommandId.EdpHElectronicOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0073, "ED pH elect offset current") },
            { CommandId.EdpHElectronicOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0074, "ED pH elect offset previous") },
            { CommandId.EdpHElectronicOffsetFactory, FirmwareCommandInfo.CreatePair(0x0075, "ED pH elect offset factory") },
            { CommandId.EdpHElectronicSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0076, "ED pH elect slope current") },
            { CommandId.EdpHElectronicSlopePrevious, FirmwareCommandInfo.CreatePair(0x0077, "ED pH elect slope previous") },
            { CommandId.EdpHElectronicSlopeFactory, FirmwareCommandInfo.CreatePair(0x0078, "ED pH elect slope factory") },
            { CommandId.EdpHCalibrationResult, FirmwareCommandInfo.CreatePair(0x0079, "ED pH cal result") },
            { CommandId.EdpHOffsetCurrent, FirmwareCommandInfo.CreatePair(0x007A, "ED pH offset current") },
            { CommandId.EdpHOffsetPrevious, FirmwareCommandInfo.CreatePair(0x007B, "ED pH offset previous") },
            { CommandId.EdpHSlopeCurrent, FirmwareCommandInfo.CreatePair(0x007C, "ED pH slope current") },
            { CommandId.EdpHSlopePrevious, FirmwareCommandInfo.CreatePair(0x007D, "ED pH slope previous") },
            { CommandId.EdRunningWaveformNumber, FirmwareCommandInfo.CreatePair(0x007E, "ED waveform number") },
            { CommandId.EdRunningWaveform, FirmwareCommandInfo.CreatePair(0x007F, "ED current running waveform") },
            { CommandId.QdOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0080, "QD option") },
            { CommandId.QdSerialNo, FirmwareCommandInfo.CreatePair(s_QdSerialNumberId, s_QdSerialNumberName) },
            { CommandId.QdModelVariant, FirmwareCommandInfo.CreatePair(0x0082, "QD Id") },
            { CommandId.QdCurrent, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0083, "QD current") },
            { CommandId.QdTotalCurrent, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0084, "QD total current") },
            { CommandId.QdRiseTime, FirmwareCommandInfo.CreatePair(0x0085, "QD rise time") },
            { CommandId.QdCellControl, FirmwareCommandInfo.CreatePair(0x0086, "QD control") },
            { CommandId.QdVoltage, FirmwareCommandInfo.CreatePair(0x0087, "QD voltage") },
            { CommandId.QdTempCompensation, FirmwareCommandInfo.CreatePair(0x0088, "QD temperature compensation") },
            { CommandId.QdDataRate, FirmwareCommandInfo.CreatePair(0x008A, "QD data rate") },
            { CommandId.QdAutoZero, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x008B, "QD auto zero") },
            { CommandId.QdFlushBuffer, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x008C, "QD flush buffer") },
            { CommandId.QdVoltageDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x008D, "QD voltage DAC offset current") },
            { CommandId.QdVoltageDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x008E, "QD voltage DAC offset previous") },
            { CommandId.QdVoltageDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x008F, "QD voltage DAC offset factory") },
            { CommandId.QdVoltageDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0090, "QD voltage DAC slope current") },
            { CommandId.QdVoltageDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0091, "QD voltage DAC slope previous") },
            { CommandId.QdVoltageDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0092, "QD voltage DAC slope factory") },
            { CommandId.QdFineOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0093, "QD fine offset current") },
            { CommandId.QdFineOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0094, "QD fine offset previous") },
            { CommandId.QdFineOffsetFactory, FirmwareCommandInfo.CreatePair(0x0095, "QD fine offset factory") },
            { CommandId.QdFineSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0096, "QD fine slope current") },
            { CommandId.QdFineSlopePrevious, FirmwareCommandInfo.CreatePair(0x0097, "QD fine slope previous") },
            { CommandId.QdFineSlopeFactory, FirmwareCommandInfo.CreatePair(0x0098, "QD fine slope factory") },
            { CommandId.QdMidOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0099, "QD medium offset current") },
            { CommandId.QdMidOffsetPrevious, FirmwareCommandInfo.CreatePair(0x009A, "QD medium offset previous") },
            { CommandId.QdMidOffsetFactory, FirmwareCommandInfo.CreatePair(0x009B, "QD medium offset factory") },
            { CommandId.QdMidSlopeCurrent, FirmwareCommandInfo.CreatePair(0x009C, "QD medium slope current") },
            { CommandId.QdMidSlopePrevious, FirmwareCommandInfo.CreatePair(0x009D, "QD medium slope previous") },
            { CommandId.QdMidSlopeFactory, FirmwareCommandInfo.CreatePair(0x009E, "QD medium slope factory") },
            { CommandId.QdCoarseOffsetCurrent, FirmwareCommandInfo.CreatePair(0x009F, "QD coarse offset current") },
            { CommandId.QdCoarseOffsetPrevious, FirmwareCommandInfo.CreatePair(0x00A0, "QD coarse offset previous") },
            { CommandId.QdCoarseOffsetFactory, FirmwareCommandInfo.CreatePair(0x00A1, "QD coarse offset factory") },
            { CommandId.QdCoarseSlopeCurrent, FirmwareCommandInfo.CreatePair(0x00A2, "QD coarse slope current") },
            { CommandId.QdCoarseSlopePrevious, FirmwareCommandInfo.CreatePair(0x00A3, "QD coarse slope previous") },
            { CommandId.QdCoarseSlopeFactory, FirmwareCommandInfo.CreatePair(0x00A4, "QD coarse slope factory") },
            { CommandId.QdExtendedOffsetCurrent, FirmwareCommandInfo.CreatePair(0x00A5, "QD extended offset current") },
            { CommandId.QdExtendedOffsetPrevious, FirmwareCommandInfo.CreatePair(0x00A6, "QD extended offset previous") },
            { CommandId.QdExtendedOffsetFactory, FirmwareCommandInfo.CreatePair(0x00A7, "QD extended offset factory") },
            { CommandId.QdExtendedSlopeCurrent, FirmwareCommandInfo.CreatePair(0x00A8, "QD extended slope current") },
            { CommandId.QdExtendedSlopePrevious, FirmwareCommandInfo.CreatePair(0x00A9, "QD extended slope previous") },
            { CommandId.QdExtendedSlopeFactory, FirmwareCommandInfo.CreatePair(0x00AA, "QD extended slope factory") },
            { CommandId.QdCSerialNo, FirmwareCommandInfo.CreatePair(0x00AB, "QD cell serial number") },
            { CommandId.QdCActivationDate, FirmwareCommandInfo.CreatePair(0x00AC, "QD cell activation date") },
            { CommandId.QdCRunningHours, FirmwareCommandInfo.CreatePair(0x00AD, "QD cell running hours") },
            { CommandId.QdCConnectStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00AE, "QD cell connection status") },
            { CommandId.QdDataPolarity, FirmwareCommandInfo.CreatePair(0x00AF, "QD data polarity") },
            { CommandId.QdRequestedVoltage, FirmwareCommandInfo.CreatePair(0x00B0, "QD requested voltage") },
            { CommandId.PumpMode, FirmwareCommandInfo.CreatePair(0x00B1, "pump mode") },
            { CommandId.FlowRate, FirmwareCommandInfo.CreatePair(0x00B2, "flow rate") },
            { CommandId.PressureUpperLimit, FirmwareCommandInfo.CreatePair(s_PressureUpperLimitId, s_PressureUpperLimitName) },
            { CommandId.PressureLowerLimit, FirmwareCommandInfo.CreatePair(s_PressureLowerLimitId, s_PressureLowerLimitName) },
            { CommandId.PressureInstantaneous, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_PressureInstantaneousId, s_PressureInstantaneousName) },
            { CommandId.PumpCheck, FirmwareCommandInfo.CreatePair(s_PumpCheckId, s_PumpCheckName) },
            { CommandId.PumpPrimeFlowRate, FirmwareCommandInfo.CreatePair(s_PumpPrimeFlowRateId, s_PumpPrimeFlowRateName) },
            { CommandId.PumpPrimeDuration, FirmwareCommandInfo.CreatePair(s_PumpPrimeDurationId ,s_PumpPrimeDurationName) },
            { CommandId.PumpSerialNumber, FirmwareCommandInfo.CreatePair(s_PumpSerialNumberId, s_PumpSerialNumberName) },
            
            { CommandId.PumpDegasOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00BA, "LP degas option") },
            { CommandId.PumpDegasStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_PumpDegasStatusId, s_PumpDegasStatusName) },
            { CommandId.PumpDegasMode, FirmwareCommandInfo.CreatePair(s_PumpDegasModeId, s_PumpDegasModeName) },
            { CommandId.ColumnTcSerialNumber, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00C5, "CH serial number") },
            { CommandId.ColumnTcMode, FirmwareCommandInfo.CreatePair(0x00C6, "CH mode") },
            { CommandId.ColumnTcSetPoint, FirmwareCommandInfo.CreatePair(0x00C7, "CH set temperature") },
            { CommandId.ColumnTcActual, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00C8, "CH temperature") },
            { CommandId.ColumnTcStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00C9, "CH status") },
            { CommandId.ColumnTcControl, FirmwareCommandInfo.CreatePair(0x00CA, "CH control") },
            { CommandId.ColumnTcOffset1Current, FirmwareCommandInfo.CreatePair(0x00CB, "CH offset current 1") },
            { CommandId.ColumnTcOffset1Previous, FirmwareCommandInfo.CreatePair(0x00CC, "CH offset previous 1") },
            { CommandId.ColumnTcOffset1Factory, FirmwareCommandInfo.CreatePair(0x00CD, "CH offset factory 1") },
            { CommandId.ColumnTcSlope1Current, FirmwareCommandInfo.CreatePair(0x00CE, "CH slope current 1") },
            { CommandId.ColumnTcSlope1Previous, FirmwareCommandInfo.CreatePair(0x00CF, "CH slope previous 1") },
            { CommandId.ColumnTcSlope1Factory, FirmwareCommandInfo.CreatePair(0x00D0, "CH slope factory 1") },
            { CommandId.ColumnTcOffset2Current, FirmwareCommandInfo.CreatePair(0x00D1, "CH offset current 2") },
            { CommandId.ColumnTcOffset2Previous, FirmwareCommandInfo.CreatePair(0x00D2, "CH offset previous 2") },
            { CommandId.ColumnTcOffset2Factory, FirmwareCommandInfo.CreatePair(0x00D3, "CH offset factory 2") },
            { CommandId.ColumnTcSlope2Current, FirmwareCommandInfo.CreatePair(0x00D4, "CH slope current 2") },
            { CommandId.ColumnTcSlope2Previous, FirmwareCommandInfo.CreatePair(0x00D5, "CH slope previous 2") },
            { CommandId.ColumnTcSlope2Factory, FirmwareCommandInfo.CreatePair(0x00D6, "CH slope factory 2") },
            { CommandId.ColumnTcDisplay, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00D7, "CH display temp") },
            { CommandId.ColumnTcDoorSwitchSensor, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_ColumnCompartmentDoorId, s_ColumnCompartmentDoorName) },
            { CommandId.ColumnTcCoefficientLow, FirmwareCommandInfo.CreatePair(0x0219, "CH coefficient low") },
            { CommandId.ColumnTcOffsetLow, FirmwareCommandInfo.CreatePair(0x021A, "CH offset low") },
            { CommandId.ColumnTcCoefficientHigh, FirmwareCommandInfo.CreatePair(0x021B, "CH coefficient high") },
            { CommandId.ColumnTcOffsetHigh, FirmwareCommandInfo.CreatePair(0x021C, "CH offset high") },
            { CommandId.CompartmentTcOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00D9, "TC option") },
            { CommandId.CompartmentTcMode, FirmwareCommandInfo.CreatePair(0x00DA, "TC mode") },
            { CommandId.CompartmentTcSetPoint, FirmwareCommandInfo.CreatePair(0x00DB, "TC set temperature") },
            { CommandId.CompartmentTcActual, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00DC, "TC temperature") },
            { CommandId.CompartmentTcStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00DD, "TC status") },
            { CommandId.CompartmentTcControl, FirmwareCommandInfo.CreatePair(0x00DE, "TC control") },
            { CommandId.CompartmentTcOffsetCurrent, FirmwareCommandInfo.CreatePair(0x00DF, "TC offset current") },
            { CommandId.CompartmentTcOffsetPrevious, FirmwareCommandInfo.CreatePair(0x00E0, "TC offset previous") },
            { CommandId.CompartmentTcOffsetFactory, FirmwareCommandInfo.CreatePair(0x00E1, "TC offset factory") },
            { CommandId.CompartmentTcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x00E2, "TC slope current") },
            { CommandId.CompartmentTcSlopePrevious, FirmwareCommandInfo.CreatePair(0x00E3, "TC slope previous") },
            { CommandId.CompartmentTcSlopeFactory, FirmwareCommandInfo.CreatePair(0x00E4, "TC slope factory") },
            { CommandId.CompartmentTcControlFrequency, FirmwareCommandInfo.CreatePair(0x00E5, "TC control frequency") },
            { CommandId.CompartmentTcManualOverride, FirmwareCommandInfo.CreatePair(0x00E6, "TC manual override") },
            { CommandId.CompartmentTcFrontFanControl, FirmwareCommandInfo.CreatePair(0x00E7, "TC front fan control") },
            { CommandId.CompartmentTcRearFanControl, FirmwareCommandInfo.CreatePair(0x00E8, "TC rear fan control") },
            { CommandId.CompartmentTcDoorSwitchSensor, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_DetectorCompartmentDoorId, s_DetectorCompartmentDoorName) },

            { CommandId.ThreeChannelBoardOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00EA, "3C option") },
            { CommandId.ThreeChannelBoardSerialNo, FirmwareCommandInfo.CreatePair(s_3CSerialNumberId, s_3CSerialNumberName) },
            { CommandId.Egc1Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc1OptionId, s_Egc1OptionName) },
            { CommandId.Egc1Type, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc1TypeId, s_Egc1TypeName) },
            { CommandId.Egc1IonCount, FirmwareCommandInfo.CreatePair(s_Egc1IonCountId, s_Egc1IonCountName) },
            { CommandId.Egc1Number, FirmwareCommandInfo.CreatePair(s_Egc1NumberId, s_Egc1NumberName) },
            { CommandId.Egc1Mode, FirmwareCommandInfo.CreatePair(s_Egc1ModeId, s_Egc1ModeName) },
            { CommandId.Egc1GradientConc, FirmwareCommandInfo.CreatePair(0x00F2, "3C EG concentration gradient") },
            { CommandId.Egc1InstantaneousConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc1InstantaneousConcId, s_Egc1InstantaneousConcName) },
            { CommandId.Egc1Current, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc1CurrentId, s_Egc1CurrentName) },
            { CommandId.Egc1Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc1VoltageId, s_Egc1VoltageName) },
            { CommandId.Egc1ActivationDate, FirmwareCommandInfo.CreatePair(s_Egc1ActivationDateId, s_Egc1ActivationDateName) },
            { CommandId.Egc1ExpirationDate, FirmwareCommandInfo.CreatePair(s_Egc1ExpirationDateId, s_Egc1ExpirationDateName) },
            { CommandId.Egc1UnadjustedConc, FirmwareCommandInfo.CreatePair(s_Egc1UnadjustedConcId, s_Egc1UnadjustedConcName) },
            { CommandId.Egc1AdjustedConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x00F8, "3C EG adjusted concentration") },
            { CommandId.Egc1FineDac, FirmwareCommandInfo.CreatePair(s_Egc1FineDacId, s_Egc1FineDacName) },
            { CommandId.Egc1CoarseDac, FirmwareCommandInfo.CreatePair(s_Egc1CoarseDacId, s_Egc1CoarseDacName) },
            { CommandId.Egc1OffsetCalMode, FirmwareCommandInfo.CreatePair(s_Egc1OffsetCalModeId, s_Egc1OffsetCalModeName) },
            { CommandId.Egc1DacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x00FC, "3C EG DAC offset current") },
            { CommandId.Egc1DacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x00FD, "3C EG DAC offset previous") },
            { CommandId.Egc1DacOffsetFactory, FirmwareCommandInfo.CreatePair(0x00FE, "3C EG DAC offset factory") },
            { CommandId.Egc1DacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x00FF, "3C EG DAC slope current") },
            { CommandId.Egc1DacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0100, "3C EG DAC slope previous") },
            { CommandId.Egc1DacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0101, "3C EG DAC slope factory") },
            { CommandId.Egc1AdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0102, "3C EG ADC slope current") },
            { CommandId.Egc1AdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0103, "3C EG ADC slope previous") },
            { CommandId.Egc1AdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x0104, "3C EG ADC slope factory") },
            { CommandId.SuppressorOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorOptionId, "Suppressor option") },
            { CommandId.SuppressorDetMode, FirmwareCommandInfo.CreatePair(s_SuppressorDetMode, s_SuppressorDetModeName) },
            { CommandId.SuppressorType, FirmwareCommandInfo.CreatePair(s_SuppressorTypeId, s_SuppressorTypeName) },
            { CommandId.SuppressorCurrentSetPoint, FirmwareCommandInfo.CreatePair(s_SuppressorCurrentSetPointId, s_SuppressorCurrentSetPointName) },
            { CommandId.SuppressorVoltageSetPoint, FirmwareCommandInfo.CreatePair(s_SuppressorVoltageSetPointId, s_SuppressorVoltageSetPointName) },
            { CommandId.SuppressorMode, FirmwareCommandInfo.CreatePair(s_SuppressorModeId, s_SuppressorModeName) },
            { CommandId.SuppressorVoltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorVoltageId, s_SuppressorVoltageName) },
            { CommandId.SuppressorPowerMode, FirmwareCommandInfo.CreatePair(s_SuppressorPowerModeId, s_SuppressorPowerModeName) },
            { CommandId.SuppressorMeasuredCurrent, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorMeasuredCurrentId,s_SuppressorMeasuredCurrentName) },
            { CommandId.SuppressorProductId, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorProductIdId, s_SuppressorProductIdName) },
            { CommandId.SuppressorSerialNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0264, "3C SU 1-wire serial number") },
            { CommandId.SuppressorLotNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0265, "3C SU 1-wire lot number") },
            { CommandId.SuppressorProductType, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorProductTypeId, s_SuppressorProductTypeName) },
            { CommandId.SuppressorInstallationDate, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0267, "3C SU 1-wire installed date") },
            { CommandId.SuppressorInjectionCounts, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorInjectionCountsId, s_SuppressorInjectionCountsName) },
            { CommandId.SuppressorMaxDataSeen, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_SuppressorMaxDataSeenId, s_SuppressorMaxDataSeenName) },
            { CommandId.SuppressorDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x010C, "3C SU DAC offset current") },
            { CommandId.SuppressorDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x010D, "3C SU DAC offset previous") },
            { CommandId.SuppressorDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x010E, "3C SU DAC offset factory") },
            { CommandId.SuppressorDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x010F, "3C SU DAC slope current") },
            { CommandId.SuppressorDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0110, "3C SU DAC slope previous") },
            { CommandId.SuppressorDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0111, "3C SU DAC slope factory") },
            { CommandId.SuppressorAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0112, "3C SU ADC slope current") },
            { CommandId.SuppressorAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0113, "3C SU ADC slope previous") },
            { CommandId.SuppressorAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x0114, "3C SU ADC slope factory") },
            { CommandId.SuppressorVoltageDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0223, "3C SU V DAC offset current") },
            { CommandId.SuppressorVoltageDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0224, "3C SU V DAC offset previous") },
            { CommandId.SuppressorVoltageDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x0225, "3C SU V DAC offset factory") },
            { CommandId.SuppressorVoltageDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0226, "3C SU V DAC slope current") },
            { CommandId.SuppressorVoltageDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0227, "3C SU V DAC slope previous") },
            { CommandId.SuppressorVoltageDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0228, "3C SU V DAC slope factory") },
            { CommandId.SuppressorVoltageAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0229, "3C SU V ADC slope current") },
            { CommandId.SuppressorVoltageAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x022A, "3C SU V ADC slope previous") },
            { CommandId.SuppressorVoltageAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x022B, "3C SU V ADC slope factory") },
            { CommandId.CrTcOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTcOptionId, s_CrTcOptionName) },
            { CommandId.CrTcMode, FirmwareCommandInfo.CreatePair(s_CrTcModeId, s_CrTcModeName) },
            { CommandId.CrTcInstCurrent, FirmwareCommandInfo.CreatePair(s_CrTcInstCurrentId, s_CrTcInstCurrentName) },
            { CommandId.CrTcInstVoltage, FirmwareCommandInfo.CreatePair(s_CrTcInstVoltageId, s_CrTcInstVoltageName) },
            { CommandId.CrTcCurrentLimitSetPoint, FirmwareCommandInfo.CreatePair(0x0119, "3C CRTC current limit") },
            { CommandId.CrTcVoltageSetPoint, FirmwareCommandInfo.CreatePair(0x011A, "3C CRTC V set point") },
            { CommandId.CrTcOperatingMode, FirmwareCommandInfo.CreatePair(0x011B, "3C CRTC operating mode") },
            { CommandId.CrTcProductId, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0280, "3C CRTC 1-wire product ID") },
            { CommandId.CrTcEpcSerialNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0281, "3C CRTC 1-wire serial number") },
            { CommandId.CrTcLotNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0282, "3C CRTC 1-wire lot number") },
            { CommandId.CrTcProductType, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0283, "3C CRTC 1-wire product type") },
            { CommandId.CrTcInstallationDate, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0284, "3C CRTC 1-wire installed date") },
            { CommandId.CrTcInjectionCounts, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTcInjectionCountsId, s_CrTcInjectionCountsName) },
            { CommandId.CrTcMaxCurrentSeen, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTcMaxCurrentSeenId, s_CrTcMaxCurrentSeenName) },
            { CommandId.CrTcVoltageDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x011C, "3C CRTC V DAC offset current") },
            { CommandId.CrTcVoltageDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x011D, "3C CRTC V DAC offset previous") },
            { CommandId.CrTcVoltageDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x011E, "3C CRTC V DAC offset factory") },
            { CommandId.CrTcVoltageDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x011F, "3C CRTC V DAC slope current") },
            { CommandId.CrTcVoltageDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0120, "3C CRTC V DAC slope previous") },
            { CommandId.CrTcVoltageDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0121, "3C CRTC V DAC slope factory") },
            { CommandId.CrTcCurrentDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0122, "3C CRTC I DAC offset current") },
            { CommandId.CrTcCurrentDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0123, "3C CRTC I DAC offset previous") },
            { CommandId.CrTcCurrentDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x0124, "3C CRTC I DAC offset factory") },
            { CommandId.CrTcCurrentDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0125, "3C CRTC I DAC slope current") },
            { CommandId.CrTcCurrentDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0126, "3C CRTC I DAC slope previous") },
            { CommandId.CrTcCurrentDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0127, "3C CRTC I DAC slope factory") },
            { CommandId.CrTcVoltageAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0128, "3C CRTC V ADC slope current") },
            { CommandId.CrTcVoltageAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0129, "3C CRTC V ADC slope previous") },
            { CommandId.CrTcVoltageAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x012A, "3C CRTC V ADC slope factory") },
            { CommandId.CrTcCurrentAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x012B, "3C CRTC I ADC slope current") },
            { CommandId.CrTcCurrentAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x012C, "3C CRTC I ADC slope previous") },
            { CommandId.CrTcCurrentAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x012D, "3C CRTC I ADC slope factory") },
            { CommandId.Egc3Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc3OptionId, s_Egc3OptionName) },
            { CommandId.Egc3Type, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc3TypeId, s_Egc3TypeName) },
            { CommandId.Egc3IonCount, FirmwareCommandInfo.CreatePair(s_Egc3IonCountId, s_Egc3IonCountName) },
            { CommandId.Egc3Number, FirmwareCommandInfo.CreatePair(s_Egc3NumberId, s_Egc3NumberName) },
            { CommandId.Egc3Mode, FirmwareCommandInfo.CreatePair(s_Egc3ModeId, s_Egc3ModeName) },
            { CommandId.Egc3GradientConc, FirmwareCommandInfo.CreatePair(0x0136, "3C EG concentration gradient") },
            { CommandId.Egc3InstantaneousConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc3InstantaneousConcId, s_Egc3InstantaneousConcName) },
            { CommandId.Egc3Current, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc3CurrentId, s_Egc3CurrentName) },
            { CommandId.Egc3Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc3VoltageId, s_Egc3VoltageName) },
            { CommandId.Egc3ActivationDate, FirmwareCommandInfo.CreatePair(s_Egc3ActivationDateId, s_Egc3ActivationDateName) },
            { CommandId.Egc3ExpirationDate, FirmwareCommandInfo.CreatePair(s_Egc3ExpirationDateId, s_Egc3ExpirationDateName) },
            { CommandId.Egc3UnadjustedConc, FirmwareCommandInfo.CreatePair(s_Egc3UnadjustedConcId, s_Egc3UnadjustedConcName) },
            { CommandId.Egc3AdjustedConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x013C, "EG3 adjusted concentration") },
            { CommandId.Egc3FineDac, FirmwareCommandInfo.CreatePair(s_Egc3FineDacId, s_Egc3FineDacName) },
            { CommandId.Egc3CoarseDac, FirmwareCommandInfo.CreatePair(s_Egc3CoarseDacId, s_Egc3CoarseDacName) },
            { CommandId.Egc3OffsetCalMode, FirmwareCommandInfo.CreatePair(s_Egc3OffsetCalModeId, s_Egc3OffsetCalModeName) },
            { CommandId.Egc3DacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0140, "EG3 DAC offset current") },
            { CommandId.Egc3DacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0141, "EG3 DAC offset previous") },
            { CommandId.Egc3DacOffsetFactory, FirmwareCommandInfo.CreatePair(0x0142, "EG3 DAC offset factory") },
            { CommandId.Egc3DacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0143, "EG3 DAC slope current") },
            { CommandId.Egc3DacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0144, "EG3 DAC slope previous") },
            { CommandId.Egc3DacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0145, "EG3 DAC slope factory") },
            { CommandId.Egc3AdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0146, "EG3 ADC slope current") },
            { CommandId.Egc3AdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0147, "EG3 ADC slope previous") },
            { CommandId.Egc3AdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x0148, "EG3 ADC slope factory") },
            { CommandId.OneChannelOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0149, "1C option") },
            { CommandId.TwoChannelOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x014A, "2C option") },
            { CommandId.TwoChannelBoardSerialNo, FirmwareCommandInfo.CreatePair(s_2CBoardSerialNumberId, s_2CBoardSerialNumberName) },
            { CommandId.ChannelDType, FirmwareCommandInfo.CreatePair(s_ChannelDTypeId, s_ChannelDTypeName) },
            { CommandId.ChannelEType, FirmwareCommandInfo.CreatePair(s_ChannelETypeId, s_ChannelETypeName) },
            { CommandId.Egc2Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc2OptionId, s_Egc2OptionName) },
            { CommandId.Egc2Type, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc2TypeId, s_Egc2TypeName) },
            { CommandId.Egc2IonCount, FirmwareCommandInfo.CreatePair(s_Egc2IonCountId, s_Egc2IonCountName) },
            { CommandId.Egc2Number, FirmwareCommandInfo.CreatePair(s_Egc2NumberId, s_Egc2NumberName) },
            { CommandId.Egc2Mode, FirmwareCommandInfo.CreatePair(s_Egc2ModeId, s_Egc2ModeName) },
            { CommandId.Egc2GradientConc, FirmwareCommandInfo.CreatePair(0x0153, "3C EG concentration gradient") },
            { CommandId.Egc2InstantaneousConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc2InstantaneousConcId, s_Egc2InstantaneousConcName) },
            { CommandId.Egc2Current, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc2CurrentId, s_Egc2CurrentName) },
            { CommandId.Egc2Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Egc2VoltageId, s_Egc2VoltageName) },
            { CommandId.Egc2ActivationDate, FirmwareCommandInfo.CreatePair(s_Egc2ActivationDateId, s_Egc2ActivationDateName) },
            { CommandId.Egc2ExpirationDate, FirmwareCommandInfo.CreatePair(s_Egc2ExpirationDateId, s_Egc2ExpirationDateName) },
            { CommandId.Egc2UnadjustedConc, FirmwareCommandInfo.CreatePair(s_Egc2UnadjustedConcId, s_Egc2UnadjustedConcName) },
            { CommandId.Egc2AdjustedConc, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0159, "2C EG adjusted concentration") },
            { CommandId.Egc2FineDac, FirmwareCommandInfo.CreatePair(s_Egc2FineDacId, s_Egc2FineDacName) },
            { CommandId.Egc2CoarseDac, FirmwareCommandInfo.CreatePair(s_Egc2CoarseDacId, s_Egc2CoarseDacName) },
            { CommandId.Egc2OffsetCalMode, FirmwareCommandInfo.CreatePair(s_Egc2OffsetCalModeId, s_Egc2OffsetCalModeName) },
            { CommandId.Egc2DacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x015D, "2C EG DAC offset current") },
            { CommandId.Egc2DacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x015E, "2C EG DAC offset previous") },
            { CommandId.Egc2DacOffsetFactory, FirmwareCommandInfo.CreatePair(0x015F, "2C EG DAC offset factory") },
            { CommandId.Egc2DacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0160, "2C EG DAC slope current") },
            { CommandId.Egc2DacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0161, "2C EG DAC slope previous") },
            { CommandId.Egc2DacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0162, "2C EG DAC slope factory") },
            { CommandId.Egc2AdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0163, "2C EG ADC slope current") },
            { CommandId.Egc2AdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0164, "2C EG ADC slope previous") },
            { CommandId.Egc2AdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x0165, "2C EG ADC slope factory") },
            { CommandId.Suppressor2Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2OptionId, s_Suppressor2OptionName) },
            { CommandId.Suppressor2DetMode, FirmwareCommandInfo.CreatePair(s_Suppressor2DetModeId, s_Suppressor2DetModeName) },
            { CommandId.Suppressor2Type, FirmwareCommandInfo.CreatePair(s_Suppressor2TypeId, s_Suppressor2TypeName) },
            { CommandId.Suppressor2CurrentSetPoint, FirmwareCommandInfo.CreatePair(s_Suppressor2CurrentSetPointId, s_Suppressor2CurrentSetPointName) },
            { CommandId.Suppressor2VoltageSetPoint, FirmwareCommandInfo.CreatePair(s_Suppressor2VoltageSetPointId, s_Suppressor2VoltageSetPointName) },
            { CommandId.Suppressor2Mode, FirmwareCommandInfo.CreatePair(s_Suppressor2ModeId, s_Suppressor2ModeName) },
            { CommandId.Suppressor2Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2VoltageId, s_Suppressor2VoltageName) },
            { CommandId.Suppressor2PowerMode, FirmwareCommandInfo.CreatePair(s_Suppressor2PowerModeId, s_Suppressor2PowerModeName) },
            { CommandId.Suppressor2MeasuredCurrent, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2MeasuredCurrentId, s_Suppressor2MeasuredCurrentName) },
            { CommandId.Suppressor2ProductId, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2ProductIdId, s_Suppressor2ProductIdName) },
            { CommandId.Suppressor2SerialNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x026A, "SU2 1-wire serial number") },
            { CommandId.Suppressor2LotNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x026B, "SU2 1-wire lot number") },
            { CommandId.Suppressor2ProductType, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2ProductTypeId, s_Suppressor2ProductTypeName) },
            { CommandId.Suppressor2InstallationDate, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x026D, "SU2 1-wire installed date") },
            { CommandId.Suppressor2InjectionCounts, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2InjectionCountsId, s_Suppressor2InjectionCountsName) },
            { CommandId.Suppressor2MaxDataSeen, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Suppressor2MaxDataSeenId, s_Suppressor2MaxDataSeenName) },
            { CommandId.Suppressor2DacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x016D, "SU2 DAC offset current") },
            { CommandId.Suppressor2DacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x016E, "SU2 DAC offset previous") },
            { CommandId.Suppressor2DacOffsetFactory, FirmwareCommandInfo.CreatePair(0x016F, "SU2 DAC offset factory") },
            { CommandId.Suppressor2DacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0170, "SU2 DAC slope current") },
            { CommandId.Suppressor2DacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0171, "SU2 DAC slope previous") },
            { CommandId.Suppressor2DacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0172, "SU2 DAC slope factory") },
            { CommandId.Suppressor2AdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0173, "SU2 ADC slope current") },
            { CommandId.Suppressor2AdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x0174, "SU2 ADC slope previous") },
            { CommandId.Suppressor2AdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x0175, "SU2 ADC slope factory") },
            { CommandId.CrTc2Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTc2OptionId, s_CrTc2OptionName) },
            { CommandId.CrTc2Mode, FirmwareCommandInfo.CreatePair(s_CrTc2ModeId, s_CrTc2ModeName) },
            { CommandId.CrTc2InstCurrent, FirmwareCommandInfo.CreatePair(s_CrTc2InstCurrentId, s_CrTc2InstCurrentName) },
            { CommandId.CrTc2InstVoltage, FirmwareCommandInfo.CreatePair(s_CrTc2InstVoltageId, s_CrTc2InstVoltageName) },
            { CommandId.CrTc2CurrentLimitSetPoint, FirmwareCommandInfo.CreatePair(0x017A, "2C CRTC2 current limit") },
            { CommandId.CrTc2VoltageSetPoint, FirmwareCommandInfo.CreatePair(0x017B, "2C CRTC2 V set point") },
            { CommandId.CrTc2OperatingMode, FirmwareCommandInfo.CreatePair(0x017C, "2C CRTC2 operating mode") },
            { CommandId.CrTc2ProductId, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0286, "2C CRTC2 1-wire product ID") },
            { CommandId.CrTc2EpcSerialNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0287, "2C CRTC2 1-wire serial number") },
            { CommandId.CrTc2LotNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0288, "2C CRTC2 1-wire lot number") },
            { CommandId.CrTc2ProductType, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0289, "2C CRTC2 1-wire product type") },
            { CommandId.CrTc2InstallationDate, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x028A, "2C CRTC2 1-wire installed date") },
            { CommandId.CrTc2InjectionCounts, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTc2InjectionCountsId, s_CrTc2InjectionCountsName) },
            { CommandId.CrTc2MaxCurrentSeen, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrTc2MaxCurrentSeenId, s_CrTc2MaxCurrentSeenName) },
            { CommandId.CrTc2VoltageDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x017D, "2C CRTC2 V DAC offset current") },
            { CommandId.CrTc2VoltageDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x017E, "2C CRTC2 V DAC offset previous") },
            { CommandId.CrTc2VoltageDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x017F, "2C CRTC2 V DAC offset factory") },
            { CommandId.CrTc2VoltageDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0180, "2C CRTC2 V DAC slope current") },
            { CommandId.CrTc2VoltageDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0181, "2C CRTC2 V DAC slope previous") },
            { CommandId.CrTc2VoltageDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0182, "2C CRTC2 V DAC slope factory") },
            { CommandId.CrTc2CurrentDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x0183, "2C CRTC2 I DAC offset current") },
            { CommandId.CrTc2CurrentDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x0184, "2C CRTC2 I DAC offset previous") },
            { CommandId.CrTc2CurrentDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x0185, "2C CRTC2 I DAC offset factory") },
            { CommandId.CrTc2CurrentDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0186, "2C CRTC2 I DAC slope current") },
            { CommandId.CrTc2CurrentDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x0187, "2C CRTC2 I DAC slope previous") },
            { CommandId.CrTc2CurrentDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x0188, "2C CRTC2 I DAC slope factory") },
            { CommandId.CrTc2VoltageAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x0189, "2C CRTC2 V ADC slope current") },
            { CommandId.CrTc2VoltageAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x018A, "2C CRTC2 V ADC slope previous") },
            { CommandId.CrTc2VoltageAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x018B, "2C CRTC2 V ADC slope factory") },
            { CommandId.CrTc2CurrentAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x018C, "2C CRTC2 I ADC slope current") },
            { CommandId.CrTc2CurrentAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x018D, "2C CRTC2 I ADC slope previous") },
            { CommandId.CrTc2CurrentAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x018E, "2C CRTC2 I ADC slope factory") },
            { CommandId.Ps21Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x0192, "PS21 option") },
            { CommandId.Ps21Mode, FirmwareCommandInfo.CreatePair(s_Ps21ModeId, s_Ps21ModeName) },
            { CommandId.Ps21CurrentLimit, FirmwareCommandInfo.CreatePair(s_Ps21CurrentLimitId, s_Ps21CurrentLimitName) },
            { CommandId.Ps21VoltageLimit, FirmwareCommandInfo.CreatePair(s_Ps21VoltageLimitId, s_Ps21VoltageLimitName) },
            { CommandId.Ps21PowerLimit, FirmwareCommandInfo.CreatePair( s_Ps21PowerLimitId, s_Ps21PowerLimitName) },
            { CommandId.Ps21CurrentSetPoint, FirmwareCommandInfo.CreatePair(s_Ps21CurrentSetPointId, s_Ps21CurrentSetPointName) },
            { CommandId.Ps21VoltageSetPoint, FirmwareCommandInfo.CreatePair(s_Ps21VoltageSetPointId, s_Ps21VoltageSetPointName) },
            { CommandId.Ps21Current, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Ps21CurrentId, s_Ps21CurrentName) },
            { CommandId.Ps21Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Ps21VoltageId, s_Ps21VoltageName) },
            { CommandId.Ps22Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x019B, "PS22 option") },
            { CommandId.Ps22Mode, FirmwareCommandInfo.CreatePair(s_Ps22ModeId, s_Ps22ModeName) },
            { CommandId.Ps22CurrentLimit, FirmwareCommandInfo.CreatePair(s_Ps22CurrentLimitId, s_Ps22CurrentLimitName) },
            { CommandId.Ps22VoltageLimit, FirmwareCommandInfo.CreatePair(s_Ps22VoltageLimitId, s_Ps22VoltageLimitName) },
            { CommandId.Ps22PowerLimit, FirmwareCommandInfo.CreatePair( s_Ps22PowerLimitId, s_Ps22PowerLimitName) },
            { CommandId.Ps22CurrentSetPoint, FirmwareCommandInfo.CreatePair(s_Ps22CurrentSetPointId, s_Ps22CurrentSetPointName) },
            { CommandId.Ps22VoltageSetPoint, FirmwareCommandInfo.CreatePair(s_Ps22VoltageSetPointId, s_Ps22VoltageSetPointName) },
            { CommandId.Ps22Current, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Ps22CurrentId, s_Ps22CurrentName) },
            { CommandId.Ps22Voltage, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_Ps22VoltageId, s_Ps22VoltageName) },
            { CommandId.Ps22VoltageDacOffsetCurrent, FirmwareCommandInfo.CreatePair(0x01A4, "PS22 V DAC offset current") },
            { CommandId.Ps22VoltageDacOffsetPrevious, FirmwareCommandInfo.CreatePair(0x01A5, "PS22 V DAC offset previous") },
            { CommandId.Ps22VoltageDacOffsetFactory, FirmwareCommandInfo.CreatePair(0x01A6, "PS22 V DAC offset factory") },
            { CommandId.Ps22VoltageDacSlopeCurrent, FirmwareCommandInfo.CreatePair(0x01A7, "PS22 V DAC slope current") },
            { CommandId.Ps22VoltageDacSlopePrevious, FirmwareCommandInfo.CreatePair(0x01A8, "PS22 V DAC slope previous") },
            { CommandId.Ps22VoltageDacSlopeFactory, FirmwareCommandInfo.CreatePair(0x01A9, "PS22 V DAC slope factory") },
            { CommandId.Ps22VoltageAdcSlopeCurrent, FirmwareCommandInfo.CreatePair(0x01AA, "PS22 V ADC slope current") },
            { CommandId.Ps22VoltageAdcSlopePrevious, FirmwareCommandInfo.CreatePair(0x01AB, "PS22 V ADC slope previous") },
            { CommandId.Ps22VoltageAdcSlopeFactory, FirmwareCommandInfo.CreatePair(0x01AC, "PS22 V ADC slope factory") },
            { CommandId.AuxiliaryPump1Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x01AD, "SW pump option") },
            { CommandId.AuxiliaryPump1FlowRate, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1FlowRateId, s_AuxiliaryPump1FlowRateName) },
            { CommandId.AuxiliaryPump1Mode, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1ModeId, s_AuxiliaryPump1ModeName) },
            { CommandId.AuxiliaryPump1OnDuration, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1OnDurationId, s_AuxiliaryPump1OnDurationName) },
            { CommandId.AuxiliaryPump1OffDuration, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1OffDurationId, s_AuxiliaryPump1OffDurationName) },
            { CommandId.AuxiliaryPump1SignalFrequency, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1SignalFrequencyId, s_AuxiliaryPump1SignalFrequencyName) },
            { CommandId.AuxiliaryPump1SignalDutyCycle, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump1SignalDutyCycleId, s_AuxiliaryPump1SignalDutyCycleName) },
            { CommandId.AuxiliaryPump2Option, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x01B4,"PP2 option") },
            { CommandId.AuxiliaryPump2FlowRate, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump2FlowRateId, s_AuxiliaryPump2FlowRateName) },
            { CommandId.AuxiliaryPump2Mode, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump2ModeId, s_AuxiliaryPump2ModeName) },
            { CommandId.AuxiliaryPump2OnDuration, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump2OnDurationId, s_AuxiliaryPump2OnDurationName) },
            { CommandId.AuxiliaryPump2OffDuration, FirmwareCommandInfo.CreatePair(s_AuxiliaryPump2OffDurationId, s_AuxiliaryPump2OffDurationName) },
            { CommandId.OperatingMode, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_OperatingModeId, s_OperatingModeName) },
            { CommandId.LeakStatus, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_LeakStatusId, s_LeakStatusName) },
            { CommandId.LeakAbort, FirmwareCommandInfo.CreatePair(s_LeakAbortId, s_LeakAbortName) },
            { CommandId.PressureUnit, FirmwareCommandInfo.CreatePair(0x01C9, "Pressure unit") },
            { CommandId.EluentBottleLevel, FirmwareCommandInfo.CreatePair(s_EluentBottleLevelId, s_EluentBottleLevelName) },
            { CommandId.AmbientTemp, FirmwareCommandInfo.CreatePair(s_AmbientTempId, s_AmbientTempName) },
            { CommandId.EgDegasOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_EgDegasOptionId, s_EgDegasOptionName) },
            { CommandId.CrdOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_CrdOptionId, s_CrdOptionName)},
            { CommandId.MemoryAccess, FirmwareCommandInfo.CreatePair(s_MemoryAccessId, s_MemoryAccessName) },
            { CommandId.InjectValveCounter, FirmwareCommandInfo.CreatePair(0x01D0, "WN LIV counter") },
            { CommandId.InjectValveWarning, FirmwareCommandInfo.CreatePair(0x01D1, "WN LIV warning") },
            { CommandId.InjectValveExpire, FirmwareCommandInfo.CreatePair(0x01D2, "WN LIV expire") },
            { CommandId.HighPresValve1Counter, FirmwareCommandInfo.CreatePair(0x01D3, "WN HP counter") },
            { CommandId.HighPresValve1Warning, FirmwareCommandInfo.CreatePair(0x01D4, "WN HP warning") },
            { CommandId.HighPresValve1Expire, FirmwareCommandInfo.CreatePair(0x01D5, "WN HP expire") },
            { CommandId.LockTabletScreen, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x01DD, "Front panel locked") },
            { CommandId.ResetPlot, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x022F, "Reset plot") },
            { CommandId.RfOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_RfOptionId, s_RfOptionName) },
            { CommandId.RfModVer, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_RfModVerId, s_RfModVerName) },
            { CommandId.RfModSerNo, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_RfModSerNoId, s_RfModSerNoName) },
            { CommandId.RfStatus, FirmwareCommandInfo.CreatePair(0x01FA, "RFID status") },
            { CommandId.RfPid1, FirmwareCommandInfo.CreatePair(0x01FB, "RFID device 1 product number") },
            { CommandId.RfSerNo1, FirmwareCommandInfo.CreatePair(0x01FC, "RFID device 1 serial number") },
            { CommandId.RfLotNo1, FirmwareCommandInfo.CreatePair(0x01FD, "RFID device 1 lot number") },
            { CommandId.RfPid2, FirmwareCommandInfo.CreatePair(0x01FE, "RFID device 2 product number") },
            { CommandId.RfSerNo2, FirmwareCommandInfo.CreatePair(0x01FF, "RFID device 2 serial number") },
            { CommandId.RfLotNo2, FirmwareCommandInfo.CreatePair(0x0200, "RFID device 2 lot number") },
            { CommandId.RfPid3, FirmwareCommandInfo.CreatePair(0x0201, "RFID device 3 product number") },
            { CommandId.RfSerNo3, FirmwareCommandInfo.CreatePair(0x0202, "RFID device 3 serial number") },
            { CommandId.RfLotNo3, FirmwareCommandInfo.CreatePair(0x0203, "RFID device 3 lot number") },
            { CommandId.RfPid4, FirmwareCommandInfo.CreatePair(0x0204, "RFID device 4 product number") },
            { CommandId.RfSerNo4, FirmwareCommandInfo.CreatePair(0x0205, "RFID device 4 serial number") },
            { CommandId.RfLotNo4, FirmwareCommandInfo.CreatePair(0x0206, "RFID device 4 lot number") },
            { CommandId.RfPid5, FirmwareCommandInfo.CreatePair(0x0207, "RFID device 5 product number") },
            { CommandId.RfSerNo5, FirmwareCommandInfo.CreatePair(0x0208, "RFID device 5 serial number") },
            { CommandId.RfLotNo5, FirmwareCommandInfo.CreatePair(0x0209, "RFID device 5 lot number") },
            { CommandId.RfPid6, FirmwareCommandInfo.CreatePair(0x020A, "RFID device 6 product number") },
            { CommandId.RfSerNo6, FirmwareCommandInfo.CreatePair(0x020B, "RFID device 6 serial number") },
            { CommandId.RfLotNo6, FirmwareCommandInfo.CreatePair(0x020C, "RFID device 6 lot number") },
            { CommandId.RfPid7, FirmwareCommandInfo.CreatePair(0x020D, "RFID device 7 product number") },
            { CommandId.RfSerNo7, FirmwareCommandInfo.CreatePair(0x020E, "RFID device 7 serial number") },
            { CommandId.RfLotNo7, FirmwareCommandInfo.CreatePair(0x020F, "RFID device 7 lot number") },
            { CommandId.RfPid8, FirmwareCommandInfo.CreatePair(0x0210, "RFID device 8 product number") },
            { CommandId.RfSerNo8, FirmwareCommandInfo.CreatePair(0x0211, "RFID device 8 serial number") },
            { CommandId.RfLotNo8, FirmwareCommandInfo.CreatePair(0x0212, "RFID device 8 lot number") },
            { CommandId.RfPid9, FirmwareCommandInfo.CreatePair(0x0213, "RFID device 9 product number") },
            { CommandId.RfSerNo9, FirmwareCommandInfo.CreatePair(0x0214, "RFID device 9 serial number") },
            { CommandId.RfLotNo9, FirmwareCommandInfo.CreatePair(0x0215, "RFID device 9 lot number") },
            { CommandId.RfPid10, FirmwareCommandInfo.CreatePair(0x0216, "RFID device 10 product number") },
            { CommandId.RfSerNo10, FirmwareCommandInfo.CreatePair(0x0217, "RFID device 10 serial number") },
            { CommandId.RfLotNo10, FirmwareCommandInfo.CreatePair(0x0218, "RFID device 10 lot number") },
            { CommandId.RfType1, FirmwareCommandInfo.CreatePair(0x0232, "RFID device 1 product type") },
            { CommandId.RfDate1, FirmwareCommandInfo.CreatePair(0x0233, "RFID device 1 install by date") },
            { CommandId.RfType2, FirmwareCommandInfo.CreatePair(0x0234, "RFID device 2 product type") },
            { CommandId.RfDate2, FirmwareCommandInfo.CreatePair(0x0235, "RFID device 2 install by date") },
            { CommandId.RfType3, FirmwareCommandInfo.CreatePair(0x0236, "RFID device 3 product type") },
            { CommandId.RfDate3, FirmwareCommandInfo.CreatePair(0x0237, "RFID device 3 install by date") },
            { CommandId.RfType4, FirmwareCommandInfo.CreatePair(0x0238, "RFID device 4 product type") },
            { CommandId.RfDate4, FirmwareCommandInfo.CreatePair(0x0239, "RFID device 4 install by date") },
            { CommandId.RfType5, FirmwareCommandInfo.CreatePair(0x023A, "RFID device 5 product type") },
            { CommandId.RfDate5, FirmwareCommandInfo.CreatePair(0x023B, "RFID device 5 install by date") },
            { CommandId.RfType6, FirmwareCommandInfo.CreatePair(0x023C, "RFID device 6 product type") },
            { CommandId.RfDate6, FirmwareCommandInfo.CreatePair(0x023D, "RFID device 6 install by date") },
            { CommandId.RfType7, FirmwareCommandInfo.CreatePair(0x023E, "RFID device 7 product type") },
            { CommandId.RfDate7, FirmwareCommandInfo.CreatePair(0x023F, "RFID device 7 install by date") },
            { CommandId.RfType8, FirmwareCommandInfo.CreatePair(0x0240, "RFID device 8 product type") },
            { CommandId.RfDate8, FirmwareCommandInfo.CreatePair(0x0241, "RFID device 8 install by date") },
            { CommandId.RfType9, FirmwareCommandInfo.CreatePair(0x0242, "RFID device 9 product type") },
            { CommandId.RfDate9, FirmwareCommandInfo.CreatePair(0x0243, "RFID device 9 install by date") },
            { CommandId.RfType10, FirmwareCommandInfo.CreatePair(0x0244, "RFID device 10 product type") },
            { CommandId.RfDate10, FirmwareCommandInfo.CreatePair(0x0245, "RFID device 10 install by date") },
            { CommandId.RfRescan, FirmwareCommandInfo.CreatePair(0x0278, "RFID rescan") },
            { CommandId.IncrementInjection, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0271, "Increment injection") },
            { CommandId.StartMeasurements, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0272, "Start measurements") },
            { CommandId.EluentTypeSeen, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x0273, "Eluent type seen") },
            { CommandId.OneWireDataReady, FirmwareCommandInfo.CreateSingle(CommandType.Get, s_OneWireReadyId, s_OneWireReadyName) },
            { CommandId.SaveOneWireData, FirmwareCommandInfo.CreateSingle(CommandType.Set, 0x02AB, "Save 1-wire data") },
            { CommandId.RfidRamUserData1, FirmwareCommandInfo.CreatePair(0x029B, "RFID ram user data 1") },
            { CommandId.RfidRamUserData2, FirmwareCommandInfo.CreatePair(0x029C, "RFID ram user data 2") },
            { CommandId.RfidRamUserData3, FirmwareCommandInfo.CreatePair(0x029D, "RFID ram user data 3") },
            { CommandId.RfidRamUserData4, FirmwareCommandInfo.CreatePair(0x029E, "RFID ram user data 4") },
            { CommandId.RfidRamUserData5, FirmwareCommandInfo.CreatePair(0x029F, "RFID ram user data 5") },
            { CommandId.RfidRamUserData6, FirmwareCommandInfo.CreatePair(0x02A0, "RFID ram user data 6") },
            { CommandId.RfidRamUserData7, FirmwareCommandInfo.CreatePair(0x02A1, "RFID ram user data 7") },
            { CommandId.RfidRamUserData8, FirmwareCommandInfo.CreatePair(0x02A2, "RFID ram user data 8") },
            { CommandId.RfidRamUserData9, FirmwareCommandInfo.CreatePair(0x02A3, "RFID ram user data 9") },
            { CommandId.RfidRamUserData10, FirmwareCommandInfo.CreatePair(0x02A4, "RFID ram user data 10") },
            { CommandId.RfidInjectVolume, FirmwareCommandInfo.CreatePair(0x02BE, "RFID inject volume") },
            { CommandId.RfidAssigned1, FirmwareCommandInfo.CreatePair(0x0249, "RFID assigned 1") },
            { CommandId.RfidAssigned2, FirmwareCommandInfo.CreatePair(0x024A, "RFID assigned 2") },
            { CommandId.RfidAssigned3, FirmwareCommandInfo.CreatePair(0x024B, "RFID assigned 3") },
            { CommandId.RfidAssigned4, FirmwareCommandInfo.CreatePair(0x024C, "RFID assigned 4") },
            { CommandId.RfidAssigned5, FirmwareCommandInfo.CreatePair(0x024D, "RFID assigned 5") },
            { CommandId.RfidAssigned6, FirmwareCommandInfo.CreatePair(0x024E, "RFID assigned 6") },
            { CommandId.RfidAssigned7, FirmwareCommandInfo.CreatePair(0x024F, "RFID assigned 7") },
            { CommandId.RfidAssigned8, FirmwareCommandInfo.CreatePair(0x0250, "RFID assigned 8") },
            { CommandId.RfidAssigned9, FirmwareCommandInfo.CreatePair(0x0251, "RFID assigned 9") },
            { CommandId.RfidAssigned10, FirmwareCommandInfo.CreatePair(0x0252, "RFID assigned 10") },
            { CommandId.RfidReady, FirmwareCommandInfo.CreatePair(0x02A8, "RFID ready") },
            { CommandId.RfidMemoryAccessEnable, FirmwareCommandInfo.CreatePair(0x02A6, "RFID memory access enable") },
            { CommandId.RfidScanUserData, FirmwareCommandInfo.CreatePair(0x02C1, "RFID scan user data") },
            { CommandId.RfidSaveUserData, FirmwareCommandInfo.CreatePair(0x02A9, "RFID save user data") },
            { CommandId.RfidTagDataStale, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02A5, "RFID tag data stale") },
            { CommandId.ColumnTcOption, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02BB, "RFID Column heater option") },
            { CommandId.ColumnTcBlowerLowSpeedLimit, FirmwareCommandInfo.CreatePair(0x02C3, "CH low speed limit") },
            { CommandId.RfidNumberInjections1, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C4, "RFID Number of Injections1") },
            { CommandId.RfidNumberInjections2, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C5, "RFID Number of Injections2") },
            { CommandId.RfidNumberInjections3, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C6, "RFID Number of Injections3") },
            { CommandId.RfidNumberInjections4, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C7, "RFID Number of Injections4") },
            { CommandId.RfidNumberInjections5, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C8, "RFID Number of Injections5") },
            { CommandId.RfidNumberInjections6, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02C9, "RFID Number of Injections6") },
            { CommandId.RfidNumberInjections7, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CA, "RFID Number of Injections7") },
            { CommandId.RfidNumberInjections8, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CB, "RFID Number of Injections8") },
            { CommandId.RfidNumberInjections9, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CC, "RFID Number of Injections9") },
            { CommandId.RfidNumberInjections10, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CD, "RFID Number of Injections10") },
            { CommandId.RfidVolumeInjections1, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CE, "RFID Volume of Injections1") },
            { CommandId.RfidVolumeInjections2, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02CF, "RFID Volume of Injections2") },
            { CommandId.RfidVolumeInjections3, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D0, "RFID Volume of Injections3") },
            { CommandId.RfidVolumeInjections4, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D1, "RFID Volume of Injections4") },
            { CommandId.RfidVolumeInjections5, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D2, "RFID Volume of Injections5") },
            { CommandId.RfidVolumeInjections6, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D3, "RFID Volume of Injections6") },
            { CommandId.RfidVolumeInjections7, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D4, "RFID Volume of Injections7") },
            { CommandId.RfidVolumeInjections8, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D5, "RFID Volume of Injections8") },
            { CommandId.RfidVolumeInjections9, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D6, "RFID Volume of Injections9") },
            { CommandId.RfidVolumeInjections10, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D7, "RFID Volume of Injections10") },
            { CommandId.RfidMaxFlowRateSeen1, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D8, "RFID Max flow rate seen1") },
            { CommandId.RfidMaxFlowRateSeen2, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02D9, "RFID Max flow rate seen2") },
            { CommandId.RfidMaxFlowRateSeen3, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DA, "RFID Max flow rate seen3") },
            { CommandId.RfidMaxFlowRateSeen4, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DB, "RFID Max flow rate seen4") },
            { CommandId.RfidMaxFlowRateSeen5, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DC, "RFID Max flow rate seen5") },
            { CommandId.RfidMaxFlowRateSeen6, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DD, "RFID Max flow rate seen6") },
            { CommandId.RfidMaxFlowRateSeen7, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DE, "RFID Max flow rate seen7") },
            { CommandId.RfidMaxFlowRateSeen8, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02DF, "RFID Max flow rate seen8") },
            { CommandId.RfidMaxFlowRateSeen9, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E0, "RFID Max flow rate seen9") },
            { CommandId.RfidMaxFlowRateSeen10,FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E1, "RFID Max flow rate seen10") },
            { CommandId.RfidMaxTemperatureSeen1, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E2, "RFID Max Temperature seen1") },
            { CommandId.RfidMaxTemperatureSeen2, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E3, "RFID Max Temperature seen2") },
            { CommandId.RfidMaxTemperatureSeen3, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E4, "RFID Max Temperature seen3") },
            { CommandId.RfidMaxTemperatureSeen4, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E5, "RFID Max Temperature seen4") },
            { CommandId.RfidMaxTemperatureSeen5, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E6, "RFID Max Temperature seen5") },
            { CommandId.RfidMaxTemperatureSeen6, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E7, "RFID Max Temperature seen6") },
            { CommandId.RfidMaxTemperatureSeen7, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E8, "RFID Max Temperature seen7") },
            { CommandId.RfidMaxTemperatureSeen8, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02E9, "RFID Max Temperature seen8") },
            { CommandId.RfidMaxTemperatureSeen9, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02EA, "RFID Max Temperature seen9") },
            { CommandId.RfidMaxTemperatureSeen10, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02EB, "RFID Max Temperature seen10") },
            { CommandId.RfidMaxPressureSeen1, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02EC, "RFID Max Pressure seen1") },
            { CommandId.RfidMaxPressureSeen2, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02ED, "RFID Max Pressure seen2") },
            { CommandId.RfidMaxPressureSeen3, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02EE, "RFID Max Pressure seen3") },
            { CommandId.RfidMaxPressureSeen4, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02EF, "RFID Max Pressure seen4") },
            { CommandId.RfidMaxPressureSeen5, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F0, "RFID Max Pressure seen5") },
            { CommandId.RfidMaxPressureSeen6, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F1, "RFID Max Pressure seen6") },
            { CommandId.RfidMaxPressureSeen7, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F2, "RFID Max Pressure seen7") },
            { CommandId.RfidMaxPressureSeen8, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F3, "RFID Max Pressure seen8") },
            { CommandId.RfidMaxPressureSeen9, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F4, "RFID Max Pressure seen9") },
            { CommandId.RfidMaxPressureSeen10, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F5, "RFID Max Pressure seen10") },
            { CommandId.ColumnTcBlowerControlMode, FirmwareCommandInfo.CreatePair(0x02F6, "CH blower control mode") },
            { CommandId.ColumnTcBlowerControlValue, FirmwareCommandInfo.CreateSingle(CommandType.Get, 0x02F7, "CH blower control value") },
            { CommandId.RfidRegion, FirmwareCommandInfo.CreatePair(0x2C2, "RFID Region") },
            { CommandId.RfidApprove, FirmwareCommandInfo.CreatePair(0x300, "RFID Approve") }
        };

        #endregion
    }
}
