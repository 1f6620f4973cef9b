/*
 * Gives derived symbol groups a timer, built on first use, that calls OnTimeElapsed every 60
 * milliseconds by default once Initialize starts it; Dispose unhooks and releases it.
 */
using System;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  // Symbol groups that use a timer
  public abstract class ConnectableTimerSymbolGroup : ConnectableSymbolGroup, IDisposable
  {
    private static readonly int s_TimerInterval = 60;
    private System.Timers.Timer m_Timer;
    public static readonly object TimeElapsedLock = new object();
		
    /// <summary>
    /// Setting this builds the timer if needed but does not start it.
    /// </summary>
    public int TimerInterval { set { Timer.Interval = value; } }

    private System.Timers.Timer Timer
    {
      get
      {
        if (m_Timer == null)
        {
          m_Timer = new System.Timers.Timer { Interval = s_TimerInterval };
          m_Timer.Elapsed += OnTimeElapsed;
        }
        return m_Timer;
      }
    }

    protected void Initialize()
    {
      Timer.Start();
    }

    /// <summary>
    /// Raised on a thread-pool thread; the base version does nothing.
    /// </summary>
    protected virtual void OnTimeElapsed(object source, System.Timers.ElapsedEventArgs e)
    {
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing && m_Timer != null)
      {
        m_Timer.Elapsed -= OnTimeElapsed;
        m_Timer.Close();
        m_Timer.Dispose();
        // A later Timer access then builds a new, unstarted timer.
        m_Timer = null;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
