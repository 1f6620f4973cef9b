using Microsoft.Win32;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Config
{
    /// <summary>
    /// Members up to ColumnTc are checked against hardware IDs; MaxCheckConfiugration aliases
    /// ColumnTc (21), so the entries after it fall outside that check.
    /// </summary>
    internal enum InstalledHardware
    {
        Cd,
        Ed,
        Qd,
        AuxiliaryPump1,
        AuxiliaryPump2,
        CompartmentTc,
        PumpDegas,
        LoadInjectValve,
        HighPressureValve1,
        LowPressureValve1,
        LowPressureValve2,
        ThreeChannelBoard,
        TwoChannelBoard,
        OneChannelBoard,
        Egc3,
        Egc2,
        Crtc1,
        Crtc2,
        Egc1,
        Srs1,
        Srs2,
        ColumnTc, // no hardware ID for this one
        MaxCheckConfiugration = ColumnTc, // hardware ID max is 21
        Ps21,
        Ps22,
        CellTc,
        Rfid,
        MaxOptions
        // hardware ID max is 26
    }
}
