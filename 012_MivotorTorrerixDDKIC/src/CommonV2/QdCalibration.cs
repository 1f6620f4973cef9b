/*
 * Builds a device's calibration commands and its offset and slope properties for each range on top
 * of CalibrationBase. It also supplies an in-memory emulator whose handlers answer those commands
 * and the property reads and writes. Create must run after construction and after the command
 * names are assigned. Each Create* helper looks up one CalibrationId in CommandsData and registers
 * an entry in CommandsDictionary or PropertiesDictionary only when that id is present, wiring the
 * emulator's handlers into the entry. The emulator keeps a current, previous and factory
 * FirmwareCalibrationData record for Fine, Coarse, Mid, Extended and the voltage DAC, and builds
 * its byte responses through CommunicationHelper. The constructor hands the base's CommandsData to
 * the emulator, so the registration side and the simulation side consult the same command table.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	/// <summary>
	/// Calibration bound to the IDevice passed as owner. The base class supplies CommandsData,
	/// CommandsDictionary, PropertiesDictionary and the offset and slope limits, defaults and
	/// suffixes, and Create fills the two dictionaries.
	/// </summary>
	public class QdCalibration : CalibrationBase
	{
		public static readonly string OffsetSlope = "OffsetSlope";
		public static readonly string Electronic = "Electronic";

		/// <summary>
		/// Middle part of the voltage DAC property names. It sits between the DAC enum name and the
		/// offset or slope suffix.
		/// </summary>
		private static readonly string s_Voltage = "Voltage";

		/// <summary>
		/// These limits are passed to Ddk.CreateDouble in Create as minimum, maximum and digit
		/// count for every slope property. The default 0 is the initial value of the Fine, Mid,
		/// Coarse and Extended slope properties, while the voltage DAC slope starts from the base
		/// SlopeDefault instead.
		/// </summary>
		private static readonly double s_SlopeMin = 0;
		private static readonly double s_SlopeMax = 1;
		private static readonly double s_SlopeDefault = 0;
		private static readonly int s_SlopeDigits = 10;

		/// <summary>
		/// There is one emulator per calibration instance. Every command and property created below
		/// binds to methods of this object, so they all read and write the same set of simulated
		/// records.
		/// </summary>
		private readonly QdCalibrationEmulator m_Emulator = new QdCalibrationEmulator();

		/// <summary>
		/// Forwards every argument to the base together with LockDefaultDuration. The keys of
		/// commandsData decide which commands and properties Create will later register.
		/// </summary>
		public QdCalibration(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner,
			IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> commandsData)
			: base(ddk, communicationProvider, owner, commandsData, LockDefaultDuration)
		{
			// This assignment has to happen before any emulator handler runs. SlopeOffset and
			// every Set*Current handler pass CommandsData on to the simulation helpers.
			m_Emulator.CommandsData = CommandsData;
		}

		/// <summary>
		/// Read only inside Create, by CreateCellOffsetSlopeCommand, so it must be assigned before
		/// Create is called. It is not read at all when CommandsData lacks the command's id.
		/// </summary>
		public string OffsetSlopeCommandName { get; set; }
		/// <summary>
		/// Name used by CreateCellElectronicCommand when it registers the electronic command. Like
		/// OffsetSlopeCommandName, it must be set before Create.
		/// </summary>
		public string ElectronicCommandName { get; set; }

		public double VoltageDacOffsetMin { get; set; }
		public double VoltageDacOffsetMax { get; set; }
		public int VoltageDacOffsetPrecision { get; set; }

		public double VoltageDacSlopeMin { get; set; }
		public double VoltageDacSlopeMax { get; set; }
		public int VoltageDacSlopePrecision { get; set; }
		#region IDDK types creation

		/// <summary>
		/// Registers the commands first, then the offset properties, then the slope properties. All
		/// offset properties share one double type built from the base's OffsetMin, OffsetMax and
		/// OffsetDigits, and all slope properties share one built from the s_Slope* limits. Ids
		/// missing from CommandsData are skipped without error. With an empty CommandsData, Create
		/// therefore registers nothing and both trace loops print nothing.
		/// </summary>
		public void Create()
		{
			CreateCellElectronicCommand();
			CreateCellOffsetSlopeCommand();

			// One type instance serves the Fine, Mid, Coarse and Extended offsets and the voltage
			// DAC offset.
			ITypeDouble typeDouble = Ddk.CreateDouble(OffsetMin, OffsetMax, OffsetDigits);
			CreateFineOffsetProperties(typeDouble);
			CreateMidOffsetProperties(typeDouble);
			CreateCoarseOffsetProperties(typeDouble);
			CreateExtendedOffsetProperties(typeDouble);
			CreateVoltageDacOffset(typeDouble);

			// Range 0 to 1 with 10 digits, shared by the four range slopes and the voltage DAC
			// slope.
			ITypeDouble typeDouble1 = Ddk.CreateDouble(s_SlopeMin, s_SlopeMax, s_SlopeDigits);
			CreateFineSlopeProperties(typeDouble1);
			CreateMidSlopeProperties(typeDouble1);
			CreateCoarseSlopeProperties(typeDouble1);
			CreateExtendedSlopeProperties(typeDouble1);
			CreateVoltageDacSlope(typeDouble1);

			// Diagnostic output only; it changes no state. The key is cast to int, so the trace
			// shows the numeric CalibrationId rather than its name.
			foreach (var command in CommandsDictionary)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("CD command CalibrationId: {0}, name {1}",
					(int)command.Key, command.Value));
			}
			// Prints only element 0 of each registered property value, once per key present in
			// PropertiesDictionary.
			foreach (var property in PropertiesDictionary)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("CD properties CalibrationId: {0}, name {1}",
					(int)property.Key, property.Value[0]));
			}
		}

		/// <summary>
		/// Registers a single command for all ranges. It is keyed by the offset command id derived
		/// from CalibrationId.Fine, yet its emulator handler SlopeOffset produces offset and slope
		/// data for Fine, Coarse, Mid and Extended alike.
		/// </summary>
		private void CreateCellOffsetSlopeCommand()
		{
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetCommandId(CalibrationId.Fine);

			// When this id is absent, no command is created and the handler is never bound.
			if (CommandsData.ContainsKey(calibrationId))
			{
				// The emulator's SlopeOffset is the handler bound to this command, so its
				// simulated answer covers every range at once.
				CommandsDictionary[calibrationId] = CreateCommand(OffsetSlopeCommandName,
					WellnessHelpId.CellOffsetSlope, calibrationId, (AuditLevel)(-48), m_Emulator.SlopeOffset);
			}
		}

		/// <summary>
		/// Registers the electronic command under the command id derived from
		/// CalibrationId.Electronic. Its emulator handler CellElectronic keeps no state and only
		/// returns the default command response.
		/// </summary>
		private void CreateCellElectronicCommand()
		{
			CalibrationId calibrationId = CalibrationIdHelper.GetCommandId(CalibrationId.Electronic);

			if (CommandsData.ContainsKey(calibrationId))
			{
				CommandsDictionary[calibrationId] = CreateCommand(ElectronicCommandName,
					WellnessHelpId.CellElectronic, calibrationId, (AuditLevel)(-48), m_Emulator.CellElectronic);
			}
		}

		/// <summary>
		/// Only the current history id is looked up. The three CalibrationPropertiesParams for
		/// current, previous and factory go into one CreateProperties call, and its result is
		/// stored under that current id. Each params object pairs an emulator getter and setter
		/// with the help ids for the slot's value and date.
		/// </summary>
		private void CreateVoltageDacOffset(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.VoltageDAC,
				CalibrationHistory.Current);
			// The voltage DAC offset gets no properties unless its current history id is in
			// CommandsData.
			if (CommandsData.ContainsKey(calibrationId))
			{
				// The name is built by string concatenation: the DAC enum operand is converted
				// through its ToString, followed by "Voltage" and then the base OffsetSuffix.
				string current = CalibrationId.DAC + s_Voltage + OffsetSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						OffsetDefault, new CalibrationPropertiesParams(m_Emulator.GetCurrentDacVoltageOffset,
							m_Emulator.SetCurrentDacVoltageOffset, WellnessHelpId.DacOffsetCurrentVal,
							WellnessHelpId.DacOffsetCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetPreviousDacVoltageOffset,
							m_Emulator.SetPreviousDacVoltageOffset, WellnessHelpId.DacOffsetPreviousVal,
							WellnessHelpId.DacOffsetPreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetFactoryDacVoltageOffset,
							m_Emulator.SetFactoryDacVoltageOffset, WellnessHelpId.DacOffsetFactoryVal,
							WellnessHelpId.DacOffsetFactoryDate));
			}
		}

		/// <summary>
		/// Slope counterpart of CreateVoltageDacOffset. It receives the 0..1 slope type, and its
		/// default is the base SlopeDefault rather than the s_SlopeDefault used by the four range
		/// slopes.
		/// </summary>
		private void CreateVoltageDacSlope(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.VoltageDAC, CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				// Same naming rule as the DAC offset, ending with SlopeSuffix.
				string current = CalibrationId.DAC + s_Voltage + SlopeSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						SlopeDefault, new CalibrationPropertiesParams(m_Emulator.GetCurrentDacVoltageSlope,
							m_Emulator.SetCurrentDacVoltageSlope, WellnessHelpId.DacSlopeCurrentVal,
							WellnessHelpId.DacSlopeCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetPreviousDacVoltageSlope,
							m_Emulator.SetPreviousDacVoltageSlope, WellnessHelpId.DacSlopePreviousVal,
							WellnessHelpId.DacSlopePreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetFactoryDacVoltageSlope,
							m_Emulator.SetFactoryDacVoltageSlope, WellnessHelpId.DacSlopeFactoryVal,
							WellnessHelpId.DacSlopeFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Fine offset's current, previous and factory slots under the current
		/// history id. Writes to the current slot go to SetFineOffsetCurrent, which answers with
		/// simulation packets rather than a plain set response.
		/// </summary>
		private void CreateFineOffsetProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Fine,
				CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				// With CalibrationId.Fine the name is the member's name followed by OffsetSuffix;
				// the enum operand is converted through ToString.
				string current = CalibrationId.Fine + OffsetSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						OffsetDefault, new CalibrationPropertiesParams(m_Emulator.GetFineOffsetCurrent,
							m_Emulator.SetFineOffsetCurrent, WellnessHelpId.FineOffsetCurrentVal,
							WellnessHelpId.FineOffsetCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetFineOffsetPrevious,
							m_Emulator.SetFineOffsetPrevious, WellnessHelpId.FineOffsetPreviousVal,
							WellnessHelpId.FineOffsetPreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetFineOffsetFactory,
							m_Emulator.SetFineOffsetFactory, WellnessHelpId.FineOffsetFactoryVal,
							WellnessHelpId.FineOffsetFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Fine slope slots with the shared 0..1 type and the default s_SlopeDefault,
		/// which is 0.
		/// </summary>
		private void CreateFineSlopeProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Fine,
				CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Fine + SlopeSuffix;
				// Same call shape as the offset properties; only the default, the handlers and the
				// help ids change.
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						s_SlopeDefault, new CalibrationPropertiesParams(m_Emulator.GetFineSlopeCurrent,
							m_Emulator.SetFineSlopeCurrent, WellnessHelpId.FineSlopeCurrentVal,
							WellnessHelpId.FineSlopeCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetFineSlopePrevious,
							m_Emulator.SetFineSlopePrevious, WellnessHelpId.FineSlopePreviousVal,
							WellnessHelpId.FineSlopePreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetFineSlopeFactory,
							m_Emulator.SetFineSlopeFactory, WellnessHelpId.FineSlopeFactoryVal,
							WellnessHelpId.FineSlopeFactoryDate));
			}
		}

		/// <summary>
		/// Coarse counterpart of CreateFineOffsetProperties: the range id, the name and the
		/// emulator handlers differ, and everything else is identical.
		/// </summary>
		private void CreateCoarseOffsetProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(CalibrationId.Coarse,
				CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Coarse + OffsetSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						OffsetDefault, new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetCurrent,
							m_Emulator.SetCoarseOffsetCurrent, WellnessHelpId.CoarseOffsetCurrentVal,
							WellnessHelpId.CoarseOffsetCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetPrevious,
							m_Emulator.SetCoarseOffsetPrevious, WellnessHelpId.CoarseOffsetPreviousVal,
							WellnessHelpId.CoarseOffsetPreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetCoarseOffsetFactory,
							m_Emulator.SetCoarseOffsetFactory, WellnessHelpId.CoarseOffsetFactoryVal,
							WellnessHelpId.CoarseOffsetFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Coarse slope slots, defaulting to s_SlopeDefault. Its current setter
		/// answers through GetSlopeSimulationData in the emulator.
		/// </summary>
		private void CreateCoarseSlopeProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(CalibrationId.Coarse,
				CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Coarse + SlopeSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId, (AuditLevel)(-48), false,
						s_SlopeDefault, new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopeCurrent,
							m_Emulator.SetCoarseSlopeCurrent, WellnessHelpId.CoarseSlopeCurrentVal,
							WellnessHelpId.CoarseSlopeCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopePrevious,
							m_Emulator.SetCoarseSlopePrevious, WellnessHelpId.CoarseSlopePreviousVal,
							WellnessHelpId.CoarseSlopePreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetCoarseSlopeFactory,
							m_Emulator.SetCoarseSlopeFactory, WellnessHelpId.CoarseSlopeFactoryVal,
							WellnessHelpId.CoarseSlopeFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Mid offset slots under the Mid current history id, with OffsetDefault as
		/// the initial value.
		/// </summary>
		private void CreateMidOffsetProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(
				CalibrationId.Mid, CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Mid + OffsetSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId,
						(AuditLevel)(-48), false, OffsetDefault, new CalibrationPropertiesParams(
							m_Emulator.GetMidOffsetCurrent, m_Emulator.SetMidOffsetCurrent,
							WellnessHelpId.MidOffsetCurrentVal, WellnessHelpId.MidOffsetCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetMidOffsetPrevious,
							m_Emulator.SetMidOffsetPrevious, WellnessHelpId.MidOffsetPreviousVal,
							WellnessHelpId.MidOffsetPreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetMidOffsetFactory,
							m_Emulator.SetMidOffsetFactory, WellnessHelpId.MidOffsetFactoryVal,
							WellnessHelpId.MidOffsetFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Mid slope slots, defaulting to s_SlopeDefault and bound to the emulator's
		/// Mid slope handlers.
		/// </summary>
		private void CreateMidSlopeProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(
				CalibrationId.Mid, CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Mid + SlopeSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId,
						(AuditLevel)(-48), false, s_SlopeDefault, new CalibrationPropertiesParams(
							m_Emulator.GetMidSlopeCurrent, m_Emulator.SetMidSlopeCurrent,
							WellnessHelpId.MidSlopeCurrentVal, WellnessHelpId.MidSlopeCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetMidSlopePrevious,
							m_Emulator.SetMidSlopePrevious, WellnessHelpId.MidSlopePreviousVal,
							WellnessHelpId.MidSlopePreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetMidSlopeFactory,
							m_Emulator.SetMidSlopeFactory, WellnessHelpId.MidSlopeFactoryVal,
							WellnessHelpId.MidSlopeFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Extended offset slots. It is created last of the four range offsets, after
		/// Coarse, and before the voltage DAC offset.
		/// </summary>
		private void CreateExtendedOffsetProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetOffsetHistoryId(
				CalibrationId.Extended, CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Extended + OffsetSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId,
						(AuditLevel)(-48), false, OffsetDefault, new CalibrationPropertiesParams(
							m_Emulator.GetExtendedOffsetCurrent, m_Emulator.SetExtendedOffsetCurrent,
							WellnessHelpId.ExtendedOffsetCurrentVal,
							WellnessHelpId.ExtendedOffsetCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetExtendedOffsetPrevious,
							m_Emulator.SetExtendedOffsetPrevious, WellnessHelpId.ExtendedOffsetPreviousVal,
							WellnessHelpId.ExtendedOffsetPreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetExtendedOffsetFactory,
							m_Emulator.SetExtendedOffsetFactory, WellnessHelpId.ExtendedOffsetFactoryVal,
							WellnessHelpId.ExtendedOffsetFactoryDate));
			}
		}

		/// <summary>
		/// Registers the Extended slope slots. It is created after the Coarse slope and before the
		/// voltage DAC slope, all sharing the same 0..1 type.
		/// </summary>
		private void CreateExtendedSlopeProperties(ITypeDouble typeDouble)
		{
			// Current
			CalibrationId calibrationId = CalibrationIdHelper.GetSlopeHistoryId(
				CalibrationId.Extended, CalibrationHistory.Current);
			if (CommandsData.ContainsKey(calibrationId))
			{
				string current = CalibrationId.Extended + SlopeSuffix;
				PropertiesDictionary[calibrationId] = CreateProperties(current, typeDouble, calibrationId,
						(AuditLevel)(-48), false, s_SlopeDefault, new CalibrationPropertiesParams(
							m_Emulator.GetExtendedSlopeCurrent, m_Emulator.SetExtendedSlopeCurrent,
							WellnessHelpId.ExtendedSlopeCurrentVal, WellnessHelpId.ExtendedSlopeCurrentDate),
						new CalibrationPropertiesParams(m_Emulator.GetExtendedSlopePrevious,
							m_Emulator.SetExtendedSlopePrevious, WellnessHelpId.ExtendedSlopePreviousVal,
							WellnessHelpId.ExtendedSlopePreviousDate),
						new CalibrationPropertiesParams(m_Emulator.GetExtendedSlopeFactory,
							m_Emulator.SetExtendedSlopeFactory, WellnessHelpId.ExtendedSlopeFactoryVal,
							WellnessHelpId.ExtendedSlopeFactoryDate));
			}
		}
		#endregion

		/// <summary>
		/// Simulates the calibration firmware in memory. Get* handlers serialize one record.
		/// Set*Previous and Set*Factory overwrite a record in place through ref. Set*Current
		/// decodes the request into m_TempData and answers with packets from the shared simulation
		/// helpers.
		/// </summary>
		private class QdCalibrationEmulator
		{
			/// <summary>
			/// Range offsets start at 0 and range slopes at 1. Within each group, dates step back
			/// by TestDateDifference in the order current, previous, factory. For example, the
			/// coarse offset is current at TestDate minus 2 steps, previous at minus 3 and factory
			/// at minus 4, so current is always the newest.
			/// </summary>
			private FirmwareCalibrationData m_CoarseOffsetCurrent =
				new FirmwareCalibrationData(0, (uint)(TestDate - 2 * TestDateDifference));
			private FirmwareCalibrationData m_CoarseOffsetFactory =
				new FirmwareCalibrationData(0, (uint)(TestDate - 4 * TestDateDifference));
			private FirmwareCalibrationData m_CoarseOffsetPrevious =
				new FirmwareCalibrationData(0, (uint)(TestDate - 3 * TestDateDifference));
			private FirmwareCalibrationData m_CoarseSlopeCurrent =
				new FirmwareCalibrationData(1, (uint)(TestDate - 5 * TestDateDifference));
			private FirmwareCalibrationData m_CoarseSlopeFactory =
				new FirmwareCalibrationData(1, (uint)(TestDate - 7 * TestDateDifference));
			private FirmwareCalibrationData m_CoarseSlopePrevious =
				new FirmwareCalibrationData(1, (uint)(TestDate - 6 * TestDateDifference));
			/// <summary>
			/// The Fine group continues the step count at 8 to 13, Extended uses 14 to 19 and Mid
			/// uses 20 to 25, so no two range records share a date.
			/// </summary>
			private FirmwareCalibrationData m_FineOffsetCurrent = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 8 * TestDateDifference));
			private FirmwareCalibrationData m_FineOffsetFactory = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 10 * TestDateDifference));
			private FirmwareCalibrationData m_FineOffsetPrevious = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 9 * TestDateDifference));
			private FirmwareCalibrationData m_FineSlopeCurrent =
				new FirmwareCalibrationData(1, (uint)(TestDate - 11 * TestDateDifference));
			private FirmwareCalibrationData m_FineSlopeFactory =
				new FirmwareCalibrationData(1, (uint)(TestDate - 13 * TestDateDifference));
			private FirmwareCalibrationData m_FineSlopePrevious =
				new FirmwareCalibrationData(1, (uint)(TestDate - 12 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedOffsetCurrent = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 14 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedOffsetFactory = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 16 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedOffsetPrevious = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 15 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedSlopeCurrent =
				new FirmwareCalibrationData(1, (uint)(TestDate - 17 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedSlopeFactory =
				new FirmwareCalibrationData(1, (uint)(TestDate - 19 * TestDateDifference));
			private FirmwareCalibrationData m_ExtendedSlopePrevious =
				new FirmwareCalibrationData(1, (uint)(TestDate - 18 * TestDateDifference));
			private FirmwareCalibrationData m_MidOffsetCurrent = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 20 * TestDateDifference));
			private FirmwareCalibrationData m_MidOffsetFactory = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 22 * TestDateDifference));
			private FirmwareCalibrationData m_MidOffsetPrevious = 
				new FirmwareCalibrationData(0, (uint)(TestDate - 21 * TestDateDifference));
			private FirmwareCalibrationData m_MidSlopeCurrent =
				new FirmwareCalibrationData(1, (uint)(TestDate - 23 * TestDateDifference));
			private FirmwareCalibrationData m_MidSlopeFactory =
				new FirmwareCalibrationData(1, (uint)(TestDate - 25 * TestDateDifference));
			private FirmwareCalibrationData m_MidSlopePrevious =
				new FirmwareCalibrationData(1, (uint)(TestDate - 24 * TestDateDifference));

			// DAC Settings
			private FirmwareCalibrationData m_CurrentDacVoltageSlope =
				new FirmwareCalibrationData(0.7f, (uint)(TestDate - 5 * TestDateDifference));
			/// <summary>
			/// The DAC slope slots hold 0.7, 1.2 and 1.8 for current, previous and factory, so the
			/// three slots can be told apart in responses. Their dates reuse the coarse slope step
			/// counts 5, 6 and 7.
			/// </summary>
			private FirmwareCalibrationData m_PreviousDacVoltageSlope =
				new FirmwareCalibrationData(1.2f, (uint)(TestDate - 6 * TestDateDifference));
			private FirmwareCalibrationData m_FactoryDacVoltageSlope =
				new FirmwareCalibrationData(1.8f, (uint)(TestDate - 7 * TestDateDifference));

			/// <summary>
			/// The DAC offset slots hold 32, 2000 and 4096, dated with the fine slope step counts
			/// 11, 12 and 13.
			/// </summary>
			private FirmwareCalibrationData m_CurrentDacVoltageOffset =
				new FirmwareCalibrationData(32, (uint)(TestDate - 11 * TestDateDifference));
			private FirmwareCalibrationData m_PreviousDacVoltageOffset =
				new FirmwareCalibrationData(2000, (uint)(TestDate - 12 * TestDateDifference));
			private FirmwareCalibrationData m_FactoryDacVoltageOffset =
				new FirmwareCalibrationData(4096, (uint)(TestDate - 13 * TestDateDifference));
			
			/// <summary>
			/// Scratch record shared by every Set*Current handler. Each handler overwrites it with
			/// the decoded request before reading its Value, so a later call replaces the value
			/// written by an earlier one.
			/// </summary>
			private FirmwareCalibrationData m_TempData;

			/// <summary>
			/// Assigned by the outer constructor. It is passed unchanged to GetOffsetSimulationData
			/// and GetSlopeSimulationData.
			/// </summary>
			internal IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> CommandsData { get; set; }

			/// <summary>
			/// The request bytes are not read. For each of Fine, Coarse, Mid and Extended, it calls
			/// the offset helper and then the slope helper, passing the current Value plus one as
			/// the written value, so all packets land in one list. With the initial records, each
			/// offset call receives 1 (from 0) and each slope call receives 2 (from 1).
			/// </summary>
			public byte[] SlopeOffset(byte[] data)
			{
				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Fine, m_FineOffsetCurrent.Value + 1,
					m_FineOffsetCurrent, m_FineOffsetPrevious, m_FineOffsetFactory);
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Coarse, m_CoarseOffsetCurrent.Value + 1,
					m_CoarseOffsetCurrent, m_CoarseOffsetPrevious, m_CoarseOffsetFactory);
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Mid, m_MidOffsetCurrent.Value + 1,
					m_MidOffsetCurrent, m_MidOffsetPrevious, m_MidOffsetFactory);
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Extended, m_ExtendedOffsetCurrent.Value + 1,
					m_ExtendedOffsetCurrent, m_ExtendedOffsetPrevious, m_ExtendedOffsetFactory);

				// Slope packets are appended after all four offset groups, so the response lists
				// offsets first, in the order Fine, Coarse, Mid, Extended.
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Fine, m_FineSlopeCurrent.Value + 1,
					m_FineSlopeCurrent, m_FineSlopePrevious, m_FineSlopeFactory);
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Coarse, m_CoarseSlopeCurrent.Value + 1,
					m_CoarseSlopeCurrent, m_CoarseSlopePrevious, m_CoarseSlopeFactory);
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Mid, m_MidSlopeCurrent.Value + 1,
					m_MidSlopeCurrent, m_MidSlopePrevious, m_MidSlopeFactory);
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Extended, m_ExtendedSlopeCurrent.Value + 1,
					m_ExtendedSlopeCurrent, m_ExtendedSlopePrevious, m_ExtendedSlopeFactory);

				// Joins the collected packets, in list order, into the single byte array returned
				// for the command.
				return CommunicationHelper.PacketListToBytesArray(result);
			}

			/// <summary>
			/// Stateless handler for the electronic command. The reply depends only on the request
			/// bytes.
			/// </summary>
			public byte[] CellElectronic(byte[] data)
			{
				return CommunicationHelper.DefaultCommandResponse(data);
			}

			/// <summary>
			/// Serializes the current DAC slope record for a read; no record is changed.
			/// </summary>
			public byte[] GetCurrentDacVoltageSlope(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageSlope);
			}

			/// <summary>
			/// DefaultSetResponse's own reply is discarded here and used only to decode the request
			/// into m_TempData. The response is the packet list that GetSlopeSimulationData appends
			/// for the VoltageDAC id, given the written value and the three DAC slope records.
			/// </summary>
			public byte[] SetCurrentDacVoltageSlope(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				// The records are passed by value rather than by ref, so this method does not
				// reassign m_CurrentDacVoltageSlope itself.
				GetSlopeSimulationData(result, CommandsData, CalibrationId.VoltageDAC, m_TempData.Value,
					m_CurrentDacVoltageSlope, m_PreviousDacVoltageSlope, m_FactoryDacVoltageSlope);

				return CommunicationHelper.PacketListToBytesArray(result);
			}

			public byte[] GetPreviousDacVoltageSlope(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_PreviousDacVoltageSlope);
			}

			/// <summary>
			/// Unlike the current slot, previous and factory writes go straight into their field
			/// through ref, and the helper's reply is returned as is.
			/// </summary>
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

			public byte[] GetCurrentDacVoltageOffset(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_CurrentDacVoltageOffset);
			}

			/// <summary>
			/// Offset counterpart of SetCurrentDacVoltageSlope. It decodes into m_TempData and
			/// answers with the packets from GetOffsetSimulationData for the VoltageDAC id.
			/// </summary>
			public byte[] SetCurrentDacVoltageOffset(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.VoltageDAC, m_TempData.Value,
					m_CurrentDacVoltageOffset, m_PreviousDacVoltageOffset, m_FactoryDacVoltageOffset);

				return CommunicationHelper.PacketListToBytesArray(result);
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


			/// <summary>
			/// Fine offset handlers follow the DAC pattern: getters serialize a record, and only
			/// the current setter goes through simulation data.
			/// </summary>
			public byte[] GetFineOffsetCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_FineOffsetCurrent);
			}

			/// <summary>
			/// The written value reaches GetOffsetSimulationData with the Fine id and the three
			/// Fine offset records. This method does not itself reassign m_FineOffsetCurrent.
			/// </summary>
			public byte[] SetFineOffsetCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Fine, m_TempData.Value,
					m_FineOffsetCurrent, m_FineOffsetPrevious, m_FineOffsetFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
			}

			public byte[] GetFineOffsetPrevious(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_FineOffsetPrevious);
			}

			/// <summary>
			/// Overwrites m_FineOffsetPrevious with the decoded request and returns the helper's
			/// set reply.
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

			/// <summary>
			/// Serializes the Fine slope current record, which starts at 1.
			/// </summary>
			public byte[] GetFineSlopeCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_FineSlopeCurrent);
			}

			/// <summary>
			/// Slope variant of SetFineOffsetCurrent, routed through GetSlopeSimulationData with
			/// the Fine id.
			/// </summary>
			public byte[] SetFineSlopeCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Fine, m_TempData.Value,
					m_FineSlopeCurrent, m_FineSlopePrevious, m_FineSlopeFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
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


			/// <summary>
			/// Coarse offset handlers mirror the Fine ones, field for field.
			/// </summary>
			public byte[] GetCoarseOffsetCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_CoarseOffsetCurrent);
			}

			/// <summary>
			/// Routes the written Coarse offset through GetOffsetSimulationData, returning packets
			/// instead of the plain set reply.
			/// </summary>
			public byte[] SetCoarseOffsetCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Coarse, m_TempData.Value,
					m_CoarseOffsetCurrent, m_CoarseOffsetPrevious, m_CoarseOffsetFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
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
			/// Routes the written Coarse slope through GetSlopeSimulationData with the Coarse
			/// records.
			/// </summary>
			public byte[] SetCoarseSlopeCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Coarse, m_TempData.Value,
					m_CoarseSlopeCurrent, m_CoarseSlopePrevious, m_CoarseSlopeFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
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


			public byte[] GetMidOffsetCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_MidOffsetCurrent);
			}

			/// <summary>
			/// Routes the written Mid offset through GetOffsetSimulationData with the Mid id and
			/// records.
			/// </summary>
			public byte[] SetMidOffsetCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Mid, m_TempData.Value,
					m_MidOffsetCurrent, m_MidOffsetPrevious, m_MidOffsetFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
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
			/// Routes the written Mid slope through GetSlopeSimulationData with the Mid records.
			/// </summary>
			public byte[] SetMidSlopeCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Mid, m_TempData.Value,
					m_MidSlopeCurrent, m_MidSlopePrevious, m_MidSlopeFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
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


			public byte[] GetExtendedOffsetCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedOffsetCurrent);
			}

			/// <summary>
			/// Routes the written Extended offset through GetOffsetSimulationData with the Extended
			/// records.
			/// </summary>
			public byte[] SetExtendedOffsetCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetOffsetSimulationData(result, CommandsData, CalibrationId.Extended, m_TempData.Value,
					m_ExtendedOffsetCurrent, m_ExtendedOffsetPrevious, m_ExtendedOffsetFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
			}

			public byte[] GetExtendedOffsetPrevious(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedOffsetPrevious);
			}

			public byte[] SetExtendedOffsetPrevious(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_ExtendedOffsetPrevious);
			}

			public byte[] GetExtendedOffsetFactory(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedOffsetFactory);
			}

			public byte[] SetExtendedOffsetFactory(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_ExtendedOffsetFactory);
			}


			public byte[] GetExtendedSlopeCurrent(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedSlopeCurrent);
			}

			/// <summary>
			/// Routes the written Extended slope through GetSlopeSimulationData, using the same
			/// scratch m_TempData as every other current setter.
			/// </summary>
			public byte[] SetExtendedSlopeCurrent(byte[] data)
			{
				CommunicationHelper.DefaultSetResponse(data, ref m_TempData);

				List<byte[]> result = new List<byte[]>();
				GetSlopeSimulationData(result, CommandsData, CalibrationId.Extended, m_TempData.Value,
					m_ExtendedSlopeCurrent, m_ExtendedSlopePrevious, m_ExtendedSlopeFactory);

				return CommunicationHelper.PacketListToBytesArray(result);
			}

			public byte[] GetExtendedSlopePrevious(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedSlopePrevious);
			}

			public byte[] SetExtendedSlopePrevious(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_ExtendedSlopePrevious);
			}

			public byte[] GetExtendedSlopeFactory(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse(data, m_ExtendedSlopeFactory);
			}

			/// <summary>
			/// Like every factory setter, it writes the decoded request straight into its record
			/// through ref, with no simulation packets.
			/// </summary>
			public byte[] SetExtendedSlopeFactory(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse(data, ref m_ExtendedSlopeFactory);
			}
		}
	}
}
