/*
 * Presents one RFID-tagged consumable (separator, guard, concentrator, trap, CRS or CRD) as a DDK
 * structure of audited properties, and decodes the tag's raw user-data bytes into those
 * properties. The constructor builds only the properties that fit the ConsumableType, so many
 * property references stay null for other types, and every later update or reset either checks for
 * null or runs only in the branch for the matching type. Update is the entry point. It stores the
 * index, stale flag, product data and assignment state, and then does one of two things. For a
 * scanned tag it clears the user data. Otherwise it walks fixed offsets in the user-data buffer,
 * unpacks bit-packed fields, converts pressures and flows to the configured units, and sorts the
 * weekly history by date. QAR peak names come from an embedded XML resource that is parsed once
 * into static fields shared by all instances, and the Assign and Delete commands pass the tag
 * index to handlers supplied by the caller.
 */
namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver.SubDevices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Mivotor.Torrerix.DDK.IC.Common;
    using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
    using Mivotor.Torrerix.DDK.IC.CommonV2;
    using Mivotor.Torrerix.Symbols;
    using CmHelpers;
    using HelpId = Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId;
    using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;

    /// <summary>
    /// Represents a Rfid consumable sensor
    /// </summary>
    internal class RfidConsumable : IComparable<string>
    {
        /// <summary>
        /// Placeholder shown in every QAR peak-name property when no name is known. The
        /// constructor, ResetUserData and AssignQarPeakNames all write it back before or instead of
        /// a lookup, so a peak-name slot is never left empty.
        /// </summary>
        private static readonly string s_NotApplicable = "n.a.";
        /// <summary>
        /// Upper bound of the integer type behind Index, so the stored tag index can only be 0
        /// through this value. Index is also the structure's default get and set property, so this
        /// range limits what a plain read or write of the structure can hold.
        /// </summary>
        private static readonly int s_RfidIndexMax = 9;
        /// <summary>
        /// Maximum string lengths passed to CreateString: one for each eluent-type-seen property,
        /// and one shared by every date property (installed date, best-used-by date and the weekly
        /// dates).
        /// </summary>
        private static readonly int s_EluentTypeSize = 64;
        private static readonly int s_DateSize = 64;

        /// <summary>
        /// Name and integer range of the total eluent volume property, which is created in
        /// millilitres for every type except Concentrator. The tag stores this value in a 20-bit
        /// field, read in two different ways depending on the consumable type.
        /// </summary>
        private static readonly string s_TotalEluentVolumeSeen = "TotalEluentVolumeSeen";
        private static readonly int s_MinTotalEluentVolumeSeen = 0;
        private static readonly int s_MaxTotalEluentVolumeSeen = 1000000;

        /// <summary>
        /// Base names. The constructor appends a two-digit counter to the eluent name, giving
        /// EluentTypeSeen01, EluentTypeSeen02 and so on, while the installed-date name is used
        /// unchanged.
        /// </summary>
        private static readonly string s_EluentTypeSeen = "EluentTypeSeen";
        private static readonly string s_InstalledDate = "DateOfFirstInstall";

        /// <summary>
        /// QAR retention time. All per-peak properties share one double type in minutes with this
        /// range and two decimals, matching the hundredths stored on the tag: raw 1234 becomes
        /// 12.34 minutes.
        /// </summary>
        private static readonly string s_QarRetentionTIme = "QARRetentionTime";
        private static readonly double s_QarRetentionTimeMin = 0;
        private static readonly double s_QarRetentionTimeMax = 99.99;
        private static readonly int s_QarRetentionTimePrecision = 2;

        /// <summary>
        /// QAR efficiency is an unscaled integer that the tag packs into 20-bit fields.
        /// CreateQarProperties gives its type the Arbitrary unit.
        /// </summary>
        private static readonly string s_QarEfficiency = "QAREfficiency";
        private static readonly int s_QarEfficiencyMin = 0;
        private static readonly int s_QarEfficiencyMax = 99999;

        /// <summary>
        /// QAR asymmetry is stored on the tag as 12-bit hundredths, so raw 123 is shown as 1.23
        /// within this range, with two decimals.
        /// </summary>
        private static readonly string s_QarAsymmetry = "QARAsymmetry";
        private static readonly double s_QarAsymmetryMin = 0;
        private static readonly double s_QarAsymmetryMax = 99.99;
        private static readonly int s_QarAsymmetryPrecision = 2;

        /// <summary>
        /// QAR resolution is read as a 16-bit word in hundredths and shown with two decimals. Raw
        /// 250 becomes 2.50.
        /// </summary>
        private static readonly string s_QarResolution = "QARResolution";
        private static readonly double s_QarResolutionMin = 0;
        private static readonly double s_QarResolutionMax = 99.99;
        private static readonly int s_QarResolutionPrecision = 2;

        /// <summary>
        /// These limits, like every psi-based limit below, are written in psi. They are converted
        /// to m_PhysicalPressureUnit when the property type is built, so the allowed range covers
        /// the same physical pressure whatever display unit is configured.
        /// </summary>
        private static readonly string s_QarPressure = "QARPressure";
        private static readonly double s_QarPressureTypeMin = 0;
        private static readonly double s_QarPressureTypeMax = 15000;
        private static readonly int s_QarPressurePrecision = 2;

        /// <summary>
        /// Flow limits, here and for pump flow and max flow seen, are written in mL/min. When a
        /// type is built they are converted through s_PhysicalFlowUnitTable into the configured
        /// flow unit.
        /// </summary>
        private static readonly string s_QarFlowRate = "QARFlowRate";
        private static readonly double s_QarFlowrateMin = 0;
        private static readonly double s_QarFlowrateMax = 9.99;

        /// <summary>
        /// Base name of the QAR peak-name string properties. Their values come from the embedded
        /// XML lookup in AssignQarPeakNames, not from tag bytes.
        /// </summary>
        private static readonly string s_QarPeakName = "QARPeakName";

        /// <summary>
        /// Weekly average pump flow. The tag keeps one byte per week in hundredths of mL/min, so
        /// the largest byte, 255, divided by 100 gives this 2.55 maximum.
        /// </summary>
        private static readonly string s_PumpFlowRate = "PumpFlowRate";
        private static readonly double s_PumpFlowRateMin = 0;
        private static readonly double s_PumpFlowRateMax = 2.55;
        private static readonly int s_PumpFlowRatePrecision = 2;

        /// <summary>
        /// Weekly average pump pressure range in psi, with two decimals. Each instance converts it
        /// to its display unit like the other pressure limits.
        /// </summary>
        private static readonly string s_PumpPressure = "PumpPressure";
        private static readonly double s_PumpPressureMin = 0;
        private static readonly double s_PumpPressureMax = 15000;
        private static readonly int s_PumpPressurePrecision = 2;

        /// <summary>
        /// Weekly background conductivity for CRS and CRD. The tag holds it as a 16-bit value in
        /// tenths, so raw 1234 is shown as 123.4 with one decimal.
        /// </summary>
        private static readonly string s_BackgroundConductivity = "BackgroundConductivity";
        private static readonly double s_BackgroundConductivityMin = 0;
        private static readonly double s_BackgroundConductivityMax = 999.9;
        private static readonly int s_BackgroundConductivityPrecision = 1;

        /// <summary>
        /// Range of the TotalInjections integer. The property name is public, like the other *Name
        /// constants, so code outside this class can refer to it.
        /// </summary>
        private static readonly int s_TotalInjectionsMin = 0;
        private static readonly int s_TotalInjectionsMax = 9999;

        public static readonly string TotalInjectionsName = "TotalInjections";

        /// <summary>
        /// Column capacity is a 24-bit value in tenths on the tag, shown in microequivalents per
        /// column with one decimal: raw 1234 becomes 123.4.
        /// </summary>
        private static readonly string s_Capacity = "Capacity";
        private static readonly double s_CapacityMin = 0;
        private static readonly double s_CapacityMax = 9999.9;
        private static readonly int s_CapacityPrecision = 1;

        /// <summary>
        /// Maximum pressure allowed is a raw 16-bit psi value on the tag, converted per instance to
        /// the display unit.
        /// </summary>
        private static readonly string s_MaxPressureAllowed = "MaxPressureAllowed";
        private static readonly double s_MaxPressureAllowedMin = 0;
        private static readonly double s_MaxPressureAllowedMax = 15000;
        private static readonly int s_MaxPressureAllowedPrecision = 2;

        /// <summary>
        /// Column length in millimetres. On the tag it is the top 12 bits of a word shared with
        /// total eluent volume; see UpdateTotalEluentVolumeSeenAndColumnLength.
        /// </summary>
        private static readonly string s_ColumnLength = "ColumnLength";
        private static readonly int s_ColumnLengthMin = 0;
        private static readonly int s_ColumnLengthMax = 999;

        /// <summary>
        /// Column inner diameter and particle size each come from a single byte in tenths, so raw
        /// 255 is 25.5, the maximum of both ranges.
        /// </summary>
        private static readonly string s_ColumnID = "ColumnID";
        private static readonly double s_ColumnIDMin = 0;
        private static readonly double s_ColumnIDMax = 25.5;
        private static readonly int s_ColumnIDPrecision = 1;

        private static readonly string s_ParticleSize = "ParticleSize";
        private static readonly double s_ParticleSizeMin = 0;
        private static readonly double s_ParticleSizeMax = 25.5;
        private static readonly int s_ParticleSizePrecision = 1;

        /// <summary>
        /// Maximum temperature allowed and maximum temperature seen are single bytes of whole
        /// degrees Celsius, stored unscaled.
        /// </summary>
        private static readonly string s_MaxTemperatureAllowed = "MaxTemperatureAllowed";
        private static readonly int s_MaxTemperatureAllowedMin = 0;
        private static readonly int s_MaxTemperatureAllowedMax = 99;

        /// <summary>
        /// Typical backpressure is a raw 16-bit psi value converted to the display unit. Only trap,
        /// concentrator and guard get this property.
        /// </summary>
        private static readonly string s_TypicalBackpressure = "TypicalBackpressure";
        private static readonly double s_TypicalBackpressureMin = 0;
        private static readonly double s_TypicalBackpressureMax = 999;
        private static readonly int s_TypicalBackPressurePrecision = 2;

        /// <summary>
        /// Samples concentrated is a 16-bit count that exists only for concentrators. For
        /// concentrators it also receives the counts passed to UpdateNumberOfInjections(int).
        /// </summary>
        private static readonly string s_SamplesConcentrated = "SamplesConcentrated";
        private static readonly int s_SamplesConcentratedMin = 0;
        private static readonly int s_SamplesConcentratedMax = 9999;

        /// <summary>
        /// Bounds of the VolumeOfInjections double in microlitres, with no decimals. The tag value
        /// is the low 24 bits of a word.
        /// </summary>
        private static readonly double s_VolumeOfIInjectionsMin = 0;
        private static readonly double s_VolumeOfIInjectionsMax = 1.6000999e+007;
        private static readonly int s_VolumeOfIInjectionsPrecision = 0;

        public static readonly string VolumeOfInjectionsName = "VolumeOfInjections";

        /// <summary>
        /// Volume of concentrations exists only for concentrators. It is a 24-bit integer in
        /// millilitres on the tag and also receives the values passed to
        /// UpdateVolumeOfInjections(int).
        /// </summary>
        private static readonly string s_VolumeOfConcentrations = "VolumeOfConcentrations";
        private static readonly int s_VolumeOfConcentrationsMin = 0;
        private static readonly int s_VolumeofConcentrationsMax = 999999;

        /// <summary>
        /// Max flow rate seen is stored in thousandths of mL/min (raw 1500 is 1.500). The type
        /// therefore has three decimals for mL/min and none for µL/min.
        /// </summary>
        private static readonly double s_MaxFlowRateSeenMin = 0;
        private static readonly double s_MaxFlowRateSeenMax = 99.999;
        private static readonly int s_MaxFlowRateSeenPrecision = 3;

        /// <summary>
        /// Public name constants with their ranges alongside. The property names are visible
        /// outside this class, while the ranges stay private.
        /// </summary>
        public static readonly string MaxTemperatureSeenName = "MaxTemperatureSeen";
        private static readonly int s_MaxTemperatureSeenMin = 0;
        private static readonly int s_MaxTemperatureSeenMax = 99;

        public static readonly string MaxPressureSeenName = "MaxPressureSeen";
        private static readonly double s_MaxPressureSeenMin = 0;
        private static readonly double s_MaxPressureSeenMax = 15000;
        private static readonly int s_MaxPressureSeenPrecision = 2;

        public static readonly string MaxFlowRateSeenName = "MaxFlowRateSeen";

        /// <summary>
        /// Base names for the paired-column properties. Each is joined with
        /// ProductDataHelper.SerialNo or ProductDataHelper.ProductId to name the serial-number and
        /// product-id halves.
        /// </summary>
        private static readonly string s_LastSeparatorPairedWith = "LastSeparatorPairedWith";
        private static readonly string s_LastGuardPairedWith = "LastGuardPairedWith";
        /// <summary>
        /// Names of the bookkeeping properties that describe the tag itself (its index, assignment
        /// state and stale flag) rather than its stored contents.
        /// </summary>
        private static readonly string s_Index = "Index";
        private static readonly string s_Assigned = "Assigned";
        private static readonly string s_TagUserDataStale = "Stale";

        /// <summary>
        /// Suffixes added to the consumable name to form the two command names made in
        /// CreateCommands, one command per suffix per consumable.
        /// </summary>
        public static readonly string Assign = "Assign";
        public static readonly string Delete = "Delete";

        /// <summary>
        /// Weekly dates in the circular part of the history that fall outside these bounds count as
        /// unused. They are replaced by uint.MaxValue before sorting.
        /// </summary>
        private static readonly uint s_LowDateLimit = 13148400u; //Oct 20, 1999. This is initial etched in date in Separators. 
        private static readonly uint s_HighDateLimit = 26824080u; //18 July 2050

        /// <summary>
        /// Maps FlowrateUnitType to a physical unit by position, since (int)m_FlowRateUnitType is
        /// used as the index. The order must follow the enum's numeric values: mL/min at index 0,
        /// µL/min at index 1.
        /// </summary>
        private static readonly CmHelpers.UnitConversion.PhysUnitEnum[] s_PhysicalFlowUnitTable =
        {
            CmHelpers.UnitConversion.PhysUnitEnum.MilliLiterPerMin,
            CmHelpers.UnitConversion.PhysUnitEnum.MicroLiterPerMin
        };

        /// <summary>
        /// Static cache shared by every instance: the parsed QAR XML, its version attribute, and
        /// the message of the last failed load. Update audits that message on each separator read
        /// while it is set.
        /// </summary>
        private static string m_ReadPeakNamesFailMessage;
        private static XDocument m_QarPeakNames;
        private static string m_QARVersion;

        /// <summary>
        /// Starts as psi, but the constructor always replaces it from the configured
        /// PressureUnitType. Every psi value read from the tag is converted to this unit before it
        /// is shown.
        /// </summary>
        private readonly CmHelpers.UnitConversion.PhysUnitEnum m_PhysicalPressureUnit = CmHelpers.UnitConversion.PhysUnitEnum.Psi;
        private readonly PressureUnitType m_PressureUnitType;
        private readonly FlowrateUnitType m_FlowRateUnitType;
        private readonly IDDK m_Ddk;
        private readonly IDevice m_Device;
        /// <summary>
        /// The eluent-type and weekly-date properties are always created, so these two arrays are
        /// fully populated for every consumable type, unlike the type-specific property arrays
        /// further down.
        /// </summary>
        private readonly IStringProperty[] m_EluentTypesSeen = new IStringProperty[RfidBlockDataConstants.TotalEluentTypes];
        private readonly IStringProperty[] m_WeeklyDates = new IStringProperty[RfidBlockDataConstants.TotalWeeks];
        /// <summary>
        /// Scratch records for decoding the weekly history. The pump pressure and flow decoder and
        /// the conductivity decoder both fill this array and sort it in place, and it is reused on
        /// every Update.
        /// </summary>
        private readonly WeeklyData[] m_WeeklyData = new WeeklyData[RfidBlockDataConstants.TotalWeeks];

        /// <summary>
        /// Chosen once in the constructor. It decides which properties exist and which branch of
        /// Update decodes the tag.
        /// </summary>
        private readonly ConsumableType m_ConsumableType;
        private readonly IStruct m_Structure;
        /// <summary>
        /// Handlers supplied by the caller. OnAssignCommand and OnDeleteCommand invoke them with
        /// the tag index in CustomData.
        /// </summary>
        private readonly CommandEventHandler m_Assign;
        private readonly CommandEventHandler m_Delete;

        /// <summary>
        /// Initializes a new instance of the <see cref="RfidConsumable"/> class.
        /// </summary>
        /// <param name="ddk">The ddk instance</param>
        /// <param name="device">The device</param>
        /// <param name="name">The name.</param>
        /// <param name="consumableParameters">The consumable.</param>
        public RfidConsumable(IDDK ddk, IDevice device, string name, RfidConsumableParameters consumableParameters)
        {
            // The ddk and device are stored first because every later helper builds its types
            // through m_Ddk and its structure and commands through m_Device.
            this.m_Ddk = ddk;
            this.m_Device = device;
            this.m_ConsumableType = consumableParameters.ConsumableType;
            this.m_Assign = consumableParameters.AssignHandler;
            this.m_Delete = consumableParameters.DeleteHandler;

            // Each slot needs its own WeeklyData object, since the array starts full of nulls and
            // the decode loops write straight into the elements' properties.
            for (var i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                this.m_WeeklyData[i] = new WeeklyData();
            }

            // Units are resolved before any property type is built. CreateColumnProperies,
            // CreateQarProperties and CreateWeeklyDoubles convert the psi and mL/min limits with
            // these fields.
            this.m_PressureUnitType = consumableParameters.PumpPressureUnits;
            this.m_PhysicalPressureUnit = SharedHelper.GetPhysicalPressureUnitType(this.m_PressureUnitType);
            this.m_FlowRateUnitType = consumableParameters.FlowRateUnitType;

            // The Assign and Delete commands are created on the device beside the structure, not
            // inside it, and their handlers are wired to this instance.
            this.CreateCommands(name);

            // Every property below is created in this one structure, which carries the
            // product-data help id and the default audit level.
            this.m_Structure = this.m_Device.CreateStruct(name, HelpId.ProductDataConsumable);
            this.m_Structure.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // Index holds the tag's source index, 0 to s_RfidIndexMax. Its audit level is Confirm
            // and Create, where most other properties use ProductDataHelper.DefaultAuditLevel.
            var indexType = this.m_Ddk.CreateInt(0, s_RfidIndexMax);
            this.Index = this.m_Structure.CreateProperty(s_Index, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RfidIndex, indexType);
            this.Index.AuditLevel = AuditLevel.Confirm | AuditLevel.Create;

            // Assigned and Stale are named-value integers backed by the AssignmentState and
            // TagDataStale enums, so the integers written to them must be those enums' values.
            this.Assigned = this.m_Ddk.CreateNamedValueIntProperty(this.m_Structure, s_Assigned, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.AssignmentStatus, typeof(AssignmentState));
            this.Assigned.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            this.TagUserDataStaleProperty = this.m_Ddk.CreateNamedValueIntProperty(this.m_Structure, s_TagUserDataStale, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.TagUserDataStale, typeof(TagDataStale));
            this.TagUserDataStaleProperty.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // The product-data strings start empty, except LotNumber, which starts as null.
            var serialNumberType = this.m_Ddk.CreateString(ProductDataHelper.SerialNoSize);
            var serialNumberProperty = this.m_Structure.CreateStandardProperty(StandardPropertyID.UnitSerialNr, serialNumberType);
            serialNumberProperty.Update(string.Empty);
            this.SerialNumber = serialNumberProperty;
            this.SerialNumber.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // Product type and product id hold at most six characters, matching the six-digit zero
            // padding in UpdateProductType and in the paired product-id decoders.
            var type = this.m_Ddk.CreateString(6);
            var productTypeProperty = this.m_Structure.CreateProperty(ProductDataHelper.ProductType, HelpId.ProductDataType, type);
            productTypeProperty.Update(string.Empty);
            this.ProductType = productTypeProperty;
            this.ProductType.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            var productId = this.m_Ddk.CreateString(6);
            var productIdProperty = this.m_Structure.CreateProperty(ProductDataHelper.ProductId, HelpId.ProductDataProductId, productId);
            productIdProperty.Update(string.Empty);
            this.ProductId = productIdProperty;
            this.ProductId.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            var lotNo = this.m_Ddk.CreateString(ProductDataHelper.LotNoSize);
            var lotNumberProperty = this.m_Structure.CreateProperty(ProductDataHelper.LotNo, HelpId.ProductDataLotNo, lotNo);
            lotNumberProperty.Update(null);
            this.LotNumber = lotNumberProperty;
            this.LotNumber.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            var dateType = this.m_Ddk.CreateString(s_DateSize);
            var bestUsedByDateProperty = this.m_Structure.CreateProperty(ProductDataHelper.BestUsedByDate, HelpId.ProductDataBestUsedByDate, dateType);
            bestUsedByDateProperty.Update(string.Empty);
            this.BestUsedByDate = bestUsedByDateProperty;
            this.BestUsedByDate.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // Reading or writing the structure itself goes through Index, so the structure's plain
            // value is the tag index.
            this.m_Structure.DefaultGetProperty = this.Index;
            this.m_Structure.DefaultSetProperty = this.Index;

            // One string type is shared by all eluent-type properties. The properties are named
            // EluentTypeSeen01 upward and start empty.
            var eluentTypeType = ddk.CreateString(s_EluentTypeSize);
            for (var i = 0; i < RfidBlockDataConstants.TotalEluentTypes; i++)
            {
                // The counter is formatted with two digits and the invariant culture, so slot 0 is
                // named EluentTypeSeen01.
                this.m_EluentTypesSeen[i] = this.m_Structure.CreateProperty(s_EluentTypeSeen + (i + 1).ToString("D2", CultureInfo.InvariantCulture), HelpId.EluentTypesSeen, eluentTypeType);
                this.m_EluentTypesSeen[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
                this.m_EluentTypesSeen[i].Update(string.Empty);
            }

            // The installed date starts as the dashes placeholder that this class uses for every
            // unknown date.
            var installedDateType = ddk.CreateString(s_DateSize);
            this.InstalledDate = this.m_Structure.CreateProperty(s_InstalledDate, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.InstalledDate, installedDateType);
            this.InstalledDate.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            this.InstalledDate.Update(DateTimeHelper.Dashes);

            // Concentrators get no total eluent volume property, so the field stays null and
            // ResetUserData skips it through the null-conditional call.
            if (this.m_ConsumableType != ConsumableType.Concentrator)
            {
                var totalEluentUsedType = this.m_Ddk.CreateInt(s_MinTotalEluentVolumeSeen, s_MaxTotalEluentVolumeSeen);
                totalEluentUsedType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Milliliter);
                this.TotalEluentVolumeSeen = this.m_Structure.CreateProperty(s_TotalEluentVolumeSeen, HelpId.TotalEluentVolumeSeen, totalEluentUsedType);
                this.TotalEluentVolumeSeen.Update(null);
                this.TotalEluentVolumeSeen.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // Weekly date properties exist for every type, because both the pump history and the
            // conductivity history are keyed by week.
            this.CreateWeeklyDateProperties(HelpId.WeeklyStartDate);

            // Column-type consumables get pump history, capacity, pressure limits and their own
            // column fields. CRS and CRD skip this, so WeeklyPumpPressureData and
            // WeeklyFlowRateData stay null for them.
            if (this.m_ConsumableType == ConsumableType.Concentrator || this.m_ConsumableType == ConsumableType.Guard || this.m_ConsumableType == ConsumableType.Separator || this.m_ConsumableType == ConsumableType.Trap)
            {
                this.CreateColumnProperies();
            }

            if (this.m_ConsumableType == ConsumableType.CRD || this.m_ConsumableType == ConsumableType.CRS)
            {
                // Weekly conductivity is a plain double in tenths with the GenericCellArb unit,
                // one property per week, and no unit conversion.
                this.WeeklyBackgroundConductivityData = this.CreateWeeklyDoubles(s_BackgroundConductivity, s_BackgroundConductivityMin, s_BackgroundConductivityMax, s_BackgroundConductivityPrecision, UnitConversionEx.PhysUnitName(PhysUnitEnum.GenericCellArb), HelpId.WeeklyBackgroundConductivity);
            }

            // TotalInjections exists for guard, separator, CRD and CRS and stays null for trap and
            // concentrator. UpdateNumberOfInjections(int) uses that null to fall back to
            // SamplesConcentrated.
            if (this.m_ConsumableType == ConsumableType.Guard || this.m_ConsumableType == ConsumableType.Separator || this.m_ConsumableType == ConsumableType.CRD || this.m_ConsumableType == ConsumableType.CRS)
            {
                var totalInjectionsType = this.m_Ddk.CreateInt(s_TotalInjectionsMin, s_TotalInjectionsMax);
                this.TotalInjections = this.m_Structure.CreateProperty(TotalInjectionsName, HelpId.TotalInjections, totalInjectionsType);
                this.TotalInjections.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }
        }

        /// <summary>
        /// Gets or sets the product type.
        /// </summary>
        /// <value>The product type.</value>
        private IStringProperty ProductType { get; set; }

        /// <summary>
        /// Gets a value indicating whether this consumable requires an update.
        /// </summary>
        /// <value><c>true</c> if updated; otherwise, <c>false</c>.</value>
        public bool Updated { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        private IStringProperty SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the product id.
        /// </summary>
        /// <value>The product id.</value>
        private IStringProperty ProductId { get; set; }

        /// <summary>
        /// Gets or sets the lot number.
        /// </summary>
        /// <value>The lot number.</value>
        private IStringProperty LotNumber { get; set; }

        /// <summary>
        /// Gets  Best Used By Date property.
        /// </summary>
        private IStringProperty BestUsedByDate { get; set; }

        /// <summary>
        /// Gets or installed date.
        /// </summary>
        private IStringProperty InstalledDate { get; set; }

        /// <summary>
        /// Gets Assigned property.
        /// </summary>
        private IIntProperty Assigned { get; set; }

        /// <summary>
        /// Gets array of Qar Retention Time properties, size of QAR structure.
        /// </summary>
        private IDoubleProperty[] QarRetentionTime { get; set; }

        /// <summary>
        /// Gets array of Qar Efficiency properties, size of QAR structure.
        /// </summary>
        private IIntProperty[] QarEfficiency { get; set; }

        /// <summary>
        /// Gets array of Qar Asymmetry properties, size of QAR structure.
        /// </summary>
        private IDoubleProperty[] QarAsymmetry { get; set; }

        /// <summary>
        /// Gets array of Qar Resolution properties, size of QAR structure.
        /// </summary>
        private IDoubleProperty[] QarResolution { get; set; }

        /// <summary>
        /// Gets the QAR pressure property.
        /// </summary>
        private IDoubleProperty QarPressure { get; set; }

        /// <summary>
        /// Gets the QAR flow rate property.
        /// </summary>
        private IDoubleProperty QarFlowRate { get; set; }

        /// <summary>
        /// Gets the QAR peak name property.
        /// </summary>
        private IStringProperty[] QarPeakName { get; set; }

        /// <summary>
        /// Gets total eluent volume seen property.
        /// </summary>
        private IIntProperty TotalEluentVolumeSeen { get; set; }

        /// <summary>
        /// Gets the TotalInjections property.
        /// </summary>
        private IIntProperty TotalInjections { get; set; }

        /// <summary>
        /// Gets the Capacity property.
        /// </summary>
        private IDoubleProperty Capacity { get; set; }

        /// <summary>
        /// Gets the Maximum Pressure Allowed property.
        /// </summary>
        private IDoubleProperty MaxPressureAllowed { get; set; }

        /// <summary>
        /// Gets the ColumnLength property.
        /// </summary>
        private IIntProperty ColumnLength { get; set; }

        /// <summary>
        /// Gets the ColumnID property.
        /// </summary>
        private IDoubleProperty ColumnId { get; set; }

        /// <summary>
        /// Gets the ParticleSize property.
        /// </summary>
        private IDoubleProperty ParticleSize { get; set; }

        /// <summary>
        /// Gets the Maximum Temperature Allowed property.
        /// </summary>
        private IIntProperty MaxTemperatureAllowed { get; set; }

        /// <summary>
        /// Gets the Typical Backpressure property.
        /// </summary>
        private IDoubleProperty TypicalBackpressure { get; set; }

        /// <summary>
        /// Gets the Samples Concentrated property.
        /// </summary>
        private IIntProperty SamplesConcentrated { get; set; }

        /// <summary>
        /// Gets the Volume Of Injections property.
        /// </summary>
        private IDoubleProperty VolumeOfInjections { get; set; }

        /// <summary>
        /// Gets the Volume of Concentrations property.
        /// </summary>
        private IIntProperty VolumeOfConcentrations { get; set; }

        /// <summary>
        /// Gets the Max Flow Rate Seen property.
        /// </summary>
        private IDoubleProperty MaxFlowRateSeen { get; set; }

        /// <summary>
        /// Gets the Maximum Temperature Seen property.
        /// </summary>
        private IIntProperty MaxTemperatureSeen { get; set; }

        /// <summary>
        /// Gets the Maximum Pressure Seen property.
        /// </summary>
        private IDoubleProperty MaxPressureSeen { get; set; }

        /// <summary>
        /// The paired-column properties exist only for the types listed in CreateColumnProperies.
        /// Guard, concentrator and trap keep the last separator they were paired with. Separator,
        /// concentrator and trap keep the last guard.
        /// </summary>
        private IStringProperty LastSeparatorPairedWithProductId { get; set; }

        private IStringProperty LastSeparatorPairedWithSerialNumber { get; set; }

        private IStringProperty LastGuardPairedWithProductId { get; set; }

        private IStringProperty LastGuardPairedWithSerialNumber { get; set; }

        /// <summary>
        /// Gets array of weekly pump pressure Data properties for SBOC blocks.
        /// </summary>
        private IDoubleProperty[] WeeklyPumpPressureData { get; set; }

        /// <summary>
        /// Gets array of weekly Flow Rate Data properties for SBOC blocks.
        /// </summary>
        private IDoubleProperty[] WeeklyFlowRateData { get; set; }

        /// <summary>
        /// Gets or sets the weekly dates for sboc blocks.
        /// </summary>
        private IStringProperty[] WeeklyDates => this.m_WeeklyDates;

        /// <summary>
        /// Gets the weekly background conductivity properties for the CRS and CRD.
        /// </summary>
        private IDoubleProperty[] WeeklyBackgroundConductivityData { get; set; }

        /// <summary>
        /// Gets the eluent types seen.
        /// </summary>
        private IStringProperty[] EluentTypesSeen => this.m_EluentTypesSeen;

        /// <summary>
        /// Gets or sets the Rfid index.
        /// </summary>
        /// <value>The index.</value>
        private IIntProperty Index { get; set; }

        /// <summary>
        /// Holds a TagDataStale value, 0 or 1, once Update has run. SetStale changes it only when
        /// it already has a value.
        /// </summary>
        private IIntProperty TagUserDataStaleProperty { get; set; }

        /// <summary>
        /// Gets Rfid Source Index.
        /// </summary>
        /// <value>The source index.</value>
        public int? SourceIndex => this.Index.Value;

        /// <summary>
        /// Creates the commands for a consumable
        /// </summary>
        /// <param name="consumableName">Name of the consumable.</param>
        private void CreateCommands(string consumableName)
        {
            // Command names are the consumable name plus Assign or Delete, so each consumable adds
            // its own pair of device commands. Both use the default audit level.
            var assignCommand = this.m_Device.CreateCommand(consumableName + Assign, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.AssignRfidDevice);
            assignCommand.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            assignCommand.OnCommand += this.OnAssignCommand;

            var deleteCommand = this.m_Device.CreateCommand(consumableName + Delete, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.DeleteRfidDevice);
            deleteCommand.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            deleteCommand.OnCommand += this.OnDeleteCommand;
        }

        /// <summary>
        /// Builds the properties for separator, guard, concentrator and trap. Each block is guarded
        /// by the subset of types whose tag carries that field, and any field outside a type's
        /// subset stays null for the life of the object.
        /// </summary>
        private void CreateColumnProperies()
        {
            // QAR properties, and with them the static peak-name load, belong to separators only.
            if (this.m_ConsumableType == ConsumableType.Separator)
            {
                this.CreateQarProperties();
            }

            // Each instance converts the limits from psi. A psi display keeps 0 to 15000, and any
            // other unit shows the same pressure span in that unit.
            var pumpPressureMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_PumpPressureMin);
            var pumpPressureMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_PumpPressureMax);

            this.WeeklyPumpPressureData = this.CreateWeeklyDoubles(s_PumpPressure, pumpPressureMin, pumpPressureMax, s_PumpPressurePrecision, UnitConversionEx.PhysUnitName(this.m_PhysicalPressureUnit), HelpId.AveragePressure);

            // Flow limits go from mL/min into the configured unit. For µL/min, 2.55 mL/min becomes
            // 2550, and the precision drops to 0 because whole microlitres are enough.
            var pumpFlowRateMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_PumpFlowRateMin);
            var pumpFlowRateMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_PumpFlowRateMax);
            var pumpFlowRatePrecision = this.m_FlowRateUnitType == FlowrateUnitType.MicroLitersPerMin ? 0 : s_PumpFlowRatePrecision;
            this.WeeklyFlowRateData = this.CreateWeeklyDoubles(s_PumpFlowRate, pumpFlowRateMin, pumpFlowRateMax, pumpFlowRatePrecision, UnitConversionEx.PhysUnitName(s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType]), HelpId.AverageFlowrate);

            // Capacity has no unit conversion. Its type is fixed to microequivalents per column.
            var capacityType = this.m_Ddk.CreateDouble(s_CapacityMin, s_CapacityMax, s_CapacityPrecision);
            capacityType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.MicroequivPerColumn);
            this.Capacity = this.m_Structure.CreateProperty(s_Capacity, HelpId.ColumnCapacity, capacityType);
            this.Capacity.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // Maximum pressure allowed gets the same psi-to-display conversion as the weekly
            // pressure and uses the display unit's name.
            var maxPressureAllowedMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_MaxPressureAllowedMin);
            var maxPressureAllowedMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_MaxPressureAllowedMax);
            var maxPressureAllowedType = this.m_Ddk.CreateDouble(maxPressureAllowedMin, maxPressureAllowedMax, s_MaxPressureAllowedPrecision);
            maxPressureAllowedType.Unit = UnitConversionEx.PhysUnitName(this.m_PhysicalPressureUnit);
            this.MaxPressureAllowed = this.m_Structure.CreateProperty(s_MaxPressureAllowed, HelpId.MaximumPressureAllowed, maxPressureAllowedType);
            this.MaxPressureAllowed.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            // Length, inner diameter, particle size, injection volume and max pressure seen are
            // column fields kept only for guard and separator.
            if (this.m_ConsumableType == ConsumableType.Guard || this.m_ConsumableType == ConsumableType.Separator)
            {
                var columnLengthType = this.m_Ddk.CreateInt(s_ColumnLengthMin, s_ColumnLengthMax);
                columnLengthType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Millimeter);
                this.ColumnLength = this.m_Structure.CreateProperty(s_ColumnLength, HelpId.ColumnLength, columnLengthType);
                this.ColumnLength.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var columnIdType = this.m_Ddk.CreateDouble(s_ColumnIDMin, s_ColumnIDMax, s_ColumnIDPrecision);
                columnIdType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Millimeter);
                this.ColumnId = this.m_Structure.CreateProperty(s_ColumnID, HelpId.ColumnId, columnIdType);
                this.ColumnId.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var particleSizeType = this.m_Ddk.CreateDouble(s_ParticleSizeMin, s_ParticleSizeMax, s_ParticleSizePrecision);
                particleSizeType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Micrometer);
                this.ParticleSize = this.m_Structure.CreateProperty(s_ParticleSize, HelpId.ParticleSize, particleSizeType);
                this.ParticleSize.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                // Injection volume is a double in microlitres with no decimals, because the tag
                // stores whole microlitres.
                var volumeOfInjections = this.m_Ddk.CreateDouble(s_VolumeOfIInjectionsMin, s_VolumeOfIInjectionsMax, s_VolumeOfIInjectionsPrecision);
                volumeOfInjections.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Microliter);
                this.VolumeOfInjections = this.m_Structure.CreateProperty(VolumeOfInjectionsName, HelpId.VolumeOfInjections, volumeOfInjections);
                this.VolumeOfInjections.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var maxPressureSeenMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_MaxPressureSeenMin);
                var maxPressureSeenMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_MaxPressureSeenMax);
                var maxPressureSeenType = this.m_Ddk.CreateDouble(maxPressureSeenMin, maxPressureSeenMax, s_MaxPressureSeenPrecision);
                maxPressureSeenType.Unit = UnitConversionEx.PhysUnitName(this.m_PhysicalPressureUnit);
                this.MaxPressureSeen = this.m_Structure.CreateProperty(MaxPressureSeenName, HelpId.MaximumPressureSeen, maxPressureSeenType);
                this.MaxPressureSeen.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // Separator, concentrator and guard carry both temperature fields. Trap carries
            // neither, so UpdateMaxTemperatureSeen(ushort) does nothing for a trap.
            if (this.m_ConsumableType == ConsumableType.Separator || this.m_ConsumableType == ConsumableType.Concentrator || this.m_ConsumableType == ConsumableType.Guard)
            {
                var maxTemperatureSeenType = this.m_Ddk.CreateInt(s_MaxTemperatureSeenMin, s_MaxTemperatureSeenMax);
                maxTemperatureSeenType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.DegreeCelsius);
                this.MaxTemperatureSeen = this.m_Structure.CreateProperty(MaxTemperatureSeenName, HelpId.MaximumTemperatureSeen, maxTemperatureSeenType);
                this.MaxTemperatureSeen.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var maxTemperatureAllowedType = this.m_Ddk.CreateInt(s_MaxTemperatureAllowedMin, s_MaxTemperatureAllowedMax);
                maxTemperatureAllowedType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.DegreeCelsius);
                this.MaxTemperatureAllowed = this.m_Structure.CreateProperty(s_MaxTemperatureAllowed, HelpId.MaximumTemperatureAllowed, maxTemperatureAllowedType);
                this.MaxTemperatureAllowed.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // Typical backpressure is kept by trap, concentrator and guard but not by separator.
            if (this.m_ConsumableType == ConsumableType.Trap || this.m_ConsumableType == ConsumableType.Concentrator || this.m_ConsumableType == ConsumableType.Guard)
            {
                var typicalBackpressureMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_TypicalBackpressureMin);
                var typicalBackpressureMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_TypicalBackpressureMax);
                var typicalBackPressureType = this.m_Ddk.CreateDouble(typicalBackpressureMin, typicalBackpressureMax, s_TypicalBackPressurePrecision);
                typicalBackPressureType.Unit = UnitConversionEx.PhysUnitName(this.m_PhysicalPressureUnit);
                this.TypicalBackpressure = this.m_Structure.CreateProperty(s_TypicalBackpressure, HelpId.TypicalBackPressure, typicalBackPressureType);
                this.TypicalBackpressure.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // The concentrator-only counters. UpdateNumberOfInjections(int) and
            // UpdateVolumeOfInjections(int) fall back to these when the injection properties are
            // null.
            if (this.m_ConsumableType == ConsumableType.Concentrator)
            {
                var samplesConcentratedType = this.m_Ddk.CreateInt(s_SamplesConcentratedMin, s_SamplesConcentratedMax);
                this.SamplesConcentrated = this.m_Structure.CreateProperty(s_SamplesConcentrated, HelpId.NumberOfSamplesConcentrated, samplesConcentratedType);
                this.SamplesConcentrated.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var volumeOfConcentrationsType = this.m_Ddk.CreateInt(s_VolumeOfConcentrationsMin, s_VolumeofConcentrationsMax);
                volumeOfConcentrationsType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Milliliter);
                this.VolumeOfConcentrations = this.m_Structure.CreateProperty(s_VolumeOfConcentrations, HelpId.VolumeOfConcentrations, volumeOfConcentrationsType);
                this.VolumeOfConcentrations.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // Max flow rate seen is kept by guard, separator and trap. Its precision follows the
            // same rule as the pump flow: three decimals in mL/min, none in µL/min.
            if (this.m_ConsumableType == ConsumableType.Guard || this.m_ConsumableType == ConsumableType.Separator || this.m_ConsumableType == ConsumableType.Trap)
            {
                var maxFlowRateSeenMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_MaxFlowRateSeenMin);
                var maxFlowRateSeenMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_MaxFlowRateSeenMax);
                var maxFlowRateSeenPrecision = this.m_FlowRateUnitType == FlowrateUnitType.MicroLitersPerMin ? 0 : s_MaxFlowRateSeenPrecision;
                var maxFlowRateSeenType = this.m_Ddk.CreateDouble(maxFlowRateSeenMin, maxFlowRateSeenMax, maxFlowRateSeenPrecision);
                maxFlowRateSeenType.Unit = UnitConversionEx.PhysUnitName(s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType]);
                this.MaxFlowRateSeen = this.m_Structure.CreateProperty(MaxFlowRateSeenName, HelpId.MaximumFlowRateSeen, maxFlowRateSeenType);
                this.MaxFlowRateSeen.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // The last separator paired with this consumable is kept for guard, concentrator and
            // trap. Serial-number length follows SerialNoSize and the product id is six
            // characters.
            if (this.m_ConsumableType == ConsumableType.Guard || this.m_ConsumableType == ConsumableType.Concentrator ||
                this.m_ConsumableType == ConsumableType.Trap)
            {
                var lastSeparatorPairedWithSerialNumberType = this.m_Ddk.CreateString(ProductDataHelper.SerialNoSize);
                this.LastSeparatorPairedWithSerialNumber = this.m_Structure.CreateProperty(s_LastSeparatorPairedWith + ProductDataHelper.SerialNo, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RfidLastSeparatorColumnPairedSerialNumber, lastSeparatorPairedWithSerialNumberType);
                this.LastSeparatorPairedWithSerialNumber.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var lastSeparatorPairedWithProductIdType = this.m_Ddk.CreateString(6);
                this.LastSeparatorPairedWithProductId = this.m_Structure.CreateProperty(s_LastSeparatorPairedWith + ProductDataHelper.ProductId, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RfidLastSeparatorColumnPairedProductId, lastSeparatorPairedWithProductIdType);
                this.LastSeparatorPairedWithProductId.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // The last guard paired with this consumable is kept for separator, concentrator and
            // trap.
            if (this.m_ConsumableType == ConsumableType.Separator || this.m_ConsumableType == ConsumableType.Concentrator ||
                this.m_ConsumableType == ConsumableType.Trap)
            {
                var lastGuardPairedWithSerialNumberType = this.m_Ddk.CreateString(ProductDataHelper.SerialNoSize);
                this.LastGuardPairedWithSerialNumber = this.m_Structure.CreateProperty(s_LastGuardPairedWith + ProductDataHelper.SerialNo, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RfidLastGuardColumnPairedSerialNumber, lastGuardPairedWithSerialNumberType);
                this.LastGuardPairedWithSerialNumber.AuditLevel = ProductDataHelper.DefaultAuditLevel;

                var lastGuardPairedWithProductIdType = this.m_Ddk.CreateString(6);
                this.LastGuardPairedWithProductId = this.m_Structure.CreateProperty(s_LastGuardPairedWith + ProductDataHelper.ProductId, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.RfidLastGuardColumnPairedProductId, lastGuardPairedWithProductIdType);
                this.LastGuardPairedWithProductId.AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }
        }

        /// <summary>
        /// Creates one date property per week, named WeekPrefix plus a two-digit week number plus
        /// Date. Week 1 gives the 01 suffix, and every date shows dashes until a tag is decoded.
        /// </summary>
        private void CreateWeeklyDateProperties(string help)
        {
            var weekType = this.m_Ddk.CreateString(s_DateSize);
            for (var i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                this.m_WeeklyDates[i] = this.m_Structure.CreateProperty(ProductDataHelper.WeekPrefix + (i + 1).ToString("D2", CultureInfo.InvariantCulture) + "Date", help, weekType);
                this.m_WeeklyDates[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
                this.m_WeeklyDates[i].Update(DateTimeHelper.Dashes);
            }
        }

        /// <summary>
        /// Builds one shared double type with the given range, precision and unit, and one property
        /// per week named WeekPrefix, the two-digit week number and the given name. Each property
        /// starts null, meaning no data for that week.
        /// </summary>
        private IDoubleProperty[] CreateWeeklyDoubles(string name, double min, double max, int precision, string unit, string help)
        {
            var type = this.m_Ddk.CreateDouble(min, max, precision);
            type.Unit = unit;
            var weeklyProperty = new IDoubleProperty[RfidBlockDataConstants.TotalWeeks];
            for (var i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                weeklyProperty[i] = this.m_Structure.CreateProperty(ProductDataHelper.WeekPrefix + (i + 1).ToString("D2", CultureInfo.InvariantCulture) + name, help, type);
                weeklyProperty[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
                weeklyProperty[i].Update(null);
            }

            return weeklyProperty;
        }

        /// <summary>
        /// Creates QarValueCount numbered properties for each of retention time, efficiency,
        /// asymmetry, resolution and peak name, plus single pressure and flow properties, and then
        /// loads the shared peak-name XML.
        /// </summary>
        private void CreateQarProperties()
        {
            this.QarRetentionTime = new IDoubleProperty[RfidBlockDataConstants.QarValueCount];
            // One double type in minutes is shared by all retention-time properties. The property
            // names run QARRetentionTime01 upward.
            var retentionTimeType = this.m_Ddk.CreateDouble(s_QarRetentionTimeMin, s_QarRetentionTimeMax, s_QarRetentionTimePrecision);
            retentionTimeType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Minute);
            for (var i = 0; i < RfidBlockDataConstants.QarValueCount; i++)
            {
                this.QarRetentionTime[i] = this.m_Structure.CreateProperty(s_QarRetentionTIme + (i + 1).ToString("D2", CultureInfo.InvariantCulture), Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarRetentionTime, retentionTimeType);
                this.QarRetentionTime[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // Efficiency, asymmetry and resolution types all carry the Arbitrary unit, since they
            // are unitless quality figures.
            var qarEfficiencyType = this.m_Ddk.CreateInt(s_QarEfficiencyMin, s_QarEfficiencyMax);
            qarEfficiencyType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Arbitrary);
            this.QarEfficiency = new IIntProperty[RfidBlockDataConstants.QarValueCount];
            for (var i = 0; i < RfidBlockDataConstants.QarValueCount; i++)
            {
                this.QarEfficiency[i] = this.m_Structure.CreateProperty(s_QarEfficiency + (i + 1).ToString("D2", CultureInfo.InvariantCulture), Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarEfficiency, qarEfficiencyType);
                this.QarEfficiency[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            var asymmetryType = this.m_Ddk.CreateDouble(s_QarAsymmetryMin, s_QarAsymmetryMax, s_QarAsymmetryPrecision);
            asymmetryType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Arbitrary);
            this.QarAsymmetry = new IDoubleProperty[RfidBlockDataConstants.QarValueCount];
            for (var i = 0; i < RfidBlockDataConstants.QarValueCount; i++)
            {
                this.QarAsymmetry[i] = this.m_Structure.CreateProperty(s_QarAsymmetry + (i + 1).ToString("D2"), Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarAsymmetry, asymmetryType);
                this.QarAsymmetry[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            var resolutionType = this.m_Ddk.CreateDouble(s_QarResolutionMin, s_QarResolutionMax, s_QarResolutionPrecision);
            resolutionType.Unit = UnitConversionEx.PhysUnitName(PhysUnitEnum.Arbitrary);
            this.QarResolution = new IDoubleProperty[RfidBlockDataConstants.QarValueCount];
            for (var i = 0; i < RfidBlockDataConstants.QarValueCount; i++)
            {
                this.QarResolution[i] = this.m_Structure.CreateProperty(s_QarResolution + (i + 1).ToString("D2"), Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarResolution, resolutionType);
                this.QarResolution[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
            }

            // QAR pressure gets the same psi-to-display conversion and precision handling as the
            // other pressure properties.
            var qarPressureMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_QarPressureTypeMin);
            var qarPressureMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, s_QarPressureTypeMax);
            var pressureType = this.m_Ddk.CreateDouble(qarPressureMin, qarPressureMax, s_QarPressurePrecision);
            pressureType.Unit = UnitConversionEx.PhysUnitName(this.m_PhysicalPressureUnit);
            this.QarPressure = this.m_Structure.CreateProperty(s_QarPressure, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarPressure, pressureType);
            this.QarPressure.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            var qarFlowrateMin = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_QarFlowrateMin);
            var qarFlowrateMax = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], s_QarFlowrateMax);
            // QAR flow reuses the pump flow precision rule: two decimals in mL/min, none in
            // µL/min.
            var pumpFlowRatePrecision = this.m_FlowRateUnitType == FlowrateUnitType.MicroLitersPerMin ? 0 : s_PumpFlowRatePrecision;
            var qarFlowRateType = this.m_Ddk.CreateDouble(qarFlowrateMin, qarFlowrateMax, pumpFlowRatePrecision);
            qarFlowRateType.Unit = UnitConversionEx.PhysUnitName(s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType]);
            this.QarFlowRate = this.m_Structure.CreateProperty(s_QarFlowRate, Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties.HelpId.QarFlowRate, qarFlowRateType);
            this.QarFlowRate.AuditLevel = ProductDataHelper.DefaultAuditLevel;

            this.QarPeakName = new IStringProperty[RfidBlockDataConstants.QarValueCount];
            for (var i = 0; i < RfidBlockDataConstants.QarValueCount; i++)
            {
                // Each peak name gets its own 256-character string type and starts as n.a. until
                // AssignQarPeakNames finds a match.
                var qarPeakName = this.m_Ddk.CreateString(256);
                this.QarPeakName[i] = this.m_Structure.CreateProperty(s_QarPeakName + (i + 1).ToString("D2"), "Peak name.", qarPeakName);
                this.QarPeakName[i].AuditLevel = ProductDataHelper.DefaultAuditLevel;
                this.QarPeakName[i].Update(s_NotApplicable);
            }

            // A failed load does not stop construction. The cache is cleared so the next separator
            // that is constructed tries again, and the message is kept for Update to audit.
            try
            {
                this.ReadQarPeakNames();
            }
            catch (Exception exception)
            {
                m_QarPeakNames = null;
                m_ReadPeakNamesFailMessage = exception.Message;
            }
        }

        /// <summary>
        /// Raises the assign command event.
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnAssignCommand(CommandEventArgs args)
        {
            // Nothing is forwarded while the index is null, which is before the first Update or
            // after Reset. Otherwise the index goes into CustomData so the handler knows which tag
            // the command concerns.
            if (this.Index.Value != null)
            {
                args.Command.CustomData = this.Index.Value;
                this.m_Assign(args);
            }
        }

        /// <summary>
        /// Raises the delete command event.
        /// </summary>
        /// <param name="args">The <see cref="Mivotor.Chromeleon.Symbols.CommandEventArgs"/> instance containing the event data.</param>
        private void OnDeleteCommand(CommandEventArgs args)
        {
            // Same rule as the assign command: without an index the delete request is ignored
            // silently.
            if (this.Index.Value != null)
            {
                args.Command.CustomData = this.Index.Value;
                this.m_Delete(args);
            }
        }

        /// <summary>
        /// Gets the resource text file.
        /// </summary>
        /// <returns></returns>
        private string GetResourceTextFile()
        {
            // Returns an empty string when the embedded resource is missing. XDocument.Parse then
            // throws on the empty text, which CreateQarProperties catches and records as the
            // failure message.
            var result = string.Empty;
            const string ResourceNamespace = "Mivotor.Chromeleon.DDK.IC.ICS4500Driver.Properties.QAR.xml";

            using (var stream = this.GetType().Assembly.GetManifestResourceStream(ResourceNamespace))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Read the QAR names from the QAR.xml file.
        /// </summary>
        private void ReadQarPeakNames()
        {
            // Loads only once per process while it succeeds: the parsed document stays in the
            // static field and is shared by all later separators.
            if (m_QarPeakNames == null)
            {
                var xml = this.GetResourceTextFile();
                m_QarPeakNames = XDocument.Parse(xml);

                // Reads the version attribute of the QAR root. If it is missing,
                // ElementAtOrDefault yields null and reading Value throws, which the caller treats
                // as a failed load.
                var version = (IEnumerable)m_QarPeakNames.XPathEvaluate("/QAR/@version");
                m_QARVersion = version.Cast<XAttribute>().ElementAtOrDefault(0).Value;
            }
        }

        /// <summary>
        /// Assigns the read peak names to the peak name properties.
        /// </summary>
        private void AssignQarPeakNames()
        {
            // Without a loaded document the peak names keep whatever they hold, which is n.a.
            // after construction or ResetUserData.
            if (m_QarPeakNames != null)
            {
                var productId = this.ProductId.Value;
                // Selects the PeakNames children of every PeakSet whose ProductID element has a
                // value attribute equal to this tag's product id, so ProductId must already be
                // updated.
                var xPath = $"/QAR/PeakSet[ProductID[@value = '{productId}']]/PeakNames";

                try
                {
                    // Every name goes back to n.a. first, so the slots beyond the names found, or
                    // all slots when no PeakSet matches, show n.a. rather than names from an
                    // earlier tag.
                    this.QarPeakName.ToList().ForEach(item => item.Update(s_NotApplicable));
                    var nodes = (IEnumerable)m_QarPeakNames.XPathEvaluate(xPath);
                    var count = 0;

                    // Names are taken in document order, the first into slot 0. Once QarValueCount
                    // slots are filled, the inner loop stops.
                    foreach (var node in nodes.Cast<XElement>())
                    {
                        var attributes = (IEnumerable)node.XPathEvaluate("Name/@value");
                        foreach (var attribute in attributes.Cast<XAttribute>())
                        {
                            this.QarPeakName[count].Update(attribute.Value);
                            count++;
                            if (count == RfidBlockDataConstants.QarValueCount)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    this.m_Device.AuditMessage(AuditLevel.Create, e.Message);
                }
            }
        }

        /// <summary>
        /// Resets the consumable.
        /// </summary>
        public void ResetUserData()
        {
            // Clears everything decoded from user data while keeping product data, index,
            // assignment and stale state. Arrays and properties that this type never created are
            // skipped by the null checks and null-conditional calls.
            this.InstalledDate.Update(DateTimeHelper.Dashes);

            this.m_EluentTypesSeen.ToList().ForEach(item => item.Update(string.Empty));
            this.m_WeeklyDates.ToList().ForEach(item => item.Update(DateTimeHelper.Dashes));

            // must check for null since SPM block is wrong type
            if (this.WeeklyPumpPressureData != null)
            {
                // WeeklyFlowRateData is created together with WeeklyPumpPressureData in
                // CreateColumnProperies, so the one check covers both.
                this.WeeklyPumpPressureData.ToList().ForEach(item => item.Update(null));
                this.WeeklyFlowRateData.ToList().ForEach(item => item.Update(null));
            }

            if (this.WeeklyBackgroundConductivityData != null)
            {
                this.WeeklyBackgroundConductivityData.ToList().ForEach(item => item.Update(null));
            }

            // The QAR arrays exist only for separators. Peak names return to n.a. while the
            // numeric QAR values become null.
            if (this.QarPeakName != null)
            {
                this.QarPeakName.ToList().ForEach(item => item.Update(s_NotApplicable));
            }

            if (this.QarRetentionTime != null)
            {
                this.QarRetentionTime.ToList().ForEach(item => item.Update(null));
            }

            if (this.QarEfficiency != null)
            {
                this.QarEfficiency.ToList().ForEach(item => item.Update(null));
            }

            if (this.QarAsymmetry != null)
            {
                this.QarAsymmetry.ToList().ForEach(item => item.Update(null));
            }

            if (this.QarResolution != null)
            {
                this.QarResolution.ToList().ForEach(item => item.Update(null));
            }

            // Single properties are cleared through null-conditional calls, since each exists only
            // for some types. Numbers become null and the paired-column strings become empty.
            this.QarPressure?.Update(null);
            this.QarFlowRate?.Update(null);
            this.TotalEluentVolumeSeen?.Update(null);
            this.TotalInjections?.Update(null);
            this.Capacity?.Update(null);
            this.MaxPressureAllowed?.Update(null);
            this.ColumnLength?.Update(null);
            this.ColumnId?.Update(null);
            this.ParticleSize?.Update(null);
            this.MaxTemperatureAllowed?.Update(null);
            this.TypicalBackpressure?.Update(null);
            this.SamplesConcentrated?.Update(null);
            this.VolumeOfInjections?.Update(null);
            this.VolumeOfConcentrations?.Update(null);
            this.MaxFlowRateSeen?.Update(null);
            this.MaxTemperatureSeen?.Update(null);
            this.MaxPressureSeen?.Update(null);
            this.LastSeparatorPairedWithProductId?.Update(string.Empty);
            this.LastSeparatorPairedWithSerialNumber?.Update(string.Empty);
            this.LastGuardPairedWithProductId?.Update(string.Empty);
            this.LastGuardPairedWithSerialNumber?.Update(string.Empty);
        }

        #region Update Qar Pressure, Temperature and Flow Rate

        /// <summary>
        /// Weekly Data each week. 4 bytes for last two weeks in SBOC memory
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateWeeklyPressureDataAndFlowRate(byte[] userData, int offset)
        {
            // The tag lists weeks downward from offset, two weeks per WeeklyBlockSize block. Week
            // i has a 4-byte date at offset, a 2-byte pressure at offset-2 and a 1-byte flow at
            // offset-3. Week i+1 has its date at offset-7, pressure at offset-9 and flow at
            // offset-10. With offset 100 the first pair's dates are read at 100 and 93, and the
            // loop limit TotalWeeks-1 keeps i+1 inside the arrays.
            for (var i = 0; i < RfidBlockDataConstants.TotalWeeks - 1; i += 2)
            {
                this.UpdateWeek(userData, offset, i);
                this.UpdateWeeklyPumpPressure(userData, offset - 2, i);
                this.UpdateWeeklyPumpFlowRate(userData, offset - 2 - 1, i);

                this.UpdateWeek(userData, offset - 4 - 2 - 1, i + 1);
                this.UpdateWeeklyPumpPressure(userData, offset - 2 - 4 - 2 - 1, i + 1);
                this.UpdateWeeklyPumpFlowRate(userData, offset - 2 - 4 - 2 - 1 - 1, i + 1);

                offset -= RfidBlockDataConstants.WeeklyBlockSize;
            }

            // Slots from CircularQueueWeeksStart on form a ring whose order on the tag does not
            // follow time. Dates outside the limits become uint.MaxValue so that the ascending
            // sort sends them to the end.
            for (var i = RfidBlockDataConstants.CircularQueueWeeksStart; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                if (this.m_WeeklyData[i].Date < s_LowDateLimit || this.m_WeeklyData[i].Date > s_HighDateLimit)
                {
                    this.m_WeeklyData[i].Date = uint.MaxValue;
                }
            }

            // Only the ring range is sorted. Because WeeklyData is a class, each record moves as a
            // whole and keeps its pressure and flow with its date. Slots before
            // CircularQueueWeeksStart stay in tag order.
            var comparer = new WeeklyDateComparer();
            Array.Sort(this.m_WeeklyData, RfidBlockDataConstants.CircularQueueWeeksStart, RfidBlockDataConstants.TotalWeeks - RfidBlockDataConstants.CircularQueueWeeksStart, comparer);
            // Each week's date is published first. Pressure and flow are shown only when the date
            // converted to something other than dashes; otherwise both are cleared to null.
            for (var i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
            {
                if (this.UpdateWeekProperty(i))
                {
                    this.UpdateWeeklyPumpPressureProperty(i);
                    this.UpdateWeeklyPumpFlowRateProperty(i);
                }
                else
                {
                    this.WeeklyPumpPressureData[i].Update(null);
                    this.WeeklyFlowRateData[i].Update(null);
                }
            }
        }
        #endregion

        /// <summary>
        /// Updates QAR asymmetry property.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateQarEfficiencyAsymmetry(byte[] userData, int offset)
        {
            // One word carries efficiency index 10 in bits 12 to 31 and asymmetry index 0 in bits
            // 0 to 11. For example, 0x0001F07B gives efficiency 0x1F = 31 and asymmetry 0x07B =
            // 123, shown as 1.23.
            var value = BitConverter.ToUInt32(userData, offset); //FFFFQQQQ
            var auxProp = (value & 0xFFFFF000);
            auxProp = auxProp >> 12;
            this.QarEfficiency[10].Update((int)auxProp);
            auxProp = (value & 0x00000FFF);
            this.QarAsymmetry[0].Update(auxProp / 100.0);
        }

        /// <summary>
        /// Updates QAR efficiency property pair.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarEfficiencyPair(byte[] userData, int offset, int index)
        {
            // Two 20-bit efficiencies overlap across five bytes. The first is bits 4 to 23 of the
            // word at offset. The second is the low 20 bits of the word at offset-2, which ends in
            // the low nibble of the byte at offset. Little-endian bytes 30 12 05 00 at offset give
            // 0x00051230, shifted and masked to 0x5123 = 20771.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value >> 4;
            value = value & (0xFFFFF);
            this.QarEfficiency[index].Update((int)value);
            var auxProp = BitConverter.ToUInt32(userData, offset - 2);
            auxProp = auxProp & 0xFFFFF;
            this.QarEfficiency[index + 1].Update((int)auxProp);
        }

        /// <summary>
        /// Updates QAR efficiency property pair cross block.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarEfficiencyPairCrossBlock(byte[] userData, int offset, int index)
        {
            // Like UpdateQarEfficiencyPair, but the first value is split. Bits 4 to 15 of the
            // 16-bit word at offset give its low 12 bits, and the byte at offset+4 gives its high
            // 8 bits, skipping the two bytes between. Bytes 50 34 at offset and 02 at offset+4
            // give 0x345 OR 0x2000 = 0x2345 = 9029. The second value is read exactly as in the
            // plain pair.
            uint value = BitConverter.ToUInt16(userData, offset);
            value = value >> 4;
            var value1 = userData[offset + 4];
            value |= ((uint)value1 << 12);
            value = value & (0xFFFFF);
            this.QarEfficiency[index].Update((int)value);
            var auxProp = BitConverter.ToUInt32(userData, offset - 2);
            auxProp = auxProp & 0xFFFFF;
            this.QarEfficiency[index + 1].Update((int)auxProp);
        }

        /// <summary>
        /// Updates QAR asymmetry property.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarAsymmetry(byte[] userData, int offset, int index)
        {
            // Asymmetry sits in bits 4 to 15 of a 16-bit word, in hundredths. For example, 0x07B0
            // gives 0x07B = 123, shown as 1.23.
            var value = BitConverter.ToUInt16(userData, offset);
            value = (ushort)(value & 0xFFF0);
            value = (ushort)(value >> 4);
            this.QarAsymmetry[index].Update(value / 100.0);
        }

        /// <summary>
        /// Updates QAR asymmetry property pair.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarAsymmetryPair(byte[] userData, int offset, int index)
        {
            // Two 12-bit asymmetries sit in the low three bytes: bits 12 to 23 go to index and
            // bits 0 to 11 to index+1. For example, 0x0007B0C8 gives 123 and 200, shown as 1.23
            // and 2.00.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            var auxProp = value >> 12;
            this.QarAsymmetry[index].Update(auxProp / 100.0);
            auxProp = value & 0x00000FFF;
            this.QarAsymmetry[index + 1].Update(auxProp / 100.0);
        }

        /// <summary>
        /// Updates QAR asymmetry property cm block.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarAsymmetryCrossBlock(byte[] userData, int offset, int index)
        {
            // A 12-bit asymmetry is split across the word. The low byte gives bits 0 to 7, and the
            // low nibble of the top byte (bits 24 to 27), shifted down 16, gives bits 8 to 11. For
            // example, 0x0300007B gives 0x37B = 891, shown as 8.91.
            var value = BitConverter.ToUInt32(userData, offset);
            var byte1 = (value & 0x000000FF);
            var byte2 = (value & 0x0F000000);
            byte2 = byte2 >> 16;
            var value1 = (byte1 | byte2);
            this.QarAsymmetry[index].Update(value1 / 100.0);
        }

        #region Update Last Paired Columns

        /// <summary>
        /// Updates the separator column used serial number.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateSeparatorColumnUsedSerialNumber(byte[] userData, int offset)
        {
            // The serial number is the full 32-bit value in invariant decimal, left-padded with
            // zeros to SerialNoSize, so the result matches the width of the serial-number
            // property.
            var value = BitConverter.ToUInt32(userData, offset);
            this.LastSeparatorPairedWithSerialNumber.Update(value.ToString(CultureInfo.InvariantCulture).PadLeft(ProductDataHelper.SerialNoSize, '0'));
        }

        /// <summary>
        /// Updates the separator column used product id.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateSeparatorColumnUsedProductId(byte[] userData, int offset)
        {
            // The product id is the low 24 bits in decimal, padded to six digits: 42 becomes
            // 000042, and 123456 stays 123456.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.LastSeparatorPairedWithProductId.Update(value.ToString(CultureInfo.InvariantCulture).PadLeft(6, '0'));
        }

        /// <summary>
        /// Updates the guard column used serial number.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateGuardColumnUsedSerialNumber(byte[] userData, int offset)
        {
            // The guard decoders read the same layouts as the separator decoders above but write
            // the guard-paired properties.
            var value = BitConverter.ToUInt32(userData, offset);
            this.LastGuardPairedWithSerialNumber.Update(value.ToString(CultureInfo.InvariantCulture).PadLeft(ProductDataHelper.SerialNoSize, '0'));
        }

        /// <summary>
        /// Updates the guard column used product id.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateGuardColumnUsedProductId(byte[] userData, int offset)
        {
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.LastGuardPairedWithProductId.Update(value.ToString(CultureInfo.InvariantCulture).PadLeft(6, '0'));
        }
        #endregion

        #region Qar

        /// <summary>
        /// Updates the Qar Pressure.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateQarPressure(byte[] userData, int offset)
        {
            // Raw 16-bit psi, converted to the display unit with no scaling.
            var integerValue = BitConverter.ToUInt16(userData, offset);
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, integerValue);
            this.QarPressure.Update(targetValue);
        }

        /// <summary>
        /// Updates the qar flow rate.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateQarFlowRate(byte[] userData, int offset)
        {
            // The raw value is in hundredths of mL/min. It is converted first and then divided by
            // 100, so raw 150 gives 1.50 mL/min, or 1500 µL/min.
            var integerValue = BitConverter.ToUInt16(userData, offset);
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], integerValue);
            this.QarFlowRate.Update(targetValue / 100.0);
        }

        /// <summary>
        /// Updates the Qar resolution.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarResolution(byte[] userData, int offset, int index)
        {
            // Resolution is a 16-bit value in hundredths: raw 1234 is shown as 12.34.
            var value = BitConverter.ToUInt16(userData, offset);
            this.QarResolution[index].Update(value / 100.0);
        }

        /// <summary>
        /// Updates the qar retention time.
        /// </summary>
        /// <param name="userData"> The user data.</param>
        /// <param name="offset"> The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateQarRetentionTime(byte[] userData, int offset, int index)
        {
            // Retention time uses the same 16-bit hundredths layout: raw 725 becomes 7.25 minutes.
            var value = BitConverter.ToUInt16(userData, offset);
            this.QarRetentionTime[index].Update(value / 100.0);
        }

        /// <summary>
        /// Updates the particle size.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateParticleSize(byte[] userData, int offset)
        {
            // Particle size is one byte in tenths: raw 75 becomes 7.5.
            int nominalValue = userData[offset];
            this.ParticleSize.Update(nominalValue / 10.0);
        }

        /// <summary>
        /// Updates the column id.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateColumnId(byte[] userData, int offset)
        {
            // Inner diameter is one byte in tenths of a millimetre: raw 40 becomes 4.0.
            int nominalValue = userData[offset];
            this.ColumnId.Update(nominalValue / 10.0);
        }

        /// <summary>
        /// Updates the maximum temperature allowed.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateMaxTemperatureAllowed(byte[] userData, int offset)
        {
            // One byte of whole degrees, stored unscaled.
            int nominalValue = userData[offset];
            this.MaxTemperatureAllowed.Update(nominalValue);
        }

        /// <summary>
        /// Updates the total eluent volume seen and column length, packed in a single 32-bit number.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateTotalEluentVolumeSeenAndColumnLength(byte[] userData, int offset)
        {
            // Column length is bits 20 to 31 and total eluent volume is bits 0 to 19. For example,
            // 0x096003E8 gives 0x096 = 150 mm and 0x003E8 = 1000 mL. Only separator and guard call
            // this, and both have the two properties.
            var value = BitConverter.ToUInt32(userData, offset);
            var valueAux = value & 0xFFFFF000;
            valueAux = valueAux >> 20;
            this.ColumnLength.Update((int)valueAux);
            valueAux = value & 0x000FFFFF;
            this.TotalEluentVolumeSeen.Update((int)valueAux);
        }

        /// <summary>
        /// Updates the max pressure allowed.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateMaxPressureAllowed(byte[] userData, int offset)
        {
            // Raw 16-bit psi converted to the display unit, the same as QAR pressure.
            var integerValue = BitConverter.ToUInt16(userData, offset);
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, integerValue);
            this.MaxPressureAllowed.Update(targetValue);
        }

        /// <summary>
        /// Updates the max temperature seen.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateMaxTemperatureSeen(byte[] userData, int offset)
        {
            // Reads one byte and passes it to the public overload, which skips the write when this
            // type has no such property.
            var value = userData[offset];
            this.UpdateMaxTemperatureSeen(value);
        }

        /// <summary>
        /// Updates the max pressure seen.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateMaxPressureSeen(byte[] userData, int offset)
        {
            // Reads 16-bit raw psi and passes it to the public overload for conversion and the
            // null check.
            var value = BitConverter.ToUInt16(userData, offset);
            this.UpdateMaxPressureSeen(value);
        }

        /// <summary>
        /// Updates the volume of injections.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateVolumeOfInjections(byte[] userData, int offset)
        {
            // Low 24 bits in microlitres, stored unscaled.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.VolumeOfInjections.Update(value);
        }

        /// <summary>
        /// Updates the samples concentrated.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateSamplesConcentrated(byte[] userData, int offset)
        {
            // 16-bit count of concentrated samples.
            var value = BitConverter.ToUInt16(userData, offset);
            this.SamplesConcentrated.Update(value);
        }

        /// <summary>
        /// Updates the volume of concentrations.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateVolumeOfConcentrations(byte[] userData, int offset)
        {
            // Low 24 bits in millilitres.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.VolumeOfConcentrations.Update((int)value);
        }

        /// <summary>
        /// Updates the weekly pump pressure.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateWeeklyPumpPressure(byte[] userData, int offset, int index)
        {
            // Only fills the scratch record. The property is written after sorting, in
            // UpdateWeeklyPumpPressureProperty.
            var value = BitConverter.ToUInt16(userData, offset);
            this.m_WeeklyData[index].Pressure = value;
        }

        /// <summary>
        /// Updates the weekly pump pressure property.
        /// </summary>
        /// <param name="index">The index.</param>
        private void UpdateWeeklyPumpPressureProperty(int index)
        {
            // Raw psi is converted to the display unit only when published, after the sort has
            // placed the record.
            var value = this.m_WeeklyData[index].Pressure;
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, value);
            this.WeeklyPumpPressureData[index].Update(targetValue);
        }

        /// <summary>
        /// Updates the weekly pump flow rate.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateWeeklyPumpFlowRate(byte[] userData, int offset, int index)
        {
            // Flow is one byte per week, kept raw until after the sort.
            var value = userData[offset];
            this.m_WeeklyData[index].Flowrate = value;
        }

        /// <summary>
        /// Updates the weekly pump flow rate property.
        /// </summary>
        /// <param name="index">The index.</param>
        private void UpdateWeeklyPumpFlowRateProperty(int index)
        {
            // The byte is in hundredths of mL/min: raw 120 is 1.20 mL/min or, after conversion,
            // 1200 µL/min.
            var value = this.m_WeeklyData[index].Flowrate;
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], value);
            this.WeeklyFlowRateData[index].Update(targetValue / 100.00);
        }

        /// <summary>
        /// Updates the max flow rate seen.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateMaxFlowRateSeen(byte[] userData, int offset)
        {
            // Takes the low 24 bits, which UpdateMaxFlowRateSeen(uint) converts and then divides
            // by 1000.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.UpdateMaxFlowRateSeen(value);
        }

        /// <summary>
        /// Updates the typical backpressure.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateTypicalBackpressure(byte[] userData, int offset)
        {
            // Raw 16-bit psi converted to the display unit with no scaling.
            var integerValue = BitConverter.ToUInt16(userData, offset);
            var targetValue = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, integerValue);
            this.TypicalBackpressure.Update(targetValue);
        }

        /// <summary>
        /// Updates the capacity.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateCapacity(byte[] userData, int offset)
        {
            // 24-bit value in tenths: raw 1234 becomes 123.4.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFFF;
            this.Capacity.Update(value / 10.0);
        }
        #endregion

        /// <summary>
        /// Updates the Rfid installed date
        /// </summary>
        private void UpdateInstalledDate(byte[] userData, int offset)
        {
            // A 32-bit firmware date. If the conversion throws, the failure is audited with the
            // structure and property names and dashes are stored, so a bad date never reaches the
            // caller of Update.
            var value = BitConverter.ToUInt32(userData, offset);
            var date = DateTimeHelper.Dashes;

            try
            {
                date = DateTimeHelper.GetFirmwareDateString(value);
            }
            catch (Exception exception)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Message.ConsumableInvalidDate, this.m_Structure.Name, this.InstalledDate.Name, exception.Message);
                this.m_Device.AuditMessage(AuditLevel.Create | AuditLevel.Confirm, message);
            }

            this.InstalledDate.Update(date);
        }

        /// <summary>
        /// Updates the number of injections.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateNumberOfInjections(byte[] userData, int offset)
        {
            // A 16-bit count written straight to TotalInjections, which exists for every type
            // whose branch calls this.
            var value = BitConverter.ToUInt16(userData, offset);
            this.TotalInjections.Update(value);
        }

        /// <summary>
        /// Updates the total eluent volume used.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateTotalEluentVolumeSeen(byte[] userData, int offset)
        {
            // The volume is bits 4 to 23. For example, 0x003E80 masked and shifted gives 0x3E8 =
            // 1000 mL. Trap, CRD and CRS use this layout.
            var value = BitConverter.ToUInt32(userData, offset);
            value = value & 0x00FFFFF0;
            value = value >> 4;
            this.TotalEluentVolumeSeen.Update((int)value);
        }

        /// <summary>
        /// Updates the eluent types used array.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        private void UpdateEluentTypesSeen(byte[] userData, int offset)
        {
            // Bytes are stored in reverse: the byte at offset+i goes to slot TotalEluentTypes-1-i,
            // so the last byte fills EluentTypeSeen01. SuppressorHelper.GetEluentTypeString turns
            // each byte into text.
            for (var i = 0; i < RfidBlockDataConstants.TotalEluentTypes; i++)
            {
                var value = (short)userData[offset + i];
                this.EluentTypesSeen[RfidBlockDataConstants.TotalEluentTypes - i - 1].Update(SuppressorHelper.GetEluentTypeString(value));
            }
        }

        /// <summary>
        /// Updates the weekly background condutivity.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateBackgroundConductivity(byte[] userData, int offset, int index)
        {
            // Fills the scratch record only. The property is written after the ring is sorted.
            var value = BitConverter.ToUInt16(userData, offset);
            this.m_WeeklyData[index].Conductivity = value;
        }

        /// <summary>
        /// Updates the weekly background condutivity property.
        /// </summary>
        /// <param name="index">The index.</param>
        private void UpdateBackgroundConductivityProperty(int index)
        {
            var value = this.m_WeeklyData[index].Conductivity;

            // Stored in tenths with no unit conversion: raw 1234 becomes 123.4.
            var conductivity = value / 10.0;
            this.WeeklyBackgroundConductivityData[index].Update(conductivity);
        }

        /// <summary>
        /// Updates the week.
        /// </summary>
        /// <param name="userData">The user data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="index">The index.</param>
        private void UpdateWeek(byte[] userData, int offset, int index)
        {
            // Keeps the raw firmware date. Range checking and conversion happen after the ring is
            // sorted.
            var date = BitConverter.ToUInt32(userData, offset);
            this.m_WeeklyData[index].Date = date;
        }

        /// <summary>
        /// Updates the week property.
        /// </summary>
        /// <param name="index">The index.</param>
        private bool UpdateWeekProperty(int index)
        {
            // Returns whether the week holds data, that is, whether the published date differs
            // from dashes. If the conversion throws, the failure is audited and the date stays
            // dashes, so the callers clear that week's values.
            var date = this.m_WeeklyData[index].Date;
            var firmwareDate = DateTimeHelper.Dashes;

            try
            {
                firmwareDate = DateTimeHelper.GetFirmwareDateString(date);
            }
            catch (Exception exception)
            {
                var message = string.Format(Message.ConsumableInvalidDate, this.m_Structure.Name, this.WeeklyDates[index].Name, exception.Message);
                this.m_Device.AuditMessage(AuditLevel.Create | AuditLevel.Confirm, message);
            }

            this.WeeklyDates[index].Update(firmwareDate);
            return this.WeeklyDates[index].Value != DateTimeHelper.Dashes;
        }

        /// <summary>
        /// Updates the Product Type.
        /// </summary>
        private void UpdateProductType(IStringProperty property)
        {
            // Removes NUL characters from the tag text and left-pads the rest to six digits: 12
            // followed by NULs becomes 000012.
            var updatedValueLength = property.Value.Replace("\0", string.Empty);
            this.ProductType.Update(updatedValueLength.PadLeft(6, '0'));
        }

        /// <summary>
        /// Updates the ProductId.
        /// </summary>
        private void UpdateProductId(IStringProperty property)
        {
            // The product id is copied unchanged. AssignQarPeakNames looks names up by this value,
            // so it must be set before the peak names are assigned, as Update does.
            this.ProductId.Update(property.Value);
        }

        /// <summary>
        /// Updates the serial number.
        /// </summary>
        private void UpdateSerialNumber(IStringProperty property)
        {
            // Only NUL characters are removed. The serial number gets no padding here.
            var updatedValueLength = property.Value.Replace("\0", string.Empty);
            this.SerialNumber.Update(updatedValueLength);
        }

        /// <summary>
        /// Updates the lot number.
        /// </summary>
        private void UpdateLotNumber(IStringProperty property)
        {
            // The lot number is copied unchanged, NUL characters included.
            this.LotNumber.Update(property.Value);
        }

        /// <summary>
        /// Updates the assigned NamedValueIntProperty with value passed in, and resets the appropriate consumer data
        /// </summary>
        public void UpdateAssigned(int? value)
        {
            if (this.Assigned != null)
            {
                // Stores the state and then clears data to match it. NotAvailable runs Reset,
                // which also sets Assigned back to null. Scanned clears only user data. Assigned
                // and Deleted leave the data as it is.
                this.Assigned.Update(value);

                if (value == (int)AssignmentState.NotAvailable)
                {
                    this.Reset();
                }
                else if (value == (int)AssignmentState.Scanned)
                {
                    this.ResetUserData();
                }
            }
        }

        /// <summary>
        /// Updates the number of injections.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateNumberOfInjections(int value)
        {
            // Sends the count to TotalInjections where it exists (guard, separator, CRD, CRS) and
            // otherwise to SamplesConcentrated (concentrator). For a trap neither property exists
            // and the value is dropped.
            if (this.TotalInjections != null)
            {
                this.TotalInjections.Update(value);
            }
            else if (this.SamplesConcentrated != null)
            {
                this.SamplesConcentrated.Update(value);
            }
        }

        /// <summary>
        /// Updates the volume of injections.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateVolumeOfInjections(int value)
        {
            // VolumeOfInjections exists for guard and separator, and VolumeOfConcentrations for
            // concentrator. Other types drop the value.
            if (this.VolumeOfInjections != null)
            {
                this.VolumeOfInjections.Update(value);
            }
            else if (this.VolumeOfConcentrations != null)
            {
                this.VolumeOfConcentrations.Update(value);
            }
        }

        /// <summary>
        /// Updates the maximum flow rate seen.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateMaxFlowRateSeen(uint value)
        {
            // The value is in thousandths of mL/min. It is converted and then divided by 1000, so
            // raw 1500 shows as 1.500 mL/min, or 1500 µL/min.
            if (this.MaxFlowRateSeen != null)
            {
                var flowRateValueCompleted = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.MilliLiterPerMin, s_PhysicalFlowUnitTable[(int)this.m_FlowRateUnitType], value);
                this.MaxFlowRateSeen.Update(flowRateValueCompleted / 1000);
            }
        }

        /// <summary>
        /// Update the maximum pressure seen.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateMaxPressureSeen(uint value)
        {
            // Raw psi converted to the display unit. Only guard and separator have this property.
            if (this.MaxPressureSeen != null)
            {
                var pressure = UnitConversionEx.PhysUnitConvert(PhysUnitEnum.Psi, this.m_PhysicalPressureUnit, value);
                this.MaxPressureSeen.Update(pressure);
            }
        }

        /// <summary>
        /// Updates the maximum temperature seen.
        /// </summary>
        /// <param name="value">The value.</param>
        public void UpdateMaxTemperatureSeen(ushort value)
        {
            // Whole degrees. Only separator, concentrator and guard have this property.
            if (this.MaxTemperatureSeen != null)
            {
                this.MaxTemperatureSeen.Update(value);
            }
        }

        /// <summary>
        /// Reset all stored user and member data.
        /// </summary>
        public void Reset()
        {
            // Clears product data, assignment, index and stale flag, then all user data.
            // Afterwards SourceIndex is null, the commands do nothing, and SetStale has no effect
            // until the next Update.
            this.ProductType.Update(string.Empty);
            this.ProductId.Update(string.Empty);
            this.SerialNumber.Update(string.Empty);
            this.LotNumber.Update(string.Empty);
            this.BestUsedByDate.Update(DateTimeHelper.Dashes);
            this.Assigned.Update(null);
            this.Index.Update(null);
            this.TagUserDataStaleProperty.Update(null);

            this.ResetUserData();
        }

        public void SetStale(bool stale)
        {
            // Changes only a property that already holds a value, so SetStale does nothing after
            // Reset or before the first Update. True is stored as 1, which is TagDataStale.Yes.
            if (this.TagUserDataStaleProperty.Value != null)
            {
                this.TagUserDataStaleProperty.Update(Convert.ToInt32(stale));
            }
        }

        /// <summary>
        /// Updates the consumables data
        /// </summary>
        public void Update(IProperty[] productDataProperties, IIntProperty assigned, byte[] userData, bool stale, int sourceIndex)
        {
            // A null buffer leaves everything untouched, product data included.
            if (userData == null)
            {
                return;
            }

            // An unavailable tag wipes all data, and nothing else is stored.
            if (assigned.Value == (int)AssignmentState.NotAvailable)
            {
                this.Reset();
                return;
            }

            // The index and stale state come from the caller and are stored for every tag that
            // reaches this point, whatever its assignment state.
            this.Index.Update(sourceIndex);
            this.TagUserDataStaleProperty.Update(Convert.ToInt32(stale));

            // productDataProperties is read by position: 0 is product id, 1 product type, 2
            // best-used-by date, 3 serial number and 4 lot number.
            this.UpdateProductId(productDataProperties[0] as IStringProperty);
            this.UpdateProductType(productDataProperties[1] as IStringProperty);
            this.BestUsedByDate.Update((productDataProperties[2] as IStringProperty).Value);
            this.UpdateSerialNumber(productDataProperties[3] as IStringProperty);
            this.UpdateLotNumber(productDataProperties[4] as IStringProperty);

            // Assignment is copied from the caller's property so this structure mirrors it.
            this.Assigned.Update(assigned.Value);

            // A scanned tag has been read but not paired, so its user data is cleared rather than
            // decoded.
            if (assigned.Value == (int)AssignmentState.Scanned)
            {
                this.ResetUserData();
            }
            else
            {
                // A buffer of the wrong size is reported as a warning with the expected and actual
                // sizes and is not decoded. The product data set above stays.
                if (userData.Length != BlockDataHelper.UserDataSize)
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Message.RfidUserDataBufferSize, BlockDataHelper.UserDataSize, userData.Length);
                    this.m_Device.AuditMessage(AuditLevel.Warning, message);
                    return;
                }

                // Every type stores the installed date at the same offset, so it is decoded before
                // the type branches.
                this.UpdateInstalledDate(userData, RfidBlockDataConstants.DateOfFirstInstall);

                // Separator tags have the widest layout: usage counters, column data and the
                // paired guard, then the QAR block and the weekly history, and finally the peak
                // names, which need the ProductId set above.
                if (this.m_ConsumableType == ConsumableType.Separator)
                {
                    this.UpdateNumberOfInjections(userData, SeparatorRfidBlockDataOffsets.TotalInjections);
                    this.UpdateVolumeOfInjections(userData, SeparatorRfidBlockDataOffsets.VolumeOfInjections);
                    this.UpdateMaxPressureSeen(userData, SeparatorRfidBlockDataOffsets.MaxPressureSeen);
                    this.UpdateMaxFlowRateSeen(userData, SeparatorRfidBlockDataOffsets.MaxFlowRateSeen);
                    this.UpdateMaxTemperatureSeen(userData, SeparatorRfidBlockDataOffsets.MaxTemperatureSeen);
                    this.UpdateMaxPressureAllowed(userData, SeparatorRfidBlockDataOffsets.MaxPressureAllowed);
                    this.UpdateTotalEluentVolumeSeenAndColumnLength(userData, SeparatorRfidBlockDataOffsets.ColumnLengthTotalEluentVolumeSeen);
                    this.UpdateEluentTypesSeen(userData, SeparatorRfidBlockDataOffsets.EluentTypesSeen);
                    this.UpdateParticleSize(userData, SeparatorRfidBlockDataOffsets.ParticleSize);
                    this.UpdateColumnId(userData, SeparatorRfidBlockDataOffsets.ColumnId);
                    this.UpdateMaxTemperatureAllowed(userData, SeparatorRfidBlockDataOffsets.MaxTemperatureAllowed);
                    this.UpdateCapacity(userData, SeparatorRfidBlockDataOffsets.Capacity);

                    this.UpdateGuardColumnUsedProductId(userData, SeparatorRfidBlockDataOffsets.GuardPairedWithProductId);
                    this.UpdateGuardColumnUsedSerialNumber(userData, SeparatorRfidBlockDataOffsets.GuardPairedWithSerialNo);
                    // Retention times are 16-bit values laid out downward, two bytes apart, in two
                    // runs. Indices below QarRetentionBlock6 start at QarRetentionTimeBlock5, and
                    // the rest start at QarRetentionTimeBlock6.
                    for (var i = 0; i < RfidQarIndex.QarRetentionBlock6; i++)
                    {
                        this.UpdateQarRetentionTime(
                            userData,
                            SeparatorRfidBlockDataOffsets.QarRetentionTimeBlock5 - (i * 2),
                            i);
                    }

                    for (var i = RfidQarIndex.QarRetentionBlock6; i < RfidBlockDataConstants.QarValueCount; i++)
                    {
                        this.UpdateQarRetentionTime(
                            userData,
                            SeparatorRfidBlockDataOffsets.QarRetentionTimeBlock6 - ((i - RfidQarIndex.QarRetentionBlock6) * 2),
                            i);
                    }

                    // The efficiency pairs fill indices 0 to 9, and UpdateQarEfficiencyAsymmetry
                    // fills index 10 and asymmetry index 0. Asymmetry then fills 1-2, 3, 4, 5-6,
                    // 7-8 and 9-10, so both arrays get indices 0 through 10.
                    this.UpdateQarEfficiencyPair(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyBlock6, 0);
                    this.UpdateQarEfficiencyPairCrossBlock(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyCrossBlock, 2);
                    this.UpdateQarEfficiencyPair(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyBlock7, 4);
                    this.UpdateQarEfficiencyPair(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyBlock7Cont, 6);
                    this.UpdateQarEfficiencyPair(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyBlock8, 8);
                    this.UpdateQarEfficiencyAsymmetry(userData, SeparatorRfidBlockDataOffsets.QarEfficiencyAsymmetry);
                    this.UpdateQarAsymmetryPair(userData, SeparatorRfidBlockDataOffsets.QarAsymmetry3, 1);
                    this.UpdateQarAsymmetry(userData, SeparatorRfidBlockDataOffsets.QarAsymmetry4, 3);
                    this.UpdateQarAsymmetryCrossBlock(userData, SeparatorRfidBlockDataOffsets.QarAsymmetryCrossBlock5, 4);
                    this.UpdateQarAsymmetryPair(userData, SeparatorRfidBlockDataOffsets.QarAsymmetry6, 5);
                    this.UpdateQarAsymmetryPair(userData, SeparatorRfidBlockDataOffsets.QarAsymmetry7, 7);
                    this.UpdateQarAsymmetryPair(userData, SeparatorRfidBlockDataOffsets.QarAsymmetry8, 9);
                    // Resolutions come in three downward runs split at QarResolutionBlock9 and
                    // QarResolutionBlock10, ending at index 10.
                    for (var i = 0; i < RfidQarIndex.QarResolutionBlock9; i++)
                    {
                        this.UpdateQarResolution(
                            userData,
                            SeparatorRfidBlockDataOffsets.QarResolution1 - (i * 2),
                            i);
                    }

                    for (var i = RfidQarIndex.QarResolutionBlock9; i < RfidQarIndex.QarResolutionBlock10; i++)
                    {
                        this.UpdateQarResolution(
                            userData,
                            SeparatorRfidBlockDataOffsets.QarResolution2 - ((i - RfidQarIndex.QarResolutionBlock9) * 2),
                            i);
                    }

                    for (var i = RfidQarIndex.QarResolutionBlock10; i < 11 /*Last Element*/; i++)
                    {
                        this.UpdateQarResolution(
                            userData,
                            SeparatorRfidBlockDataOffsets.QarResolution3 - ((i - RfidQarIndex.QarResolutionBlock10) * 2),
                            i);
                    }

                    this.UpdateQarPressure(userData, SeparatorRfidBlockDataOffsets.QarPressure);
                    this.UpdateQarFlowRate(userData, SeparatorRfidBlockDataOffsets.QarFlowRate);
                    this.UpdateWeeklyPressureDataAndFlowRate(userData, SeparatorRfidBlockDataOffsets.WeeklyPressure);

                    // A failed XML load is audited on every separator update so that the missing
                    // peak names show up in the audit trail.
                    if (!string.IsNullOrEmpty(m_ReadPeakNamesFailMessage))
                    {
                        this.m_Device.AuditMessage(AuditLevel.Create, m_ReadPeakNamesFailMessage);
                    }

                    this.AssignQarPeakNames();
                }

                // Guard tags hold the column fields, typical backpressure and the paired
                // separator, plus the weekly pump history, but no QAR block.
                if (this.m_ConsumableType == ConsumableType.Guard)
                {
                    this.UpdateNumberOfInjections(userData, GuardRfidBlockDataOffsets.TotalInjections);
                    this.UpdateVolumeOfInjections(userData, GuardRfidBlockDataOffsets.VolumeOfInjections);
                    this.UpdateMaxPressureSeen(userData, GuardRfidBlockDataOffsets.MaxPressureSeen);
                    this.UpdateMaxFlowRateSeen(userData, GuardRfidBlockDataOffsets.MaxFlowRateSeen);
                    this.UpdateMaxTemperatureSeen(userData, GuardRfidBlockDataOffsets.MaxTemperatureSeen);
                    this.UpdateMaxPressureAllowed(userData, GuardRfidBlockDataOffsets.MaxPressureAllowed);
                    this.UpdateTotalEluentVolumeSeenAndColumnLength(userData, GuardRfidBlockDataOffsets.ColumnLengthTotalEluentVolumeSeen);
                    this.UpdateEluentTypesSeen(userData, GuardRfidBlockDataOffsets.EluentTypesSeen);

                    this.UpdateParticleSize(userData, GuardRfidBlockDataOffsets.ParticleSize);
                    this.UpdateColumnId(userData, GuardRfidBlockDataOffsets.ColumnId);
                    this.UpdateMaxTemperatureAllowed(userData, GuardRfidBlockDataOffsets.MaxTemperatureAllowed);
                    this.UpdateCapacity(userData, GuardRfidBlockDataOffsets.Capacity);

                    this.UpdateSeparatorColumnUsedProductId(userData, GuardRfidBlockDataOffsets.SeparatorPairedWithProductId);
                    this.UpdateSeparatorColumnUsedSerialNumber(userData, GuardRfidBlockDataOffsets.SeparatorPairedWithSerialNo);
                    this.UpdateTypicalBackpressure(userData, GuardRfidBlockDataOffsets.TypicalBackpressure);

                    this.UpdateWeeklyPressureDataAndFlowRate(userData, GuardRfidBlockDataOffsets.WeeklyPressure);
                }

                // Concentrator tags hold capacity, pressure and temperature limits, sample and
                // volume counters, and both paired columns, but no total eluent volume.
                if (this.m_ConsumableType == ConsumableType.Concentrator)
                {
                    this.UpdateCapacity(userData, ConcentratorRfidBlockDataOffsets.Capacity);
                    this.UpdateMaxPressureAllowed(userData, ConcentratorRfidBlockDataOffsets.MaxPressureAllowed);
                    this.UpdateTypicalBackpressure(userData, ConcentratorRfidBlockDataOffsets.TypicalBackpressure);
                    this.UpdateSamplesConcentrated(userData, ConcentratorRfidBlockDataOffsets.SamplesConcentrated);
                    this.UpdateVolumeOfConcentrations(userData, ConcentratorRfidBlockDataOffsets.VolumeOfConcentrations);

                    this.UpdateGuardColumnUsedProductId(userData, ConcentratorRfidBlockDataOffsets.GuardPairedWithProductId);
                    this.UpdateGuardColumnUsedSerialNumber(userData, ConcentratorRfidBlockDataOffsets.GuardPairedWithSerialNo);
                    this.UpdateSeparatorColumnUsedProductId(userData, ConcentratorRfidBlockDataOffsets.SeparatorPairedWithProductId);
                    this.UpdateSeparatorColumnUsedSerialNumber(userData, ConcentratorRfidBlockDataOffsets.SeparatorPairedWithSerialNo);
                    this.UpdateEluentTypesSeen(userData, ConcentratorRfidBlockDataOffsets.EluentTypesSeen);

                    this.UpdateMaxTemperatureAllowed(userData, ConcentratorRfidBlockDataOffsets.MaxTemperatureAllowed);
                    this.UpdateMaxTemperatureSeen(userData, ConcentratorRfidBlockDataOffsets.MaxTemperatureSeen);

                    this.UpdateWeeklyPressureDataAndFlowRate(userData, ConcentratorRfidBlockDataOffsets.WeeklyPressure);
                }

                // Trap tags store total eluent volume alone in bits 4 to 23 of its own word, not
                // shared with a column length.
                if (this.m_ConsumableType == ConsumableType.Trap)
                {
                    this.UpdateCapacity(userData, TrapRfidBlockDataOffsets.Capacity);
                    this.UpdateMaxPressureAllowed(userData, TrapRfidBlockDataOffsets.MaxPressureAllowed);
                    this.UpdateTypicalBackpressure(userData, TrapRfidBlockDataOffsets.TypicalBackpressure);
                    this.UpdateTotalEluentVolumeSeen(userData, TrapRfidBlockDataOffsets.TotalEluentVolumeSeen);
                    this.UpdateMaxFlowRateSeen(userData, TrapRfidBlockDataOffsets.MaxFlowRateSeen);
                    this.UpdateEluentTypesSeen(userData, TrapRfidBlockDataOffsets.EluentTypesSeen);

                    this.UpdateGuardColumnUsedProductId(userData, TrapRfidBlockDataOffsets.GuardPairedWithProductId);
                    this.UpdateGuardColumnUsedSerialNumber(userData, TrapRfidBlockDataOffsets.GuardPairedWithSerialNo);
                    this.UpdateSeparatorColumnUsedProductId(userData, TrapRfidBlockDataOffsets.SeparatorPairedWithProductId);
                    this.UpdateSeparatorColumnUsedSerialNumber(userData, TrapRfidBlockDataOffsets.SeparatorPairedWithSerialNo);

                    this.UpdateWeeklyPressureDataAndFlowRate(userData, TrapRfidBlockDataOffsets.WeeklyPressure);
                }

                // CRD and CRS store weekly conductivity in the same two-weeks-per-block layout as
                // the pump history, with a 16-bit conductivity at the date offset minus 2 in place
                // of pressure and flow.
                if (this.m_ConsumableType == ConsumableType.CRD || this.m_ConsumableType == ConsumableType.CRS)
                {
                    this.UpdateNumberOfInjections(userData, CrdCrsRfidBlockDataOffsets.TotalInjections);
                    this.UpdateTotalEluentVolumeSeen(userData, CrdCrsRfidBlockDataOffsets.TotalEluentVolumeSeen);
                    this.UpdateEluentTypesSeen(userData, CrdCrsRfidBlockDataOffsets.EluentTypesSeen);

                    var tempOffset = CrdCrsRfidBlockDataOffsets.BackgroundConductivity;
                    for (var i = 0; i < RfidBlockDataConstants.TotalWeeks - 1; i += 2)
                    {
                        this.UpdateWeek(userData, tempOffset, i);
                        this.UpdateBackgroundConductivity(userData, tempOffset - 2, i);

                        this.UpdateWeek(userData, tempOffset - 4 - 2 - 1, i + 1);
                        this.UpdateBackgroundConductivity(userData, tempOffset - 2 - 4 - 2 - 1, i + 1);

                        tempOffset -= RfidBlockDataConstants.WeeklyBlockSize;
                    }

                    // The ring is checked against the same date limits as the pump history, so
                    // invalid weeks are marked uint.MaxValue.
                    for (var i = RfidBlockDataConstants.CircularQueueWeeksStart; i < RfidBlockDataConstants.TotalWeeks; i++)
                    {
                        if (this.m_WeeklyData[i].Date < s_LowDateLimit ||
                            this.m_WeeklyData[i].Date > s_HighDateLimit)
                        {
                            this.m_WeeklyData[i].Date = uint.MaxValue;
                        }
                    }

                    // Sorting moves whole records, so each conductivity stays with its date.
                    var comparer = new WeeklyDateComparer();
                    Array.Sort(this.m_WeeklyData, RfidBlockDataConstants.CircularQueueWeeksStart, RfidBlockDataConstants.TotalWeeks - RfidBlockDataConstants.CircularQueueWeeksStart, comparer);

                    for (var i = 0; i < RfidBlockDataConstants.TotalWeeks; i++)
                    {
                        if (this.UpdateWeekProperty(i))
                        {
                            this.UpdateBackgroundConductivityProperty(i);
                        }
                        else
                        {
                            // Weeks without a valid date get null conductivity.
                            this.WeeklyBackgroundConductivityData[i].Update(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the serial number of this consumable with the given serial number.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The comparison result.</returns>
        public int CompareTo(string serialNumber)
        {
            // Orders by the serial number text using the invariant culture. string.Compare places
            // a null serial before any string.
            return string.Compare(this.SerialNumber.Value, serialNumber, StringComparison.InvariantCulture);
        }

        #region assignment state

        /// <summary>
        /// Represents Rfid Assignment state
        /// </summary>
        public enum AssignmentState
        {
            NotAvailable,   // all other
            Scanned,        // Read by the device but not paired
            Assigned,       // Read and paired
            Deleted         // Rfid device is removed
        }
        #endregion

        /// <summary>
        /// Values 0 and 1 match Convert.ToInt32(bool), which is how Update and SetStale write them.
        /// </summary>
        private enum TagDataStale { No, Yes }

        /// <summary>
        /// Represents a Rfid consumable type
        /// </summary>
        public enum ConsumableType
        {
            /// <summary>
            /// Only Separator gets the QAR properties. CRS and CRD get no column properties but do
            /// get weekly conductivity.
            /// </summary>
            Separator,
            Guard,
            Concentrator,
            Trap,
            CRS,
            CRD
        }

        /// <summary>
        /// Parameter bag for the constructor: the consumable type, the pressure and flow units, and
        /// the two command handlers.
        /// </summary>
        internal class RfidConsumableParameters
        {
            public ConsumableType ConsumableType { get; set; }

            public PressureUnitType PumpPressureUnits { get; set; }

            public FlowrateUnitType FlowRateUnitType { get; set; }

            public CommandEventHandler AssignHandler { get; set; }

            public CommandEventHandler DeleteHandler { get; set; }
        }

        /// <summary>
        /// Comparer class that helps sort values
        /// </summary>
        private class WeeklyDateComparer : IComparer<WeeklyData>
        {
            /// <summary>
            /// Orders records by raw Date, ascending, so the uint.MaxValue markers sort last.
            /// </summary>
            public int Compare(WeeklyData x, WeeklyData y)
            {
                var result = x.Date.CompareTo(y.Date);
                return result;
            }
        }

        /// <summary>
        /// One week's raw values straight from the tag. Column types use Pressure and Flowrate, and
        /// CRS and CRD use Conductivity, with Date shared by both.
        /// </summary>
        private class WeeklyData
        {
            public byte Flowrate { get; set; }

            public ushort Pressure { get; set; }

            public uint Date { get; set; }

            public ushort Conductivity { get; set; }
        }
    }
}
