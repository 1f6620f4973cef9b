/*
 * Exposes a suppressor's stored usage history as device properties: block-wide totals, ten
 * eluent-type slots and 26 weekly records. SuppressorBlockProperties.Create registers every
 * property on the device and creates one SuppressorBlockWeekProperties per week, which registers
 * that week's four properties. Update then copies an ISuppressorBlockData into the totals and the
 * eluent slots, and for each week writes either that week's values or a blank. An andromeda flag,
 * passed to Create and kept for later calls, decides whether two extra properties exist and
 * whether hours and maximum values are given in current or voltage terms.
 */
using System;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.Symbols;


namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// This class is for Suppressor DataRead through Page 16 (Weekly data only up to 26 weeks)
    /// </summary>
    internal class SuppressorBlockProperties
    {
        #region Constructors

        public SuppressorBlockProperties()
        {

        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Must run once before Update or ResetProperties, because both use the properties created
        /// here. Properties are registered in a fixed order: installed date, the two andromeda-only
        /// values, hours seen, maximum seen, eluent volume, injections, the ten eluent slots, then
        /// the weeks.
        /// </summary>
        public void Create(IDDK ddk, IDevice device, AuditLevel level, bool andromeda)
        {
            Andromeda = andromeda;
            ITypeString dateType = ddk.CreateString(s_DateSize);
            InstalledDateProperty = device.CreateProperty(s_InstalledDate, HelpId.InstalledDate, dateType);
            InstalledDateProperty.AuditLevel = level;
            //Week Data Block
            string currentUnit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.AMP);
            string voltageUnit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.VOLT);

            ITypeDouble doubleType;

            // Only andromeda blocks get these two properties. They use the user-data symbol level
            // instead of the caller's audit level. ResetProperties and UpdatePage1Properties check
            // the same stored flag, so they never touch these properties when they were not
            // created.
            if (andromeda)
            {
                doubleType = ddk.CreateDouble(0, float.MaxValue, VoltagePrecision);
                doubleType.Unit = voltageUnit;
                RecommendedVoltageSettingProperty = device.CreateProperty(s_RecommendedVoltageSetting, HelpId.RecommendedVoltageSetting, doubleType);
                RecommendedVoltageSettingProperty.AuditLevel = UserDataHelper.UserDataSymbolLevel;

                doubleType = ddk.CreateDouble(0, float.MaxValue, VoltagePrecision);
                SuppressorConstantProperty = device.CreateProperty(s_SuppressorConstant, HelpId.SuppressorConstant, doubleType);
                SuppressorConstantProperty.AuditLevel = UserDataHelper.UserDataSymbolLevel;
            }

            ITypeInt intType = ddk.CreateInt(0, int.MaxValue);
            // The unit is the current unit, then, for andromeda only, '/' and the voltage unit,
            // followed by '-' and the hour unit. A non-andromeda block therefore reads as
            // current-hours and an andromeda block as current-or-voltage-hours.
            intType.Unit = (andromeda ? currentUnit + s_Or + voltageUnit : currentUnit) + s_Hyphen + CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.HOUR);
            string totalHoursSeenString = andromeda ? s_TotalSetPointHoursSeen : s_TotalCurrentHoursSeen;
            string totalHoursSeenHelpId = andromeda ? HelpId.TotalVoltageSetHoursSeen : HelpId.TotalCurrentHoursSeen;
            TotalSetPointHoursSeenProperty = device.CreateProperty(totalHoursSeenString, totalHoursSeenHelpId, intType);
            TotalSetPointHoursSeenProperty.AuditLevel = level;

            doubleType = ddk.CreateDouble(0, float.MaxValue, andromeda ? CurrentPrecision : VoltagePrecision);
            doubleType.Unit = andromeda ? currentUnit : voltageUnit;
            // The helper creates the maximum-seen property with its own name, help id, unit and
            // precision. For andromeda this is current with precision 0; otherwise it is voltage
            // with precision 1.
            MaxDataSeenProperty = ProductDataHelper.CreateMaxDataSeenProperty(ddk, device, 
                andromeda ? ProductDataHelper.MaxCurrentSeen : ProductDataHelper.MaxVoltageSeen,
                andromeda ? HelpId.MaxCurrentSeen : HelpId.MaxVoltageSeen, 
                andromeda ? currentUnit : voltageUnit, 
                level,
                andromeda ? CurrentPrecision : VoltagePrecision);
            // Eluent volume is bounded by uint.MaxValue rather than float.MaxValue and is shown
            // with three decimals.
            ITypeDouble eluentVolumeType = ddk.CreateDouble(0, uint.MaxValue, s_TotalEluentVolumeSeenPrecision);
            eluentVolumeType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.LITER);
            TotalEluentVolumeSeenProperty = device.CreateProperty(s_TotalEluentVolumeSeen, HelpId.TotalEluentVolumeSeen, eluentVolumeType);
            TotalEluentVolumeSeenProperty.AuditLevel = level;
            TotalInjectionsProperty = ProductDataHelper.CreateTotalInjectionsProperty(ddk, device, ProductDataHelper.TotalInjections, HelpId.TotalInjections, level);

            ITypeString eluentNameType = ddk.CreateString(s_EluentTypeSize);
            // Slot names are numbered from 01 with two digits, so index 0 gives EluentTypeSeen01
            // and index 9 gives EluentTypeSeen10. All ten slots share one string type.
            for (int i = 0; i < s_TotalEluentTypes; i++)
            {
                m_EluentTypesSeen[i] = device.CreateProperty(s_EluentTypeSeen + (i + 1).ToString("D2"), HelpId.EluentTypesSeen, eluentNameType);
                m_EluentTypesSeen[i].AuditLevel = level;
            }
            for (int i = 0; i < s_TotalWeeks; i++)
            {
                m_WeeksData[i] = new SuppressorBlockWeekProperties();
                m_WeeksData[i].Create(ddk, device, i, level, andromeda);
            }

            // Blanks every new property so it holds placeholders until the first Update.
            ResetProperties();
        }

        /// <summary>
        /// Throws on null data. data.WeeksData must hold at least 26 entries and
        /// data.EluentTypesSeen at least 10, indexed in step with the properties.
        /// </summary>
        public void Update(ISuppressorBlockData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            InstalledDateProperty.Update(DateTimeHelper.GetFirmwareDateString(data.InstalledDate));
            UpdatePage1Properties(data);
            UpdatePage2EluentTypeSeenData(data);
            for (int i = 0; i < s_TotalWeeks; i++)
            {
                // A week with a date of zero or less counts as unrecorded and is blanked, so
                // values from an earlier block do not stay in that slot.
                if (data.WeeksData[i].Date > 0)
                {
                    WeeksData[i].UpdateWeekData(data.WeeksData[i]);
                }
                else
                {
                    WeeksData[i].ResetProperties();
                }
            }

        }

        /// <summary>
        /// Dates and eluent slots become DateTimeHelper.Dashes and numeric totals become 0, while
        /// each week sets its numbers to null. The andromeda-only properties are reset only when
        /// they exist.
        /// </summary>
        public void ResetProperties()
        {
            InstalledDateProperty.Update(DateTimeHelper.Dashes);
            if (Andromeda)
            {
                RecommendedVoltageSettingProperty.Update(0);
                SuppressorConstantProperty.Update(0);
            }
            TotalSetPointHoursSeenProperty.Update(0);
            MaxDataSeenProperty.Update(0);
            TotalEluentVolumeSeenProperty.Update(0);
            TotalInjectionsProperty.Update(0);
            foreach (IStringProperty eluentTypesSeen in m_EluentTypesSeen)
            {
                eluentTypesSeen.Update(DateTimeHelper.Dashes);
            }
            foreach (SuppressorBlockWeekProperties weekData in m_WeeksData)
            {
                weekData.ResetProperties();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Dividing the stored minutes by 60 and rounding gives whole hours. For example, 150
        /// minutes gives 2.5, which Math.Round takes to 2 because it rounds halves to even, while
        /// 210 minutes gives 3.5 and becomes 4. The andromeda values are written only when the flag
        /// is set and the data has the andromeda type; otherwise they keep what they last held.
        /// </summary>
        private void UpdatePage1Properties(ISuppressorBlockData blockData)
        {
            //Date is saved in product to the minute even though only hours are tracked on device user interface
            TotalSetPointHoursSeenProperty.Update((int)Math.Round(blockData.CumulativeDataExposure / 60f));
            MaxDataSeenProperty.Update(blockData.MaxDataSeen);
            TotalEluentVolumeSeenProperty.Update(blockData.TotalEluentVolumeSeen);
            TotalInjectionsProperty.Update(blockData.TotalInjections);
            if (Andromeda)
            {
                AndromedaSuppressorBlockData andromedaSuppressorBlockData = blockData as AndromedaSuppressorBlockData;
                if (andromedaSuppressorBlockData != null)
                {
                    RecommendedVoltageSettingProperty.Update(andromedaSuppressorBlockData.RecommendedVoltageSetting);
                    SuppressorConstantProperty.Update(andromedaSuppressorBlockData.SuppressorConstant);
                }
            }
        }

        private void UpdatePage2EluentTypeSeenData(ISuppressorBlockData blockData)
        {
            for (int i = 0; i < s_TotalEluentTypes; i++)
            {
                // Each stored code is turned into a display name. A nonzero code found in neither
                // lookup table shows as unknown, and zero shows as an empty string.
                EluentTypesSeen[i].Update(SuppressorHelper.GetEluentTypeString(blockData.EluentTypesSeen[i]));
            }
        }
        #endregion Private Methods

        #region Private Fields

        private IStringProperty InstalledDateProperty { get; set; }
        private bool Andromeda { get; set; }

        private IDoubleProperty RecommendedVoltageSettingProperty { get; set; }

        private IDoubleProperty SuppressorConstantProperty { get; set; }

        private IIntProperty TotalSetPointHoursSeenProperty { get; set; }

        private IDoubleProperty MaxDataSeenProperty { get; set; } 

        private IDoubleProperty TotalEluentVolumeSeenProperty { get; set; }

        private IIntProperty TotalInjectionsProperty { get; set; }

        /// <summary>
        /// The array length comes from a static count, which is initialized before any instance
        /// field initializer runs.
        /// </summary>
        private IStringProperty[] m_EluentTypesSeen = new IStringProperty[s_TotalEluentTypes];
        private IStringProperty[] EluentTypesSeen
        {
            get
            {
                return m_EluentTypesSeen;
            }
        }

        private SuppressorBlockWeekProperties[] m_WeeksData = new SuppressorBlockWeekProperties[s_TotalWeeks];
        private SuppressorBlockWeekProperties[] WeeksData
        {
            get
            {
                return m_WeeksData;
            }
        }

        #endregion Private Fields

        #region Constants

        public static readonly double VoltageMaximum = 100;
        public static readonly int VoltagePrecision = 1;

        public static readonly string VoltageName = "Voltage";
        public static readonly string VoltageSet = "VoltageSet";

        public static readonly int CurrentMaximum = 500;
        /// <summary>
        /// Static readonly fields are initialized in textual order, so CurrentMaximum and
        /// VoltageMaximum must stay above this line. As written this evaluates to 500, the upper
        /// bound of every weekly current and voltage property.
        /// </summary>
        internal static readonly double DataMaximum = Math.Max(CurrentMaximum, VoltageMaximum);
        public static readonly string CurrentName = "Current";
        internal static readonly int CurrentPrecision = 0;
        public static readonly string CurrentSet = "CurrentSet";

        internal static readonly int s_TotalPages = 16;
        internal static readonly uint s_TotalWeeks = 26;                            // Total weeks of ESS data
        internal static readonly int s_TotalEluentTypes = 10;                       // The number of EluentTypesSeen fields
        internal static readonly int s_WeekStartPage = 3;                            //SuppressorBlock_APage4; Week 1

        internal static readonly int s_DateSize = 64;
        private static readonly int s_EluentTypeSize = 64;

        // Property names
        private static readonly string s_RecommendedVoltageSetting = "RecommendedVoltage";
        private static readonly string s_SuppressorConstant = "SuppressorConstant";
        private static readonly string s_EluentTypeSeen = "EluentTypeSeen";
        private static readonly string s_TotalEluentVolumeSeen = "TotalEluentVolumeSeen";
        private static readonly int s_TotalEluentVolumeSeenPrecision = 3;
        private static readonly string s_TotalCurrentHoursSeen = "TotalCurrentSetHoursSeen";
        private static readonly string s_TotalSetPointHoursSeen = "TotalSetPointHoursSeen";
        private static readonly string s_Hyphen = "-";
        private static readonly string s_Or = "/";
        private static readonly string s_InstalledDate = "InstalledDate";
        #endregion Constants
    }

    /// <summary>
    /// This class is for Weeks1 to 26 SuppressorBlock_APage3 to SuppressorBlock_APage16 propeties
    /// </summary>
    internal class SuppressorBlockWeekProperties
    {
        #region Constructors

        public SuppressorBlockWeekProperties()
        {

        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Registers one week's four properties and then blanks them. Names are the week prefix
        /// plus the one-based index in two digits, so pageIndex 0 gives names such as prefix01Date,
        /// prefix01Current and prefix01Voltage.
        /// </summary>
        internal void Create(IDDK ddk, IDevice device, int pageIndex, AuditLevel level, bool andromeda)
        {
            string productPrefix = ProductDataHelper.WeekPrefix + (pageIndex + 1).ToString("D2");

            ITypeString stringType = ddk.CreateString(SuppressorBlockProperties.s_DateSize);
            DateProperty = device.CreateProperty(productPrefix + s_Date, HelpId.WeeklyStartDate, stringType);
            DateProperty.AuditLevel = level;
            // Background conductivity uses the conductivity detector's signal range and default
            // unit, with two decimals.
            ITypeDouble doubleType = ddk.CreateDouble(CDConstants.CDSignalMin, CDConstants.CDSignalMax, s_BackgroundConductivityPrecision);
            doubleType.Unit = DetectorConstants.DefaultCDUnit;
            BackgroundConductivityProperty = device.CreateProperty(productPrefix + s_BackgroundConductivity, HelpId.WeeklyBackgroundConductivity, doubleType);
            BackgroundConductivityProperty.AuditLevel = level;

            // Average current and average voltage share the range 0 to DataMaximum and one
            // decimal; they differ only in unit and name.
            doubleType = ddk.CreateDouble(0, SuppressorBlockProperties.DataMaximum, SuppressorBlockProperties.VoltagePrecision);
            doubleType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.AMP);
            AverageCurrentProperty = device.CreateProperty(productPrefix + SuppressorBlockProperties.CurrentName, HelpId.WeeklyAverageCurrent, doubleType);
            AverageCurrentProperty.AuditLevel = level;

            doubleType = ddk.CreateDouble(0, SuppressorBlockProperties.DataMaximum, SuppressorBlockProperties.VoltagePrecision);
            doubleType.Unit = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.VOLT);
            AverageVoltageProperty = device.CreateProperty(productPrefix + SuppressorBlockProperties.VoltageName, HelpId.WeeklyAverageVoltage, doubleType);
            AverageVoltageProperty.AuditLevel = level;


            ResetProperties();
        }

        /// <summary>
        /// Copies one recorded week. The caller passes only weeks with a positive date.
        /// </summary>
        internal void UpdateWeekData(ISuppressorBlockWeekData data)
        {
            DateProperty.Update(DateTimeHelper.GetFirmwareDateString(data.Date));
            BackgroundConductivityProperty.Update(data.BackgroundConductivity);
            AverageCurrentProperty.Update(data.AverageCurrent);
            AverageVoltageProperty.Update(data.AverageVoltage);
        }

        /// <summary>
        /// Numbers are set to null rather than 0, so an empty week carries no value instead of a
        /// zero reading.
        /// </summary>
        public void ResetProperties()
        {
            DateProperty.Update(DateTimeHelper.Dashes);
            BackgroundConductivityProperty.Update(null);
            AverageCurrentProperty.Update(null);
            AverageVoltageProperty.Update(null);
        }

        #endregion Public Methods

        #region Private Fields

        private IStringProperty DateProperty { get; set; }
        private IDoubleProperty BackgroundConductivityProperty { get; set; }
        private IDoubleProperty AverageCurrentProperty { get; set; }
        private IDoubleProperty AverageVoltageProperty { get; set; }
        #endregion Private Fields

        #region Constants
        private static readonly string s_Date = "Date";
        private static readonly string s_BackgroundConductivity = "BackgroundConductivity";
        private static readonly int s_BackgroundConductivityPrecision = 2;

        #endregion Constants
    }
}
