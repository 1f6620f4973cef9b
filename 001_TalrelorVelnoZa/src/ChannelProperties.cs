/*
 * Parses a channel's wavelength and resolution strings into numbers once, in the constructor, and
 * exposes them read-only; each wavelength stays null when its text does not parse.
 */
namespace Talrelor.VelnoZa
{
  public class ChannelProperties
  {
    private readonly double? m_WaveLength2;
    private readonly double? m_WaveLength1;
    private double m_Resolution;

    public ChannelProperties(string wavelength1, string wavelength2, string resolution, string dataMode)
    {
      m_WaveLength1 = ConversionHelper.ConvertStrToDouble(wavelength1);
      m_WaveLength2 = ConversionHelper.ConvertStrToDouble(wavelength2);
      DataMode = dataMode;
      SetResolution(resolution);
    }

    private void SetResolution(string resolution)
    {
      m_Resolution = 0;
      string tmp = ConversionHelper.ConvertResolution(resolution);
      double? res = ConversionHelper.ConvertStrToDouble(tmp);
      if (res != null)
      {
        // The number parsed from the converted text is divided by ten, so 12 becomes 1.2;
        // unparsable text leaves zero.
        m_Resolution = res.Value / 10;
      }
    }

    public string DataMode 
    {
      get; private set; 
    }

    public double Resolution
    {
      get { return m_Resolution;      }
    }

    public double? WaveLength1
    {
      get { return m_WaveLength1; }
    }

    public double? WaveLength2
    {
      get { return m_WaveLength2; }
    }
  }
}
