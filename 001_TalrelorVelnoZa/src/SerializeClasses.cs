using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Talrelor.VelnoZa
{
/*<Configuration>
  <Driver>
    <ConfigVersion>1</ConfigVersion>
    <OperationMode>Mock</OperationMode>
    <DemoFile></DemoFile>
    <DebugModeActive>True</DebugModeActive>
    <InitialConfig>True</InitialConfig>
    <MainDevice>
      <InstrumentName>Hutch</InstrumentName>
      <Description>Dallenor Main Device (Hutch)</Description>
      <NumberOfDevices>3</NumberOfDevices>
    </MainDevice>
    <DeviceConfigs>
      <Device>
        <StringProperties>
          <StringProperty>
            <CmPropertyName>MOCK_HPLC_TEMPERATURE_UNIT</CmPropertyName>
            <TalrelorPath>Configuration.Mock_HPLC_0.TemperatureUnits</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Value>T_CELSIUS</Value>
          </StringProperty>
        </StringProperties>
        <DeviceType>Oven</DeviceType>
        <InstrumentName>MOCK-HPLC</InstrumentName>
        <SystemName>MOCK_HPLC</SystemName>
        <ModuleIdentifier>PUMP_OVEN</ModuleIdentifier>
        <TalrelorInstrumentType>PUMP</TalrelorInstrumentType>
        <MethodNodeIdentifier>CM_HPLC_MOCK1</MethodNodeIdentifier>
        <ConfigNodeIdentifier>OVENMODULE_1</ConfigNodeIdentifier>
        <NumberOfChannels>0</NumberOfChannels>
        <NumericProperties>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_TEMP</CmPropertyName>
            <TalrelorPath>Configuration.MOCK_HPLC.Temp1</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Value>22</Value>
          </NumericProperty>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_TEMP_LOWER_LIMIT</CmPropertyName>
            <TalrelorPath>Configuration.MOCK_HPLC.Temp1</TalrelorPath>
            <TalrelorPropertyName>minVal</TalrelorPropertyName>
            <Value>-20.000000</Value>
          </NumericProperty>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_TEMP_UPPER_LIMIT</CmPropertyName>
            <TalrelorPath>Configuration.Mock_HPLC_0.Temp1</TalrelorPath>
            <TalrelorPropertyName>maxVal</TalrelorPropertyName>
            <Value>100.000000</Value>
          </NumericProperty>
        </NumericProperties>
        <BooleanProperties>
          <BooleanProperty>
            <CmPropertyName>MOCK_HPLC_OVEN_ON</CmPropertyName>
            <TalrelorPath>Configuration.Mock_HPLC_0.Temp1Used</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Values>False</Values>
          </BooleanProperty>
        </BooleanProperties>
      </Device>
      <Device xsi:type="DetectorConfig">
        <DisplayName></DisplayName>
        <Signal xsi:nil="true" />
        <Wavelength xsi:nil="true" />
        <Type>Absorption</Type>
        <NeedsIntegration>false</NeedsIntegration>
        <StringProperties />
        <NumericProperties />
        <BooleanProperties />
        <StringFormat>XLS_UNICODE</StringFormat>
        <StringProperties />
        <DeviceType>Detector</DeviceType>
        <InstrumentName>PDA</InstrumentName>
        <SystemName>PUMA_PDA</SystemName>
        <ModuleIdentifier>DET-PDA</ModuleIdentifier>
        <TalrelorInstrumentType>PDA</TalrelorInstrumentType>
        <MethodNodeIdentifier>CM_AA_WaveCha</MethodNodeIdentifier>
        <ConfigNodeIdentifier>HOUDINI_PDA</ConfigNodeIdentifier>
        <NumberOfChannels>3</NumberOfChannels>
        <Channels>
          <Channel>
            <StringProperties>
              <StringProperty>
                <CmPropertyName>CM_WAVE_2</CmPropertyName>
                <TalrelorPath></TalrelorPath>
                <TalrelorPropertyName></TalrelorPropertyName>
                <Value>480.000000</Value>
              </StringProperty>
            </StringProperties>
          </Channel>
        </Channels>
        <NumericProperties>
          <NumericProperty>
            <CmPropertyName>EMISSION_SCAN_RATE</CmPropertyName>
            <TalrelorPath>Configuration.Houdini_PDA.Resolution1</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Value>12.500000</Value>
          </NumericProperty>
          <NumericProperty>
            <CmPropertyName>RESOLUTION</CmPropertyName>
            <TalrelorPath>Configuration.Houdini_PDA.Resolution1</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Value>1.200000</Value>
          </NumericProperty>
        </NumericProperties>
        <BooleanProperties />
        <NumberOfDiodes>2960</NumberOfDiodes>
        <Channels3D />
      </Device>
      <Device>
        <StringProperties>
          <StringProperty>
            <CmPropertyName>MOCK_HPLC_DEVICE_TYPE</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>DALLENOR</Value>
          </StringProperty>
          <StringProperty>
            <CmPropertyName>MOCK_HPLC_ARBITRATION</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>None</Value>
          </StringProperty>
        </StringProperties>
        <DisplayName></DisplayName>
        <Signal xsi:nil="true" />
        <Wavelength xsi:nil="true" />
        <Type>Absorption</Type>
        <NeedsIntegration>false</NeedsIntegration>
        <StringProperties />
        <NumericProperties />
        <BooleanProperties />
        <DeviceType>Pump</DeviceType>
        <InstrumentName>MOCK-HPLC</InstrumentName>
        <SystemName>MOCK_HPLC</SystemName>
        <ModuleIdentifier>PUMP_OVEN</ModuleIdentifier>
        <TalrelorInstrumentType>PUMP</TalrelorInstrumentType>
        <MethodNodeIdentifier>CM_HPLC_MOCK1</MethodNodeIdentifier>
        <ConfigNodeIdentifier>PUMPMODULE_1</ConfigNodeIdentifier>
        <NumberOfChannels>0</NumberOfChannels>
        <NumericProperties>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_FLOW_RATE</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>0.400000</Value>
          </NumericProperty>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_ACQ_LOW_PRESSURE_LIMIT</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>0.000000</Value>
          </NumericProperty>
          <NumericProperty>
            <CmPropertyName>MOCK_HPLC_ACQ_HIGH_PRESSURE_LIMIT</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>8000.000000</Value>
          </NumericProperty>
        </NumericProperties>
        <BooleanProperties />
      </Device>
      <Device>
        <StringProperties>
          <StringProperty>
            <CmPropertyName>MOCK_FLEX_DEVICE_TYPE</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>DALLENOR</Value>
          </StringProperty>
          <StringProperty>
            <CmPropertyName>MOCK_FLEX_ARBITRATION</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>None</Value>
          </StringProperty>
        </StringProperties>
        <DisplayName></DisplayName>
        <Signal xsi:nil="true" />
        <Wavelength xsi:nil="true" />
        <Type>Absorption</Type>
        <NeedsIntegration>false</NeedsIntegration>
        <StringProperties />
        <NumericProperties />
        <BooleanProperties />
        <DeviceType>AutoSampler</DeviceType>
        <InstrumentName>MOCK-FTN</InstrumentName>
        <SystemName>MOCK_FTN</SystemName>
        <ModuleIdentifier>SAMPLE_MGR</ModuleIdentifier>
        <TalrelorInstrumentType>SFLOW</TalrelorInstrumentType>
        <MethodNodeIdentifier>CM_INST_SAMPLER_MOCK1</MethodNodeIdentifier>
        <ConfigNodeIdentifier>SAMPMGRMODULE_1</ConfigNodeIdentifier>
        <NumberOfChannels>0</NumberOfChannels>
        <NumericProperties>
          <NumericProperty>
            <CmPropertyName>MOCK_FLEX_REAL_TIME_INJECT_VOLUME</CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName></TalrelorPropertyName>
            <Value>10.000000</Value>
          </NumericProperty>
        </NumericProperties>
        <BooleanProperties />
        <InjectInfo>
          <NeedleVolume>
            <CmPropertyName>MOCK_FLEX_NEEDLE_VOLUME</CmPropertyName>
            <TalrelorPath>Configuration.Mock_Flex.NeedleVolume</TalrelorPath>
            <TalrelorPropertyName>value</TalrelorPropertyName>
            <Value>100.000000</Value>
          </NeedleVolume>
          <LoopSize>
            <CmPropertyName></CmPropertyName>
            <TalrelorPath></TalrelorPath>
            <TalrelorPropertyName>loopSize</TalrelorPropertyName>
            <Value>0.000000</Value>
          </LoopSize>
        </InjectInfo>
        <PlateConfig>
          <PlateDefinitions>
            <Plate>
              <Position>1</Position>
              <Name>96WellPlateDef</Name>
              <Rows>8</Rows>
              <Columns>12</Columns>
              <ColumnSpacing>9.000000</ColumnSpacing>
              <RowSpacing>9.000000</RowSpacing>
              <Diameter>5.000000</Diameter>
              <yDimension>14.100000</yDimension>
              <xDimension>85.500000</xDimension>
            </Plate>
          </PlateDefinitions>
        </PlateConfig>
        <HasSampleOrganizer>false</HasSampleOrganizer>
        <SupportedPlateTypes>96WellPlateDef,PS_96_500UL_PCR_AB_200</SupportedPlateTypes>
      </Device>
    </DeviceConfigs>
  </Driver>
</Configuration>
*/
  public class Configuration
  {
    /// <summary>
    /// Catches unknown attributes and elements so configuration written by other versions
    /// round-trips without loss.
    /// </summary>
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    public Driver Driver { get; set; }
  }

  [XmlRoot("Driver")]
  public class Driver
  {
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    /// <summary>
    /// Declared double, so a value such as "1" or "1.5" both load.
    /// </summary>
    public double ConfigVersion { get; set; }

    /// <summary>
    /// The text must match an OperationMode member name; a value outside that enum makes
    /// deserialization throw.
    /// </summary>
    public OperationMode OperationMode { get; set; }

    public string SystemPressureUnit { get; set; }
    public string DemoFile { get; set; }

    public bool DebugModeActive { get; set; }

    public bool InitialConfig { get; set; }

    public bool Request3DLicense { get; set; }

    public MainDevice MainDevice { get; set; }

    /// <summary>
    /// The items are Device elements; the derived types included on DeviceConfig are read and
    /// written as Device elements carrying xsi:type="DetectorConfig" or "SamplerConfig", so a new
    /// subclass must be included there or it cannot be serialized in this list.
    /// </summary>
    [XmlArrayItem("Device")]
    public List<DeviceConfig> DeviceConfigs { get; set; }
  }

  /// <summary>
  /// Serializable is required because Clone copies through BinaryFormatter; every type reachable
  /// from here must also be serializable.
  /// </summary>
  [Serializable]
  [XmlInclude(typeof(SamplerConfig))]
  [XmlInclude(typeof(DetectorConfig))]
  public class DeviceConfig : ICloneable
  {
    public List<StringProperty> StringProperties { get; set; }

    public AcquityDeviceType DeviceType { get; set; }

    public string InstrumentName { get; set; }

    public string SystemName { get; set; }

    public string ModuleIdentifier { get; set; }

    public string TalrelorInstrumentType { get; set; }

    public string MethodNodeIdentifier { get; set; }

    public string ConfigNodeIdentifier { get; set; }

    /// <summary>
    /// Stored independently of Channels, so it need not equal Channels.Count.
    /// </summary>
    public int NumberOfChannels { get; set; }

    public List<ChannelConfig> Channels { get; set; }

    public List<NumericProperty> NumericProperties { get; set; }

    public List<BooleanProperty> BooleanProperties { get; set; }

    /// <summary>
    /// Nested device configurations, also copied deeply by Clone.
    /// </summary>
    public List<DeviceConfig> SubModules { get; set; }

    /// <summary>
    /// Deep copy by binary serialization: lists and nested properties are duplicated, so edits to
    /// the copy never reach the original.
    /// </summary>
    public virtual object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  [Serializable]
  public class MainDevice : ICloneable
  {
    public string InstrumentName { get; set; }

    public string Description { get; set; }

    public int NumberOfDevices { get; set; }

    public object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }


  [Serializable]
  public class DetectorConfig : DeviceConfig
  {
    public int NumberOfDiodes { get; set; }

    public List<ChannelConfig> Channels3D { get; set; }
    
    /// <summary>
    /// Overridden so the copy keeps the DetectorConfig type and its detector-only fields.
    /// </summary>
    public override object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  [Serializable]
  public class SamplerConfig : DeviceConfig
  {
    public bool AllowUsersToChangeTrayType { get; set; }

    public InjectionInfo InjectInfo { get; set; }

    public PlateConfig PlateConfig { get; set; }

    public bool HasSampleOrganizer { get; set; }

    /// <summary>
    /// Held as one comma-separated string, e.g. "96WellPlateDef,PS_96_500UL_PCR_AB_200".
    /// </summary>
    public string SupportedPlateTypes { get; set; }

    public override object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  [Serializable]
  public class PlateConfig : ICloneable
  {
    public List<Plate> PlateDefinitions { get; set; }

    public object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  [Serializable]
  public class ChannelConfig : ICloneable
  {
    /// <summary>
    /// Preserves unknown channel XML across a round trip.
    /// </summary>
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    public string DisplayName { get; set; }

    public string ChannelEnabledMethodElement { get; set; }

    public string AcquityDisplayName { get; set; }

    public NumericProperty Signal { get; set; }

    public NumericProperty Wavelength { get; set; }

    public AcquityChannelType Type { get; set; }

    public bool NeedsIntegration { get; set; }

    public List<StringProperty> StringProperties { get; set; }

    public List<NumericProperty> NumericProperties { get; set; }

    public List<BooleanProperty> BooleanProperties { get; set; }


    public virtual object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  /// <summary>
  /// Binary copying of the derived properties needs every class in the hierarchy to be serializable.
  /// </summary>
  [Serializable]
  public abstract class AcquityProperty : ICloneable
  {
    public string CmPropertyName { get; set; }

    public string TalrelorPath { get; set; }

    public string TalrelorPropertyName { get; set; }

    public bool NeedLogging { get; set; }

    public virtual object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  [Serializable]
  public class StringProperty : AcquityProperty
  {
    public string Value { get; set; }
  }

  [Serializable]
  public class NumericProperty : AcquityProperty
  {
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    /// <summary>
    /// Runs before deserialization sets properties, so Digits is still 0 here and the integer range
    /// below is the default; the float range branch cannot be reached from this constructor.
    /// </summary>
    public NumericProperty()
    {
      if (Digits == 0)
      {
        // One inside the int limits, i.e. -2147483647 to 2147483646; a MinVal or MaxVal element in
        // the XML overrides these defaults.
        MinVal = int.MinValue + 1;
        MaxVal = int.MaxValue - 1;
      }
      if (Digits > 0)
      {
        MinVal = float.MinValue;
        MaxVal = float.MaxValue;
      }  
    }
    public string Unit { get; set; }

    /// <summary>
    /// Scaling applied to the signal value; 0 when absent from the XML.
    /// </summary>
    public double SignalFactor { get; set; }

    public int Digits { get; set; }

    public double Value { get; set; }

    public double MinVal { get; set; }

    public double MaxVal { get; set; }
  }

  [Serializable]
  public class BooleanProperty : AcquityProperty
  {
    /// <summary>
    /// Bound to the Values element, as used in the configuration samples; Value is a separate
    /// element.
    /// </summary>
    public List<string> Values { get; set; }

    public bool Value { get; set; }
  }

  /// <summary>
  /// The XmlRoot name is used only when a Plate is the document root; inside a list it is written
  /// under the list item name, e.g. Plate in PlateDefinitions.
  /// </summary>
  [Serializable]
  [XmlRoot("PlateDef")]
  public class Plate : ICloneable
  {
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    /*<PlateDef xmlns:i="http://www.w3.org/2001/XMLSchema-instance">
    <Position>1</Position>
    <Name>PS_10ML_WITH_FLAT_BOTTOM_SEPARATE_VIAL_REC</Name>
    <Rows>10</Rows>
    <Columns>10</Columns>
    <ColumnSpacing i:nil="true" />
    <RowSpacing i:nil="true" />
    <Diameter i:nil="true" />
    <yDimension>83.69</yDimension>
    <xDimension>117.55</xDimension>
    </PlateDef>
    */

    public int Position { get; set; }

    [XmlElement("Name")]
    public string PlateName { get; set; }

    /// <summary>
    /// Element names are lower-case in the XML, so they are mapped explicitly.
    /// </summary>
    [XmlElement("yDimension")]
    public double YDimension { get; set; }

    [XmlElement("xDimension")]
    public double XDimension { get; set; }

    /// <summary>
    /// A nil or absent spacing, diameter or dimension element leaves 0.
    /// </summary>
    public double RowSpacing { get; set; }

    public double Diameter { get; set; }

    public double ColumnSpacing { get; set; }

    public int Rows { get; set; }

    public int Columns { get; set; }

    /// <summary>
    /// Copied field by field rather than through CopyHelper; XAttributes and XElements are not
    /// carried to the copy.
    /// </summary>
    public object Clone()
    {
      return new Plate
                               {
                                 Position = Position,
                                 PlateName = PlateName == null ? null : String.Copy(PlateName),
                                 Rows = Rows,
                                 Columns = Columns,
                                 ColumnSpacing = ColumnSpacing,
                                 RowSpacing = RowSpacing,
                                 Diameter = Diameter,
                                 YDimension = YDimension,
                                 XDimension = XDimension
                               };
    }

    public Plate()
    {
      
    }

    /// <summary>
    /// Flattens a TalrelorPlate into one Plate, taking Position from the outer element and the rest
    /// from PlateDef; a null PlateDef throws here.
    /// </summary>
    public Plate(TalrelorPlate talrelorPlate)
    {
      // An empty or non-numeric position becomes -1.
      Position = talrelorPlate.GetPosition();
      PlateName = talrelorPlate.PlateDef.PlateName;
      YDimension = talrelorPlate.PlateDef.YDimension;
      XDimension = talrelorPlate.PlateDef.XDimension;
      RowSpacing = talrelorPlate.PlateDef.RowSpacing;
      Diameter = talrelorPlate.PlateDef.Diameter;
      ColumnSpacing = talrelorPlate.PlateDef.ColumnSpacing;
      Rows = talrelorPlate.PlateDef.Rows;
      Columns = talrelorPlate.PlateDef.Columns;

    }
  }

  [Serializable]
  public class InjectionInfo : ICloneable
  {
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    public NumericProperty NeedleVolume { get; set; }

    public NumericProperty LoopSize { get; set; }

    public object Clone()
    {
      return CopyHelper.DoCopy(this);
    }
  }

  internal static class CopyHelper
  {
    /// <summary>
    /// Round-trips through BinaryFormatter to get a full deep copy; throws if any object reachable
    /// from toCopy is not serializable. The XML attributes and elements kept from unknown XML are
    /// not serializable, so they are copied as their XML.
    /// </summary>
    internal static object DoCopy(object toCopy)
    {
      System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter =
        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
      var surrogates = new System.Runtime.Serialization.SurrogateSelector();
      var context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All);
      var xmlNodeSurrogate = new XmlNodeSurrogate();
      surrogates.AddSurrogate(typeof(System.Xml.XmlAttribute), context, xmlNodeSurrogate);
      surrogates.AddSurrogate(typeof(System.Xml.XmlElement), context, xmlNodeSurrogate);
      binaryFormatter.SurrogateSelector = surrogates;
      using (var memoryStream = new System.IO.MemoryStream())
      {
          binaryFormatter.Serialize(memoryStream, toCopy);
          memoryStream.Flush();
          // Rewind so deserialization reads from the start of what was just written.
          memoryStream.Position = 0;
          return binaryFormatter.Deserialize(memoryStream);
      }
    }

    private sealed class XmlNodeSurrogate : System.Runtime.Serialization.ISerializationSurrogate
    {
      public void GetObjectData(object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      {
        var node = (System.Xml.XmlNode)obj;
        info.AddValue("Xml", node is System.Xml.XmlElement ? node.OuterXml : null);
        info.AddValue("Prefix", node.Prefix);
        info.AddValue("LocalName", node.LocalName);
        info.AddValue("NamespaceURI", node.NamespaceURI);
        info.AddValue("Value", node.Value);
      }

      public object SetObjectData(object obj, System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context,
        System.Runtime.Serialization.ISurrogateSelector selector)
      {
        var document = new System.Xml.XmlDocument();
        string xml = info.GetString("Xml");
        if (xml != null)
        {
          document.LoadXml(xml);
          return document.DocumentElement;
        }
        System.Xml.XmlAttribute attribute = document.CreateAttribute(info.GetString("Prefix"), info.GetString("LocalName"), info.GetString("NamespaceURI"));
        attribute.Value = info.GetString("Value");
        return attribute;
      }
    }
  }
}
