using System;
using System.Collections.Concurrent;
using System.Threading;
using log4net;
using Brimerel.Chromeleon.Sii.Interfaces;
using Brimerel.Chromeleon.Sii.Utilities;

namespace Brimerel.Chromeleon.Sii.Implementation
{
  /// <summary>
  /// This class is intendent to use a separate thread that is exclusively used to process events coming from instrument, e.g. error, progress, state changes
  /// </summary>
  internal class EventSignalingQueue : IDisposable
  {
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(EventSignalingQueue));
    /// <summary>
    /// The count tracks queued actions: each Post adds one release, so the worker wakes once per
    /// action.
    /// </summary>
    private readonly Semaphore m_QueueSemaphore = new Semaphore(0, int.MaxValue);
    private readonly ManualResetEvent m_ExitWorkerThreadEvent = new ManualResetEvent(false);
    private readonly ConcurrentQueue<Action> m_Actions = new ConcurrentQueue<Action>();
    private readonly InstrumentConfiguration m_Config;
    private bool m_Disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="EventSignalingQueue" /> class.
    /// </summary>
    /// <param name="config">The configuration.</param>
    public EventSignalingQueue(InstrumentConfiguration config)
    {
      m_Config = config;
      // A background thread, so a running worker does not keep the process alive; actions run one
      // at a time in posting order.
      var worker = new Thread(Worker)
      {
        IsBackground = true,
        Name = string.Format("EventSignallingQueue for {0}", m_Config.InstrumentName)
      };
      worker.Start();
    }

    /// <summary>
    /// Worker thread to process actions enqueued for
    /// </summary>
    private void Worker()
    {
      Util.SetLog4NetThreadContext(m_Config);
      s_Logger.Debug("Worker thread created.");
      var waitHandles = new WaitHandle[] {m_ExitWorkerThreadEvent, m_QueueSemaphore};
      // WaitAny returns the lowest signalled index, so once the exit event (index 0) is set the
      // loop ends even if actions are still queued; those actions never run.
      while (WaitHandle.WaitAny(waitHandles) == 1)
      {
        try
        {
          Action action;
          // The semaphore count and the queue are changed separately, so a wake-up may find the
          // queue empty; a null action is skipped.
          m_Actions.TryDequeue(out action);
          if (action != null)
          {
            action();
          }
        }
        catch (Exception ex)
        {
          // An action's exception is logged and swallowed so one failing event does not stop later
          // ones.
          s_Logger.Fatal(ex);
        }
      }

      s_Logger.Debug("Exiting worker thread.");
    }

    /// <summary>
    /// Posts the specified action to the queue
    /// </summary>
    /// <param name="action">The action.</param>
    public void Post(Action action)
    {
      // Enqueue before Release so the worker never wakes for an action that is not yet in the
      // queue.
      m_Actions.Enqueue(action);
      m_QueueSemaphore.Release();
    }

    public void Dispose()
    {
      if (!m_Disposed)
      {
        m_Disposed = true;
        // Only signals the worker to exit; it does not wait for it, and the handles are not
        // closed.
        m_ExitWorkerThreadEvent.Set();
      }
      GC.SuppressFinalize(this);
    }
  }
}
