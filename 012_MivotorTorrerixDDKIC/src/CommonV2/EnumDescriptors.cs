/*
 * Enumerations whose numbers are set by explicit values or by declaration order, for cartridges,
 * conductivity commands, eluents, enable state, suppressor models, gradient curves and audit
 * levels.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Codes are sparse: standard types use 0x1 to 0x6, capillary types start at 0x15 and 500
    /// variants at 0x1F, so an unlisted byte casts to an unnamed value rather than failing.
    /// </summary>
    public enum Cartridge
    {
        NotInstalled = 0x0,
        KOH = 0x1,
        MSA = 0x2,
        CO3 = 0x3,
        NaOH = 0x4,
        LiOH = 0x5,
        pHModifier = 0x6,
        CapillaryKOH = 0x15,
        CapillaryMSA = 0x16,
        CapillaryCount = 2,
        KOH_500 = 0x1f,
        MSA_500 = 0x20,
        CO3_500 = 0x21,
        NaOH_500 = 0x22,
        LiOH_500 = 0x23,
        pHModifier_500 = 0x24,
        pHModifier_EPM = 0x17,
        CR_TC = 0x40,
        TC_200 = 0x41,
        Invalid = 0xff,
    }

    /// <summary>
    /// Members take implicit values 0 through 6, so inserting one shifts every later value.
    /// </summary>
    public enum CdCommandType
    {
        CellControl,
        DataPointsReady,
        UploadData,
        FlushBuffer,
        TempCompensation,
        Conductivity,
        TotalConductivity,
    }

    public enum EluentCategory
    {
        NotApplicable,
        Anion,
        Cation
    }

    /// <summary>
    /// Members after an explicit value count up from it: Bicarbonate is 0x52 and
    /// HydroxideTetraborate 0x58, then H2SO4 restarts at 0x5B, so MSA is 0x5C.
    /// </summary>
    internal enum EluentType
    {
        EluentTypeStart = 0x51,
        Carbonate = EluentTypeStart,
        Bicarbonate,
        Hydroxide,
        Tetraborate,
        AnionOther,
        CarbonateBicarbonate,
        CarbonateHydroxide,
        HydroxideTetraborate,
        H2SO4 = 0x5B,
        MSA,
        CationOther,
        H2SO4MSA,
    }

    public enum EnableState
    {
        Disabled = 0x00,
        Enabled,
    }

    public enum FirmwareSuppressorType
    {
        None = 0,

        /// <summary>
        /// Several names share one number; AERS_4mm, AERS_500e_4mm and AERS_Carbonate_4mm are all
        /// 12004, so after a cast they compare equal and cannot be told apart.
        /// </summary>
        AERS_4mm = 12004,
        AERS_500e_4mm = 12004,
        AERS_Carbonate_4mm = 12004,
        AERS_2mm = 11004,
        AERS_500e_2mm = 11004,
        AERS_Carbonate_2mm = 11004,

        CERS_4mm = 22004,
        CERS_500e_4mm = 22004,

        CERS_2mm = 21004,
        CERS_500e_2mm = 21004,

        SC_CERS_4mm = 22009,
        SC_CERS_2mm = 21009,

        ACRS_4mm = 12006,
        ACRS_2mm = 11006,

        CCRS_4mm = 22006,
        CCRS_2mm = 21006,

        ERD_4mm = 12008,
        ERD_2mm = 11008,

        ACRS_ICE_9mm = 12007,
        ACRS_ICE_4mm = 11007,

        AAERS_4mm = 12003,
        AAERS_2mm = 11003,
        ACERS_4mm = 22003,
        ACERS_2mm = 21003

    }

    /// <summary>
    /// Curve number of a gradient; 5 is the linear curve.
    /// </summary>
    public enum GradientCurveType
    {
        Linear = 5
    }

    /// <summary>
    /// Audit levels for user data: symbols at the daily level, messages at the session level.
    /// </summary>
    public enum AuditLevelDDK
    {
        Daily = (int)Mivotor.Torrerix.Symbols.AuditLevel.History,
        Session = (int)Mivotor.Torrerix.Symbols.AuditLevel.Normal
    }
}
