// Stand-in for the Acquity driver's LAN connection to the instrument (Talrelor.Acquity.Driver), written
// from the calls in part 002: it connects to an AcquityInstrument stand-in by its connect info.
using System;

namespace Talrelor.Acquity.Driver
{
  public interface IAcquityComm
  {
    bool IsCommGood();

    void InitComm(string connectInfo);

    CmdResponse ExceuteCmd(Cmd cmd, object[] parameters);
  }

  public class AcquityCommLan : IAcquityComm
  {
    private AcquityInstrument m_Instrument;

    public AcquityCommLan(object settings)
    {
    }

    public bool IsCommGood()
    {
      return true;
    }

    public void InitComm(string connectInfo)
    {
      m_Instrument = AcquityInstrument.Find(connectInfo);
      if (m_Instrument == null)
      {
        throw new InvalidOperationException("No instrument at " + connectInfo);
      }
    }

    public CmdResponse ExceuteCmd(Cmd cmd, object[] parameters)
    {
      if (m_Instrument == null)
      {
        return new CmdResponse(CmdResponse.Create(Result.Error, "Not connected."));
      }
      return new CmdResponse(m_Instrument.Execute(cmd));
    }
  }
}
