using System;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.Common;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Represents the CrtcBlockProperties Class.
    /// </summary>
    internal class CrtcBlockProperties
    {
        #region Internal Constants

        /// <summary>
        /// The total pages
        /// </summary>
        internal static readonly int s_TotalPages = 16;
        
        /// <summary>
        /// The total weeks
        /// </summary>
        internal static readonly uint s_TotalWeeks = 26;

        /// <summary>
        /// The total egc types
        /// </summary>
        internal static readonly int s_TotalEgcTypes = 10;

        /// <summary>
        /// The week start page
        /// </summary>
        internal static readonly int s_WeekStartPage = 3;

        /// <summary>
        /// The S_ date size
        /// </summary>
        internal static readonly int s_DateSize = 64;
        #endregion

        #region Private Field

        private static readonly int s_EgcTypeSize = 64;

        private static readonly string s_EgcTypeUsed = "EluentTypeSeen";
        private static readonly string s_TotalEluentVolumeSeen = "TotalEluentVolumeSeen";
        private static readonly int s_TotalEluentVolumeSeenPrecision = 3;
        private static readonly string s_TotalVoltageHoursSeen = "TotalVoltageHoursSeen";

        #endregion

        #region Private Properties

        private IStringProperty[] EgcTypesUsed
        {
            get
            {
                return m_EgcTypesUsed;
            }
        }
        private IStringProperty[] m_EgcTypesUsed = new IStringProperty[s_TotalEgcTypes];

        private CrtcBlockWeekProperties[] WeeksData
        {
            get
            {
                return m_WeeksData;
            }
        }
        private CrtcBlockWeekProperties[] m_WeeksData = new CrtcBlockWeekProperties[s_TotalWeeks];

        #endregion

        private static readonly string s_Hyphen = "-";

        private static readonly string s_InstalledDate = "InstalledDate";

        /// <summary>
        /// The current maximum
        /// </summary>
        public static readonly double CurrentMaximum = 500.0;

        /// <summary>
        /// The current name
        /// </summary>
        public static readonly string CurrentName = "Current";

        internal static readonly int CurrentPrecision = 1;
        internal enum EgcType
        {
            KOH = 1,
            MSA = 2,
            CO3 = 3,
            NAOH = 4,
            LIOH = 5,
            PHMOD = 6,
            KOH_500 = 31,
            MSA_500 = 32,
            CO3_500 = 33,
            NaOH_500 = 34,
            LiOH_500 = 35,
            KOH_500_2MM = 41,
            MSA_500_2MM = 42,
            CO3_500_2MM = 43,
            NaOH_500_2MM = 44,
            LiOH_500_2MM = 45,
        }
        #region Public Property

        /// <summary>
        /// Gets the max current seen.
        /// </summary>
        /// <value>
        /// The max current seen.
        /// </value>
        private IDoubleProperty MaxCurrentSeenProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the total injections.
        /// </summary>
        /// <value>
        /// The total injections.
        /// </value>
        private IIntProperty TotalInjectionsProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the total voltage hours seen.
        /// </summary>
        /// <value>
        /// The total voltage hours seen.
        /// </value>
        private IIntProperty TotalVoltageHoursSeenProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the total eluent volume seen.
        /// </summary>
        /// <value>
        /// The total eluent volume seen.
        /// </value>
        private IDoubleProperty TotalEluentVolumeSeenProperty
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the GetInstalledDate.
        /// </summary>
        /// <value>
        /// The GetInstalledDate.
        /// </value>
        private IStringProperty InstalledDateProperty
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Creates the specified DDK.
        /// </summary>
        /// <param name="ddk">The DDK.</param>
        /// <param name="device">The device.</param>
        /// <param name="level">The level.</param>
        /// <param name="pressureUnit">The pressure unit used.</param>
        /// <param name="flowrateUnit">The flowrate unit used.</param>
        public void Create(IDDK ddk, IDevice device, AuditLevel level, PressureUnitType pressureUnit, FlowrateUnitType flowrateUnit)
        {
            string unitName = UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.mA);
            //Set the size of string
            ITypeString dateType = ddk.CreateString(s_DateSize);
            //Create the InstalledDate string property
            InstalledDateProperty = device.CreateProperty(s_InstalledDate, HelpId.InstalledDate, dateType);
            InstalledDateProperty.AuditLevel = level;
            string hrsStr = UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.s);
            ITypeInt numHrs = ddk.CreateInt(0, int.MaxValue);
            numHrs.Unit = hrsStr + s_Hyphen + UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.m);
            TotalVoltageHoursSeenProperty = device.CreateProperty(s_TotalVoltageHoursSeen, HelpId.CrtcTotalDrivingVoltageHoursSeen, numHrs);
            TotalVoltageHoursSeenProperty.AuditLevel = level;
            MaxCurrentSeenProperty = ProductDataHelper.CreateMaxDataSeenProperty(ddk, device, ProductDataHelper.MaxCurrentSeen, HelpId.MaxCurrentSeen, UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.A), level, CurrentPrecision);
            ITypeDouble eluentVol = ddk.CreateDouble(0, uint.MaxValue, s_TotalEluentVolumeSeenPrecision);
            eluentVol.Unit = unitName;
            TotalEluentVolumeSeenProperty = device.CreateProperty(s_TotalEluentVolumeSeen, HelpId.TotalEluentVolumeSeen, eluentVol);
            TotalEluentVolumeSeenProperty.AuditLevel = level;
            TotalInjectionsProperty = ProductDataHelper.CreateTotalInjectionsProperty(ddk, device, ProductDataHelper.TotalInjections, HelpId.TotalInjections, level);
            ITypeString egcTypeUsedType = ddk.CreateString(s_EgcTypeSize);
            for (int index = 0; index < s_TotalEgcTypes; index++)
            {
                //EluentTypeSeen01, EluentTypeSeen02, ..., EluentTypeSeen10
                m_EgcTypesUsed[index] = device.CreateProperty(s_EgcTypeUsed + (index + 1).ToString("D2"), HelpId.EgcTypesUsed, egcTypeUsedType);
                m_EgcTypesUsed[index].AuditLevel = level;
            }
            //add data per week
            for (int x = 0; x < s_TotalWeeks; x++)
            {
                m_WeeksData[x] = new CrtcBlockWeekProperties();
                m_WeeksData[x].Create(ddk, device, x, level, pressureUnit, flowrateUnit);
            }
            // The properties start out reset until the first block is read.
            ResetProperties();
        }

        /// <summary>
        /// Updates the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentNullException">data</exception>
        public void Update(CrtcBlockData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            InstalledDateProperty.Update(DateTimeHelper.GetFirmwareDateString(data.InstalledDate));
            UpdatePage1Properties(data);
            UpdatePage2EgcTypeUsedData(data);
            //update data per week
            for (int x = 0; x < s_TotalWeeks; x++)
            {
                // A week with date 0 is treated as never recorded, and its properties are shown as
                // reset.
                if (data.WeeksData[x].Date > 0)
                {
                    WeeksData[x].UpdateWeekData(data.WeeksData[x]);
                }
                else
                {
                    WeeksData[x].ResetProperties();
                }

            }
        }

        /// <summary>
        /// Resets the properties.
        /// </summary>
        public void ResetProperties()
        {
            InstalledDateProperty.Update(DateTimeHelper.Dashes);
            TotalVoltageHoursSeenProperty.Update(0);
            MaxCurrentSeenProperty.Update((double?)0);
            TotalEluentVolumeSeenProperty.Update((double?)0);
            TotalInjectionsProperty.Update(0);
            foreach (IStringProperty property in m_EgcTypesUsed)
            {
                property.Update(DateTimeHelper.Dashes);
            }

            foreach (CrtcBlockWeekProperties weekData in m_WeeksData)
            {
                weekData.ResetProperties();
            }
        }



        #region Private Method

        /// <summary>
        /// Updates the page1 properties.
        /// </summary>
        /// <param name="blockData">The block data.</param>
        private void UpdatePage1Properties(CrtcBlockData blockData)
        {
            // The stored exposure is divided by 60 and rounded; for example 300000 becomes 5000.
            TotalVoltageHoursSeenProperty.Update((int)Math.Round(blockData.CumulativeVoltageExposure / 60));
            MaxCurrentSeenProperty.Update(blockData.MaxCurrentSeen);
            TotalEluentVolumeSeenProperty.Update(blockData.TotalEluentVolumeSeen);
            TotalInjectionsProperty.Update(blockData.TotalInjections);
        }

        /// <summary>
        /// Updates the eluent type used data.
        /// </summary>
        /// <param name="blockData">The block data.</param>
        private void UpdatePage2EgcTypeUsedData(CrtcBlockData blockData)
        {
            for (int index = 0; index < s_TotalEgcTypes; index++)
            {
                EgcTypesUsed[index].Update(GetEgcTypeUsed(blockData.EgcTypesUsed[index]));
            }
        }


        /// <summary>
        /// A known cartridge code gives its name, 0 gives an empty string, and any other code gives
        /// the Unknown text.
        /// </summary>
        internal static string GetEgcTypeUsed(short egcType)
        {
            string returnStr = string.Empty;
            if (CommonConstantsV2.AllCartridges.ContainsKey((Cartridge)egcType))
            {
                returnStr = CommonConstantsV2.AllCartridges[(Cartridge)egcType];
            }
            else if (egcType != 0) //not empty EgcType
            {
                returnStr = Resources.Unknown;
            }
            return returnStr;
        }

        #endregion
    }

}
