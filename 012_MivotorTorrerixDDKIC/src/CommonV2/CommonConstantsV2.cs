/*
 * Holds shared lookup values for the driver: three tables that map each Cartridge value to its
 * display name, a default timer interval, an activation date size, and a few fixed key strings and
 * valve type names. AllCartridges has fourteen entries and is exactly the union of
 * AnalyticalCartridges (twelve) and CapillaryCartridges (two), with the same names repeated in
 * each. Renaming or adding a cartridge therefore means editing AllCartridges and the matching
 * subset together. Every member is static. The dictionary fields are readonly, which fixes their
 * references but not their contents.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    using Common;
    using System.Collections.Generic;

    /// <summary>
    ///   Common Constants
    /// </summary>
    public class CommonConstantsV2
    {
        #region Definition
        /// <summary>
        /// All Cartridges
        /// </summary>
        public static readonly Dictionary<Cartridge, string> AllCartridges = new Dictionary<Cartridge, string>()
                                                                {
                                                                    {Cartridge.KOH, "EGC KOH"},
                                                                    {Cartridge.MSA, "EGC MSA"},
                                                                    {Cartridge.CO3, "EGC K2CO3"},
                                                                    {Cartridge.NaOH, "EGC NaOH"},
                                                                    {Cartridge.LiOH, "EGC LiOH"},
                                                                    {Cartridge.pHModifier, "EGC pHMod"},
                                                                    {Cartridge.KOH_500, "EGC 500 KOH"},
                                                                    {Cartridge.MSA_500, "EGC 500 MSA"},
                                                                    {Cartridge.CO3_500, "EGC 500 K2CO3"},
                                                                    {Cartridge.NaOH_500, "EGC 500 NaOH"},
                                                                    {Cartridge.LiOH_500, "EGC 500 LiOH"},
                                                                    {Cartridge.pHModifier_500, "EPM 500"},
                                                                    {Cartridge.CapillaryKOH, "EGC KOH (Capillary)"},
                                                                    {Cartridge.CapillaryMSA, "EGC MSA (Capillary)"}
                                                                };

        /// <summary>
        /// Analytical Cartridges
        /// </summary>
        public static readonly Dictionary<Cartridge, string> AnalyticalCartridges = new Dictionary
                                                                                        <Cartridge, string>()
                                                                                        {
                                                                                            {Cartridge.KOH, "EGC KOH"},
                                                                                            {Cartridge.MSA, "EGC MSA"},
                                                                                            {Cartridge.CO3, "EGC K2CO3"},
                                                                                            {Cartridge.NaOH, "EGC NaOH"},
                                                                                            {Cartridge.LiOH, "EGC LiOH"},
                                                                                            {
                                                                                                Cartridge.pHModifier,
                                                                                                "EGC pHMod"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.KOH_500,
                                                                                                "EGC 500 KOH"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.MSA_500,
                                                                                                "EGC 500 MSA"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.CO3_500,
                                                                                                "EGC 500 K2CO3"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.NaOH_500,
                                                                                                "EGC 500 NaOH"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.LiOH_500,
                                                                                                "EGC 500 LiOH"
                                                                                                },
                                                                                            {
                                                                                                Cartridge.pHModifier_500,
                                                                                                "EPM 500"
                                                                                                }
                                                                                        };

        /// <summary>
        /// capillary cartridges
        /// </summary>
        public static readonly Dictionary<Cartridge, string> CapillaryCartridges = new Dictionary<Cartridge, string>()
                                                                                   {
                                                                                       {
                                                                                           Cartridge.CapillaryKOH,
                                                                                           "EGC KOH (Capillary)"
                                                                                           },
                                                                                       {
                                                                                           Cartridge.CapillaryMSA,
                                                                                           "EGC MSA (Capillary)"
                                                                                           }
                                                                                   };

        /// <summary>
        /// default timer connection interval
        /// </summary>
        public static readonly int DefaultTimerInterval = 500;

        /// <summary>
        /// Unlike the static readonly fields around it, this is a compile-time constant. It can
        /// therefore be used in constant expressions such as attribute arguments, case labels or
        /// default parameter values. Assemblies that use it keep the value they were built with, so
        /// changing it means rebuilding them as well.
        /// </summary>
        public const int ActivationDateSize = 32;

        /// <summary>
        /// The option string
        /// </summary>
        public static readonly string Option = "option";

        /// <summary>
        /// The major string
        /// </summary>
        public static readonly string Major = "major";

        /// <summary>
        /// The version string
        /// </summary>
        public static readonly string Version = "version";

        /// <summary>
        /// Valve type text
        /// </summary>
        public static readonly string[] ValveTypeText = new string[] { "Rotary_cranker", "Titan" };

        /// <summary>
        /// The activation date string
        /// </summary>
        public static readonly string ActivationDate = "ActivationDate";

        /// <summary>
        /// The connector string
        /// </summary>
        public static readonly string Connector = "Connector";
        #endregion
    }
}
