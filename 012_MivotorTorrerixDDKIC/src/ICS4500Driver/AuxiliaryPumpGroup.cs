/*
 * Creates the auxiliary peristaltic pumps for the owner device, each only when its pump node is
 * checked in the configuration. The constructor stores the DDK, communication provider, owner,
 * configuration and the caller's symbol group list, then builds the pumps at once. Slot 0 gets
 * seal wash modes and on-duration limits in seconds, slot 1 gets PWM drive modes and limits in
 * percent. Each pump that is created is added to the caller's list.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    class AuxiliaryPumpGroup : SymbolGroup
    {
        private readonly ICommunicationProvider m_CommunicationProvider;
        private readonly IDDK m_Ddk;
        private readonly IDevice m_OwnerDevice;
        private readonly ICS4500Configuration m_Config;
        private readonly IList<ISymbolGroup> m_SymbolGroups;
        /// <summary>
        /// One slot per pump index; a slot stays null when its pump is not checked in the
        /// configuration.
        /// </summary>
        private readonly AuxiliaryPump[] m_PeristalticPumps = new AuxiliaryPump[Definitions.MaxPeristalticPumps];

        public AuxiliaryPumpGroup(IDDK ddk, ICommunicationProvider communication, IDevice owner, ICS4500Configuration config, IList<ISymbolGroup> symbolGroups)
        {
            m_CommunicationProvider = communication;
            m_Ddk = ddk;
            m_OwnerDevice = owner;
            m_Config = config;
            m_SymbolGroups = symbolGroups;

            // Runs last because creating the pumps reads every field assigned above.
            CreateDevices();
        }

        /// <summary>
        /// Slot 0 limits: on duration from 0 to 3600 seconds, default 300, with no decimals.
        /// </summary>
        private static readonly double s_SwpOnDurationMin = 0.000000; // seconds
        private static readonly double s_SwpOnDurationMax = 3600.0000; // seconds
        private static readonly double s_SwpOnDurationDefault = 300.0000; // seconds
        private static readonly int s_SwpOnDurationPrecision = 0;
        private static readonly CmHelpers.UnitConversion.PhysUnitEnum s_SwpOnDurationUnit = CmHelpers.UnitConversion.PhysUnitEnum.PUT_Seconds;

        /// <summary>
        /// Slot 1 limits: on duration from 0 to 1000 percent, default 1, with one decimal.
        /// </summary>
        private static readonly double s_PwmOnDurationMin = 0.000000; // percent
        private static readonly double s_PwmOnDurationMax = 1000.0000; // percent
        private static readonly double s_PwmOnDurationDefault = 1.0000; // percent
        private static readonly int s_PwmOnDurationPrecision = 1;
        private static readonly CmHelpers.UnitConversion.PhysUnitEnum s_PwmOnDurationUnit = CmHelpers.UnitConversion.PhysUnitEnum.PUT_Percent;

        /// <summary>
        /// Mode type for slot 0: Off is 0, and On, Interval and Prime follow as 1, 2 and 3.
        /// </summary>
        internal enum SealWashMode : int
        {
            Off = 0,
            On,
            Interval,
            Prime,
        }

        /// <summary>
        /// Mode type for slot 1: Off 0, On 1, Interval 2.
        /// </summary>
        internal enum PWMDriveMode : int
        {
            Off = 0,
            On,
            Interval
        }

        /// <summary>
        /// Indexed by slot: entry 0 holds pump 1's commands and entry 1 holds pump 2's.
        /// </summary>
        private static readonly IDictionary<AuxiliaryPump.CommandKey, CommandData>[] s_CommandDictionaries = new[]
        {
            ICS4500CommandsData.s_AuxiliaryPump1Dictionary,
            ICS4500CommandsData.s_AuxiliaryPump2Dictionary
        };

        void CreateDevices()
        {
            // The names, flags and command dictionaries are parallel two-entry arrays read with
            // the same index.
            var names = new[] { m_Config.GetAuxiliaryPump1Name(), m_Config.GetAuxiliaryPump2Name() };
            var created = new[]
            { 
                m_Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.PeristalticPump1),
                m_Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.PeristalticPump2)
            };

            for (int i = 0; i < Definitions.MaxPeristalticPumps; i++)
            {
                // An unchecked pump is skipped, so its slot stays null and nothing is added to the
                // list.
                if (created[i])
                {
                    // Only index 0 is seal wash; for example, i = 1 gets PWMDriveMode and
                    // OnDurationMax 1000.
                    bool swp = i == 0;

                    m_PeristalticPumps[i] = new AuxiliaryPump(m_Ddk, m_CommunicationProvider, m_OwnerDevice, names[i],
                                                              s_CommandDictionaries[i])
                        {
                            ModeType = swp ? typeof(SealWashMode) : typeof(PWMDriveMode),

                            OnDurationMin = swp ? s_SwpOnDurationMin : s_PwmOnDurationMin,
                            OnDurationMax = swp ? s_SwpOnDurationMax : s_PwmOnDurationMax,
                            OnDurationDefault = swp ? s_SwpOnDurationDefault : s_PwmOnDurationDefault,
                            OnDurationPrecision = swp ? s_SwpOnDurationPrecision : s_PwmOnDurationPrecision,
                            OnDurationUnit = swp ? s_SwpOnDurationUnit : s_PwmOnDurationUnit
                        };

                    // Called after the initializer has set the mode type and duration limits.
                    m_PeristalticPumps[i].CreateDevice();
                    // Adds the pump to the list passed in, so the caller's collection changes.
                    m_SymbolGroups.Add(m_PeristalticPumps[i]);
                }
            }
        }       
    }
}
