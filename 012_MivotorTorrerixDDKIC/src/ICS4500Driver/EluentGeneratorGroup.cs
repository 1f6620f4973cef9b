/*
 * Builds up to three eluent generator devices from the pump configuration, registers each one and
 * its calibration device in the shared symbol-group list, and creates a connected property for
 * each configured slot. UpdateEgsOperation counts EPM and K2CO3 cartridges across the slots,
 * rebuilds the stored error messages, and pairs one EPM with one K2CO3 for combined operation when
 * exactly one of each exists. The stored errors are audited when preflight ends with at least one
 * generator holding a command. The paired references drive the gradient and concentration
 * adjustments that generators reach through the EgsManager reference set on them. A table of
 * pressure limits per connector yields the stricter overall limit.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// Contains the eluent generators of the pump. Up to three eluent generators can be configured.
    /// The group counts the cartridge types, reports invalid combinations and sets up the combined
    /// operation of an EPM and a K2CO3 cartridge.
    /// </summary>

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "This class manages eluent generator communication and symbols and still needs improvements")]
    internal class EluentGeneratorGroup : SymbolGroup, IEgsManager
    {
        #region Fields

        private readonly IDDK m_Ddk;
        private readonly IDevice m_OwnerDevice;
        private readonly ICommunicationProvider m_CommunicationProvider;
        private readonly ICS4500Configuration m_Config;
        private readonly IList<ISymbolGroup> m_SymbolGroups;
        private IPumpFlowV2 m_PumpFlow;
        private EpmK2CO3Data m_EpmK2CO3Data;

        /// <summary>
        /// Non-null only while exactly one EPM and one K2CO3 cartridge are paired by
        /// UpdateEgsOperation; every adjustment member below checks these before acting.
        /// </summary>
        private EluentGenerator EpmEgc { get; set; }
        private EluentGenerator K2CO3Egc { get; set; }

        /// <summary>
        /// Indexed by the EgcType value cast to int; a slot stays null when its generator is not
        /// checked in the configuration, so every loop over this array must test for null.
        /// </summary>
        private readonly EluentGenerator[] m_EluentGenerators = new EluentGenerator[3];

        internal EluentGenerator[] EluentGenerators
        {
            get
            {
                return m_EluentGenerators;
            }
        }

        /// <summary>
        /// Parallel to m_EluentGenerators by index; an entry is created only where the generator
        /// slot is non-null.
        /// </summary>
        private readonly IIntProperty[] m_EluentConnectedProperty = new IIntProperty[3];

        // Pressure upper limit
        private IDictionary<Connector, PressureUpperLimit> m_PressureUpperLimits =
            new Dictionary<Connector, PressureUpperLimit>
            {
                {Connector.C, PressureUpperLimit.Psi5000},
                {Connector.E, PressureUpperLimit.Psi5000},
                {Connector.B, PressureUpperLimit.Psi5000}
            };

        /// <summary>
        /// Rebuilt from scratch on each UpdateEgsOperation call and audited only at preflight end.
        /// </summary>
        List<string> m_EgcErrors = new List<string>();

        #endregion Fields

        #region Constructors

        public EluentGeneratorGroup(IDDK ddk, ICommunicationProvider communicationProvider, IDevice ownerDevice,
            IDevice mainDevice, ICS4500Configuration config, IList<ISymbolGroup> symbolGroups, IPumpFlowV2 pumpFlow)
        {
            this.m_Ddk = ddk;
            this.m_CommunicationProvider = communicationProvider;
            this.m_Config = config;
            this.m_SymbolGroups = symbolGroups;
            this.m_PumpFlow = pumpFlow;
            this.m_OwnerDevice = ownerDevice;

            // CreateDevices must run first, because CreateEgConnectedProperty skips slots that are
            // still null and would otherwise create no properties at all.
            this.CreateDevices();
            this.CreateEgConnectedProperties();
        }
        #endregion Constructors

        #region Private Members

        private void CreateDevices()
        {
            // Every generator receives the total number configured, for example 2 when two of the
            // three nodes are checked, even though each one is created separately.
            int numEGsToCreate = 0;
            numEGsToCreate += this.m_Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.EluentGenerator, false) ? 1 : 0;
            numEGsToCreate += this.m_Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.EluentGenerator2, false) ? 1 : 0;
            numEGsToCreate += this.m_Config.ConfigManager.IsChecked(ConfigNode.Pump, ConfigNode.EluentGenerator3, false) ? 1 : 0;

            // Slots are filled by fixed index, so the Egc2 slot can be null while the Egc3 slot
            // holds a generator.
            this.m_EluentGenerators[(int) EgcType.Egc1] = this.AddEgc(ConfigNode.EluentGenerator,
                ICS4500CommandsData.s_Egc1Dictionary, ICS4500CommandsData.s_Egc1CalDictionary,
                this.UpdateEluentGeneratorConnectedState1, numEGsToCreate);
            this.m_EluentGenerators[(int) EgcType.Egc2] = this.AddEgc(ConfigNode.EluentGenerator2,
                ICS4500CommandsData.s_Egc2Dictionary, ICS4500CommandsData.s_Egc2CalDictionary,
                this.UpdateEluentGeneratorConnectedState2, numEGsToCreate);
            this.m_EluentGenerators[(int) EgcType.Egc3] = this.AddEgc(ConfigNode.EluentGenerator3,
                ICS4500CommandsData.s_Egc3Dictionary, ICS4500CommandsData.s_Egc3CalDictionary,
                this.UpdateEluentGeneratorConnectedState3, numEGsToCreate);
        }

        private void CreateEgConnectedProperties()
        {
            CreateEgConnectedProperty(EgcType.Egc1, Definitions.EGC1Connected);
            CreateEgConnectedProperty(EgcType.Egc2, Definitions.EGC2Connected);
            CreateEgConnectedProperty(EgcType.Egc3, Definitions.EGC3Connected);
        }

        /// <summary>
        /// Create the connectivity properties before devices are connected.
        /// </summary>
        private void CreateEgConnectedProperty(EgcType egcType, string name)
        {
            int index = (int) egcType;
            if (this.m_EluentGenerators[index] != null)
            {
                // A two-state property labelled Connected and Disconnected. It is set to 0 right
                // away, so it has a value before any device reports its state.
                this.m_EluentConnectedProperty[index] = this.m_OwnerDevice.CreateBooleanProperty(name,
                    HelpId.EgcConnected,
                    CommonStringId.Connected.ToString(), CommonStringId.Disconnected.ToString());

                this.m_EluentConnectedProperty[index].AuditLevel = AuditLevel.CriticalProperty;
                this.m_EluentConnectedProperty[index].Update(0);                
            }
        }

        private EluentGenerator AddEgc(ConfigNode configNode,
            IDictionary<EluentGenerator.CommandKey, CommandData> commandData,
            IDictionary<CalibrationId, FirmwareByteCommandData<FirmwareCalibrationData>> calCommandsData,
            EluentGenerator.UpdateCatridgeConnection hasCartridge, int egCount)
        {
            EluentGenerator egc = null;

            if (this.m_Config.ConfigManager.IsChecked(ConfigNode.Pump, configNode, false))
            {
                // The connector follows the config node: EluentGenerator maps to C,
                // EluentGenerator2 to E, and anything else to B. These are the three keys of the
                // pressure limit table.
                egc = new EluentGenerator(this.m_Ddk, this.m_CommunicationProvider, this.m_OwnerDevice,
                    this.m_Config.GetName(configNode, ConfigNode.Pump), this.m_Config.ConfigManager.ModuleName,
                    this.m_PumpFlow, commandData, hasCartridge)
                {
                    AnalyticalEg = true,
                    Connector = configNode == ConfigNode.EluentGenerator2 ? Connector.E :
                        configNode == ConfigNode.EluentGenerator ? Connector.C : Connector.B
                };
                egc.CreateDevice(egCount);

                // Both the generator and its calibration device join the shared symbol-group list,
                // so the owner sees both.
                this.m_SymbolGroups.Add(egc);
                this.m_SymbolGroups.Add(egc.CreateCalibrationDevice(calCommandsData));

                // Tell the Eluent Generator about the group so it can ask about other Eluent Generators
                egc.EgsManager = this;
            }
            return egc;
        }

        /// <summary>
        /// Passed into the Egc1 generator as its cartridge-connection callback. It writes 0 for
        /// connected and 1 otherwise into the property created for the same slot.
        /// </summary>
        private void UpdateEluentGeneratorConnectedState1(bool connected)
        {
            this.m_EluentConnectedProperty[(int)EgcType.Egc1].Update(connected ? 0 : 1);
        }

        private void UpdateEluentGeneratorConnectedState2(bool connected)
        {
            this.m_EluentConnectedProperty[(int)EgcType.Egc2].Update(connected ? 0 : 1);
        }

        private void UpdateEluentGeneratorConnectedState3(bool connected)
        {
            this.m_EluentConnectedProperty[(int)EgcType.Egc3].Update(connected ? 0 : 1);
        }

        #endregion Private Members

        /// <summary>
        /// Code to run at the end of preflight to audit EGS messages like one too many EPMs and the like
        /// </summary>
        internal void OnPreflightEnd(PreflightEventArgs args)
        {
            // A single generator with a pending preflight command is enough to audit all stored
            // errors once.
            bool newCommand = false;
            foreach (EluentGenerator egcCurrent in this.EluentGenerators)
            {
                if (null != egcCurrent && null != egcCurrent.PreflightData && egcCurrent.PreflightData.HasCommand)
                {
                    newCommand = true;
                }
            }

            if (newCommand)
            {
                AuditErrors();
            }
        }

        private void AuditErrors()
        {
            foreach (string error in this.m_EgcErrors)
            {
                this.m_OwnerDevice.AuditMessage(AuditLevel.Error, error);
            }
        }

        private void GetEgcErrors(int epmCount, int K2CO3Count)
        {
            // Clearing first keeps only the errors for the latest counts. For example, epmCount 2
            // with K2CO3Count 0 yields both OnlyOneEpm and EpmWithoutK2CO3.
            this.m_EgcErrors.Clear();
            // more than one epm 
            if (1 < epmCount)
            {
                this.m_EgcErrors.Add(Resources.OnlyOneEpm);
            }

            // more than one K2CO3
            if (1 < K2CO3Count)
            {
                this.m_EgcErrors.Add(Resources.OnlyOneK2CO3);
            }

            // EPM without a K2CO3
            if ((0 == K2CO3Count) && (0 < epmCount))
            {
                this.m_EgcErrors.Add(Resources.EpmWithoutK2CO3);
            }

        }

        /// <summary>
        /// typeIndex keeps the last matching slot. With duplicate types only the highest index
        /// survives, but combined mode needs a count of exactly 1, so the index is unambiguous
        /// whenever it is used.
        /// </summary>
        private void GetCartridgeTypeCount(int index, Func<Int16, bool> isType, ref int cartridgeTypeCount, ref int typeIndex)
        {
            EluentGenerator egc = this.EluentGenerators[index];
            if (null != egc && isType(egc.CartridgeType))
            {
                cartridgeTypeCount++;
                typeIndex = index;
            }
        }
        /// <summary>
        /// Created on first read and then reused, so every caller works on the same instance.
        /// </summary>
        public EpmK2CO3Data EpmK2CO3Data
        {
            get
            {
                if (null == m_EpmK2CO3Data)
                {
                    m_EpmK2CO3Data = new EpmK2CO3Data();
                }
                return m_EpmK2CO3Data;
            }
        }
        public bool IsCombinedEpmOn
        {
            get
            {
                // False when no EPM is paired in combined mode.
                return (null != EpmEgc) && (EpmEgc.SetMode == CommonConstants.On);
            }
        }

        /// <summary>
        /// Call after cartridge types change: it recounts the cartridges, resets errors and
        /// re-evaluates pairing from the current slots.
        /// </summary>
        public void UpdateEgsOperation()
        {
            int epmCount = 0;
            int K2CO3Count = 0;
            int validEGCs = 0;
            int epmIndex = -1;
            int K2CO3Index = -1;
            for (int i = 0; i < this.EluentGenerators.Length; i++)
            {
                EluentGenerator egcCurrent = this.EluentGenerators[i];
                validEGCs += (null != egcCurrent && !EluentGenerator.IsK2CO3Egc(egcCurrent.CartridgeType) &&
                    !EluentGenerator.IsEpmEgc(egcCurrent.CartridgeType) && EluentGenerator.IsValidEgc(egcCurrent))
                    ? 1 : 0;
                GetCartridgeTypeCount(i, EluentGenerator.IsEpmEgc, ref epmCount, ref epmIndex);
                GetCartridgeTypeCount(i, EluentGenerator.IsK2CO3Egc, ref K2CO3Count, ref K2CO3Index);
            }

            GetEgcErrors(epmCount, K2CO3Count);

            // If we have a combined system set the operational operation if required.
            bool combined = ((1 == K2CO3Count) && (1 == epmCount));
            // Every generator is reset to Independent before the pair is marked. This way a
            // generator that was combined earlier falls back to independent when the pair no
            // longer holds.
            foreach (EluentGenerator egc in this.EluentGenerators)
            {
                if (egc != null)
                {
                    egc.EgOperation = EgOperation.Independent;
                }
            }
            if (combined)
            {
                // Safe to index because combined implies both counts are 1, which means
                // GetCartridgeTypeCount set both indexes away from -1.
                this.EluentGenerators[K2CO3Index].EgOperation = EgOperation.Combined_K2CO3;
                this.EluentGenerators[epmIndex].EgOperation = EgOperation.Combined_Epm;
                // EpmEgc and K2CO3Egc are assigned here and cleared below once the pair is broken.
                this.EpmEgc = this.EluentGenerators[epmIndex];
                this.K2CO3Egc = this.EluentGenerators[K2CO3Index];
                this.EpmEgc.UpdateEpmK2CO3Data();
                this.K2CO3Egc.UpdateEpmK2CO3Data();
            }
            else
            {
                this.EpmEgc = null;
                this.K2CO3Egc = null;
            }
        }

        /// <summary>
        /// Returns true only when a K2CO3 partner exists, the EPM mode is On, and the end
        /// concentration is nonzero within s_ConcentrationPrecision. For example, an end of 10 with
        /// EpmEnd 2 becomes 12, and the start grows by EpmStart only while a sample runs.
        /// </summary>
        public bool AdjustK2CO3GradientDataFromEpm(GradientData gradientData)
        {
            // Adjust gradient if EPM in use.
            if ((null != this.K2CO3Egc) &&
                this.IsCombinedEpmOn &&
                (!SharedHelper.Compare(gradientData.EndConcentration, 0.0,
                EluentGenerator.s_ConcentrationPrecision).Equals(0)))
            {
                gradientData.EndConcentration += this.EpmK2CO3Data.EpmEnd;
                if (this.K2CO3Egc.RunningSample)
                {
                    // EPM start is only added if a sample is running
                    gradientData.StartConcentration += this.EpmK2CO3Data.EpmStart;
                }
                return true;
            }

            return false;
        }

        public void SendK2CO3AdjustedConcentrationFromEpm()
        {
            // Does nothing when no combined pair exists.
            if (null != this.K2CO3Egc)
            {
                this.K2CO3Egc.SendK2CO3AdjustedConcentration();
            }
        }

        public void AdjustK2CO3ConcentrationFromStatusChange()
        {
            if (null != this.K2CO3Egc && null != this.EpmEgc)
            {
                // Hands the EPM's current concentration value to the K2CO3 generator; this
                // requires both members of the pair.
                this.K2CO3Egc.AdjustConcentrationFromStatusChange(this.EpmEgc.ConcentrationProperty.Value);
            }
        }

        /// <summary>
        /// Null when there is no pair or when the EPM generator has no preflight data.
        /// </summary>
        public double? EpmPreflightConcentration
        {
            get
            {
                if (null != this.EpmEgc && null != this.EpmEgc.PreflightData)
                {
                    return this.EpmEgc.PreflightData.ConcentrationValue;
                }
                else
                {
                    return null;
                }
            }
        }

        // Pressure upper limit
        public PressureUpperLimit GetPressureUpperLimit(Connector connector, Cartridge cartridge, out bool changed)
        {
			// The overall limit is captured before the update, so changed reflects a change in the
			// combined value only. For example, if C already holds a 3000 psi cartridge and E
			// switches to a non-TC cartridge, the result stays Psi3000 and changed is false.
			PressureUpperLimit previousUpperLimit = GetPressureUpperLimit();
            // Cartridges whose enum value lies in the inclusive range CR_TC to TC_200 get Psi3000,
            // and all others get Psi5000. The indexer adds an entry for a connector that is not
            // yet in the table.
            this.m_PressureUpperLimits[connector] = 
                (Cartridge.CR_TC <= cartridge) && (cartridge <= Cartridge.TC_200) ? 
                PressureUpperLimit.Psi3000 : PressureUpperLimit.Psi5000;
            PressureUpperLimit newUpperLimit = GetPressureUpperLimit();
            changed = false;
            if (previousUpperLimit != newUpperLimit)
            {
				changed = true;
            }
            return newUpperLimit;
        }
        // Pressure upper limit
        // We must not change conditions for set/get pressure symbols
        public PressureUpperLimit GetPressureUpperLimit()
        {
            // The stricter limit wins: a single connector at Psi3000 makes the whole group
            // Psi3000.
            return m_PressureUpperLimits.Values.Any(limit => { return (limit == PressureUpperLimit.Psi3000); }) ?
                PressureUpperLimit.Psi3000 : PressureUpperLimit.Psi5000;
        }

        /// <summary>
        /// Gets a list of types of cartridges with their mode set to On
        /// </summary>
        /// <returns>list of cartridge types with their mode set to On</returns>
        internal IList<Int16> GetOnEgcs()
        {
            // Lists each distinct cartridge type once in slot order, so two generators set to On
            // with the same type give a single entry. The list is empty when no generator is On.
            IList<Int16> onEgcs = new List<Int16>();
            foreach (EluentGenerator egc in this.EluentGenerators)
            {
                if ((egc != null) && (egc.Mode == CommonConstants.On))
                {
                    if (!onEgcs.Contains(egc.CartridgeType))
                    {
                        onEgcs.Add(egc.CartridgeType);
                    }
                }
            }

            return onEgcs;
        }
    }

    /// <summary>
    /// Holds the EPM start and end offsets that AdjustK2CO3GradientDataFromEpm adds to the K2CO3
    /// gradient, together with the unadjusted K2CO3 end and a flag showing whether an adjustment
    /// has been made.
    /// </summary>
    public class EpmK2CO3Data
    {
        internal float EpmStart { get; set; }
        internal float EpmEnd { get; set; }
        internal float K2CO3UnadjustedEnd { get; set; }
        internal bool K2CO3Adjusted { get; set; }
        public EpmK2CO3Data() { }
    }
}
