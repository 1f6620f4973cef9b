// Stand-in for the Acquity instrument system client (Talrelor.ACQUITY), called by the dump window of
// part 002: it reads from the AcquityInstrument stand-in found by the connect info.
using System;
using Talrelor.Acquity.Driver;

namespace Talrelor.ACQUITY
{
  public class InstrumentSystemClient
  {
    private AcquityInstrument m_Instrument;

    public void Initialize(string connectInfo)
    {
      m_Instrument = AcquityInstrument.Find(connectInfo);
      if (m_Instrument == null)
      {
        throw new InvalidOperationException("No instrument at " + connectInfo);
      }
    }

    public string Configuration
    {
      get { return m_Instrument.Configuration; }
    }

    public string StatusDetail
    {
      get { return m_Instrument.StatusDetail; }
    }

    public string SupportedPlates
    {
      get { return m_Instrument.SupportedPlates; }
    }

    public string GetChannels(string method)
    {
      return m_Instrument.GetChannels(method);
    }
  }
}
