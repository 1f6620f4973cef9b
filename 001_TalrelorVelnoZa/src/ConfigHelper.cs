/*
 * Builds driver configuration objects by combining three sources: an old CM configuration XML, the
 * Talrelor config and status XML merged into one document, and a CM/Talrelor mapping of device
 * templates. The mapping is read from a file in the driver directory, or from an embedded resource
 * when that file is absent. ConvertConfigOldToNew walks the sub-devices of the old configuration.
 * CreateConfigFromTalrelorData walks a serial-to-device-type dictionary built by
 * GetConnectedDevicesDictionaryFromString. Both paths take a template per device, sync its
 * properties against the matching Talrelor config node and then the status node, drop properties
 * found in neither, override names from the existing configuration, and add injection and plate
 * data for samplers. UpdatePresssureUnits later rescales numeric properties of a finished
 * configuration to a chosen pressure unit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Mivotor.Common;
using Unit = Mivotor.Common.PhysicalUnits.Unit;

namespace Talrelor.VelnoZa
{
    /// <summary>
    /// Helper class to build Driver configuration based on CM and Talrelor configuration and status files.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Suffix appended to XPathAllSubDevices: keeps Device elements whose first Parameter child
        /// has text, then steps to their Device Name parameter. XPathParent is added after it to
        /// climb back to the Device element.
        /// </summary>
        private const string XPathDeviceNameNotEmpty = "[string-length(Parameter) >0]/Parameter[@name='Device Name']";
        /// <summary>
        /// Device Name of the main device, read from the document root; used as the instrument name
        /// unless ExtractMainDev finds a node and replaces it.
        /// </summary>
        private const string XPathDeviceNameFromRoot = "Configuration/Driver/Device[@name='MainDevice']" + "/Parameter[@name='Device Name']";
        /// <summary>
        /// Unit parameter of every channel in the old configuration; ConvertConfigOldToNew scans
        /// these values for a pressure unit.
        /// </summary>
        private const string XPathChannelUnitsFromRoot = "Configuration/Driver/Channels/Channel/Parameter[@name='Unit']";
        private const string XPathDemoMode = "Configuration/Driver/Parameter[@name='Demo Mode']";
        private const string XPathDemoModeFileName = "Configuration/Driver/Parameter[@name='Demo Filename']";
        private const string XPathDeviceType = "Parameter[@name='Device Type']";
        private const string XPathDeviceName = "Parameter[@name='Device Name']";
        /// <summary>
        /// This matches any element whose whole text equals the serial number and steps to its
        /// parent. That parent is the Talrelor device node, and its element name is compared with
        /// ConfigNodeIdentifier when more than one matches.
        /// </summary>
        private const string XPathNodeWithSerialNumber = "//*[text()='{0}']/..";
        /// <summary>
        /// Every Channel element anywhere in the old configuration, in document order.
        /// OverrideChannelNames indexes into this list by fixed positions.
        /// </summary>
        private const string XPathChannelNodes = "//Channel";
        /// <summary>
        /// Format for TalrelorPath: {0} is the name of the node the value was found under, {1} the
        /// Talrelor property name.
        /// </summary>
        private const string XPathTalrelorPathPattern = "//{0}/{1}";

        /// <summary>
        /// Read with SelectSingleNode, so only the first Driver/Device match counts as the main
        /// device.
        /// </summary>
        private const string XPathMainDevice = "//Driver/Device";
        private const string XPathParameterCurrentNode = "Parameter";
        private const string XPathAttrDescription = "description";
        private const string XPathSearchFromRoot = "//";
        private const string XPathPlateDefinition = "//PlateDef";
        private const string XPathPlatePosition = "Position";
        /// <summary>
        /// Compares name() so that the computed status node name is matched exactly, as a direct
        /// child of any Status element.
        /// </summary>
        private const string XPathTalrelorConfigNode = "//Status/*[name()='{0}']";

        private const string XPathAllSubDevices = "//SubDevices/Device";
        private const string XPathParent = "/..";

        /// <summary>
        /// Absolute path to the sampler loop size in the old configuration.
        /// </summary>
        private const string XPathLoopSize = "/Configuration/Driver/Sampler" + "/Injection/Parameter[@name='Loop Size']";
        /// <summary>
        /// {0} is the plate number; CreateAdditionalSamplerInfosFromOldCfg formats it with 1 and 2.
        /// </summary>
        private const string XPathPlatePattern = "/Configuration/Driver/Sampler/Plate[@name='Plate{0}']" + "/Parameter[@name='Plate Name']";
        /// <summary>
        /// Device Name parameters of all sub-devices whose first Parameter has text. The
        /// three-argument OverrideNames picks one of them by device position.
        /// </summary>
        private const string XPathDeviceNodesWithNoneEmptyDevName = "//SubDevices//Device" + "[string-length(Parameter) >0]" + "/Parameter[@name='Device Name']";

        /// <summary>
        /// Prefix that marks an accepted device string in GetConnectedDevicesDictionaryFromString.
        /// It is also combined with "TUV" to find the detector removed in demo mode.
        /// </summary>
        private const string AcquityDeviceIdentifier = "ACQ-";
        /// <summary>
        /// Matched at the start of a device string, ignoring case, as a second kind of accepted
        /// device.
        /// </summary>
        private const string AllianceDetectorIdentifier = "W2";
        private const string DefaultPlateName = "ANSI-48Vial2mLHolder";
        /// <summary>
        /// Appended to the demo file name read from the old configuration, even when that name is
        /// empty.
        /// </summary>
        private const string DemoModeFileExtension = ".Acquity";

        /// <summary>
        /// Splits a connected-device string into device type and serial, for example "ACQ-XYZ#123"
        /// gives type "ACQ-XYZ" and serial "123".
        /// </summary>
        private const string StrSepDeviceTypeSerialNumber = "#";

        /// <summary>
        /// Text replaced in a config node identifier to derive the method node identifier (with
        /// Method) and the status node name (with StatusDetail).
        /// </summary>
        private const string Config = "Config";
        private const string Method = "Method";

        /// <summary>
        /// CmPropertyName of the boolean property whose value sets
        /// SamplerConfig.HasSampleOrganizer.
        /// </summary>
        private const string HasSampleOrganizer = "HasElevator";
        private const string SampleLoop = "SampleLoop";
        private const string NeedleVolume = "NeedleVolume";
        private const string StatusDetail = "StatusDetail";

        /// <summary>
        /// File name looked for in the driver directory; when that file exists, it takes precedence
        /// over the embedded resource ResourceXmlName.
        /// </summary>
        private const string MappingCmTalrelorXmlName = "CustomMappingCmTalrelor.xml";
        private const string ResourceXmlName = "Talrelor.VelnoZa.MappingCmTalrelor.xml";

        private readonly XmlHelper m_XmlHelper;
        /// <summary>
        /// String.Split with a string separator needs an array, so the single separator is wrapped
        /// once here.
        /// </summary>
        private readonly string[] m_StrSepDeviceTypeSerialNumber = new[] { StrSepDeviceTypeSerialNumber };

        /// <summary>
        /// Initializes a new instance of the ConfigHelper class.
        /// </summary>
        public ConfigHelper()
        {
            m_XmlHelper = new XmlHelper();
        }

        /// <summary>
        /// Converts old config to new config (driver 5 to driver 6)
        /// </summary>
        public Configuration ConvertConfigOldToNew(ParamtersForBuildingConfig configParams)
        {
            // A null parameter object or an empty CM configuration returns null before any XML is
            // parsed.
            if (configParams == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(configParams.CmCurrentConfig))
            {
                return null;
            }

            // Driver-level settings and the main device are read from the old CM configuration
            // first; device entries are added to that result below.
            XmlNode oldCfg = m_XmlHelper.CreateDocument(configParams.CmCurrentConfig);
            Configuration newConfig = ExtractDriverAndMainDeviceFromConfig(oldCfg);

            // Talrelor configuration and status are merged into one document, so later searches find
            // config and status nodes together.
            XmlNode xmlDoc = m_XmlHelper.MergeXmlFiles(configParams.TalrelorConfig, configParams.TalrelorStatus);
            // LoadMapping returns null when neither the custom file nor the resource gives
            // content; the conversion stops in that case.
            XmlNode xmlMapping = m_XmlHelper.CreateDocument(LoadMapping());
            if (xmlMapping == null)
            {
                return null;
            }
            // The mapping deserializes into the list of device templates that ExtractDevices
            // matches against the old configuration by ConfigNodeIdentifier.
            DeviceConfigList knownDevicesCfgs = m_XmlHelper.Deserialize<DeviceConfigList>(xmlMapping.OuterXml);
            if (knownDevicesCfgs == null)
            {
                return null;
            }

            // Null when the old configuration has no usable sub-devices or a required input is
            // null. The later steps then skip device work and NumberOfDevices becomes 0.
            newConfig.Driver.DeviceConfigs = ExtractDevices(xmlDoc, knownDevicesCfgs.DeviceConfigs, oldCfg, configParams.TalrelorPlateSetup);

            //Remove Tuv in Demo mode as no ordinary Driver 5.0 Demo xml contains them.
            if (null != newConfig.Driver.DeviceConfigs && OperationMode.DemoRead == newConfig.Driver.OperationMode)
            {
               // Applies only in DemoRead mode. Find returns the first match, so only one detector
               // whose TalrelorInstrumentType is "ACQ-TUV" is removed.
               List<DeviceConfig> modules = newConfig.Driver.DeviceConfigs.FindAll(elem => elem.DeviceType == AcquityDeviceType.Detector);
               if (modules.Count > 0)
                {
                    DeviceConfig deviceConfig = modules.Find(elem=> ((elem.TalrelorInstrumentType == AcquityDeviceIdentifier + "TUV")));
                    if (null != deviceConfig)
                    {
                        newConfig.Driver.DeviceConfigs.Remove(deviceConfig);
                    }
                }
            }

            // Counted after the demo-mode removal, so the removed detector is not included.
            newConfig.Driver.MainDevice.NumberOfDevices = newConfig.Driver.DeviceConfigs != null ? newConfig.Driver.DeviceConfigs.Count : 0;
            if (newConfig.Driver.DeviceConfigs != null)
            {
                // Each channel unit convertible to psi overwrites SystemPressureUnit, so with
                // several pressure channels the last one in document order wins. When none is
                // found, the value is left as the Driver object holds it.
                XmlNodeList channelNodes = m_XmlHelper.SelectNodes(oldCfg, XPathChannelUnitsFromRoot);
                if (channelNodes != null)
                {
                    Unit unit;

                    foreach (XmlNode node in channelNodes)
                    {
                        unit = PhysicalUnits.FindForNonLocalizedName(node.InnerText);
                        if (PhysicalUnits.IsConvertible(Unit.PRESSURE_PSI, unit))
                        {
                            newConfig.Driver.SystemPressureUnit = PhysicalUnits.GetNonLocalizedName(unit);
                        }
                    }
                }
                // Every device takes the main device's instrument name as its SystemName.
                foreach (DeviceConfig cfg in newConfig.Driver.DeviceConfigs)
                {
                    cfg.SystemName = newConfig.Driver.MainDevice.InstrumentName;
                }
            }
            return newConfig;
        }

        private Configuration ExtractDriverAndMainDeviceFromConfig(XmlNode configXmlDoc)
        {
            //get instrument name
            string instrumentName = m_XmlHelper.GetStringValueFromNode(configXmlDoc, XPathDeviceNameFromRoot);

            //get demo mode
            int demoModeVal;
            // A missing or non-numeric Demo Mode value defaults to 1 before the enum check below.
            string demoModeStrVal = m_XmlHelper.GetStringValueFromNode(configXmlDoc, XPathDemoMode);
            if (!int.TryParse(demoModeStrVal, out demoModeVal))
            {
                demoModeVal = 1;
            }

            OperationMode demoMode;
            // A number that is not a defined OperationMode value, for example one out of the
            // enum's range, falls back to DemoRead instead of being cast.
            if (Enum.IsDefined(typeof(OperationMode), demoModeVal))
            {
                demoMode = (OperationMode)demoModeVal;
            }
            else
            {
                demoMode = OperationMode.DemoRead;
            }

            //get demoMode file name
            string demoFile = m_XmlHelper.GetStringValueFromNode(configXmlDoc, XPathDemoModeFileName);
            // With no Demo Filename the result is just the extension.
            demoFile += DemoModeFileExtension;

            // ConfigVersion is fixed at 3.1 for every converted configuration.
            Configuration result = new Configuration
            {
                Driver = new Driver
                             {
                                 ConfigVersion = 3.1,
                                 DemoFile = demoFile,
                                 OperationMode = demoMode,
                                 MainDevice = new MainDevice()
                                                  {
                                                      InstrumentName = instrumentName,
                                                  }
                             }
            };
            MainDevice mainDevice = result.Driver.MainDevice;

            // ExtractMainDev may replace the InstrumentName set above with the first Parameter of
            // the first Driver/Device node, and also sets the Description.
            ExtractMainDev(configXmlDoc, mainDevice);
            return result;
        }

        private void ExtractMainDev(XmlNode doc, MainDevice device)
        {
            // Nothing is changed when either argument is null.
            if (doc == null || device == null)
            {
                return;
            }

            XmlNode mainDev = m_XmlHelper.SelectSingleNode(doc, XPathMainDevice);
            if (mainDev != null)
            {
                // Takes the first Parameter child whatever its name attribute; its text becomes
                // the instrument name and its description attribute the description.
                XmlNode param = m_XmlHelper.SelectSingleNode(mainDev, XPathParameterCurrentNode);
                if (param != null)
                {
                    device.InstrumentName = param.InnerXml;
                    device.Description = param.Attributes[XPathAttrDescription].InnerXml;
                }
            }
        }

        private List<DeviceConfig> ExtractDevices(XmlNode talrelorData, List<DeviceConfig> knwonDevicesCfgs, XmlNode oldCfg, string plateSetup)
        {
            // Any missing input returns null; ConvertConfigOldToNew treats that as no devices.
            if (oldCfg == null || talrelorData == null || knwonDevicesCfgs == null)
            {
                return null;
            }

            // Device nodes come in document order. Their position is passed to OverrideNames to
            // pick the matching Device Name.
            IList<XmlNode> deviceNodes = ExtractDeviceNodesFromOldConfig(oldCfg);
            if (deviceNodes == null || deviceNodes.Count == 0)
            {
                return null;
            }

            List<DeviceConfig> resultList = new List<DeviceConfig>(deviceNodes.Count);
            foreach (XmlNode devNode in deviceNodes)
            {
                try
                {
                    // The Device Type text serves twice: as the key into the mapping templates and
                    // as the element name searched for in the Talrelor data.
                    XmlNode devTypeNode = m_XmlHelper.SelectSingleNode(devNode, XPathDeviceType);
                    if (devTypeNode != null && !string.IsNullOrEmpty(devTypeNode.InnerXml))
                    {
                        string talrelorConfigNodeName = devTypeNode.InnerXml;

                        // Ordinal, case-sensitive match on ConfigNodeIdentifier. Device types
                        // without a template are skipped.
                        DeviceConfig cfgToSync = knwonDevicesCfgs.Find(elem => string.Compare(elem.ConfigNodeIdentifier, talrelorConfigNodeName, StringComparison.Ordinal) == 0);
                        if (cfgToSync == null)
                        {
                            continue;
                        }

                        // Takes the first element anywhere in the merged Talrelor document whose
                        // name equals the device type.
                        XmlNode configNode = m_XmlHelper.SelectSingleNode(talrelorData, XPathSearchFromRoot + devTypeNode.InnerXml);

                        XmlNode statusNode = null;
                        if (configNode != null)
                        {
                            // The status node is only looked up once a config node has been found;
                            // otherwise both stay null.
                            statusNode = GetCorrespondingStatusNodeForConfigNode(configNode, talrelorData);
                        }

                        // With a null status node, the sync only sets the identifiers, instrument
                        // name and channel count. The template properties keep their mapping
                        // values and none are removed.
                        cfgToSync = SyncDevicePropertiesWithInstrument(configNode, statusNode, cfgToSync);

                        //override names with those in old configuration
                        OverrideNames(cfgToSync, oldCfg, deviceNodes.IndexOf(devNode));

                        // Samplers also get loop size, needle volume and plate definitions from
                        // the old configuration.
                        if (cfgToSync != null && cfgToSync.DeviceType == AcquityDeviceType.AutoSampler)
                        {
                            SamplerConfig injInfo = CreateAdditionalSamplerInfosFromOldCfg(oldCfg, cfgToSync, plateSetup);
                            if (injInfo != null)
                            {
                                // injInfo is the same object as cfgToSync cast to SamplerConfig,
                                // so these assignments keep the values set during that call.
                                SamplerConfig samplerCfg = cfgToSync as SamplerConfig;
                                if (samplerCfg != null)
                                {
                                    samplerCfg.InjectInfo = injInfo.InjectInfo;
                                    samplerCfg.PlateConfig = injInfo.PlateConfig;
                                }
                            }
                        }

                        if (cfgToSync != null)
                        {
                            resultList.Add(cfgToSync);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one device is logged and only that device is left out; the loop
                    // goes on with the next node.
                    Trace.WriteLine(string.Format(CultureInfo.InstalledUICulture, "Exception in ExtractDevices. Msg:{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                }
            }
            return resultList;
        }

        private List<Plate> GetPlateDefinitions(string plateSetupOrSupportedPlates, ICollection<string> plateNames)
        {
            // Returns null only when both the plate names and the plate setup are empty.
            if ((plateNames == null || plateNames.Count == 0))
            {
                if (string.IsNullOrEmpty(plateSetupOrSupportedPlates))
                    return null;
            }

            // Without a plate setup the plate names are ignored. Two default plates are built with
            // positions 1 and 2 and identical geometry: 8 columns by 6 rows, spacing 14, diameter
            // 10, size 128 by 86.
            if (string.IsNullOrEmpty(plateSetupOrSupportedPlates))
            {
                //driver 5 contains only two plate , hav to set default values based on that info
                List<Plate> result = new List<Plate>(2);
                Plate plate1 = new Plate
                                {
                                    Columns = 8,
                                    ColumnSpacing = 14,
                                    Diameter = 10,
                                    PlateName = DefaultPlateName,
                                    Position = 1,
                                    Rows = 6,
                                    RowSpacing = 14,
                                    XDimension = 128,
                                    YDimension = 86
                                };

                // Cloned so that setting Position to 2 does not change plate1.
                Plate plate2 = (Plate)plate1.Clone();
                plate2.Position = 2;
                result.Add(plate1);
                result.Add(plate2);
                return result;
            }
            else
            {
                // With names, only the named definitions are returned; without names, every
                // definition in the setup is returned.
                if (plateNames != null && plateNames.Count > 0)
                {
                    return ExtractPlateDefinitionsFromXml(plateSetupOrSupportedPlates, plateNames);
                }
                return ExtractPlateDefinitionsFromXml(plateSetupOrSupportedPlates);
            }
        }

        private List<Plate> ExtractPlateDefinitionsFromXml(string plateDefinition, ICollection<string> plateNames)
        {
            // Null is returned when there is nothing to filter or nothing to filter from.
            if (plateNames == null || plateNames.Count == 0 || string.IsNullOrEmpty(plateDefinition))
            {
                return null;
            }
            Dictionary<string, Plate> plateCache = new Dictionary<string, Plate>(5);
            List<Plate> foundPlateDefinitions = ExtractPlateDefinitionsFromXml(plateDefinition);

            if (foundPlateDefinitions == null)
            {
                return foundPlateDefinitions;
            }

            List<Plate> resultingPlates = new List<Plate>();
            // Results follow the order of plateNames. Empty names and names with no definition are
            // dropped. For example, names {"A", ""} against definitions A and B give [A].
            foreach (string plateToSearchFor in plateNames)
            {
                if (string.IsNullOrEmpty(plateToSearchFor))
                {
                    continue;
                }

                if (plateCache.ContainsKey(plateToSearchFor))
                {
                    resultingPlates.Add(plateCache[plateToSearchFor]);
                    continue;
                }

                
                // Find returns the first definition with that name. A name listed twice adds the
                // same Plate object twice.
                if (foundPlateDefinitions.Exists(elem => elem.PlateName == plateToSearchFor))
                {
                    resultingPlates.Add(foundPlateDefinitions.Find(elem => elem.PlateName == plateToSearchFor));
                }
            }

            return resultingPlates;
        }

        /// <summary>
        /// Extracts the last supported plate definitions from XML.
        /// </summary>
        /// <param name="supportedPlates">The supported plates.</param>
        /// <returns>List&lt;Plate&gt;.</returns>
        public List<Plate> ExtractPlateDefinitionsFromXml(string supportedPlates)
        {
            // Selects every PlateDef element anywhere in the given XML string.
            List<XmlNode> plateDefNodes = m_XmlHelper.SelectNodes(supportedPlates, XPathPlateDefinition);
            List<Plate> foundPlateDefinitions = new List<Plate>();
            if (plateDefNodes != null && plateDefNodes.Count > 0)
            {
                Plate currentPlate;
                foreach (XmlNode plateDefNode in plateDefNodes)
                {
                    // Each PlateDef is deserialized on its own; a definition that fails to
                    // deserialize or has no parent node is skipped.
                    currentPlate = m_XmlHelper.Deserialize<Plate>(plateDefNode.OuterXml);
                    if (currentPlate != null && plateDefNode.ParentNode != null)
                    {
                        // Position is read from a Position child of the PlateDef's parent, not
                        // from the PlateDef itself.
                        double? position = m_XmlHelper.GetDoubleValueFromNode(plateDefNode.ParentNode, XPathPlatePosition);
                        // A missing Position becomes -1; a fractional one is truncated by the int
                        // cast, so 2.7 gives 2.
                        currentPlate.Position = position.HasValue ? (int)position.Value : -1;
                        foundPlateDefinitions.Add(currentPlate);
                    }
                }
            }
            // Returns an empty list, not null, when no PlateDef is found.
            return foundPlateDefinitions;
        }

        /// <summary>
        /// Gets the connected devices dictionary from string.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <returns>Dictionary&lt;System.String, System.String&gt;.</returns>
        public Dictionary<string, string> GetConnectedDevicesDictionaryFromString(ICollection<string> devices)
        {
            // A null or empty collection returns null instead of an empty dictionary.
            if (devices != null && devices.Count > 0)
            {
                Dictionary<string, string> result = new Dictionary<string, string>(devices.Count);
                foreach (string device in devices)
                {
                    // Each candidate string is written to the trace output before it is filtered.
                    Trace.Write(device + "   ");
                    // Accepted strings contain the separator and either contain "ACQ-" anywhere or
                    // start with "W2", ignoring case. Others are ignored.
                    if ((device.Contains(AcquityDeviceIdentifier) && device.Contains(StrSepDeviceTypeSerialNumber))
                        || (device.Contains(StrSepDeviceTypeSerialNumber) && device.StartsWith(AllianceDetectorIdentifier, true, CultureInfo.InvariantCulture)))
                    {
                        // For "ACQ-XYZ#12#9" the parts are "ACQ-XYZ", "12" and "9". The key
                        // becomes "12" and the value "ACQ-XYZ"; the third part is ignored.
                        string[] pair = device.Split(m_StrSepDeviceTypeSerialNumber, StringSplitOptions.None);
                        // The serial is the key, so a second string with the same serial is
                        // dropped and the first device type is kept. An empty serial is skipped.
                        if (pair.Length >= 2 && !string.IsNullOrEmpty(pair[1]) && !result.ContainsKey(pair[1]))
                        {
                            result.Add(pair[1], pair[0]);
                        }
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Creates the list of device configurations from talrelor data
        /// </summary>
        /// <param name="paramsCfg">Parameter contains Talrelor data, OldConfig and PlateSetUp</param>
        /// <param name="deviceToCreate">Connected/found devices.</param>
        public List<DeviceConfig> CreateConfigFromTalrelorData(ParamtersForBuildingConfig paramsCfg, Dictionary<string, string> deviceToCreate)
        {
            // Any exception, including one from a null paramsCfg, is logged and the result is
            // null.
            try
            {
                // Config and status are merged, so serial number, config and status lookups all
                // search one document.
                XmlNode xmlDoc = m_XmlHelper.MergeXmlFiles(paramsCfg.TalrelorConfig, paramsCfg.TalrelorStatus);
                if (xmlDoc == null)
                {
                    return null;
                }
                XmlNode mapping = m_XmlHelper.CreateDocument(LoadMapping());
                if (mapping == null)
                {
                    return null;
                }
                // deviceToCreate maps serial numbers to device types, as built by
                // GetConnectedDevicesDictionaryFromString.
                return BuildConfiguration(mapping, xmlDoc, deviceToCreate, paramsCfg);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format(CultureInfo.InstalledUICulture, "Exp in CreateConfigFromTalrelorData. Msg:{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                return null;
            }
        }

        /// <summary>
        /// Checks if the config object has all properties(create from config file) - checks which corresponding properties can be
        /// found in the Talrelor data - remove not found properties - update the values of properties (using values from Talrelor data)
        /// </summary>
        /// <example>
        /// cfg.StringProperties = SyncProperiesFromTemplateWithInstrument(cfg.StringProperties, talrelorCfg, talrelorStatus)
        /// </example>
        /// <param name="talrelorCfg">Talrelor config node that corresponds to the device</param>
        /// <param name="talrelorStatus">Talrelor status node that corresponds to the device</param>
        /// <param name="cfg">The cfg.</param>
        /// <returns>DeviceConfig object with properties that correspond to the Talrelor data.</returns>
        public DeviceConfig SyncDevicePropertiesWithInstrument(XmlNode talrelorCfg, XmlNode talrelorStatus, DeviceConfig cfg)
        {
            // For example "XYZ_Config" gives "XYZ_Method"; Replace changes every occurrence of
            // "Config" in the identifier.
            if (!string.IsNullOrEmpty(cfg.ConfigNodeIdentifier))
            {
                cfg.MethodNodeIdentifier = cfg.ConfigNodeIdentifier.Replace(Config, Method);
            }
            // Starts from the template's ModuleIdentifier; the OverrideNames calls that follow may
            // replace it with the configured name.
            cfg.InstrumentName = cfg.ModuleIdentifier;
            // Counted from the template channels; channels are not synced against the instrument
            // data here.
            cfg.NumberOfChannels = cfg.Channels != null ? cfg.Channels.Count : 0;

            // Without a status node the template properties are kept as they are, nothing is
            // removed, and sub-modules are not synced.
            if (talrelorStatus != null)
            {
                //sync string properties
                cfg.StringProperties = SyncProperiesFromTemplateWithInstrument(cfg.StringProperties, talrelorCfg, talrelorStatus);

                //sync numeric properties
                cfg.NumericProperties = SyncProperiesFromTemplateWithInstrument(cfg.NumericProperties, talrelorCfg, talrelorStatus);

                //sync boolean properties
                cfg.BooleanProperties = SyncProperiesFromTemplateWithInstrument(cfg.BooleanProperties, talrelorCfg, talrelorStatus);

                //set HasSampleOrganizer for sampler
                try
                {
                    // Runs after the boolean sync, so the HasElevator value is the instrument's
                    // value when it was found.
                    if (cfg.BooleanProperties != null && cfg.BooleanProperties.Count > 0)
                    {
                        BooleanProperty hasElevatorProp = cfg.BooleanProperties.Find(elem => elem != null && !string.IsNullOrEmpty(elem.CmPropertyName) && elem.CmPropertyName == HasSampleOrganizer);
                        if (hasElevatorProp != null && cfg is SamplerConfig)
                        {
                            SamplerConfig samplerConfig = cfg as SamplerConfig;
                            samplerConfig.HasSampleOrganizer = hasElevatorProp.Value;

                            // With no sample organizer, SampleOrganizer sub-modules are removed
                            // before the recursive sync below, so they are never synced. FindAll
                            // builds a separate list, so the removal does not change the list
                            // being enumerated.
                            if (samplerConfig.HasSampleOrganizer == false)
                            {
                                List<DeviceConfig> subSoMods = samplerConfig.SubModules.FindAll(elem => elem.DeviceType == AcquityDeviceType.SampleOrganizer);
                                foreach (DeviceConfig devConfig in subSoMods)
                                {
                                    samplerConfig.SubModules.Remove(devConfig);
                                }
                            }
                        }
                    }

                    //apply method for the sub-devices (recursive call)
                    if (cfg.SubModules != null && cfg.SubModules.Count > 0)
                    {
                        // Sub-modules are synced against the same config and status nodes as their
                        // parent. Each entry is replaced by the returned object, which is the same
                        // instance.
                        for (int i = 0; i < cfg.SubModules.Count; i++)
                        {
                            cfg.SubModules[i] = SyncDevicePropertiesWithInstrument(talrelorCfg, talrelorStatus, cfg.SubModules[i]);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logged and swallowed; the configuration is still returned with whatever was
                    // synced before the failure.
                    Trace.WriteLine(string.Format(CultureInfo.InstalledUICulture, "Failed to set HasSampleOrganizer attribute. Reason: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                }
            }
            return cfg;
        }

        /// <summary>
        /// Builds the configuration.
        /// </summary>
        /// <param name="mapping">XmlNode with mappings CM/Talrelor</param>
        /// <param name="talrelorData">The talrelor data.</param>
        /// <param name="deviceToCreate">The device to create.</param>
        /// <param name="paramsCfg">Current configuration and plate setup.</param>
        /// <returns>List&lt;DeviceConfig&gt;.</returns>
        private List<DeviceConfig> BuildConfiguration(XmlNode mapping, XmlNode talrelorData, Dictionary<string, string> deviceToCreate, ParamtersForBuildingConfig paramsCfg)
        {
            try
            {
                // deviceList stays null when mapping is null, which makes the check below return
                // null.
                DeviceConfigList deviceList = null;
                Configuration currentConfig = null;

                // The current configuration is only used to carry existing names over to the new
                // device configs.
                if (paramsCfg != null && !string.IsNullOrEmpty(paramsCfg.CmCurrentConfig))
                {
                    currentConfig = m_XmlHelper.Deserialize<Configuration>(paramsCfg.CmCurrentConfig);
                }

                if (mapping != null)
                {
                    deviceList = m_XmlHelper.Deserialize<DeviceConfigList>(mapping.OuterXml);
                    if (deviceList == null)
                    {
                        return null;
                    }
                }

                // An empty device dictionary or a missing template list gives null, not an empty
                // list.
                if (deviceToCreate == null || deviceToCreate.Count == 0 || deviceList == null)
                {
                    return null;
                }

                // resultList gets one cloned template per dictionary entry that has a matching
                // template, in dictionary enumeration order.
                List<DeviceConfig> resultList = new List<DeviceConfig>(deviceToCreate.Count);

                //first collect the configurations
                foreach (KeyValuePair<string, string> serialToName in deviceToCreate)
                {
                    // Copied into a local before use in the lambda.
                    KeyValuePair<string, string> avoidAccessToModifyClosure = serialToName;
                    // Devices are matched on TalrelorInstrumentType against the device type part of
                    // the connected-device string, ordinal and case-sensitive.
                    DeviceConfig cfg = deviceList.DeviceConfigs.Find(elem => string.CompareOrdinal(elem.TalrelorInstrumentType, avoidAccessToModifyClosure.Value) == 0);
                    // Entries whose device type has no template add nothing here.
                    if (cfg != null)
                    {
                        // A copy per device, so two devices of one type don't share one template.
                        resultList.Add((DeviceConfig)cfg.Clone());
                    }
                }


                //then sync values of properties
                int index = 0;
                // This second pass pairs each dictionary entry with resultList by position. It
                // relies on the unchanged dictionary enumerating in the same order as in the first
                // pass.
                foreach (KeyValuePair<string, string> serialToName in deviceToCreate)
                {
                    // Stops once every collected config has been paired, which happens when some
                    // entries had no template.
                    if (index >= resultList.Count)
                    {
                        break;
                    }

                    DeviceConfig cfg = resultList[index];

                    // The serial number (the key) locates the device's nodes in the Talrelor data;
                    // the template's ConfigNodeIdentifier breaks ties between several matches.
                    List<XmlNode> nodes = GetTalrelorConfigNodes(serialToName.Key, resultList[index], talrelorData);

                    if (nodes != null && nodes.Count > 0)
                    {
                        // With several matching nodes, each one syncs the same cfg in turn, so
                        // values found in later nodes overwrite earlier ones.
                        foreach (XmlNode deviceNode in nodes)
                        {
                            try
                            {
                                // Null when no status node exists; the sync then leaves the
                                // properties as templated.
                                XmlNode statusNode = GetCorrespondingStatusNodeForConfigNode(deviceNode, talrelorData);

                                // The sync must precede the sampler step below, because that step
                                // reads values through the TalrelorPath set during the sync.
                                cfg = SyncDevicePropertiesWithInstrument(deviceNode, statusNode, cfg);

                                //override names with those in current configuration
                                OverrideNames(cfg, currentConfig);

                                // Samplers then reread loop size and needle volume through the
                                // paths the sync recorded, and get plate definitions from the
                                // plate setup.
                                if (cfg.DeviceType == AcquityDeviceType.AutoSampler)
                                {
                                    SamplerConfig samplerConfig = cfg as SamplerConfig;
                                    if (samplerConfig != null && paramsCfg != null)
                                    {
                                        CreateAdditionalSamplerInfosFromTalrelorCfg(deviceNode, samplerConfig, paramsCfg.TalrelorPlateSetup);
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                    }
                    else
                    {
                        // The device has no node in the Talrelor data, so its config is dropped.
                        // index is not advanced. For example, with three entries and none found
                        // for the second, the third entry pairs with the config that moved into
                        // slot 1.
                        resultList.RemoveAt(index);
                        continue;
                    }
                    index++;
                }

                return resultList;
            }
            catch (Exception ex)
            {
                // Any failure outside the per-node try is logged and the whole result becomes
                // null.
                Trace.WriteLine(string.Format(CultureInfo.InstalledUICulture, "Exp in BuildConfiguration. Msg:{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                return null;
            }
        }

        /// <summary>
        /// Gets all config nodes with a specific serial number
        /// </summary>
        /// <param name="serial">The serial.</param>
        /// <param name="cfg">The config.</param>
        /// <param name="doc">The doc.</param>
        /// <returns>Xml node that represents the talrelor device or null</returns>
        private List<XmlNode> GetTalrelorConfigNodes(string serial, DeviceConfig cfg, XmlNode doc)
        {
            // Without a document there is nothing to search, so the result is null.
            if (doc == null)
            {
                return null;
            }
            // Finds the parent of every element whose text is exactly the serial number.
            XmlNodeList result = m_XmlHelper.SelectNodes(doc, string.Format(CultureInfo.InstalledUICulture, XPathNodeWithSerialNumber, serial));

            List<XmlNode> filtered;
            // A single match is returned without checking its element name.
            if (result != null && result.Count == 1)
            {
                return new List<XmlNode> { result[0] };
            }
            else if (result != null && result.Count > 1)
            {
                // With several matches, only nodes whose name equals the template's
                // ConfigNodeIdentifier are kept. This list can be empty, which BuildConfiguration
                // treats like no match.
                filtered = new List<XmlNode>();
                for (int i = 0; i < result.Count; i++)
                {
                    if (string.CompareOrdinal(result[i].Name, cfg.ConfigNodeIdentifier) == 0)
                    {
                        filtered.Add(result[i]);
                    }
                }
                return filtered;
            }
            // No match gives null.
            return null;
        }

        /// <summary>
        /// Gets the corresponding status node for config node. 
        /// </summary>
        /// <example>
        /// if configNode = XXXXYYEnCl_Config than status node referred through are XXXXYYEnCl_Status
        /// </example>
        /// <param name="wConfigNode">Config node.</param>
        /// <param name="talrelorDoc">The talrelor doc.</param>
        /// <returns>Xml Node that represents the talrelor status node</returns>
        private XmlNode GetCorrespondingStatusNodeForConfigNode(XmlNode wConfigNode, XmlNode talrelorDoc)
        {
            // A missing node, a node without a name or a missing document gives null.
            if (wConfigNode == null || string.IsNullOrEmpty(wConfigNode.Name) || talrelorDoc == null)
            {
                return null;
            }

            // For example "XYZ_Config" becomes "XYZ_StatusDetail"; every "Config" in the name is
            // replaced.
            string talrelorStatusNodeName = wConfigNode.Name.Replace(Config, StatusDetail);
            // With several status nodes of that name, the first one in document order is used.
            XmlNodeList statusNodes = m_XmlHelper.SelectNodes(talrelorDoc, string.Format(CultureInfo.InstalledUICulture, XPathTalrelorConfigNode, talrelorStatusNodeName));
            if (statusNodes != null && statusNodes.Count > 0)
            {
                return statusNodes[0];
            }
            return null;
        }

        /// <summary>
        /// Syncs the properies from template with instrument. 
        /// </summary>
        /// <remarks>
        /// Removes not found properties.
        /// </remarks>
        /// <typeparam name="T">Specifies the type</typeparam>
        /// <param name="propertiesToSync">The properties to sync.</param>
        /// <param name="talrelorCfg">The talrelor config.</param>
        /// <param name="talrelorStatus">The talrelor status.</param>
        /// <returns>List&lt;T&gt;.</returns>
        private List<T> SyncProperiesFromTemplateWithInstrument<T>(List<T> propertiesToSync, XmlNode talrelorCfg, XmlNode talrelorStatus)
            where T : AcquityProperty
        {
            // A null or empty list returns null, so an empty template list on a DeviceConfig
            // becomes null after the sync.
            if (propertiesToSync != null && propertiesToSync.Count > 0)
            {
                List<T> toRemove = new List<T>();
                T modifiedProperty;
                foreach (T prop in propertiesToSync)
                {
                    // The config node is searched first. A property found there is not looked up
                    // in the status node, so config values take precedence.
                    modifiedProperty = FindSinglePropertyAndUpdateValue(talrelorCfg, prop);

                    if (modifiedProperty == null)
                    {
                        modifiedProperty = FindSinglePropertyAndUpdateValue(talrelorStatus, prop);
                        if (modifiedProperty == null)
                        {
                            // Collected and removed after the loop, because a List cannot be
                            // changed while foreach enumerates it.
                            toRemove.Add(prop);
                        }
                    }
                }
                if (toRemove.Count > 0)
                {
                    foreach (T propToRem in toRemove)
                    {
                        propertiesToSync.Remove(propToRem);
                    }
                }
                // The same list instance is returned, now holding only the properties found in
                // either node.
                return propertiesToSync;
            }
            return null;
        }

        private T FindSinglePropertyAndUpdateValue<T>(XmlNode searchIn, T property)
                where T : AcquityProperty
        {
            // A null node, a null property or one with no Talrelor name counts as not found, so
            // the caller may remove it.
            if (searchIn == null || property == null || string.IsNullOrEmpty(property.TalrelorPropertyName))
            {
                return null;
            }

            // TalrelorPropertyName is used as an XPath relative to the given node.
            XmlNode nd = m_XmlHelper.SelectSingleNode(searchIn, property.TalrelorPropertyName);
            if (nd != null)
            {
                // TalrelorPath records where the value was found, e.g. "//ParentName/PropName".
                // CreateAdditionalSamplerInfosFromTalrelorCfg later reads loop and needle sizes
                // through it, so the sync must run before that call.
                property.TalrelorPath = string.Format(CultureInfo.InvariantCulture, XPathTalrelorPathPattern, searchIn.Name, property.TalrelorPropertyName);

                // Each value is converted by property type. A numeric or boolean text that fails
                // to parse keeps the template value, but the property still counts as found.
                if (property is StringProperty)
                {
                    (property as StringProperty).Value = nd.InnerXml;
                }
                else if (property is NumericProperty)
                {
                    double? value1 = ConversionHelper.ConvertStrToDouble(nd.InnerXml);
                    if (value1.HasValue)
                    {
                        (property as NumericProperty).Value = value1.Value;
                    }
                }
                else if (property is BooleanProperty)
                {
                    bool? value2 = ConversionHelper.ConvertStrToBoolean(nd.InnerXml);
                    if (value2.HasValue)
                    {
                        (property as BooleanProperty).Value = value2.Value;
                    }
                }
                // Returns the same property instance with its value and TalrelorPath updated.
                return property;
            }
            return null;
        }

        /// <summary>
        /// Gets the XML string from the specified resource assembly.
        /// </summary>
        /// <param name="assm">The assemly that defines the resource.</param>
        /// <param name="xmlFile">The resource name.</param>
        /// <returns>String representation of the xml file</returns>
        public string GetXmlDataFromResource(Assembly assm, string xmlFile)
        {
            // Passes straight through to XmlHelper for any assembly and resource name.
            return m_XmlHelper.GetXmlDataFromResource(assm, xmlFile);
        }

        /// <summary>
        /// Loads the mapping from the embedded resource
        /// </summary>
        /// <returns>XmlNode with mapping</returns>
        private string LoadMapping()
        {
            //get mapping from the driver folder
            string customConfigPath = m_XmlHelper.GetPathOfXmlFromDriverDirectory(MappingCmTalrelorXmlName);
            // A custom mapping file in the driver directory takes precedence over the embedded
            // resource.
            if (!string.IsNullOrEmpty(customConfigPath) && File.Exists(customConfigPath))
            {
                try
                {
                    // The variable now holds the file contents, not the path.
                    customConfigPath = (File.ReadAllText(customConfigPath));
                }
                catch (Exception)
                {
                    // A failed read gives an empty string and does not fall back to the embedded
                    // resource.
                    customConfigPath = string.Empty;
                }
            }
            else //get mapping from the embedded resource
            {
                // The embedded resource is used only when no custom file exists; empty content
                // returns null.
                customConfigPath = m_XmlHelper.GetXmlDataFromResource(Assembly.GetExecutingAssembly(), ResourceXmlName);
                if (string.IsNullOrEmpty(customConfigPath))
                {
                    return null;
                }
            }
            return customConfigPath;
        }

        private void OverrideNames(DeviceConfig cfg, XmlNode oldCfg, int deviceIndex)
        {
            // Nothing is overridden without a config or an old configuration.
            if (cfg == null || oldCfg == null)
            {
               return;
            }
            // deviceIndex is the device's position in ExtractDeviceNodesFromOldConfig's list. It
            // selects the Device Name at that position among the sub-devices with a non-empty
            // first parameter.
            XmlNodeList channelNodes = m_XmlHelper.SelectNodes(oldCfg, XPathDeviceNodesWithNoneEmptyDevName);
            if (channelNodes != null && channelNodes.Count > deviceIndex)
            {
                // "." reads the value of the selected Device Name node itself.
                cfg.InstrumentName = m_XmlHelper.GetStringValueFromNode(channelNodes[deviceIndex], ".");
            }

            List<ChannelConfig> channels = cfg.Channels;

            // Each device type takes its channel names from a fixed range of Channel positions in
            // the old configuration: oven 13, pump 9 to 12, detector 1 to 8 with more than two
            // channels and 14 to 15 otherwise. Other device types keep their channel names.
            switch (cfg.DeviceType)
            {
                case AcquityDeviceType.Oven:
                    OverrideChannelNames(13, 13, channels, oldCfg);
                    break;
                case AcquityDeviceType.Pump:
                    OverrideChannelNames(9, 12, channels, oldCfg);
                    break;
                case AcquityDeviceType.Detector:
                    if (channels.Count > 2)
                    {
                        OverrideChannelNames(1, 8, channels, oldCfg);
                    }
                    else
                    {
                        OverrideChannelNames(14, 15, channels, oldCfg);
                    }
                    break;
            }
        }

        private void OverrideChannelNames(int startIdx, int endIdx, List<ChannelConfig> channels, XmlNode oldCfg)
        {
            if (channels == null || oldCfg == null)
            {
                return;
            }

            // Inclusive range, for example 9 to 12 gives 4. A reversed range changes nothing.
            int range = endIdx - startIdx + 1;
            if (range <= 0)
            {
                return;
            }
            // Capped at the number of channels, so extra positions in the range are not used.
            range = Math.Min(range, channels.Count);

            XmlNodeList channelNodes = m_XmlHelper.SelectNodes(oldCfg, XPathChannelNodes);
            // Names are only copied when the old configuration has at least endIdx Channel
            // elements; otherwise every channel keeps its name.
            if (channelNodes != null && channelNodes.Count >= endIdx)
            {
                for (int i = 0; i < range; i++)
                {
                    // Channel i takes the Device Name of the Channel node at position startIdx +
                    // i. For a pump with 3 channels, channels 0 to 2 take nodes 9, 10 and 11.
                    channels[i].DisplayName = m_XmlHelper.GetStringValueFromNode(channelNodes[i + startIdx], XPathDeviceName);
                }
            }
        }

        //For Current Config (reserverd) call
        private void OverrideNames(DeviceConfig devCfg, Configuration currentCfg)
        {
            // Without a current configuration holding device configs, the names from the template
            // stay.
            if (devCfg == null || currentCfg == null || currentCfg.Driver == null || currentCfg.Driver.DeviceConfigs == null)
            {
                return;
            }

            // Copied into a local before use in the lambda.
            DeviceConfig currentDevice = devCfg;
            DeviceConfig currentDeviceConfig;
            try
            {
                // An existing device is recognised by both device type and Talrelor instrument type.
                // With several identical modules, the first one found supplies the names for all
                // of them.
                currentDeviceConfig = currentCfg.Driver.DeviceConfigs.Find(elem => elem.DeviceType == currentDevice.DeviceType && elem.TalrelorInstrumentType == currentDevice.TalrelorInstrumentType);
            }
            catch (Exception)
            {
                return;
            }

            // When no existing device of the same kind is found, the names stay as they are.
            if (currentDeviceConfig != null)
            {
                devCfg.InstrumentName = currentDeviceConfig.InstrumentName;
                if (currentDeviceConfig.Channels != null && devCfg.Channels != null)
                {
                    // Only the channels present in both configs are renamed; extra channels in
                    // devCfg keep their template names.
                    int range = Math.Min(currentDeviceConfig.Channels.Count, devCfg.Channels.Count);
                    for (int i = 0; i < range; i++)
                    {
                        devCfg.Channels[i].DisplayName = currentDeviceConfig.Channels[i].DisplayName;
                    }
                }
            }
        }

        private IList<XmlNode> ExtractDeviceNodesFromOldConfig(XmlNode doc)
        {
            if (doc == null)
            {
                return null;
            }

            // Selects Device elements under SubDevices whose first Parameter has text and which
            // have a Device Name parameter.
            XmlNodeList plateNodes = m_XmlHelper.SelectNodes(doc, XPathAllSubDevices + XPathDeviceNameNotEmpty + XPathParent);
            if (plateNodes != null && plateNodes.Count > 0)
            {
                List<XmlNode> plateDefNodes = new List<XmlNode>(plateNodes.Count);
                foreach (XmlNode node in plateNodes)
                {
                    // Nodes with empty inner XML are left out of the list.
                    if (!string.IsNullOrEmpty(node.InnerXml))
                    {
                        plateDefNodes.Add(node);
                    }
                }
                return plateDefNodes;
            }
            return null;
        }

        private SamplerConfig CreateAdditionalSamplerInfosFromOldCfg(XmlNode oldCfg, DeviceConfig cfg, string plateSetup)
        {
            // Returns null for missing input, and for configs that are not SamplerConfig.
            if (oldCfg == null || cfg == null)
            {
                return null;
            }

            SamplerConfig result = cfg as SamplerConfig;

            if (result == null)
            {
                return null;
            }

            // Replaces any injection info and plate config the sampler already had.
            result.InjectInfo = new InjectionInfo();
            result.PlateConfig = new PlateConfig();

            // When the old configuration has no loop size, LoopSize stays unset on the new
            // InjectionInfo.
            double? loopSize = m_XmlHelper.GetDoubleValueFromNode(oldCfg, XPathLoopSize);
            if (loopSize.HasValue && result.NumericProperties != null)
            {
                //set loop size
                NumericProperty loopSizeProp = result.NumericProperties.Find(elem => string.CompareOrdinal(elem.CmPropertyName, SampleLoop) == 0);

                // LoopSize becomes the same object as the entry in NumericProperties, so the value
                // set next also appears there.
                if (loopSizeProp != null)
                {
                    result.InjectInfo.LoopSize = loopSizeProp;
                    // The value from the old configuration overwrites the synced Talrelor value on
                    // the shared property object.
                    result.InjectInfo.LoopSize.Value = loopSize.Value;
                }
            }

            //set needle volume
            if (result.NumericProperties != null)
            {
                // The needle volume keeps the value synced from Talrelor; the old configuration
                // does not supply one.
                NumericProperty needleVolumeProp = result.NumericProperties.Find(elem => string.CompareOrdinal(elem.CmPropertyName, NeedleVolume) == 0);
                if (needleVolumeProp != null)
                {
                    result.InjectInfo.NeedleVolume = needleVolumeProp;
                }
            }

            // The old configuration holds names for two plates, read from Plate1 and Plate2.
            string[] platesAsString = new string[2];

            platesAsString[0] = m_XmlHelper.GetStringValueFromNode(oldCfg, string.Format(CultureInfo.InvariantCulture, XPathPlatePattern, 1));
            platesAsString[1] = m_XmlHelper.GetStringValueFromNode(oldCfg, string.Format(CultureInfo.InvariantCulture, XPathPlatePattern, 2));

            // With an empty plate setup, two default plates are returned whatever the names are.
            // With a setup, only the definitions named here are kept.
            result.PlateConfig.PlateDefinitions = GetPlateDefinitions(plateSetup, platesAsString);
            return result;
        }

        private void CreateAdditionalSamplerInfosFromTalrelorCfg(XmlNode talrelorCfg, SamplerConfig cfg, string plateSetup)
        {
            // Nothing is set without a Talrelor node or a sampler config.
            if (talrelorCfg == null || cfg == null)
            {
                return;
            }

            NumericProperty loopSizeProp;
            try
            {
                // Both properties are looked up by CmPropertyName in the synced numeric
                // properties.
                loopSizeProp = cfg.NumericProperties.Find(elem => elem.CmPropertyName == SampleLoop);
            }
            catch (ArgumentNullException)
            {
                loopSizeProp = null;
            }

            NumericProperty needleSizeProp;

            try
            {
                needleSizeProp = cfg.NumericProperties.Find(elem => elem.CmPropertyName == NeedleVolume);
            }
            catch (ArgumentNullException)
            {
                needleSizeProp = null;
            }

            // InjectInfo is replaced only when at least one of the two properties exists;
            // otherwise the existing injection info stays.
            if (needleSizeProp != null || loopSizeProp != null)
            {
                cfg.InjectInfo = new InjectionInfo();
                if (needleSizeProp != null)
                {
                    // TalrelorPath has the form "//Parent/Prop", so the read searches the whole
                    // document from talrelorCfg. When no value is found, the synced value stays.
                    double? value = m_XmlHelper.GetDoubleValueFromNode(talrelorCfg, needleSizeProp.TalrelorPath);
                    if (value.HasValue)
                    {
                        needleSizeProp.Value = value.Value;
                    }
                    cfg.InjectInfo.NeedleVolume = needleSizeProp;
                }

                if (loopSizeProp != null)
                {
                    double? value = m_XmlHelper.GetDoubleValueFromNode(talrelorCfg, loopSizeProp.TalrelorPath);
                    if (value.HasValue)
                    {
                        loopSizeProp.Value = value.Value;
                    }
                    cfg.InjectInfo.LoopSize = loopSizeProp;
                }
            }

            // An empty plate setup leaves the plate config untouched. Null names make
            // GetPlateDefinitions return every definition in the setup.
            if (!string.IsNullOrEmpty(plateSetup))
            {
                cfg.PlateConfig = new PlateConfig { PlateDefinitions = GetPlateDefinitions(plateSetup, null) };
            }
        }

        /// <summary>
        /// Change the unit of pressure.
        /// </summary>
        /// <param name="cfg">Driver configuration</param>
        /// <param name="selectedUnit">The new Unit</param>
        public void UpdatePresssureUnits(Configuration cfg, string selectedUnit)
        {
            // Every device config is converted, with device-level properties first, then channel
            // properties and channel signals.
            if (cfg != null && cfg.Driver != null && cfg.Driver.DeviceConfigs != null)
            {
                foreach (DeviceConfig config in cfg.Driver.DeviceConfigs)
                {
                    if (config != null)
                    {
                        //Update the units of pressure
                        if (config.NumericProperties != null && config.NumericProperties.Count > 0)
                        {
                            // An ArgumentException skips this device's properties; the loop goes
                            // on with its channels.
                            try
                            {
                                // True selects the psi-based factor for device properties. Channel
                                // properties below pass false and scale their own factor.
                                UpdateSignalPropertiesDueToUnitConversion(config.NumericProperties, selectedUnit, true);
                            }
                            catch (ArgumentException)
                            {
                                //when the current/selected unit has not compatible unit in Talrelor data
                                //no properties were found that corresponds to selected unit
                            }
                        }

                        //same for signal properties
                        if (config.Channels != null)
                        {
                            //now for channels
                            foreach (ChannelConfig channel in config.Channels)
                            {
                                if (channel != null)
                                {
                                    if (channel.NumericProperties != null && channel.NumericProperties.Count > 0)
                                    {
                                        try
                                        {
                                            UpdateSignalPropertiesDueToUnitConversion(channel.NumericProperties, selectedUnit, false);
                                        }
                                        catch (ArgumentException)
                                        {
                                            //when the current/selected unit has not compatible unit in Talrelor data
                                            //no properties were found that corresponds to selected unit
                                        }
                                    }

                                    // The signal is wrapped in a one-item list so that the same
                                    // conversion applies. This call has no catch, so an exception
                                    // from it leaves UpdatePresssureUnits.
                                    if (channel.Signal != null)
                                    {
                                        UpdateSignalPropertiesDueToUnitConversion(new List<NumericProperty> { channel.Signal }, selectedUnit, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static void UpdateSignalPropertiesDueToUnitConversion(List<NumericProperty> properties, string newUnit, bool detailedStatusValuesInPsi)
        {
            // The new unit is resolved once; its non-localized name is what gets stored on each
            // property.
            Unit newPhysicalUnit = PhysicalUnits.FindForNonLocalizedName(newUnit);
            string newPhysicalUnitNlgName = PhysicalUnits.GetNonLocalizedName(newPhysicalUnit);

            // Only properties whose unit is convertible to the new one are changed; others, such
            // as temperatures, keep their unit and values.
            List<NumericProperty> signalPropertiesToChange = properties.FindAll(elem => PhysicalUnits.IsConvertible(PhysicalUnits.FindForNonLocalizedName(elem.Unit), newPhysicalUnit));
            foreach (NumericProperty numericProp in signalPropertiesToChange)
            {
                // The factor converts 1 of the property's current unit into the new unit; bar to
                // psi gives about 14.5.
                double factor = PhysicalUnits.Convert(PhysicalUnits.FindForNonLocalizedName(numericProp.Unit), newPhysicalUnit, 1);
                if (detailedStatusValuesInPsi)
                {
                    // Device-level pressures are reported in psi regardless of their stored Unit,
                    // so the signal factor always starts from psi. For example, psi to bar gives
                    // about 0.0689.
                    numericProp.SignalFactor = PhysicalUnits.Convert(Unit.PRESSURE_PSI, newPhysicalUnit, 1);
                }
                else
                {
                    // A channel's signal factor is scaled on from the unit it is in now, so it
                    // stays the factor from the unit the instrument reports.
                    numericProp.SignalFactor *= factor;
                }

                // The new unit is stored after the factor has been computed from the old one.
                numericProp.Unit = newPhysicalUnitNlgName;
                // Limits are rounded to whole numbers, so repeated conversions drift. A MaxVal of
                // 15000 psi becomes 1034 bar and turns back into about 14997 psi.
                numericProp.MinVal = Math.Round(numericProp.MinVal * factor, 0);
                numericProp.MaxVal = Math.Round(numericProp.MaxVal * factor, 0);
            }
        }

        /// <summary>
        /// Loads the cm talrelor mapping.
        /// </summary>
        /// <returns>System.String.</returns>
        public string LoadCmTalrelorMapping()
        {
            //get mapping from the driver folder
            string customConfigPath = m_XmlHelper.GetPathOfXmlFromDriverDirectory(MappingCmTalrelorXmlName);

            // Same lookup as LoadMapping: a custom file in the driver directory takes precedence
            // over the embedded resource.
            if (!string.IsNullOrEmpty(customConfigPath) && File.Exists(customConfigPath))
            {
                try
                {
                    customConfigPath = (File.ReadAllText(customConfigPath));
                }
                catch (Exception)
                {
                    // A failed read gives an empty string rather than the embedded mapping.
                    customConfigPath = string.Empty;
                }
            }
            else //get mapping from the embedded resource
            {
                // Used only when no custom file exists; empty resource content returns null.
                customConfigPath = m_XmlHelper.GetXmlDataFromResource(Assembly.GetExecutingAssembly(), ResourceXmlName);
                if (string.IsNullOrEmpty(customConfigPath))
                {
                    return null;
                }
            }
            return customConfigPath;
        }

        /// <summary>
        /// Helper class for de-serialization of the dictionary.xml
        /// </summary>
        [XmlRoot("Dictionary")]
        public class DeviceConfigList
        {
            /// <summary>
            /// Gets or sets the device configurations.
            /// </summary>
            /// <value>The device configurations.</value>
            [XmlArrayItem(Type = typeof(DetectorConfig))]
            [XmlArrayItem(Type = typeof(SamplerConfig))]
            [XmlArrayItem(Type = typeof(DeviceConfig))]
            public List<DeviceConfig> DeviceConfigs { get; set; }
        }
    }
}
