using System.Collections.Generic;
using System.Xml.Serialization;

namespace Talrelor.VelnoZa
{
  [XmlRoot("Dictionary")]
  public class TalrelorDeviceIdentificationList
  {
    /// <summary>
    /// Each entry maps a Talrelor instrument type and module identifier to the device type used in
    /// this model.
    /// </summary>
    public List<TalrelorDeviceIdentification> List { get; set; }

    public SupportedTimeUnits SupportedTimeUnits { get; set; }
  }

  public class TalrelorDeviceIdentification
  {
    public string TalrelorInstrumentType { get; set; }

    public string ModuleIdentifier { get; set; }

    public AcquityDeviceType DeviceType { get; set; }
  }

  public class SupportedTimeUnits
  {
    public List<TimeUnitMapping> TimeUnitMappings { get; set; }
  }

  public class TimeUnitMapping
  {
    /// <summary>
    /// Pairs a time unit name used by CM with the matching Talrelor time-unit name.
    /// </summary>
    public string CmUnit { get; set; }

    public string TalrelorTimeUnits { get; set; }
  }
}
