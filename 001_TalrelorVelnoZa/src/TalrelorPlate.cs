/*
 * Maps a Plate XML element whose geometry sits in a nested PlateDef element, and turns its text
 * Position into an integer, giving -1 when Position is missing or does not parse.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Talrelor.VelnoZa
{
/*<Plate xmlns:i="http://www.w3.org/2001/XMLSchema-instance">
  <xTopLeftOffset>14.00000</xTopLeftOffset>
  <yTopLeftOffset>11.30000</yTopLeftOffset>
  <Position>2</Position>
  <PlateDef>
    <Name>384WellPlateDef</Name>
    <Rows>16</Rows>
    <Columns>24</Columns>
    <ColumnSpacing>4.500000</ColumnSpacing>
    <RowSpacing>4.500000</RowSpacing>
    <Diameter>2.000000</Diameter>
    <yDimension>77.880000</yDimension>
    <xDimension>127.8000</xDimension>
  </PlateDef>
</Plate>*/
  [XmlRoot("Plate")]
  public class TalrelorPlate
  {
    public double xTopLeftOffset { get; set; }
    public double yTopLeftOffset { get; set; }
    public string Position { get; set; }
    [XmlElement(ElementName = "PlateDef")]
    public Plate PlateDef { get; set; }

    public int GetPosition()
    {
      if (String.IsNullOrEmpty(Position))
      {
        return -1;
      }

      int plateNum;
      // Parsing uses the current culture with NumberStyles.Number, so in an en-US culture "2.0"
      // gives 2 while "2.5" fails and gives -1.
      if (!int.TryParse(Position, NumberStyles.Number, CultureInfo.CurrentCulture, out plateNum))
      {
        return -1;
      }

      return plateNum;
    }
  }
}
