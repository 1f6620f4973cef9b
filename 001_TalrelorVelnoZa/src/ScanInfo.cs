using System;
using System.Xml;

namespace Talrelor.VelnoZa
{
  /// <summary>
  /// This class reads the scan type information from the configuration file.
  /// </summary>
  public class ScanInfo
  {

    #region Fields

    //scan type may defined by users
    private int? m_ScanType;
    /// <summary>
    /// Values are kept as raw text and parsed on each read, so a missing or unparsable node
    /// surfaces as null from the properties rather than failing construction.
    /// </summary>
    private readonly string m_WaveLength2;
    private readonly string m_WaveLength1;
    private readonly string m_FixedWavelength;
    private readonly string m_Description;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Create ScanInfo instance according to given xml node info.
    /// </summary>
    /// <param name="wavelength1"></param>
    /// <param name="wavelength2"></param>
    /// <param name="fixedWavelength"></param>
    /// <param name="scanType"></param>
    /// <param name="description"></param>
    public ScanInfo(XmlNode wavelength1, XmlNode wavelength2, XmlNode fixedWavelength, XmlNode scanType, XmlNode description)
    {
      // Each node is optional; a null node leaves its field null, which the matching property
      // reports as null.
      if (wavelength1 != null)
      {
        m_WaveLength1 = wavelength1.InnerXml;
      }

      if (wavelength2 != null)
      {
        m_WaveLength2 = wavelength2.InnerXml;
      }

      if (fixedWavelength != null)
      {
        m_FixedWavelength = fixedWavelength.InnerXml;
      }

      if (scanType != null)
      {
        // Only the first digit of the text is kept, so "12" yields 1 and text with no digit leaves
        // ScanType null.
        InterpretScanType(scanType.InnerXml);
      }

      if (description != null)
      {
        m_Description = description.InnerXml;
      }
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The value for WaveLength2 which is the upper value of the scan range.
    /// </summary>
    public double? WaveLength2
    {
      get
      {
        // Parsed with the invariant culture, so "480.5" reads as 480.5 on every machine locale.
        return ConversionHelper.ConvertStrToDouble(m_WaveLength2);
      }
    }

    /// <summary>
    /// The value for WaveLength1 which is the lower value of the scan range.
    /// </summary>
    public double? WaveLength1
    {
      get
      {
        return ConversionHelper.ConvertStrToDouble(m_WaveLength1);
      }
    }

    /// <summary>
    /// For fixed wavelength scan, the value is set.
    /// </summary>
    public double? FixedWaveLength
    {
      get
      {
        return ConversionHelper.ConvertStrToDouble(m_FixedWavelength);
      }
    }

    /// <summary>
    /// A description of the provided scan type.
    /// </summary>
    public string Description
    {
      get
      {
        return m_Description;
      }
    }

    /// <summary>
    /// The Dallenor type of the scan. Possible values can be found in ScanConstants.xml.
    /// </summary>
    public int? ScanType
    {
      get
      {
        return m_ScanType;
      }
    }
    #endregion Properties

    #region Private Methods

    /// <summary>
    /// Convert scan-type string to int type.
    /// </summary>
    /// <param name="typeStr"></param>
    private void InterpretScanType(string typeStr)
    {
      // Takes a single digit character, not a full number: "Type3" gives 3 and "Type12" gives 1.
      m_ScanType = ConversionHelper.ExtractSingleIntegerFromString(typeStr);
    }

    #endregion Private Methods
  }
}
