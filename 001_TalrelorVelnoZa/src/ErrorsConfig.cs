using System.Collections.Generic;
using System.Xml.Serialization;

namespace Talrelor.VelnoZa
{
/*<Errors>
  <Error>
    <Time>2011-07-27 02:11:27.210</Time>
    <Level>Information</Level>
    <Instrument>PUMADAP1</Instrument>
    <Text>DAD take over from HPLC pump successful.</Text>
  </Error>
  <Error>
    <Time>2011-07-27 02:11:33.542</Time>
    <Level>Information</Level>
    <Instrument>Mock_HPLC_0</Instrument>
    <Text>MOCK-HPLC ErrorLog.</Text>
  </Error>
  </Errors>*/

  [XmlRoot("Errors")]
  public class DallenorErrors
  {
    /// <summary>
    /// Unknown attributes and elements are captured so they survive a load and save round trip.
    /// </summary>
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] XAttributes;

    [XmlAnyElement]
    public System.Xml.XmlElement[] XElements;

    [XmlElement("Error")]
    public List<Error> Errors { get; set; }
  }

  public class Error
  {
    public string Time { get; set; }

    /// <summary>
    /// The Level element must hold a Severity member name exactly, e.g. "Information"; any other
    /// text makes deserialization throw.
    /// </summary>
    [XmlElement("Level")]
    public Severity Severity { get; set; }

    public string Instrument { get; set; }

    public string Text { get; set; }
  }
}
