using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Interface between ICS4500Dll and device EGS manager.
    /// </summary>
    public interface IEgsManager
    {
        // When Combined-EPM is turned on, the real-time EPM calcualted
        // concentration is written to EPM K2CO3 data, and used.
        bool IsCombinedEpmOn { get; }
        /// <summary>
        /// This is only meaningful while IsCombinedEpmOn is true, since that is when the real-time
        /// EPM concentration is written here.
        /// </summary>
        EpmK2CO3Data EpmK2CO3Data { get; }
        /// <summary>
        /// Null means there is no preflight concentration available.
        /// </summary>
        double? EpmPreflightConcentration { get; }

        /// <summary>
        /// This reapplies the EG operation mode (see EgOperation), for example after a
        /// configuration change.
        /// </summary>
        void UpdateEgsOperation();

        /// <summary>
        /// Adjust the concentration of K2CO3 eluent bottle based on current EPM diffusion data or stream index.
        /// From that K2CO3 will then be used by the loaded EGCs.
        /// </summary>
        /// <param name="gradientData"> 
        /// For program calling, it's the properly "rated" gradient which include ramp ready.
        /// For instant calling, it's the instant gradient value. (Need to create one if invalid.) 
        /// </param>
        /// <returns>If adjusted for any K2CO3, or not.</returns>
        bool AdjustK2CO3GradientDataFromEpm(GradientData gradientData);

        /// <summary>
        /// Send the adjusted concentration of K2CO3 to the device to take effect.
        /// The device uses the concentration to calculate current based on a given generation quantity.
        /// </summary>
        void SendK2CO3AdjustedConcentrationFromEpm();

        /// <summary>
        /// Adjust the concentration of K2CO3 based on current EPM eluent status.
        /// From that K2CO3 will then be used by the loaded EGCs.
        /// </summary>
        void AdjustK2CO3ConcentrationFromStatusChange();

        /// <summary>
        /// The changed output reports whether the limit returned differs from the one previously
        /// applied for this connector and cartridge.
        /// </summary>
        PressureUpperLimit GetPressureUpperLimit(Connector connector, Cartridge cartridge, out bool changed);
    }
}
