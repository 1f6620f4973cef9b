/*
 * Holds descriptive metadata for one channel, with a sampling rate that can only be set by parsing
 * text through SetSamplingRate.
 */
using System;

namespace Talrelor.VelnoZa
{
  public class ChannelInfo
  {
    private double m_SamplingRate;

    public string ChannelId {
      get; set;
    }

    public string AcquityDisplayName {
      get; set;
    }

    public string Description {
      get; set;
    }

    public AcquityDataType DataType {
      get; set;
    }

    public AcquityChannelType ChannelType {
      get; set;
    }

    public string YUnit {
      get; set;
    }

    public bool IsSamplingRate {
      get; set;
    }

    public bool IsHandled {
      get; set;
    }

    public double SamplingRate {
      get { return m_SamplingRate; }
    }

    public void SetSamplingRate(string rate)
    {
      if (String.IsNullOrEmpty(rate))
      {
        m_SamplingRate = 0;
      }
      double? sampleRate = ConversionHelper.ConvertStrToDouble(rate);
      // Text that yields no number leaves the rate unchanged, so an empty string ends at zero and
      // other unparsable text keeps the earlier rate.
      m_SamplingRate = sampleRate.HasValue ? sampleRate.Value : m_SamplingRate;
    }
  }
}
