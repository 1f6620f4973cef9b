/*
 * Builds the degas pump calibration sub-device on top of CalibrationBase. The constructor hands
 * the command table and LockDefaultDuration to the base class and gives the same table to the
 * emulator. It then creates the slope calibration command, the slope properties and the offset
 * properties, each only when the table contains the matching id. Each property group has current,
 * previous and factory entries, and each entry is backed by one emulator getter and setter pair.
 * Finally the constructor registers FirmwareCalibrationData's byte conversion pair with
 * ByteConverterHelper.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using System.Collections.Generic;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    class PumpDegasCalibration : CalibrationBase
    {
        public PumpDegasCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
            : base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
        {
            // The emulator reads this table inside SetSlopeCurrent and SetOffsetCurrent, so it is
            // assigned before any property is wired to those handlers.
            m_Emulator.CommandsData = commandsData;
            CreateSlopeCommand();
            CreateSlope();
            CreateOffset();
            ByteConverterHelper.SetCustomConverter(FirmwareCalibrationData.ToBytes, FirmwareCalibrationData.FromBytes);
        }

        private void CreateSlopeCommand()
        {
            // If the table lacks the slope command id, no command is created and
            // CommandsDictionary gets no entry for it.
            CalibrationId commandId = CalibrationId.Slope.GetCommandId();
            if (CommandsData.ContainsKey(commandId))
            {
                // The emulated run handler only returns a default command response. It changes
                // none of the stored calibration values.
                CommandsDictionary[commandId] = CreateCommand(SlopeSuffix, HelpId.PumpSlopeCalibration, commandId, AuditLevel.UserConfig | AuditLevel.UserPriviliged | AuditLevel.ServiceMode, m_Emulator.RunSlopeCalibration);
            }
        }

        private void CreateSlope()
        {
            // The id of the current slope history entry decides whether the whole slope group
            // (current, previous and factory) is created.
            CalibrationId slopeId = CalibrationId.Degas.GetSlopeHistoryId(CalibrationHistory.Current);
            if (CommandsData.ContainsKey(slopeId))
            {
                // Slope values are limited to 0.5 to 2.0 with a precision of 1.
                ITypeDouble range = Ddk.CreateDouble(s_DegasSlopelMin, s_DegasSlopeMax, s_DegasSlopePrecision);
                // The property name is the string form of CalibrationId.Degas followed by
                // SlopeSuffix. The three parameter sets are current, previous and factory, in that
                // order, each with its own emulator handlers and help ids for the result and the
                // date.
                PropertiesDictionary[slopeId] = CreateProperties(CalibrationId.Degas + SlopeSuffix, range, slopeId, AuditLevel.UserConfig | AuditLevel.UserPriviliged | AuditLevel.ServiceMode, false, SlopeDefault
                    , new CalibrationPropertiesParams(m_Emulator.GetSlopeCurrent, m_Emulator.SetSlopeCurrent, HelpId.ResultOfLastSlopeCalibration, HelpId.DateOfLastSlopeCalibration)
                    , new CalibrationPropertiesParams(m_Emulator.GetSlopePrevious, m_Emulator.SetSlopePrevious, HelpId.ResultOfPreviousSlopeCalibration, HelpId.DateOfPreviousSlopeCalibration)
                    , new CalibrationPropertiesParams(m_Emulator.GetSlopeFactory, m_Emulator.SetSlopeFactory, HelpId.ResultOfFactorySlopeCalibration, HelpId.DateOfFactorySlopeCalibration)
                    );
            }
        }

        private void CreateOffset()
        {
            // The offset group is keyed the same way as the slope group, using the current offset
            // history id.
            CalibrationId offsetId = CalibrationId.Degas.GetOffsetHistoryId(CalibrationHistory.Current);
            if (CommandsData.ContainsKey(offsetId))
            {
                // Offset values are limited to 3000 to 4000 with a precision of 0.
                ITypeDouble range = Ddk.CreateDouble(s_DegasOffsetMin, s_DegasOffsetMax, s_DegasOffsetPrecision);
                PropertiesDictionary[offsetId] = CreateProperties(CalibrationId.Degas + OffsetSuffix, range, offsetId, AuditLevel.UserConfig | AuditLevel.UserPriviliged | AuditLevel.ServiceMode, false, OffsetDefault
                    , new CalibrationPropertiesParams(m_Emulator.GetOffsetCurrent, m_Emulator.SetOffsetCurrent, HelpId.ResultOfLastOffsetCalibration, HelpId.DateOfLastOffsetCalibration)
                    , new CalibrationPropertiesParams(m_Emulator.GetOffsetPrevious, m_Emulator.SetOffsetPrevious, HelpId.ResultOfPreviousOffsetCalibration, HelpId.DateOfPreviousOffsetCalibration)
                    , new CalibrationPropertiesParams(m_Emulator.GetOffsetFactory, m_Emulator.SetOffsetFactory, HelpId.ResultOfFactoryOffsetCalibration, HelpId.DateOfFactoryOffsetCalibration)
                    );
            }
        }

        /// <summary>
        /// Range limits handed to Ddk.CreateDouble for the slope and offset properties.
        /// </summary>
        private static readonly double s_DegasSlopelMin = 0.5;
        private static readonly double s_DegasSlopeMax = 2.0;
        private static readonly int s_DegasSlopePrecision = 1;
        private static readonly double s_DegasOffsetMin = 3000.0;
        private static readonly double s_DegasOffsetMax = 4000.0;
        private static readonly int s_DegasOffsetPrecision = 0;
        
        private readonly PumpDegasCalibrationEmulator m_Emulator = new PumpDegasCalibrationEmulator();
        /// <summary>
        /// Keeps emulated firmware calibration values, each one a value with a firmware timestamp,
        /// for the current, previous and factory entries of both slope and offset.
        /// </summary>
        private class PumpDegasCalibrationEmulator
        {
            internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }
            public byte[] GetSlopeCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SlopeCurrent);
            }

            /// <summary>
            /// The written payload is decoded into m_TempData, not into m_SlopeCurrent. It is then
            /// passed with the three stored slope entries and the DAC id to GetSlopeSimulationData,
            /// and the resulting packets are joined into one reply array.
            /// </summary>
            public byte[] SetSlopeCurrent(byte[] data)
            {
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> bytesList = new List<byte[]>();
                GetSlopeSimulationData(bytesList, CommandsData, CalibrationId.DAC, m_TempData.Value, m_SlopeCurrent, m_SlopePrevious, m_SlopeFactory);

                return CommunicationHelper.PacketListToBytesArray(bytesList);
            }

            public byte[] GetSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SlopePrevious);
            }

            /// <summary>
            /// The previous and factory setters store the decoded value straight into their own
            /// field.
            /// </summary>
            public byte[] SetSlopePrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SlopePrevious);
            }

            public byte[] GetSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_SlopeFactory);
            }

            public byte[] SetSlopeFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_SlopeFactory);
            }

            public byte[] RunSlopeCalibration(byte[] data)
            {
                return CommunicationHelper.DefaultCommandResponse(data);
            }


            public byte[] GetOffsetCurrent(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OffsetCurrent);
            }

            /// <summary>
            /// Takes the same path as SetSlopeCurrent, but passes the three stored offset entries.
            /// </summary>
            public byte[] SetOffsetCurrent(byte[] data)
            {
                CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

                List<byte[]> bytesList = new List<byte[]>();
                GetSlopeSimulationData(bytesList, CommandsData, CalibrationId.DAC, m_TempData.Value, m_OffsetCurrent, m_OffsetPrevious, m_OffsetFactory);

                return CommunicationHelper.PacketListToBytesArray(bytesList);
            }

            public byte[] GetOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OffsetPrevious);
            }

            public byte[] SetOffsetPrevious(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_OffsetPrevious);
            }

            public byte[] GetOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_OffsetFactory);
            }

            public byte[] SetOffsetFactory(byte[] data)
            {
                return CommunicationHelper.DefaultSetResponse(data, ref m_OffsetFactory);
            }


            /// <summary>
            /// Scratch holder for the most recent payload decoded by SetSlopeCurrent or
            /// SetOffsetCurrent.
            /// </summary>
            private FirmwareCalibrationData m_TempData;

            /// <summary>
            /// The seed timestamps step back from TestDate by 8, 7 and 6 times TestDateDifference,
            /// so the current entry carries the oldest date and the factory entry the newest.
            /// </summary>
            private FirmwareCalibrationData m_SlopeCurrent = new FirmwareCalibrationData(7.0f, (uint)(TestDate - TestDateDifference * 8));
            private FirmwareCalibrationData m_SlopePrevious = new FirmwareCalibrationData(9.0f, (uint)(TestDate - TestDateDifference * 7));
            private FirmwareCalibrationData m_SlopeFactory = new FirmwareCalibrationData(8.0f, (uint)(TestDate - TestDateDifference * 6));

            /// <summary>
            /// The offset seeds (3784, 3789 and 3780) use the same timestamp pattern as the slope
            /// seeds.
            /// </summary>
            private FirmwareCalibrationData m_OffsetCurrent = new FirmwareCalibrationData(3784f, (uint)(TestDate - TestDateDifference * 8));
            private FirmwareCalibrationData m_OffsetPrevious = new FirmwareCalibrationData(3789f, (uint)(TestDate - TestDateDifference * 7));
            private FirmwareCalibrationData m_OffsetFactory = new FirmwareCalibrationData(3780f, (uint)(TestDate - TestDateDifference * 6));

        }

    }
}
