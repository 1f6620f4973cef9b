/*
 * Exposes typed read and write access to an instrument configuration held in a ConfigManager built
 * from XML text, covering pump settings, power-supply channels, TTL inputs and outputs, relays,
 * valves, detectors and temperature-control parts. Each setter writes text under a node path
 * rooted at Pump or Detectors, and the matching getter reads the same path, passing a fallback
 * value as the last argument. Getters that return enums or integers parse the stored text and
 * force out-of-range results back to a fixed value. Static members supply unit names, map
 * installed hardware to its configuration node, and build a 26-character option string from a
 * registry bit mask. The only per-instance state is the ConfigManager; everything else is static
 * and read-only.
 */
using Mivotor.Torrerix.DDK.IC.ICS4500Driver;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
namespace Mivotor.Torrerix.DDK.IC.ICS4500Config
{
    using System.Security.AccessControl;
    using System.Security.Principal;
    using Common;
    using static ICS4500Driver.Definitions;

    /// <summary>
    /// Each accessor is a thin wrapper, so changing a node path in a setter without changing its
    /// getter leaves the getter reading its fallback value.
    /// </summary>
    internal class ICS4500Configuration
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so every accessor on an instance
        /// works against the same configuration.
        /// </summary>
        private readonly ConfigManager m_ConfigManager;
        internal ConfigManager ConfigManager { get { return m_ConfigManager; } }

        internal ICS4500Configuration(string configXml)
        {
            // Rejecting null here means ConfigManager is never built without input, and the field
            // is never null once construction succeeds.
            if (configXml == null) { throw new ArgumentNullException("configXml"); }
            m_ConfigManager = new ConfigManager(configXml);
        }
        public override string ToString() { return ConfigManager.ToString(); }
        // Return hardware device type using one of its configuration nodes
        public static InstalledHardware GetInstalledHardware(ConfigNode savedNode)
        {
            // Reverse lookup over s_SavedConfigNodes: ConfigNode.CR_TC2 gives
            // InstalledHardware.Crtc2. Each node appears once in the table, so at most one entry
            // matches; a node not in the table yields the default KeyValuePair, whose Key is the
            // enum member with value 0.
            return s_SavedConfigNodes.FirstOrDefault(x => x.Value == savedNode).Key;
        }

        #region Set
        /// <summary>
        /// The caller picks the power-supply channel node, giving the path
        /// Pump/&lt;node&gt;/CurrentLimit; GetElectrolyticsCurrentLimit reads the same path back
        /// only for PS21 and PS22.
        /// </summary>
        public void SetElectrolyticsCurrentLimit(ConfigNode configNode, string limit)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, configNode, ConfigNode.CurrentLimit, limit);
        }

        public void SetElectrolyticsVoltageLimit(ConfigNode configNode, string limit)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, configNode, ConfigNode.VoltageLimit, limit);
        }

        /// <summary>
        /// Flow minimum and maximum share the Pump/Flow parent, differing only in the last segment;
        /// GetFlowRateMinimum and GetFlowRateMaximum read these paths.
        /// </summary>
        public void SetFlowRateMin(string min)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Minimum, min);
        }

        public void SetFlowRateMax(string max)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Maximum, max);
        }

        public void SetPressureMin(string min)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Minimum, min);
        }

        public void SetPressureMax(string max)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Maximum, max);
        }

        /// <summary>
        /// Stored as text; GetPumpPressureUnits accepts only 0 to 2 when reading it back and
        /// replaces anything else with 0.
        /// </summary>
        public void SetPumpPressureUnits(string units)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Unit, units);
        }

        /// <summary>
        /// GetPumpFlowrateUnits accepts only 0 or 1 from this node and replaces anything else with
        /// 0.
        /// </summary>
        public void SetPumpFlowrateUnits(string units)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Unit, units);
        }

        public void SetPressureChannelUnit(string unit)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.PressureChannel, ConfigNode.Unit, unit);
        }

        public void SetPressureChannelFactor(string factor)
        {
            ConfigManager.SetNumericNodeValue(ConfigNode.Pump, ConfigNode.PressureChannel, ConfigNode.Factor, factor);
        }

        /// <summary>
        /// GetPressureTrendFunction reads this node back and accepts -1 to 3.
        /// </summary>
        public void SetPressureTrendRecord(string record)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Trend, ConfigNode.Record, record);
        }

        /// <summary>
        /// GetPressureTrendSeconds reads this node back and accepts 0 to 6000, replacing other
        /// numbers with 30.
        /// </summary>
        public void SetPressureTrendSeconds(string seconds)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Trend, ConfigNode.Seconds, seconds);
        }

        /// <summary>
        /// The node argument selects which TTL input is written; GetTtlInputModeString and
        /// GetTtlInputMode read the same Mode child.
        /// </summary>
        public void SetTtlInputModeString(ConfigNode node, string mode)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, node, ConfigNode.Mode, mode);
        }

        public void SetTtlInputControlFunctions(ConfigNode node, string functions)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, node, ConfigNode.ControlFunctions, functions);
        }

        public void SetElectrolyticsChanne1Name(string name)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.PS21, ConfigNode.Name, name);
        }

        public void SetElectrolyticsChanne2Name(string name)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.PS22, ConfigNode.Name, name);
        }

        /// <summary>
        /// The enum is stored as its integer in invariant text, so a member with value 2 is written
        /// as "2"; GetConstantType(ConfigNode) parses that text back.
        /// </summary>
        public void SetConstantType(ConfigNode configNode, ConstantType constantType)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, configNode, ConfigNode.Type, ((int)constantType).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The key is given as the literal "FlowZero" rather than a ConfigNode member;
        /// GetRelay1FlowZeroControl reads the same literal with CommonConstants.True as fallback.
        /// </summary>
        public void SetRelay1FlowZeroControl(string state)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Relay1, "FlowZero", state);
        }

        public void SetRelay2FlowZeroControl(string state)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Relay2, "FlowZero", state);
        }

        /// <summary>
        /// GetInjectValveControlledBy reads this back with "1" as its fallback.
        /// </summary>
        public void SetInjectValveControlledBy(string code)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.InjectValve, ConfigNode.InjectValveControlledBy, code);
        }

        /// <summary>
        /// With no parentNode the path is Pump/&lt;node&gt;/Name; GetName reads the same path and
        /// falls back to the node's enum name.
        /// </summary>
        public void SetName(ConfigNode node, string name, ConfigNode parentNode = ConfigNode.Pump)
        {
            ConfigManager.SetNodeValue(parentNode, node, ConfigNode.Name, name);
        }

        /// <summary>
        /// Four-segment path Pump/Compartment_TC/FanRear/Speed; GetCompartmentRearFanSpeed converts
        /// what is stored here to a short.
        /// </summary>
        public void SetCompartmentTcFanRearSpeed(string speed)
        {
            ConfigManager.SetNodeValue(ConfigNode.Pump, ConfigNode.Compartment_TC, ConfigNode.FanRear, ConfigNode.Speed, speed);
        }

        /// <summary>
        /// Unlike most setters this one is rooted at Detectors, under the CD node.
        /// </summary>
        public void SetCellHeaterName(string name)
        {
            ConfigManager.SetNodeValue(ConfigNode.Detectors, ConfigNode.CD, ConfigNode.CellHeater, ConfigNode.Name, name);
        }

        /// <summary>
        /// pH limits live under Detectors/ED/Ph; GetPhMinimum and GetPhMaximum read them back with
        /// 0 and 14 as fallbacks.
        /// </summary>
        public void SetPhMin(string min)
        {
            ConfigManager.SetNodeValue(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.Ph, $"{ConfigNode.Minimum}", min);
        }

        public void SetPhMax(string max)
        {
            ConfigManager.SetNodeValue(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.Ph, ConfigNode.Maximum, max);
        }

        #endregion

        #region Get
        /// <summary>
        /// Static and independent of the configuration: the unit name always comes from CmHelpers
        /// for milliamperes.
        /// </summary>
        public static string GetElectrolyticsCurrentLimitUnitName() {
            return CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Current_mA);
        }

        /// <summary>
        /// The voltage limit is labelled with the dimensionless unit name from CmHelpers.
        /// </summary>
        public static string GetElectrolyticsVoltageLimitUnitName()
        {
            return CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.DimLess);
        }

        /// <summary>
        /// Only the two power-supply channels have limits. The fallback is that channel's maximum
        /// from Definitions, and the stored text is parsed as an invariant float and reformatted in
        /// the current culture for display.
        /// </summary>
        public string GetElectrolyticsCurrentLimit(ConfigNode node)
        {
            if (node == ConfigNode.PS21 || node == ConfigNode.PS22)
            {
                string defaultValue;
                defaultValue = (node == ConfigNode.PS21 ? PS21PowerSupplyChannelCurrentLimitMax : PS22PowerSupplyChannelCurrentLimitMax).ToString(CultureInfo.InvariantCulture);
                string value = ConfigManager.GetNodeValue(ConfigNode.Pump, node, ConfigNode.CurrentLimit, defaultValue);
                // Stored "1.5" is parsed with a dot as separator and comes back as "1,5" under a
                // culture that uses a comma; text that is not a number makes Convert.ToSingle
                // throw.
                return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            }
            // Any other node gets an empty string instead of a lookup.
            return string.Empty;
        }

        public string GetElectrolyticsVoltageLimit(ConfigNode node)
        {
            if (node == ConfigNode.PS21 || node == ConfigNode.PS22)
            {
                string defaultValue;
                // Same pattern as the current limit, with the per-channel voltage maximum as
                // fallback.
                defaultValue = (node == ConfigNode.PS21 ? PS21PowerSupplyChannelVoltageLimitMax : PS22PowerSupplyChannelVoltageLimitMax).ToString(CultureInfo.InvariantCulture);
                string value = ConfigManager.GetNodeValue(ConfigNode.Pump, node, ConfigNode.VoltageLimit, defaultValue);
                return Convert.ToSingle(value, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            }
            return string.Empty;
        }

        public string GetFlowRateMinimum()
        {
            // The fallback is m_FlowRateMinimum as invariant text ("0"); the stored value is
            // returned as raw text without parsing.
            string defaultValue = m_FlowRateMinimum.ToString(CultureInfo.InvariantCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Minimum, defaultValue);
        }

        public string GetFlowRateMaximum()
        {
            string defaultValue = m_FlowRateMaximum.ToString(CultureInfo.InvariantCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Maximum, defaultValue);
        }

        public string GetPressureMinimum()
        {
            // Fallbacks come from PressureDefaultLowerLimit and PressureDefaultUpperLimit in
            // Definitions, formatted as invariant text.
            string defaultValue = PressureDefaultLowerLimit.ToString(CultureInfo.InvariantCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Minimum, defaultValue);
        }

        public string GetPressureMaximum()
        {
            string defaultValue = PressureDefaultUpperLimit.ToString(CultureInfo.InvariantCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Maximum, defaultValue);
        }

        public PressureUnitType GetPumpPressureUnits()
        {
            string units = ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Pressure, ConfigNode.Unit, "0");
            int intUnits;
            // A failed parse leaves intUnits at 0, so non-numeric text falls to the first unit.
            int.TryParse(units, out intUnits);
            // Only 0, 1 and 2 are kept; stored "5" or "-1" becomes 0.
            if ((intUnits < 0) || (intUnits > 2))
            {
                intUnits = 0;
            }
            return (PressureUnitType)intUnits;
        }

        public FlowrateUnitType GetPumpFlowrateUnits()
        {
            string units = ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Flow, ConfigNode.Unit, "0");
            int intUnits;
            int.TryParse(units, out intUnits);
            // Only two flow units are accepted, so anything except 0 or 1 becomes 0.
            if ((intUnits < 0) || (intUnits > 1))
            {
                intUnits = 0;
            }
            return (FlowrateUnitType)intUnits;
        }

        public string GetPumpFlowrateUnitName()
        {
            // Reads the configured unit, already limited to 0 or 1, and turns it into a display
            // name through the static overload.
            FlowrateUnitType unitType = GetPumpFlowrateUnits();
            return GetPumpFlowrateUnitName(unitType);
        }

        public static string GetPumpFlowrateUnitName(FlowrateUnitType unitType)
        {
            string unitName;
            switch (unitType)
            {
                case FlowrateUnitType.MilliLitersPerMin:
                    {
                        unitName = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Flow_mLPermin);
                        break;
                    }
                case FlowrateUnitType.MicroLitersPerMin:
                    {
                        unitName = CmHelpers.UnitConversionEx.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Flow_uLPermin);
                        break;
                    }
                default:
                    {
                        // A value with no CmHelpers mapping is shown by its enum name instead.
                        unitName = unitType.ToString();
                        break;
                    }
            }  // switch
            return unitName;
        }

        public string GetPressureChannelName()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.PressureChannel, ConfigNode.Name, "Channel_Pressure");
        }

        public string GetPressureChannelUnit()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.PressureChannel, ConfigNode.Unit, "psi");
        }

        public string GetPressureChannelFactor()
        {
            // Fallback is 1.00 written as invariant text, which is "1".
            string defaultValue = m_PressureChannelFactor.ToString(CultureInfo.InvariantCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.PressureChannel, ConfigNode.Factor, defaultValue);
        }

        public TrendFunction GetPressureTrendFunction()
        {
            string functionType = ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Trend, ConfigNode.Record, "-1");
            int intFunctionType;
            // A failed parse sets intFunctionType to 0, not to the "-1" fallback, so non-numeric
            // stored text gives function 0.
            int.TryParse(functionType, out intFunctionType);
            // Accepted range is -1 to 3; stored "7" becomes -1.
            if ((intFunctionType < -1) || (intFunctionType > 3))
            {
                intFunctionType = -1;
            }
            return (TrendFunction)intFunctionType;
        }

        public int GetPressureTrendSeconds()
        {
            const string defaultValue = "30";
            string controlSeconds = ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Trend, ConfigNode.Seconds, defaultValue);
            int intControlSeconds;
            // Non-numeric text parses to 0, which is in range, so it returns 0 rather than 30.
            int.TryParse(controlSeconds, out intControlSeconds);
            // Stored "7000" exceeds 6000 and is replaced by 30; negative values are replaced the
            // same way.
            if ((intControlSeconds < 0) || (intControlSeconds > 6000))
            {
                intControlSeconds = 30;
            }
            return intControlSeconds;
        }

        public string GetTtlInput1Name()
        {
            // Fallback names for the four TTL inputs come from TtlInput1 to TtlInput4 in
            // Definitions.
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlInput1, ConfigNode.Name, TtlInput1);
        }

        public string GetTtlInputModeString(ConfigNode node)
        {
            string defaultValue = "0";
            return ConfigManager.GetNodeValue(ConfigNode.Pump, node, ConfigNode.Mode, defaultValue);
        }

        public string GetTtlInputControlFunctions(ConfigNode node)
        {
            string defaultValue = "0";
            return ConfigManager.GetNodeValue(ConfigNode.Pump, node, ConfigNode.ControlFunctions, defaultValue);
        }

        public string GetTtlInput2Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlInput2, ConfigNode.Name, TtlInput2);
        }

        public string GetTtlInput3Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlInput3, ConfigNode.Name, TtlInput3);
        }

        public string GetTtlInput4Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlInput4, ConfigNode.Name, TtlInput4);
        }

        public string GetCrtcName(ConfigNode configNode)
        {
            // Only CR_TC gets "CR_TC_1" as fallback; every other node, not just CR_TC2, falls back
            // to "CR_TC_2".
            return ConfigManager.GetNodeValue(ConfigNode.Pump, configNode, ConfigNode.Name, configNode == ConfigNode.CR_TC ? s_CrtcDefaultName : s_Crtc2DefaultName);
        }

        public string GetPsName(ConfigNode configNode)
        {
            // The fallback is the ChannelConfiguration member name; any node other than PS21 falls
            // back to the second power supply's name.
            return ConfigManager.GetNodeValue(ConfigNode.Pump, configNode, ConfigNode.Name, configNode == ConfigNode.PS21 ? $"{ChannelConfiguration.Aux_PowerSupply_1}" : $"{ChannelConfiguration.Aux_PowerSupply_2}");
        }

        public ChannelConfiguration GetElectrolyticsChannelConfiguration(ConfigNode configNode)
        {
            // Pure mapping with no configuration read; any node other than PS21 maps to
            // Aux_PowerSupply_2.
            return configNode == ConfigNode.PS21 ? ChannelConfiguration.Aux_PowerSupply_1 : ChannelConfiguration.Aux_PowerSupply_2;
        }

        public ConstantType GetConstantType(ConfigNode configNode)
        {
            // Fallback "0" is parsed by the string overload below.
            return GetConstantType(ConfigManager.GetNodeValue(ConfigNode.Pump, configNode, ConfigNode.Type, "0"));
        }

        /// <summary>
        /// Null or empty text gives None. Other text goes through Convert.ToInt32, which throws on
        /// non-numeric input, and a number with no matching ConstantType member is replaced by
        /// None.
        /// </summary>
        public ConstantType GetConstantType(string type)
        {
            ConstantType constantType = ConstantType.None;
            if (!string.IsNullOrEmpty(type))
            {
                constantType = (ConstantType)Convert.ToInt32(type);
                if (!Enum.IsDefined(typeof(ConstantType), constantType))
                {
                    constantType = ConstantType.None;
                }
            }
            return constantType;
        }

        public string GetRelay1Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Relay1, ConfigNode.Name, s_Relay1DefaultName);
        }

        public string GetRelay1FlowZeroControl()
        {
            // With no stored value the relay's flow-zero control reads as CommonConstants.True;
            // the same holds for relay 2.
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Relay1, "FlowZero", CommonConstants.True);
        }

        public string GetRelay2Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Relay2, ConfigNode.Name, s_Relay2DefaultName);
        }

        public string GetRelay2FlowZeroControl()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Relay2, "FlowZero", CommonConstants.True);
        }

        public string GetTtlOut1Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlOut1, ConfigNode.Name, s_Ttl1DefaultName);
        }

        public string GetTtlOut2Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.TtlOut2, ConfigNode.Name, s_Ttl2DefaultName);
        }

        public string GetInjectValveName()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.InjectValve, ConfigNode.Name, InjectValve);
        }

        public string GetInjectValveControlledBy()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.InjectValve, ConfigNode.InjectValveControlledBy, "1");
        }

        public string GetHpValve1Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.HPValve1, ConfigNode.Name, s_HpValve1DefaultName);
        }

        public string GetCellHeaterName()
        {
            // Fallback is the enum name of ConfigNode.CellHeater.
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.CD, ConfigNode.CellHeater, ConfigNode.Name, ConfigNode.CellHeater.ToString());
        }

        public string GetName(ConfigNode node, ConfigNode parentNode = ConfigNode.Pump)
        {
            // Fallback is the node's own enum name, so an unnamed node reads as e.g. "Relay1" for
            // ConfigNode.Relay1.
            return ConfigManager.GetNodeValue(parentNode, node, ConfigNode.Name, node.ToString());
        }

        public string GetNameWithDefault(ConfigNode node, ConfigNode defaultNodeName)
        {
            // Power-supply channels ignore defaultNodeName and use GetPsName, whose fallback is
            // the ChannelConfiguration name.
            if (node == ConfigNode.PS21 || node == ConfigNode.PS22)
            {
                return GetPsName(node);
            }
            else
            {
                return ConfigManager.GetNodeValue(ConfigNode.Pump, node, ConfigNode.Name, defaultNodeName.ToString());
            }
        }

        public short GetCompartmentRearFanSpeed()
        {
            const string DefaultSpeed = "128";
            // Fallback "128" applies only when nothing is stored at this path.
            string speed = ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.Compartment_TC, ConfigNode.FanRear, ConfigNode.Speed, DefaultSpeed);
            // Convert.ToInt16 throws on non-numeric text or a value outside -32768 to 32767.
            return Convert.ToInt16(speed);
        }

        public string GetAuxiliaryPump1Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.PeristalticPump1, ConfigNode.Name, s_AuxiliaryPump1DefaultName);
        }

        public string GetAuxiliaryPump2Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.PeristalticPump2, ConfigNode.Name, s_AuxiliaryPump2DefaultName);
        }

        public string GetLpValve1Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.LPValve1, ConfigNode.Name, s_LpValve11DefaultName);
        }

        public string GetLpValve2Name()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Pump, ConfigNode.LPValve2, ConfigNode.Name, s_LpValve12DefaultName);
        }

        public string GetCdDetectorName()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.CD, ConfigNode.Name, CDConstants.CDDefaultName);
        }

        public string GetQdDetectorName()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.QD, ConfigNode.Name, QDConstants.QDDefaultName);
        }

        public string GetEdDetectorName()
        {
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.Name, EDConstants.EDDefaultName);
        }

        public string GetPhMinimum()
        {
            // Fallbacks 0 and 14 come from m_pHMinimum and m_pHMaximum.
            string defaultValue = m_pHMinimum.ToString(CultureInfo.CurrentCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.Ph, ConfigNode.Minimum, defaultValue);
        }

        public string GetPhMaximum()
        {
            string defaultValue = m_pHMaximum.ToString(CultureInfo.CurrentCulture);
            return ConfigManager.GetNodeValue(ConfigNode.Detectors, ConfigNode.ED, ConfigNode.Ph, ConfigNode.Maximum, defaultValue);
        }

        public short GetTtlInputMode(int index)
        {
            // An index outside 0 to MaxInputStateDevices-1 returns mode 0 instead of reaching the
            // node table.
            if (index < 0 || index >= MaxInputStateDevices)
            {
                return 0;
            }
            // The stored mode text, "0" when absent, is converted to a short; non-numeric text
            // throws.
            return Convert.ToInt16(GetTtlInputModeString(TtlInputConfigNodes[index]));
        }

        public int GetTtlInputFunction(int index)
        {
            // Same bounds rule as GetTtlInputMode; out-of-range indexes return function 0.
            if (index < 0 || index >= MaxInputStateDevices)
            {
                return 0;
            }
            return Convert.ToInt32(GetTtlInputControlFunctions(TtlInputConfigNodes[index]));
        }

        public string GetTtlInputName(int index)
        {
            // Index 0 to 3 selects the getter for input 1 to 4; there is no bounds check, so any
            // other index throws IndexOutOfRangeException.
            Func<string>[] getters = { GetTtlInput1Name, GetTtlInput2Name, GetTtlInput3Name, GetTtlInput4Name };
            return getters[index]();
        }

        public bool GetTtlInputConfigured(int index)
        {
            // Unlike the mode and function getters, the index is used without a range check before
            // indexing TtlInputConfigNodes.
            return ConfigManager.IsChecked(ConfigNode.Pump, TtlInputConfigNodes[index]);
        }
        #endregion // Get

        #region Registry
        /// <summary>
        /// Builds a 26-character string of '0' and '1'. It starts from all '1', reads an integer
        /// mask from the registry value "Electrolytics" under ProductName, and writes nine mask
        /// bits into fixed positions before forcing three more.
        /// </summary>
        public static string GetElectrolyticsFromRegistry()
        {
            StringBuilder sb = new StringBuilder(s_DefaultSimulationOptions);
            object value = false;
            // When the registry read does not succeed, the mask stays at the default 0x147.
            int intValue = s_DefaultElectrolyticsRegistry;
            if (SharedHelper.TryGetRegistryKeyValue(ProductName, s_Electrolytic, ref value))
            {
                intValue = Convert.ToInt32(value);
            }

            // Bits map to positions out of order: 0x1 to 19, 0x2 to 18, 0x4 to 16, 0x8 to 14, 0x10
            // to 20, 0x20 to 17, 0x40 to 22, 0x80 to 15, 0x100 to 23. Bits above 0x100 are
            // ignored.
            sb[19] = ((intValue & 0x1) != 0) ? '1' : '0';
            sb[18] = ((intValue & 0x2) != 0) ? '1' : '0';
            sb[16] = ((intValue & 0x4) != 0) ? '1' : '0';
            sb[14] = ((intValue & 0x8) != 0) ? '1' : '0';
            sb[20] = ((intValue & 0x10) != 0) ? '1' : '0';
            sb[17] = ((intValue & 0x20) != 0) ? '1' : '0';
            sb[22] = ((intValue & 0x40) != 0) ? '1' : '0';
            sb[15] = ((intValue & 0x80) != 0) ? '1' : '0';
            sb[23] = ((intValue & 0x100) != 0) ? '1' : '0';

            // Position 13 is '1' only when position 20 is '1' and position 12 is '0'; position 12
            // is never written in this method, so it keeps the template's character.
            sb[13] = (sb[20] == '1'
                      && sb[12] == '0') ? '1' : '0';

            // These two positions are set regardless of the mask; they are written last, so
            // nothing above can change them.
            sb[25] = '1';
            sb[2] = '0';

            return sb.ToString();
        }
        #endregion // Registry
#pragma warning disable CC0091
        /// <summary>
        /// Each InstalledHardware member listed maps to a distinct ConfigNode, which lets
        /// GetInstalledHardware search by value and find at most one match.
        /// </summary>
        internal static readonly Dictionary<InstalledHardware, ConfigNode> s_SavedConfigNodes =
            new Dictionary<InstalledHardware, ConfigNode>
            {
                {InstalledHardware.Cd, ConfigNode.CD},
                {InstalledHardware.Ed, ConfigNode.ED},
                {InstalledHardware.Qd, ConfigNode.QD},
                {InstalledHardware.AuxiliaryPump1, ConfigNode.PeristalticPump1},
                {InstalledHardware.AuxiliaryPump2, ConfigNode.PeristalticPump2},
                {InstalledHardware.CompartmentTc, ConfigNode.Compartment_TC},
                {InstalledHardware.PumpDegas, ConfigNode.Pump_Degas},
                {InstalledHardware.LoadInjectValve, ConfigNode.InjectValve},
                {InstalledHardware.HighPressureValve1, ConfigNode.HPValve1},
                {InstalledHardware.LowPressureValve1, ConfigNode.LPValve1},
                {InstalledHardware.LowPressureValve2, ConfigNode.LPValve2},
                {InstalledHardware.ThreeChannelBoard, ConfigNode.ThreeChannelBoard},
                {InstalledHardware.TwoChannelBoard, ConfigNode.TwoChannelBoard},
                {InstalledHardware.OneChannelBoard, ConfigNode.OneChannelBoard},
                {InstalledHardware.Egc3, ConfigNode.EluentGenerator3},
                {InstalledHardware.Egc2, ConfigNode.EluentGenerator2},
                {InstalledHardware.Crtc1, ConfigNode.CR_TC},
                {InstalledHardware.Crtc2, ConfigNode.CR_TC2},
                {InstalledHardware.Egc1, ConfigNode.EluentGenerator},
                {InstalledHardware.Srs1, ConfigNode.Suppressor},
                {InstalledHardware.Srs2, ConfigNode.Suppressor2},
                {InstalledHardware.ColumnTc, ConfigNode.Column_TC},
                {InstalledHardware.Ps21, ConfigNode.PS21},
                {InstalledHardware.Ps22, ConfigNode.PS22},
                {InstalledHardware.CellTc, ConfigNode.CellHeater},
                {InstalledHardware.Rfid, ConfigNode.Rfid}
            };
#pragma warning restore CC0091

        private static readonly string s_Electrolytic = "Electrolytics";
        /// <summary>
        /// Traced through GetElectrolyticsFromRegistry, 0x147 sets bits 0x1, 0x2, 0x4, 0x40 and
        /// 0x100, giving '1' at positions 19, 18, 16, 22 and 23 and '0' at 14, 20, 17, 15 and 13.
        /// </summary>
        private static readonly int s_DefaultElectrolyticsRegistry = 0x147;
        /// <summary>
        /// Indexes 0 to 25 are written in GetElectrolyticsFromRegistry, so the length must stay at
        /// least 26.
        /// </summary>
        private static readonly string s_DefaultSimulationOptions = new string('1', 26);
        private static readonly String s_CrtcDefaultName = "CR_TC_1";
        private static readonly String s_Crtc2DefaultName = "CR_TC_2";
        private static readonly String s_Relay1DefaultName = "Relay_1";
        private static readonly String s_Relay2DefaultName = "Relay_2";
        private static readonly String s_Ttl1DefaultName = "TTL_1";
        private static readonly String s_Ttl2DefaultName = "TTL_2";
        private static readonly String s_HpValve1DefaultName = "HP_Valve";
        private static readonly String s_LpValve11DefaultName = "LP_Valve_1";
        private static readonly String s_LpValve12DefaultName = "LP_Valve_2";
        private static readonly String s_AuxiliaryPump1DefaultName = "Auxiliary_Pump_1";
        private static readonly String s_AuxiliaryPump2DefaultName = "Auxiliary_Pump_2";

        /// <summary>
        /// Two flow ranges: 0 to 10 and 0.1 to 3; the defaults below take the first pair.
        /// </summary>
        internal static readonly float m_FlowLimitLowNoEgNoSuppressor = 0.00f;
        internal static readonly float m_FlowLimitHighNoEgNoSuppressor = 10.00f;
        internal static readonly float m_FlowLimitLowEgOrSuppressor = 0.10f;
        internal static readonly float m_FlowLimitHighEgOrSuppressor = 3.00f;
        /// <summary>
        /// Static readonly initializers run in textual order, so these two must stay below the
        /// limits they copy; moved above them, they would read 0.
        /// </summary>
        private static readonly float m_FlowRateMinimum = m_FlowLimitLowNoEgNoSuppressor;
        private static readonly float m_FlowRateMaximum = m_FlowLimitHighNoEgNoSuppressor;
        /// <summary>
        /// Fallback pH range 0 to 14 used by GetPhMinimum and GetPhMaximum.
        /// </summary>
        private static readonly float m_pHMinimum = 0.00f;
        private static readonly float m_pHMaximum = 14.00f;
        /// <summary>
        /// Fallback pressure-channel factor of 1, used by GetPressureChannelFactor.
        /// </summary>
        private static readonly float m_PressureChannelFactor = 1.00f;
    }
}
