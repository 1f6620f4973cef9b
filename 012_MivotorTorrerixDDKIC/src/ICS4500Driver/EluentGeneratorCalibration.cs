/*
 * Builds the eluent generator's calibration properties and its slope command on top of
 * CalibrationBase, creating each one only when the supplied command-data dictionary holds its id.
 * Each created item is wired to a handler in the nested emulator, so in simulation firmware
 * requests are answered from in-memory records. Writing a current offset or slope in the emulator
 * decodes the request into a shared scratch field. It then hands that field to CalibrationBase
 * helpers, which build the reply packets from the current, previous and factory records.
 * CreateStatusCommands gathers a getter command for every registered calibration property, plus
 * conditional status commands for the attributed DAC and mode properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using DriverHelper = Mivotor.Torrerix.DDK.IC.CommonV2.DriverHelper;


namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    internal class EluentGeneratorCalibration : CalibrationBase
    {
        /// <summary>
        /// Each of these three properties carries two GetStatus attributes, one per status id.
        /// CreateStatusCommands keeps an attribute's status command only when its command info
        /// equals the first command info of some CommandsData entry.
        /// </summary>
        [GetStatus(Commands.s_Egc1FineDacId, "3C EG fine DAC", typeof(short))]
        [GetStatus(Commands.s_Egc2FineDacId, "2C EG fine DAC", typeof(short))]
        public IIntProperty FineDacProperty { get; set; }
        [GetStatus(Commands.s_Egc1CoarseDacId, "3C EG coarse DAC", typeof(short))]
        [GetStatus(Commands.s_Egc2CoarseDacId, "2C EG coarse DAC", typeof(short))]
        public IIntProperty CoarseDacProperty { get; set; }
        [GetStatus(Commands.s_Egc1OffsetCalModeId, "3C EG offset cal mode", typeof(short))]
        [GetStatus(Commands.s_Egc2OffsetCalModeId, "2C EG offset cal mode", typeof(short))]
        public IIntProperty OffsetCalModeProperty { get; set; }

        /// <summary>
        /// The constructor assigns CommandsData to this emulator before any creator runs. The
        /// emulator's current-value setters need that dictionary to build their multi-packet
        /// replies.
        /// </summary>
        private readonly EluentGeneratorCalibrationEmulator m_Emulator = new EluentGeneratorCalibrationEmulator();
        /// <summary>
        /// Creates the DAC offset, DAC slope, ADC slope, fine DAC, coarse DAC and offset
        /// calibration mode properties and the slope command. Each is created only when the
        /// supplied command data holds its id, so an instrument without a command leaves it null.
        /// </summary>
        public EluentGeneratorCalibration(IDDK ddk,
            ICommunicationProvider communicationProvider, IDevice owner,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
            : base(ddk, communicationProvider, owner, commandsData, CalibrationBase.LockDefaultDuration)
        {
            m_Emulator.CommandsData = commandsData;
            CreateDacOffsetProperties();
            CreateDacSlopeProperties();
            CreateAdcSlopeProperties();
            CreateSlopeCommand();
            CreateFineDacProperty();
            CreateCoarseDacProperty();
            CreateOffsetCalibrationModeProperty();
            // Registers FirmwareCalibrationData.ToBytes and FromBytes as the byte converter for
            // that type, used wherever byte conversion of FirmwareCalibrationData goes through
            // ByteConverterHelper.
            ByteConverterHelper.SetCustomConverter<FirmwareCalibrationData>(FirmwareCalibrationData.ToBytes, FirmwareCalibrationData.FromBytes);
        }

        #region Commands
        #region Slope

        /// <summary>
        /// Range and digit count shared by all seven slope command parameters: 0 to 250 with 4
        /// digits.
        /// </summary>
        const double s_SlopeParameterLowLimit = 0;
        const double s_SlopeParameterHighLimit = 250;
        const int s_SlopeParameterPrecision = 4;

        /// <summary>
        /// Adds the slope command to CommandsDictionary under the Slope command id, only when
        /// CommandsData holds that id. The command needs Administrator level and is emulated by
        /// RunSlopeCalibration.
        /// </summary>
        private void CreateSlopeCommand()
        {
            var id = CalibrationIdHelper.GetCommandId(CalibrationId.Slope);
            if (CommandsData.ContainsKey(id))
            {
                var parameter = Ddk.CreateDouble(s_SlopeParameterLowLimit, s_SlopeParameterHighLimit, s_SlopeParameterPrecision);
                // Range(1, 7) yields 1 to 7, giving seven parameters that share one double type
                // and default 0. For x = 3 the name is SlopeSuffix + "3" + Parameter and the help
                // id is HelpId.SlopeParameter + "3".
                CommandsDictionary[id] = CreateCommand(SlopeSuffix, HelpId.ADCDACSlopeCalibration, id,
                    LogonPermissionLevel.Administrator, m_Emulator.RunSlopeCalibration,
                    Enumerable.Range(1, 7).Select(x => new CalibrationCommandParameterInfo(SlopeSuffix + x.ToString(CultureInfo.CurrentCulture) + Parameter, HelpId.SlopeParameter + x.ToString(CultureInfo.CurrentCulture), parameter, 0d)).ToArray());
            }
        }

        #endregion
        #region FineDac

        /// <summary>
        /// Name and 0 to 1000 range of the fine DAC property.
        /// </summary>
        static readonly string s_FineDac = "FineDAC";
        static readonly short s_FineDacMin = 0;
        static readonly short s_FineDacMax = 1000;
        /// <summary>
        /// Creates the writable fine DAC property only when CommandsData holds the Fine result id,
        /// starting at 0. A write queues a short through that entry's setter command on
        /// Communication, and the entry's command infos are routed to the emulator's fine DAC get
        /// and set handlers.
        /// </summary>
        void CreateFineDacProperty()
        {
            var resultId = CalibrationIdHelper.GetResultId(CalibrationId.Fine);
            if (CommandsData.ContainsKey(resultId))
            {
                FineDacProperty = Device.CreateProperty(s_FineDac, HelpId.EGFineDac, Ddk.CreateInt(s_FineDacMin, s_FineDacMax));
                FineDacProperty.Writeable = true;
                FineDacProperty.Update(0);
                // resultId is captured by the lambda, so the dictionary lookup happens on each
                // write rather than at creation.
                FineDacProperty.OnSetProperty += args => DriverHelper.AddCommand<short>(Communication, CommandsData[resultId].Setter<FirmwareCalibrationData>(), args);
                EmulatorHelper.Add(CommandsData[resultId].CommandInfos, m_Emulator.GetFineDac, m_Emulator.SetFineDac);
            }
        }

        #endregion
        #region CoarseDac

        /// <summary>
        /// Name and 0 to 1000 range of the coarse DAC property.
        /// </summary>
        static readonly string s_CoarseDac = "CoarseDAC";
        static readonly short s_CoarseDacMin = 0;
        static readonly short s_CoarseDacMax = 1000;
        /// <summary>
        /// Same pattern as the fine DAC property, keyed by the Coarse result id and backed by the
        /// emulator's coarse DAC handlers.
        /// </summary>
        void CreateCoarseDacProperty()
        {
            var resultId = CalibrationIdHelper.GetResultId(CalibrationId.Coarse);
            if (CommandsData.ContainsKey(resultId))
            {
                CoarseDacProperty = Device.CreateProperty(s_CoarseDac, HelpId.EGCoarseDac, Ddk.CreateInt(s_CoarseDacMin, s_CoarseDacMax));
                CoarseDacProperty.Writeable = true;
                CoarseDacProperty.Update(0);
                CoarseDacProperty.OnSetProperty += args => DriverHelper.AddCommand<short>(Communication, CommandsData[resultId].Setter<FirmwareCalibrationData>(), args);
                EmulatorHelper.Add(CommandsData[resultId].CommandInfos, m_Emulator.GetCoarseDac, m_Emulator.SetCoarseDac);
            }
        }

        #endregion
        #region OffsetCalMode

        /// <summary>
        /// Name and 0 to 1000 range of the offset calibration mode property; the name is used as
        /// written.
        /// </summary>
        static readonly string s_OffsetCalMode = "OffsetCalModes";
        static readonly short s_OffsetCalModeMin = 0;
        static readonly short s_OffsetCalModeMax = 1000;
        /// <summary>
        /// Same pattern as the DAC properties, keyed by the Offset result id. Writes are queued as
        /// a short, and the emulator's offset mode handlers answer in simulation.
        /// </summary>
        void CreateOffsetCalibrationModeProperty()
        {
            var resultId = CalibrationIdHelper.GetResultId(CalibrationId.Offset);
            if (CommandsData.ContainsKey(resultId))
            {
                OffsetCalModeProperty = Device.CreateProperty(s_OffsetCalMode, HelpId.EGOffsetCalMode, 
                    Ddk.CreateInt(s_OffsetCalModeMin, s_OffsetCalModeMax));
                OffsetCalModeProperty.Writeable = true;
                OffsetCalModeProperty.Update(0);
                OffsetCalModeProperty.OnSetProperty += 
                    args => DriverHelper.AddCommand<short>(Communication, CommandsData[resultId].Setter<FirmwareCalibrationData>(), args);
                EmulatorHelper.Add(CommandsData[resultId].CommandInfos, m_Emulator.GetOffsetCalMode, m_Emulator.SetOffsetCalMode);
            }
        }

        #endregion
        #region DacOffset

        /// <summary>
        /// Registers the DAC offset property set under the current-history offset id, only when
        /// CommandsData holds it. It uses the base class offset range, digits and default. The
        /// three parameter objects pair current, previous and factory with their emulator handlers
        /// and the help ids for result and date.
        /// </summary>
        void CreateDacOffsetProperties()
        {
            var currentId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.DAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(currentId))
            {
                var dac = Ddk.CreateDouble(OffsetMin, OffsetMax, OffsetDigits);
                PropertiesDictionary[currentId] = CreateProperties(CalibrationId.DAC + OffsetSuffix, dac, currentId,
                    LogonPermissionLevel.Administrator, false, OffsetDefault,
                    new CalibrationPropertiesParams(m_Emulator.GetDacOffsetCurrent, m_Emulator.SetDacOffsetCurrent, HelpId.ResultOfLastDACOffsetCalibration, HelpId.DateOfLastDACOffsetCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetDacOffsetPrevious, m_Emulator.SetDacOffsetPrevious, HelpId.ResultOfPreviousDACOffsetCalibration, HelpId.DateOfPreviousDACOffsetCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetDacOffsetFactory, m_Emulator.SetDacOffsetFactory, HelpId.ResultOfFactoryDACOffsetCalibration, HelpId.DateOfFactoryDACOffsetCalibration)
                    );
            }
        }
        #endregion
        #region DacSlope

        /// <summary>
        /// Limits shared by the DAC and ADC slope property types: 0.5 to 2 with 6 digits.
        /// </summary>
        static readonly double s_SlopeLowLimit = 0.5;
        static readonly double s_SlopeHighLimit = 2;
        static readonly double s_SlopeDefault = 0;
        static readonly int s_SlopePrecision = 6;
        /// <summary>
        /// Registers the DAC slope property set under the current-history slope id for DAC. It
        /// passes an extra 7, matching the seven values each emulated DAC slope record holds. The
        /// ADC call below omits it, and its emulated records hold a single value.
        /// </summary>
        void CreateDacSlopeProperties()
        {
            var currentId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.DAC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(currentId))
            {
                var slope = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                PropertiesDictionary[currentId] = CreateProperties(CalibrationId.DAC + SlopeSuffix, slope, currentId,
                    LogonPermissionLevel.Administrator, false, s_SlopeDefault, 7,
                    new CalibrationPropertiesParams(m_Emulator.GetDacSlopeCurrent, m_Emulator.SetDacSlopeCurrent, HelpId.ResultOfLastDACSlopeCalibration, HelpId.DateOfLastDACSlopeCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetDacSlopePrevious, m_Emulator.SetDacSlopePrevious, HelpId.ResultOfPreviousDACSlopeCalibration, HelpId.DateOfPreviousDACSlopeCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetDacSlopeFactory, m_Emulator.SetDacSlopeFactory, HelpId.ResultOfFactoryDACSlopeCalibration, HelpId.DateOfFactoryDACSlopeCalibration)
                    );
            }
        }

        /// <summary>
        /// Registers the ADC slope property set under the current-history slope id for ADC, with
        /// the same type and default as the DAC slope but with single-valued records.
        /// </summary>
        void CreateAdcSlopeProperties()
        {
            var currentId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.ADC, CalibrationHistory.Current);
            if (CommandsData.ContainsKey(currentId))
            {
                var slope = Ddk.CreateDouble(s_SlopeLowLimit, s_SlopeHighLimit, s_SlopePrecision);
                PropertiesDictionary[currentId] = CreateProperties(CalibrationId.ADC + SlopeSuffix, slope, currentId,
                    LogonPermissionLevel.Administrator, false, s_SlopeDefault,
                    new CalibrationPropertiesParams(m_Emulator.GetAdcSlopeCurrent, m_Emulator.SetAdcSlopeCurrent, HelpId.ResultOfLastADCSlopeCalibration, HelpId.DateOfLastADCSlopeCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetAdcSlopePrevious, m_Emulator.SetAdcSlopePrevious, HelpId.ResultOfPreviousADCSlopeCalibration, HelpId.DateOfPreviousADCSlopeCalibration),
                    new CalibrationPropertiesParams(m_Emulator.GetAdcSlopeFactory, m_Emulator.SetAdcSlopeFactory, HelpId.ResultOfFactoryADCSlopeCalibration, HelpId.DateOfFactoryADCSlopeCalibration)
                    );
            }
        }

        #endregion
        /// <summary>
        /// Builds the status poll list. For each registered property set, it adds one
        /// FirmwareCommand per parameter entry, reading with that entry's getter and decoding with
        /// its FromBytes. With no registered sets, only the conditional commands remain.
        /// </summary>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            var list = new List<IFirmwareCommand>();
            foreach (var array in PropertiesDictionary.Values)
            {
                foreach (var propertiesParams in array)
                {
                    list.Add(new FirmwareCommand(propertiesParams.CommandData.Getter<FirmwareCalibrationData>(), propertiesParams.FromBytes));
                }
            }

            // The predicate keeps an attributed status only if its FirmwareCommandInfo equals the
            // first CommandInfos item of any CommandsData value. This limits the attributed DAC
            // and mode statuses to ids the instrument's command data actually holds.
            list.AddRange(FirmwareCommand.CreateConditionalStatusCommands(this, getStatus => CommandsData.Values.Any(item => getStatus.FirmwareCommandInfo.Equals(item.CommandInfos.First()))).ToList());

            return list;
        }

        #endregion

        #region Emulation

        /// <summary>
        /// Holds the in-memory calibration records and DAC values that answer firmware get and set
        /// requests in simulation. Each handler takes the raw request bytes and returns the reply
        /// bytes.
        /// </summary>
        private class EluentGeneratorCalibrationEmulator
        {
            /// <summary>
            /// Set by the outer constructor. Only the three current-value setters read it, to build
            /// their replies.
            /// </summary>
            internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

            /// <summary>
            /// Scratch record shared by the DAC offset, DAC slope and ADC slope current setters.
            /// Each call overwrites it with the decoded request before passing its value to the
            /// simulation helper.
            /// </summary>
            FirmwareCalibrationData m_TempData;

            #region DAC Offset

            /// <summary>
            /// Seed records with distinct values and dates stepped back from TestDate by multiples
            /// of TestDateDifference: current 5 steps back, previous 6, factory 7.
            /// </summary>
            FirmwareCalibrationData m_DacOffsetCurrent = new FirmwareCalibrationData(101f, (uint)(CalibrationBase.TestDate - 5 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_DacOffsetPrevious = new FirmwareCalibrationData(102f, (uint)(CalibrationBase.TestDate - 6 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_DacOffsetFactory = new FirmwareCalibrationData(103f, (uint)(CalibrationBase.TestDate - 7 * CalibrationBase.TestDateDifference));

            public byte[] GetDacOffsetCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetCurrent);
            }

            /// <summary>
            /// Decodes the request into m_TempData and discards DefaultSetResponse's own reply.
            /// GetOffsetSimulationData then fills a packet list from the new value and the three
            /// DAC offset records, and the list is flattened into one byte array.
            /// </summary>
            public byte[] SetDacOffsetCurrent(byte[] data)
            {
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
                var answer = new List<byte[]>();
                CalibrationBase.GetOffsetSimulationData(answer, CommandsData, CalibrationId.DAC, m_TempData.Value, m_DacOffsetCurrent, m_DacOffsetPrevious, m_DacOffsetFactory);
                return CommunicationHelper.PacketListToBytesArray(answer);
            }

            public byte[] GetDacOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetPrevious);
            }

            /// <summary>
            /// Previous and factory setters write straight into their record and return the default
            /// set reply, with no extra packets.
            /// </summary>
            public byte[] SetDacOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacOffsetPrevious);
            }

            public byte[] GetDacOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacOffsetFactory);
            }

            public byte[] SetDacOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacOffsetFactory);
            }
            #endregion
            #region DAC Slope

            /// <summary>
            /// Seven-value seeds for the DAC slope records: current holds 1 to 7, previous 8 to 14,
            /// factory 15 to 21.
            /// </summary>
            static readonly IList<float> s_DacSlopesCurrentValues = Enumerable.Range(1, 7).Select(x => x * 1f).ToList();
            static readonly IList<float> s_DacSlopesPreviousValues = Enumerable.Range(8, 7).Select(x => x * 1f).ToList();
            static readonly IList<float> s_DacSlopesFactoryValues = Enumerable.Range(15, 7).Select(x => x * 1f).ToList();

            /// <summary>
            /// DAC slope seed dates step back 8, 9 and 10 times TestDateDifference for current,
            /// previous and factory.
            /// </summary>
            FirmwareCalibrationData m_DacSlopeCurrent = new FirmwareCalibrationData(s_DacSlopesCurrentValues, (uint)(CalibrationBase.TestDate - 8 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_DacSlopePrevious = new FirmwareCalibrationData(s_DacSlopesPreviousValues, (uint)(CalibrationBase.TestDate - 9 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_DacSlopeFactory = new FirmwareCalibrationData(s_DacSlopesFactoryValues, (uint)(CalibrationBase.TestDate - 10 * CalibrationBase.TestDateDifference));

            public byte[] GetDacSlopeCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopeCurrent);
            }

            /// <summary>
            /// Works like the DAC offset current setter, but passes the decoded Values list to
            /// GetSlopeSimulationData, since each DAC slope record holds seven values.
            /// </summary>
            public byte[] SetDacSlopeCurrent(byte[] data)
            {
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
                var answer = new List<byte[]>();
                CalibrationBase.GetSlopeSimulationData(answer, CommandsData, CalibrationId.DAC, m_TempData.Values, m_DacSlopeCurrent, m_DacSlopePrevious, m_DacSlopeFactory);
                return CommunicationHelper.PacketListToBytesArray(answer);
            }

            public byte[] GetDacSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopePrevious);
            }

            public byte[] SetDacSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacSlopePrevious);
            }

            public byte[] GetDacSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_DacSlopeFactory);
            }

            public byte[] SetDacSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_DacSlopeFactory);
            }

            #endregion
            #region ADC Slope

            /// <summary>
            /// Single-value ADC slope seeds 0.5, 1 and 2, dated 2, 3 and 4 steps before TestDate.
            /// </summary>
            FirmwareCalibrationData m_AdcSlopeCurrent = new FirmwareCalibrationData(0.5f, (uint)(CalibrationBase.TestDate - 2 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_AdcSlopePrevious = new FirmwareCalibrationData(1f, (uint)(CalibrationBase.TestDate - 3 * CalibrationBase.TestDateDifference));
            FirmwareCalibrationData m_AdcSlopeFactory = new FirmwareCalibrationData(2f, (uint)(CalibrationBase.TestDate - 4 * CalibrationBase.TestDateDifference));

            public byte[] GetAdcSlopeCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopeCurrent);
            }

            /// <summary>
            /// Like the DAC slope current setter, but passes the single decoded Value instead of
            /// the list.
            /// </summary>
            public byte[] SetAdcSlopeCurrent(byte[] data)
            {
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);
                var answer = new List<byte[]>();
                CalibrationBase.GetSlopeSimulationData(answer, CommandsData, CalibrationId.ADC, m_TempData.Value, m_AdcSlopeCurrent, m_AdcSlopePrevious, m_AdcSlopeFactory);
                return CommunicationHelper.PacketListToBytesArray(answer);
            }

            public byte[] GetAdcSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopePrevious);
            }

            public byte[] SetAdcSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_AdcSlopePrevious);
            }

            public byte[] GetAdcSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_AdcSlopeFactory);
            }

            public byte[] SetAdcSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_AdcSlopeFactory);
            }
            #endregion
            #region FineDac

            /// <summary>
            /// Starts at 0, the same value the fine DAC property is initialized to.
            /// </summary>
            short m_FineDac;

            public byte[] GetFineDac(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_FineDac);
            }

            public byte[] SetFineDac(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_FineDac);
            }

            #endregion
            #region CoarseDac

            /// <summary>
            /// Starts at 0, the same value the coarse DAC property is initialized to.
            /// </summary>
            short m_CoarseDac;
            public byte[] GetCoarseDac(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_CoarseDac);
            }

            public byte[] SetCoarseDac(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_CoarseDac);
            }

            #endregion
            #region OffsetCalMode

            /// <summary>
            /// Starts at 0, the same value the offset mode property is initialized to.
            /// </summary>
            short m_OffsetCalMode;
            public byte[] GetOffsetCalMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OffsetCalMode);
            }

            public byte[] SetOffsetCalMode(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_OffsetCalMode);
            }

            #endregion
            #region Slope
            /// <summary>
            /// Answers the slope command with the default command reply built from the request. It
            /// changes no stored calibration record.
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
