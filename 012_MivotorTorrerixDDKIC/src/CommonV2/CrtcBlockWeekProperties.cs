/*
 * Groups the DDK properties that show one week of CRTC block data: date, background conductivity,
 * average flow, average current and average pressure. Create must run first, because it builds
 * each property under a week-numbered name and stores the chosen pressure and flow units.
 * UpdateWeekData later copies one CrtcBlockWeekData into those properties and converts flow and
 * pressure into the stored units. ResetProperties blanks the values again, and Create calls it so
 * that a new week starts empty.
 */
using CmHelpers;

using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common.Properties;


namespace Mivotor.Torrerix.DDK.IC.CommonV2 {
	/// <summary>
	/// This is equivalent to v1's CrtcBlockWeekData, which IS NOT persistent and should NEVER be persistent. It is simply a COLLECTION of related properties.
	/// </summary>
	internal class CrtcBlockWeekProperties {
		private static readonly string s_Date = "Date";
		private static readonly string s_BackgroundConductivity = "BackgroundConductivity";
		private static readonly int s_BackgroundConductivityPrecision = 2;

		// v1 = PressurePsiWhole, so v2 NEW - good
		private static readonly string s_AveragePressure = "AveragePressure";
		/// <summary>
		/// The pressure and flow limits below are used as the bounds of the DDK double types, with
		/// one decimal place each.
		/// </summary>
		private static readonly int s_PressureMaximum = 6000;
		private static readonly int s_PressurePrecision = 1;

		// v1 = FlowRateMlMinuteWhole, so v2 NEW - good
		private static readonly string s_AverageFlowrate = "AverageFlowrate";
		private static readonly double s_FlowMaximum = 10.0;
		private static readonly int s_FlowPrecision = 1;


		/// <summary>
		/// These are kept from Create so that UpdateWeekData can convert raw psi and mL values into
		/// the units the properties show.
		/// </summary>
		private PressureUnitType PressureUnit { get; set; }
		private FlowrateUnitType FlowrateUnit { get; set; }

		// v1 - LiveHSprops HOWEVER only for that group (our-local grouping), so OK on rename.
		private IStringProperty DateProperty { get; set; }
		private IDoubleProperty BackgroundConductivityProperty { get; set; }
		private IDoubleProperty AverageFlowProperty { get; set; }
		private IDoubleProperty AverageCurrentProperty { get; set; }
		private IDoubleProperty AveragePressureProperty { get; set; }

		/// <summary>
		/// Every property field is assigned here, so UpdateWeekData and ResetProperties only work
		/// after this method has run.
		/// </summary>
		internal void Create(IDDK ddk, IDevice device, int pageIndex, AuditLevel level, PressureUnitType pressureUnit, FlowrateUnitType flowrateUnit) {
			PressureUnit = pressureUnit;
			FlowrateUnit = flowrateUnit;
			// The week number is one-based and padded to two digits, so pageIndex 0 gives the
			// prefix WeekPrefix + "01", and the date property becomes WeekPrefix + "01Date".
			string prefix = ProductDataHelper.WeekPrefix + (pageIndex + 1).ToString("D2");

			var typeDate = ddk.CreateString(CrtcBlockProperties.s_DateSize);
			DateProperty = device.CreateProperty(
				prefix + s_Date,
				HelpId.WeeklyStartDate,
				typeDate);
			DateProperty.AuditLevel = level;

			// The conductivity range and unit come from the shared detector constants and are
			// shown with two decimals.
			ITypeDouble typeBackgroundConductivity = ddk.CreateDouble(CDConstants.CDSignalMin,
																	  CDConstants.CDSignalMax,
																	  s_BackgroundConductivityPrecision);
			typeBackgroundConductivity.Unit = DetectorConstants.DefaultCDUnit;

			BackgroundConductivityProperty = device.CreateProperty(
			   prefix + s_BackgroundConductivity,
			   HelpId.WeeklyBackgroundConductivity,
			   typeBackgroundConductivity);
			BackgroundConductivityProperty.AuditLevel = level;

			ITypeDouble flowType = ddk.CreateDouble(0.0, s_FlowMaximum, s_FlowPrecision);
			AverageFlowProperty = device.CreateProperty(
				prefix + s_AverageFlowrate,
				HelpId.AverageFlowrate,
				flowType);
			AverageFlowProperty.AuditLevel = level;
			// The unit is set on the type object after the property is created. This relies on the
			// property keeping that same type instance.
			flowType.Unit = SharedHelper.GetFlowUnitName(flowrateUnit);

			// The current property takes its name suffix, maximum and precision from
			// CrtcBlockProperties rather than from the local constants, and always shows
			// milliamps.
			ITypeDouble currentType = ddk.CreateDouble(0.0, CrtcBlockProperties.CurrentMaximum, CrtcBlockProperties.CurrentPrecision);
			AverageCurrentProperty = device.CreateProperty(
				prefix + CrtcBlockProperties.CurrentName,
				HelpId.AverageCurrent,
				currentType);
			currentType.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum._mA);
			AverageCurrentProperty.AuditLevel = level;

			ITypeDouble pressureType = ddk.CreateDouble(0.0, s_PressureMaximum, s_PressurePrecision);
			AveragePressureProperty = device.CreateProperty(
				prefix + s_AveragePressure,
				HelpId.AveragePressure,
				pressureType);
			AveragePressureProperty.AuditLevel = level;
			pressureType.Unit = SharedHelper.GetPressureUnitName(pressureUnit);

			// Resetting right after creation means a new property shows dashes or no value until a
			// week is loaded.
			ResetProperties();
		}

		internal void UpdateWeekData(CrtcBlockWeekData data) {
			// The firmware date number is turned into display text here; conductivity and current
			// are passed through without conversion.
			DateProperty.Update(DateTimeHelper.GetFirmwareDateString(data.Date));
			BackgroundConductivityProperty.Update(data.BackgroundConductivity);
			// The flow is stored in mL and the pressure in psi, and both are converted to the
			// units chosen at Create.
			AverageFlowProperty.Update(SharedHelper.ConvertFlowFromMilliLiter(FlowrateUnit,
																			   data.AverageFlowrate));
			AverageCurrentProperty.Update(data.AverageCurrent);
			AveragePressureProperty.Update(
				SharedHelper.ConvertPressureFromPsi(PressureUnit, data.AveragePumpPressure));
		}

		/// <summary>
		/// Should be specifically called whenever a SuppressorBlockData is updated with new contents so that these properties get reset BEFORE anything new is written to them by the active model.
		/// </summary>
		public void ResetProperties() {
			// The date is a string property, so it gets the dash placeholder instead of null.
			DateProperty.Update(DateTimeHelper.Dashes);
			BackgroundConductivityProperty.Update(null);
			AverageFlowProperty.Update(null);
			AverageCurrentProperty.Update(null);
			AveragePressureProperty.Update(null);
		}
	}
}
