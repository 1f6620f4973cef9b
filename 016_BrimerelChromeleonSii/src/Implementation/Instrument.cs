/*
 * Wraps one SDK instrument, chosen by the configured server host and instrument URI. It exposes
 * connect and disconnect, 2D and 3D channel properties, feature queries and an audit-trail event.
 * The constructor finds the instrument, builds the injection control and starts a background
 * thread. That thread polls the online audit trail and raises AuditTrailMessagesReceived with new
 * messages. Connect runs the SDK connection, subscribes to instrument events over a WCF control
 * channel and registers the instrument with InstrumentControllerConnection; a keep-alive thread
 * then pings that channel and resubscribes when a ping fails. Dispose stops the polling thread,
 * signals the keep-alive thread and disconnects.
 */
namespace Brimerel.Chromeleon.Sii.Implementation
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.ServiceModel;
  using System.Threading;
  using Mivotor.Torrerix.Discovery.Interfaces.Addressing;
  using Mivotor.Torrerix.Instruments.Server;
  using Mivotor.Common.Utilities;
  using Mivotor.InstrumentServerInterfaces;
  using log4net;
  using Brimerel.Chromeleon.Sdk.Common;
  using Brimerel.Chromeleon.Sdk.Data;
  using Brimerel.Chromeleon.Sdk.Instruments;
  using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
  using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
  using Brimerel.Chromeleon.Sii.Interfaces;
  using Brimerel.Chromeleon.Sii.Properties;
  using Brimerel.Chromeleon.Sii.Utilities;
  using InstrumentFeature = Mivotor.Torrerix.Instruments.Client.InstrumentFeature;

  #region Implementation
  internal class Instrument : ISiiInstrument, IDisposable
  {
    #region Private Members
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof (Instrument));
        
    /// Lock Object
    private static readonly Object s_LockObject = new Object();

    private readonly ISdkScopeManager m_SdkScopeManager;
    private readonly SiiConfiguration m_Config;
    private readonly IDependencies    m_Dependencies;
    private readonly ISiiInjectionControl m_SampleControl;
    private readonly ICmSdkProxy m_CmSdk;
    /// <summary>
    /// Start point of the first audit-trail request, used until a message id has been recorded.
    /// </summary>
    private readonly DateTime m_InstantiationTime;
    /// <summary>
    /// Signalled by Dispose; the keep-alive loop waits on it for each cycle, so setting it ends
    /// that loop at once instead of after a full cycle.
    /// </summary>
    private readonly ManualResetEvent m_CloseKeepAliveThread;
    private readonly IInstrument m_SdkInstrument;
    /// <summary>
    /// Guards m_LastAuditMessageId, which the polling thread reads and writes while other threads
    /// may run Dispose or Connect.
    /// </summary>
    private readonly object m_AuditMessageLockObject = new object();

    private bool m_Disposed;
    private IWcfInstrumentDxControl m_WcfInstrumentDxControl;
    private ISiiInstrumentCallback m_InstrumentCallback;
    /// <summary>
    /// Empty means no message has been seen yet, and the worker then requests messages by time
    /// instead of by id.
    /// </summary>
    private string m_LastAuditMessageId;
    private Thread m_AuditMessageRequestThread;
    private Thread m_KeepAliveThread;

    /// <summary>
    /// Volatile so the polling thread sees the false written by Dispose on another thread.
    /// </summary>
    private volatile bool m_AuditMessageRequestRunning;
    #endregion Private Members

    #region Constructor
    internal Instrument(IDependencies dependencies, SiiConfiguration config)
    {
      m_Dependencies = dependencies;
      m_SdkScopeManager = dependencies.GetSdkScopeManager();
      m_CmSdk = dependencies.GetCmSdkProxy();
      m_Config = config;

      try
      {
        // The log context pushed here is popped in the finally block, so every exit path leaves
        // the context stack balanced.
        Util.PushLog4NetContext(m_Config);
        // Dispose removes this reference in its finally block, so the failure path below also
        // releases it.
        m_SdkScopeManager.AddReference(this);
        List<IInstrument> instrumentList = GetInstrumentList().ToList();
        // Throws SiiControlException when no instrument matches the URI, which sends control to
        // the catch block and its Dispose call.
        m_SdkInstrument = GetCurrentInstrument(instrumentList);
        m_SampleControl = new InjectionControl(m_Dependencies, m_SdkInstrument, m_Config);
        m_InstantiationTime = DateTime.Now;
        m_LastAuditMessageId = string.Empty;
        m_CloseKeepAliveThread = new ManualResetEvent(false);
        // Must be true before the thread starts, otherwise the worker loop would exit on its first
        // check.
        m_AuditMessageRequestRunning = true;

        // Background thread, so it does not keep the process alive on its own.
        m_AuditMessageRequestThread = new Thread(AuditMessageWorker)
          {
            IsBackground = true,
            Name = string.Format("PollAuditMessageQueue for {0}", config.InstrumentName)
          };
        m_AuditMessageRequestThread.Start();
      }
      catch(Exception e)
      {
        s_Logger.Fatal(e);
        try
        {
          // Cleans up whatever was created before the failure; an error here is only logged, and
          // the original exception is still rethrown below.
          Dispose();
        }
        catch(Exception de)
        {
          s_Logger.Fatal("Failed to dispose after initialization error");
          s_Logger.Fatal(de);
        }

        throw;
      }
      finally
      {
        Util.PopLog4NetContext();
      }
    }
    #endregion Constructor

    #region IDisposable Members
    public void Dispose()
    {
      try
      {
        if (!m_Disposed)
        {
          // Set first so a second call skips the shutdown steps; SuppressFinalize and
          // RemoveReference still run on every call.
          m_Disposed = true;
          // The polling loop checks this only after its sleep, so it can take up to
          // MessageReadCycleTime to notice.
          m_AuditMessageRequestRunning = false;

          if (m_AuditMessageRequestThread != null)
          {
            // If MessageReadCycleTime is longer than WaitThreadJoinTimeout, e.g. 10 s versus 5 s,
            // the worker is often still sleeping and this join times out, leading to the Abort
            // path.
            if (!m_AuditMessageRequestThread.Join(m_Config.WaitThreadJoinTimeout))
            {
              // Falls back to Thread.Abort, then waits again for up to the same timeout.
              m_AuditMessageRequestThread.Abort();

              if (!m_AuditMessageRequestThread.Join(m_Config.WaitThreadJoinTimeout))
              {
                s_Logger.Error(string.Format("Thread {0} didn't stop", m_AuditMessageRequestThread.Name));
              }
              else
              {
                s_Logger.Error(string.Format("Thread {0} stopped after killing", m_AuditMessageRequestThread.Name));
              }
            }
            else
            {
              s_Logger.Info(string.Format("Thread {0} stopped", m_AuditMessageRequestThread.Name));
            }

            m_AuditMessageRequestThread = null;
          }

          // Only the concrete InjectionControl is disposed; any other ISiiInjectionControl
          // implementation is left as it is.
          var injectionControl = m_SampleControl as InjectionControl;

          if (injectionControl != null)
          {
            injectionControl.Dispose();
          }

          // Ends the keep-alive loop before Disconnect unsubscribes, so no ping or resubscribe
          // runs against the channel being torn down.
          m_CloseKeepAliveThread.Set();
          Disconnect();
        }

        GC.SuppressFinalize(this);
      }
      catch (Exception e)
      {
        s_Logger.Fatal(e);
        throw;
      }
      finally
      {
        // Runs on every call, including repeated calls and calls that throw.
        m_SdkScopeManager.RemoveReference(this);
      }
    }
    #endregion IDisposable Methods

    #region ToString Methods
    public override string ToString()
    {
      return string.Format("{0}: Instrument = {1}, Server = {2}", 
        typeof(Instrument), m_Config.InstrumentName, 
        m_Config.InstrumentServer);
    }
    #endregion // ToString Methods

    #region Control Interface Methods
    public void Connect()
    {
      try
      {
        Util.PushLog4NetContext(m_Config);
        s_Logger.Debug(string.Format("Connect: Trying to connect {0}\\{1} using data vault {2}\\{3}.",
                                     m_Config.InstrumentServer, 
                                     m_Config.InstrumentName, 
                                     m_Config.DataVaultServer,
                                     m_Config.DataVault));

        if (m_SdkInstrument != null)
        {
          // Starts the SDK connect with no callback; the result of the wait is ignored, and
          // success is judged only by the Connection state below, so a timeout ends in the error
          // branch.
          IAsyncResult connectResult = m_SdkInstrument.BeginConnect(null, null);
          connectResult.AsyncWaitHandle.WaitOne(m_Config.ConnectTimeout);

          if (m_SdkInstrument.Connection == Progress.Completed)
          {
            s_Logger.Debug(string.Format("Successfully connected to {0}", m_Config.InstrumentName));
          }
          else
          {
            s_Logger.Error(string.Format("Cannot connect to {0}", m_Config.InstrumentName));
            throw new SiiControlException(string.Format(Resource.ERR_ConnectToInstrumentFailed, 
                                                        m_Config.InstrumentName, 
                                                        m_Config.InstrumentServer, 
                                                        m_SdkInstrument.Error));
          }

          // Subscribing also starts the keep-alive thread when one is not already running.
          SubscribeToInstrumentCallback(false);

          try
          {
            // A registration failure is only logged, so Connect still returns normally with events
            // subscribed.
            InstrumentControllerConnection.Add(m_SdkInstrument);
          }
          catch(Exception e)
          {
            s_Logger.Error(e);
          }
        }
        else
        {
          throw new SiiControlException(string.Format(Resource.ERR_InstrumentNotFound, 
                                                      m_Config.InstrumentName, 
                                                      m_Config.InstrumentServer));
        }
      }
      catch(Exception e)
      {
        s_Logger.Fatal(e);
        throw;
      }
      finally
      {
        Util.PopLog4NetContext();
      }
    }

    public void Disconnect()
    {
      lock (s_LockObject)
      {
        // Only CommunicationObjectFaultedException is caught here; other exceptions from removal
        // or the SDK disconnect propagate to the caller, including Dispose.
        try
        {
          Util.PushLog4NetContext(m_Config);
          // Whether to unsubscribe depends on the registration in InstrumentControllerConnection,
          // not on the SDK connection state.
          bool isConnected = InstrumentControllerConnection.IsConnected(m_SdkInstrument);

          // Unsubscribe only while registered as connected; a faulted channel during unsubscribe
          // is logged and the disconnect still runs.
          if (isConnected)
          {
            try
            {
              UnSubscribeFromInstrumentCallback();
            }
            catch (CommunicationObjectFaultedException)
            {
              s_Logger.Warn("UnSubscribeFromInstrumentCallback failed. But disconnecting anyhow.");
            }
          }

          if (m_SdkInstrument != null)
          {
            // The registration is removed before the SDK disconnect, so lookups through
            // InstrumentControllerConnection stop finding the instrument first.
            InstrumentControllerConnection.Remove(m_SdkInstrument);
            m_SdkInstrument.Disconnect();
          }
        }
        catch (CommunicationObjectFaultedException)
        {
          s_Logger.Warn("UnSubscribeFromInstrumentCallback failed. But disconnecting anyhow.");
        }
        finally
        {
          Util.PopLog4NetContext();
        }
      }
    }

    public ISiiInjectionControl InjectionControl
    {
      get { return m_SampleControl; }
    }

    public List<ISiiChannel2DProperties> GetChannel2DProperties()
    {
      List<ISiiChannel2DProperties> channelPropertyList = new List<ISiiChannel2DProperties>();

      try
      {
        // Needs an instrument, a registered connection and a root symbol; otherwise it throws
        // ERR_NoInstrumentConnected, which the catch logs as Fatal and rethrows.
        if (m_SdkInstrument != null && InstrumentControllerConnection.IsConnected(m_SdkInstrument) &&
            m_SdkInstrument.RootSymbol != null)
        {
          List<IChannel> channels = Parser.GetChannels(m_SdkInstrument.RootSymbol);

          foreach (IChannel channel in channels)
          {
            // Keeps only non-3D channels; GetChannel3DProperties applies the opposite test, so
            // together the two lists split the parsed channels.
            if (!channel.Is3DChannel)
            {
              channelPropertyList.Add(new Channel2DProperties(channel));
            }
          }
        }
        else
        {
          s_Logger.Error(string.Format("Get ChannelDescription failed: No instrument connected"));
          throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
        }
      }
      catch(Exception e)
      {
        s_Logger.Fatal(e);
        throw;
      }

      return channelPropertyList;
    }

    public List<ISiiChannel3DProperties> GetChannel3DProperties()
    {
      List<ISiiChannel3DProperties> channelPropertyList = new List<ISiiChannel3DProperties>();

      try
      {
        // Same preconditions and error path as GetChannel2DProperties.
        if (m_SdkInstrument != null && InstrumentControllerConnection.IsConnected(m_SdkInstrument) &&
            m_SdkInstrument.RootSymbol != null)
        {
          List<IChannel> channels = Parser.GetChannels(m_SdkInstrument.RootSymbol);

          foreach (IChannel channel in channels)
          {
            if (channel.Is3DChannel)
            {
              channelPropertyList.Add(new Channel3DProperties(channel));
            }
          }
        }
        else
        {
          s_Logger.Error(string.Format("Get ChannelDescription failed: No instrument connected"));
          throw new SiiControlException(Resource.ERR_NoInstrumentConnected);
        }
      }
      catch (Exception e)
      {
        s_Logger.Fatal(e);
        throw;
      }

      return channelPropertyList;
    }

    /// <summary>
    /// Raised only from the polling thread, so handlers run on that thread; while no handler is
    /// attached, no audit request is made.
    /// </summary>
    public event AuditTrailMessagesReceivedHandler AuditTrailMessagesReceived;
    #endregion // Control Interface Methods

    #region ProOnly Interface Methods
    public IInstrument SdkInstrument
    {
      get { return m_SdkInstrument; }
    }

    public bool SupportsSmartX
    {
      get
      {
        // Only the concrete SDK Instrument exposes Adaptee; any other IInstrument implementation
        // reports false here and in SupportsCompression.
        var instrument = m_SdkInstrument as Sdk.Instruments.Instrument;
        return instrument != null && instrument.Adaptee.SupportsFeature(InstrumentFeature.SmartX);
      }
    }

    public bool SupportsCompression
    {
      get
      {
        var instrument = m_SdkInstrument as Sdk.Instruments.Instrument;
        return instrument != null && instrument.Adaptee.SupportsFeature(InstrumentFeature.Compression);
      }
    }

    public CertificateVersions CertificateVersions
    {
      get
      {
        var instrument = m_SdkInstrument as Sdk.Instruments.Instrument;
        // Version3 is returned only for a concrete SDK instrument that lacks
        // BackwardCompatibility2x; every other case, including a different IInstrument type,
        // yields Version6.
        if (instrument != null)
        {
          if (!instrument.Adaptee.SupportsFeature(InstrumentFeature.BackwardCompatibility2x))
          {
            return CertificateVersions.Version3;
          }

          return CertificateVersions.Version6;
        }

        return CertificateVersions.Version6;
      }
    }
    #endregion // Pro Interface Methods

    #region Private Methods
    ///
    /// Worker for Keep Alive Thread 
    /// 
    private void KeepAliveWorker()
    {
      // Sets a thread-level log context once, since this loop runs for the thread's whole life
      // without push and pop.
      Util.SetLog4NetThreadContext(m_Config);
      s_Logger.DebugFormat("Initialialize KeepAliveWorker for {0}", m_Config.InstrumentName);

      // WaitOne returns true when Dispose signals, ending the loop; it returns false after
      // KeepAliveCycleTime, and a ping follows.
      while (!m_CloseKeepAliveThread.WaitOne(m_Config.KeepAliveCycleTime))
      {
        try
        {
          // InterfaceVersion serves as a ping; any exception from it is treated as a lost
          // connection.
          m_WcfInstrumentDxControl.InterfaceVersion();
        }
        catch(Exception e)
        {
          // The registration is dropped before resubscribing and added back only after the
          // subscribe succeeds; if reconnecting fails, the next cycle tries again.
          InstrumentControllerConnection.Remove(m_SdkInstrument);
          s_Logger.Fatal(e);
          s_Logger.Error("Lost connection to instrument. Trying to reconnect ...");

          try
          {
            // True skips unsubscribing through the broken channel and skips starting another
            // keep-alive thread, since this one is already running.
            SubscribeToInstrumentCallback(true);

            try
            {
              InstrumentControllerConnection.Add(m_SdkInstrument);
            }
            catch(Exception ie)
            {
              s_Logger.Error(ie);  
            }
          }
          catch(Exception te)
          {
            s_Logger.Fatal(te);
            s_Logger.Error("Failed to reconnect.");
          }
        }
      }

      s_Logger.Debug("KeepAliveWorker ended.");
    }
    
    private void AuditMessageWorker()
    {
      while (m_AuditMessageRequestRunning)
      {
        // Looked up on every pass, so it is null while the instrument is not registered; that pass
        // then only sleeps.
        IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

        if (AuditTrailMessagesReceived != null && wcfInstrument != null)
        {
          try
          {
            string lastMessageId;
            lock(m_AuditMessageLockObject)
            {
              lastMessageId = m_LastAuditMessageId;
            }

            // Example: the first call asks for messages since instantiation; once a batch ending
            // in id "C" is received, the next call asks from "C".
            OnlineAuditTrailRequest request = string.IsNullOrEmpty(lastMessageId)
                                  ? new OnlineAuditTrailRequest(m_InstantiationTime)
                                  : new OnlineAuditTrailRequest(lastMessageId);

            OnlineAuditTrailData data = wcfInstrument.GetOnlineAuditTrail(request);

            if (data != null && data.Messages != null && data.Messages.Count > 0)
            {
              var list = new List<IAuditTrailMessage>();
              // Drops the entry whose id equals the cursor, so it is not delivered twice. Example:
              // cursor "A", batch [A, B, C]: B and C are delivered and the cursor becomes C.
              list.AddRange(from message in data.Messages where message != null && message.Id != lastMessageId select new Sdk.Data.AuditTrailMessage(message));
              // Advances the cursor to the last non-null entry even when every message was filtered
              // out, so a repeated batch is not requested again with the same id.
              var lastMessage = data.Messages.LastOrDefault(m => m != null);

              if (lastMessage != null)
              {
                lock(m_AuditMessageLockObject)
                {
                  m_LastAuditMessageId = lastMessage.Id;
                }
              }

              if (list.Count > 0)
              {
                // Raised outside the lock with the filtered list; an exception from a handler
                // lands in the catch below, after the cursor has already advanced.
                AuditTrailMessagesReceived(list);
              }
            }
          }
          catch(Exception e)
          {
            s_Logger.Error(e);
            s_Logger.Error("Lost connection to instrument");
            try
            {
              // After a failed request it re-adds the registration; if the request itself failed,
              // the cursor is unchanged, so the next pass asks from the same point.
              InstrumentControllerConnection.Add(m_SdkInstrument);
            }
            catch(Exception ie)
            {
              s_Logger.Error(ie);
            }
          }
        }

        // Sleeps whether or not a request ran; the TimeSpan is truncated to whole milliseconds.
        Thread.Sleep((int)m_Config.MessageReadCycleTime.TotalMilliseconds);
      }

      s_Logger.Debug("PollAuditMessageQueue ended.");
    }

    private void SubscribeToInstrumentCallback(bool lostConnection)
    {
      // On a normal connect the existing channel is unsubscribed first; after a lost connection
      // that step is skipped because the old channel is not usable.
      if(!lostConnection)
      {
        UnSubscribeFromInstrumentCallback();
      }

      s_Logger.Info(string.Format("Subscribing to instrument events for {0} at {1}",
                                  m_Config.InstrumentName, m_Config.InstrumentServer));

      m_InstrumentCallback = m_Dependencies.GetInstrumentCallback();
      // Example: no BackwardCompatibility2x and no compression gives certificate Version3 with
      // binding Version3; no BackwardCompatibility2x but with compression gives certificate
      // Version3 with binding Version6; all other cases use Version6 for both.
      Addressing.InstrumentBindingVersions binding = Addressing.InstrumentBindingVersions.Version6;
      CertificateVersions cv = CertificateVersions;

      if (cv == CertificateVersions.Version3 && !SupportsCompression)
      {
        binding = Addressing.InstrumentBindingVersions.Version3;
      }

      // Replaces the shared channel field; the keep-alive thread pings the new channel on its next
      // cycle.
      m_WcfInstrumentDxControl = Addressing.PreferredInstrumentDxControlChannel(m_Config.InstrumentServer, (IWcfInstrumentDxControlCallback)m_InstrumentCallback, binding, cv);

      var subscriptionParameters = new SubscriptionParameters(m_Config.InstrumentName);
      m_WcfInstrumentDxControl.Subscribe(subscriptionParameters);

      // Started only on a normal subscribe and only when no keep-alive thread is alive, so
      // repeated Connect calls do not create duplicates.
      if(!lostConnection && (m_KeepAliveThread == null || !m_KeepAliveThread.IsAlive))
      {
        m_KeepAliveThread = new Thread(KeepAliveWorker) { IsBackground = true, Name = "SIIControlKeepAliveThread - " + m_Config.InstrumentName };
        m_KeepAliveThread.Start();
      }
    }

    private void UnSubscribeFromInstrumentCallback()
    {
      // Does nothing before the first subscribe; the field is not cleared afterwards, so a later
      // call sends Unsubscribe again on the same channel.
      if(m_WcfInstrumentDxControl != null)
      {
        s_Logger.Info(string.Format("Unsubscribing from instrument events for {0} at {1}",
                                    m_Config.InstrumentName, m_Config.InstrumentServer));

        var unsubscribe = new UnsubscriptionParameters();
        m_WcfInstrumentDxControl.Unsubscribe(unsubscribe);
      }
    }

    private IEnumerable<IInstrument> GetInstrumentList()
    {
      // Keeps the SDK instruments whose server name matches the host of the configured instrument
      // server; the result is then materialized once.
      IEnumerable<IInstrument> instrumentList =
      m_CmSdk.GetInstrumentAccess().Instruments.Where(
        item => UriHelper.IsHostMatch(item.ServerName, Util.GetHostName(m_Config.InstrumentServer)));
      return instrumentList.ToList();
    }

    private IInstrument GetCurrentInstrument(IEnumerable<IInstrument> instrumentList)
    {
      // Takes the first host-matching instrument whose application URI matches the configured URI;
      // with no match it throws ERR_InstrumentNotFound.
      IInstrument sdkInstrument = instrumentList.FirstOrDefault(item => UriHelper.IsUriMatch(item.ApplicationUri, m_Config.InstrumentUri));

      if (sdkInstrument == null)
      {
        throw new SiiControlException(string.Format(Resource.ERR_InstrumentNotFound, m_Config.InstrumentName, m_Config.InstrumentServer));
      }

      return sdkInstrument;
    }
    #endregion Private Methods
  }
  #endregion Implementation
}
