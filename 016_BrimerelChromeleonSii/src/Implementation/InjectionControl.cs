/*
 * Drives a set of injections on one instrument through a collection state machine.
 * InitializeInjectionCollection moves the collection from Idle to Created. Each StartInjection
 * call runs the next pending injection and puts the collection in Running.
 * FinalizeInjectionCollection returns it to Idle, while Abort leaves it Interrupted. Every public
 * operation runs inside GuardedFunc, which turns WCF faults and lost connections into
 * SiiControlRuntimeException, and most instrument commands go through
 * Util.InstrumentActionWithTakeControlRetries. Status reports from the instrument callback arrive
 * on other threads and update the current injection under m_InjectionLock; listeners are told
 * through an event signaling queue. Two background threads started in the constructor poll 2D
 * signal data and 3D spectra for the current injection until Dispose stops them.
 */
namespace Brimerel.Chromeleon.Sii.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using System.Xml;
    using Mivotor.Torrerix.Instruments.Server;
    using Mivotor.Common.Serialization;
    using log4net;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Instruments;
    using Brimerel.Chromeleon.Sdk.Utilities;
    using Brimerel.Chromeleon.Sii.Interfaces;
    using Brimerel.Chromeleon.Sii.Properties;
    using Brimerel.Chromeleon.Sii.Utilities;

    #region types

    /// <summary>
    /// Owns the injection collection, the method cache, the event signaling queue and the two
    /// polling threads for one instrument. Dispose must be called to stop the threads and the
    /// queue.
    /// </summary>
    internal class InjectionControl : ISiiInjectionControl, IDisposable
    {
        #region fields

        /// <summary>
        /// Name of the transient sequence created in InitializeInjectionCollection. Its URL is kept
        /// in m_SdkSequenceUri and separates this class's queue items from any others.
        /// </summary>
        private const string SequenceName = "SiiControlledSequence";
        /// <summary>
        /// Name given to the emergency method read in InitializeInjectionCollection. The first
        /// StartInjection call sends it to the instrument as the Standby transient method.
        /// </summary>
        private const string EmergencyMethodName = "SiiEmergencyMethod";
        /// <summary>
        /// Name of the immediate method that UnholdInstrument builds around a single
        /// System.Continue step.
        /// </summary>
        private const string SiiContinueMethodName = "SiiContinueMethod";
        /// <summary>
        /// Guards m_CurrentInjection, injection status changes and the collection state setter.
        /// Both this class and the setter take the same monitor, so a state change and the posting
        /// of its notification happen as one step.
        /// </summary>
        private readonly object m_InjectionLock = new object();
        private readonly InjectionCollection m_InjectionList;
        private readonly ICmSdkProxy m_CmSdk;
        private readonly object m_SignalLockObject = new object();
        /// <summary>
        /// For each 2D channel, the last signal time already delivered. OnSignalRecordingStarted
        /// inserts null, and that null is passed as the start time of the next request. Shared
        /// between callback threads and Signal2DWorker under m_SignalLockObject.
        /// </summary>
        private readonly Dictionary<string, double?> m_LastSignalTime = new Dictionary<string, double?>();
        /// <summary>
        /// For each 3D channel, the index of the next spectrum to request; null is requested as
        /// index 0. It is guarded by m_SignalLockObject, not by m_SpectraLockObject.
        /// </summary>
        private readonly Dictionary<string, int?> m_Last3DSpectrum = new Dictionary<string, int?>();
        private readonly IInstrument m_SdkInstrument;
        private readonly MethodCache m_MethodCache;
        private readonly EventSignalingQueue m_EventSignalingQueue;
        private readonly object m_SpectraLockObject = new object();
        /// <summary>
        /// Cleared under m_SpectraLockObject whenever StartInjection starts an injection.
        /// </summary>
        private readonly Dictionary<string, int> m_LastSpectraIndex = new Dictionary<string, int>();

        private readonly SiiConfiguration m_Config;

        /// <summary>
        /// Each worker thread pairs with a running flag that its loop tests at the top of every
        /// cycle. Dispose clears the flag and then joins the thread.
        /// </summary>
        private Thread m_SignalRequestThread;
        private bool m_SignalRequestRunning;
        private Thread m_SpectraRequestThread;
        private bool m_SpectraRequestRunning;

        /// <summary>
        /// Compressed serialized emergency method, or null when InitializeInjectionCollection
        /// received no reader. The first StartInjection sends either these bytes or an empty
        /// Standby method.
        /// </summary>
        private byte[] m_EmergencyMethodBytes;
        /// <summary>
        /// The three request flags are set when a SmartX start is requested and cleared when the
        /// start is rejected. OnSmartXStatusChanged consumes the flag when the instrument reports
        /// that operation running. This way only operations started through this class change the
        /// collection state.
        /// </summary>
        private bool m_SmartStartupRequestRunning;
        private bool m_SmartStandbyRequestRunning;
        private bool m_SmartShutdownRequestRunning;

        /// <summary>
        /// Backing field of InjectionsState. It is written only through the property setter, so
        /// every change also posts InjectionsStatusChanged.
        /// </summary>
        private InjectionCollectionState m_InjectionCollectionState;
        /// <summary>
        /// The injection chosen by StartInjection. Callbacks match instrument reports against it,
        /// and the polling threads read its instrument URI. It is reset to null on initialize, on
        /// finalize and when an injection is interrupted.
        /// </summary>
        private Injection m_CurrentInjection;

        /// <summary>
        /// URL of the transient sequence. EnsureSequenceQueueContent removes every queue item with
        /// a different URL. FinalizeInjectionCollection refuses to continue a paused item that has
        /// a different URL.
        /// </summary>
        private Uri m_SdkSequenceUri;
        /// <summary>
        /// The two defaults are used by CreateInjection when volume is null or position is empty.
        /// They are recomputed on every InitializeInjectionCollection.
        /// </summary>
        private string m_DefaultPosition;
        private ValueUnitPair m_DefaultVolume;
        private bool m_Disposed;
        /// <summary>
        /// The holdInject flag from the latest StartInjection. OnInjectionStateChanged reports
        /// InjectStagePaused only when it is true; otherwise the pause is reported as Injecting.
        /// </summary>
        private bool m_HoldInjectStage;

        #endregion fields

        #region constructors

        /// <summary>
        /// Order matters here. Callback handlers are attached before the workers start, and the
        /// method cache is built before the injection collection that shares it. The collection
        /// state starts at its default value and stays there until InitializeInjectionCollection
        /// runs.
        /// </summary>
        internal InjectionControl(
            IDependencies dependencies,
            IInstrument sdkInstrument,
            SiiConfiguration config)
        {
            m_SdkInstrument = sdkInstrument;
            m_CmSdk = dependencies.GetCmSdkProxy();

            var instrumentCallback = dependencies.GetInstrumentCallback();
            // These four handlers run on the callback's threads, not on the caller's. The first
            // three act only while the collection is Running. OnSmartXStatusChanged has no such
            // guard.
            instrumentCallback.InjectionStateChanged += OnInjectionStateChanged;
            instrumentCallback.SignalRecordingStarted += OnSignalRecordingStarted;
            instrumentCallback.Signal3DRecordingStarted += OnSignal3DRecordingStarted;
            instrumentCallback.SmartXStatusChanged += OnSmartXStatusChanged;

            m_MethodCache = new MethodCache(m_CmSdk, m_SdkInstrument);

            m_Config = config;

            // The collection gets the same method cache, so injections and this class resolve
            // method names against one set of cached methods.
            m_InjectionList = new InjectionCollection(m_CmSdk, m_Config, m_MethodCache);

            m_EventSignalingQueue = new EventSignalingQueue(m_Config);

            // The flag is set before Start, so the worker's first loop test already sees true.
            m_SignalRequestRunning = true;
            m_SignalRequestThread = new Thread(Signal2DWorker);
            // Background threads do not keep the process alive if Dispose is never called.
            m_SignalRequestThread.IsBackground = true;
            m_SignalRequestThread.Name = string.Format("PollSignalQueue for {0}", config.InstrumentName);
            m_SignalRequestThread.Start();

            m_SpectraRequestRunning = true;
            m_SpectraRequestThread = new Thread(Signal3DWorker);
            m_SpectraRequestThread.IsBackground = true;
            m_SpectraRequestThread.Name = string.Format("PollSpectraQueue for {0}", config.InstrumentName);
            m_SpectraRequestThread.Start();
        }

        #endregion constructors

        #region members

        #region public members

        /// <summary>
        /// Requires Idle and otherwise throws SiiControlNotAllowedException. It stops a running
        /// queue, or a queue whose first item is paused before start, and registers a fresh
        /// transient sequence. It then empties the injections and the method cache, stores the
        /// emergency method and works out the defaults before switching to Created. The
        /// debug-assembly check at the end runs after the state is already Created.
        /// </summary>
        public void InitializeInjectionCollection(XmlReader emergencyInstrumentMethodReader)
        {
            GuardedFunc(() =>
            {
                s_Logger.InfoFormat("InitializeInjectionCollection: {0}", emergencyInstrumentMethodReader);
                if (m_InjectionCollectionState != InjectionCollectionState.Idle)
                {
                    throw new SiiControlNotAllowedException(
                        string.Format(Resource.ERR_MissingSampleFinalize));
                }

                IWcfInstrument wcfInstrument =
                    InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                var sequenceQueue = wcfInstrument.GetSequenceQueue();
                // Since && binds tighter than ||, the queue is stopped when it is Running, or when
                // it has items and the first one is paused before start.
                if (sequenceQueue.State == QueueState.Running || sequenceQueue.Items.Count >= 1 && sequenceQueue.Items[0].State == SequenceQueueItemState.PausedBeforeStart)
                {
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.StopSequenceQueueImmediately();
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    // Polls every 250 ms until the queue reports Idle or WaitForAbortTimeout
                    // passes, and then always sleeps SleepAfterInstrumentQueueIdle. A timeout only
                    // logs a warning.
                    WaitForIdleQueueControl(wcfInstrument);
                }

                IItemFactory itemFactory = m_CmSdk.GetItemFactory();

                // The SDK sequence exists only to supply a URL and a serialized form. It is
                // deleted and disposed right after being sent as the transient sequence.
                var sdkSequence = itemFactory.CreateSequence(SequenceName);
                sdkSequence.InstrumentUri = (m_SdkInstrument).ApplicationUri;

                m_SdkSequenceUri = sdkSequence.Url;

                // True when the first item of the snapshot read before the stop has the same URL
                // as the sequence just created. The debug-assembly check below treats that case as
                // a missing finalize call.
                var foundStoppedSiiSequence = sequenceQueue.Items.Count >= 1 &&
                                              sequenceQueue.Items[0].SequenceUrl.Equals(
                                                  m_SdkSequenceUri);
                var serializedSeq = CmDataWriter.SerializeObjectToCompressedData(sdkSequence.GetAdaptee());
                Util.InstrumentActionWithTakeControlRetries(
                    () => { return wcfInstrument.SetTransientSequence(new SerializedSequence(serializedSeq)); },
                    wcfInstrument,
                    m_Config.MaxRetryTakeControl);

                sdkSequence.Delete();
                sdkSequence.Dispose();

                m_InjectionList.SdkInstrument = null;
                m_InjectionList.Clear(false);
                m_InjectionList.SdkInstrument = m_SdkInstrument;
                m_MethodCache.Clear();

                // The emergency method is read once, renamed to EmergencyMethodName and compressed
                // into bytes. The SDK item is then deleted, so only the bytes survive until
                // StartInjection.
                if (emergencyInstrumentMethodReader != null)
                {
                    var sdkInstrumentMethod =
                        itemFactory.ReadInstrumentMethodFrom(emergencyInstrumentMethodReader);
                    sdkInstrumentMethod.Name = EmergencyMethodName;
                    m_EmergencyMethodBytes = CmDataWriter.SerializeObjectToCompressedData(sdkInstrumentMethod.GetAdaptee());
                    sdkInstrumentMethod.Delete();
                    sdkInstrumentMethod.Dispose();
                }
                else
                {
                    m_EmergencyMethodBytes = null;
                }

                lock (m_InjectionLock)
                {
                    m_CurrentInjection = null;
                }

                // An instrument without an inject device keeps an empty default position and a
                // volume of 0 with Unit.NONE. Otherwise the first sampler position and the minimum
                // of the inject volume range, with its converted unit, become the defaults.
                m_DefaultPosition = string.Empty;
                m_DefaultVolume = new ValueUnitPair(0, Unit.NONE);
                if (m_SdkInstrument.GetInjectDeviceNames().Any())
                {
                    m_DefaultPosition =
                        (m_SdkInstrument.GetSamplerPositions().Positions.FirstOrDefault()).ToString();
                    m_DefaultVolume = new ValueUnitPair(
                        m_SdkInstrument.GetInjectVolumeType().Range.Minimum,
                        m_CmSdk.GetUnitConverter().GetUnit(m_SdkInstrument.GetInjectVolumeType().Unit));
                }

                // Opens the collection for adding injections. StartInjection closes it again, and
                // a Finished callback reopens it.
                m_InjectionList.IsReadOnly = false;

                InjectionsState = InjectionCollectionState.Created;

                // Failures inside the audit trail cleanup are logged there and never stop
                // initialization.
                DeleteOldInstrumentAuditTrails();

                // The leftover-sequence check applies only to callers that Util identifies as a
                // debug assembly. The exception is raised after every reset above has already
                // taken place.
                if (Util.IsCalledByDebugAssembly())
                {
                    if (foundStoppedSiiSequence)
                    {
                        s_Logger.Error("FinalizeInjectionsCollections call missing. Tried to restore initial state.");
                        throw
                            new SiiControlNotAllowedException(
                                string.Format(Resource.ERR_MissingSampleFinalize));
                    }
                }

                return 0;
            });
        }

        /// <summary>
        /// Allowed from Created, Interrupted or Running. In Running the last injection must be
        /// Interrupted or Finished. If the first queue item is paused before start and belongs to
        /// this sequence, the queue is allowed to go on; the method then waits for Idle, empties
        /// the queue and clears injections and cached methods. The state becomes Idle only if every
        /// step succeeded.
        /// </summary>
        public void FinalizeInjectionCollection()
        {
            GuardedFunc(() =>
                {
                    s_Logger.Info("FinalizeInjectionCollection");
                    if (m_InjectionCollectionState != InjectionCollectionState.Created
                        && m_InjectionCollectionState != InjectionCollectionState.Interrupted
                        && m_InjectionCollectionState != InjectionCollectionState.Running)
                        throw new SiiControlNotAllowedException(Resource.ERR_FinalizeWrongState);

                    var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                    switch (m_InjectionCollectionState)
                    {
                        case InjectionCollectionState.Running:
                            // Only the last injection is checked. An empty collection in Running
                            // passes.
                            if (m_InjectionList.Count > 0)
                            {
                                var injection = m_InjectionList.Last();
                                if (injection != null && injection.Status != SiiInjectionStatus.Interrupted && injection.Status != SiiInjectionStatus.Finished)
                                {
                                    throw new SiiControlNotAllowedException(
                                        Resource.ERR_NotAllInjectionsDone);
                                }
                            }

                            break;
                        case InjectionCollectionState.Interrupted:
                            //there should be no queue items since this is taken care of BEFORE switching into this state
                            if (wcfInstrument.GetSequenceQueue().Items.Count >= 0)
                            {
                                s_Logger.Debug("Queue still running. Trying to stop it.");
                                Util.InstrumentActionWithTakeControlRetries(
                                    () =>
                                    {
                                        wcfInstrument.StopSequenceQueueImmediately();
                                        return 0;
                                    },
                                    wcfInstrument,
                                    m_Config.MaxRetryTakeControl);
                            }

                            break;
                    }

                    // The queue is re-read here because the Interrupted branch may have stopped
                    // it.
                    var items = wcfInstrument.GetSequenceQueue().Items;
                    if (items.Count > 0
                        && items[0].State == SequenceQueueItemState.PausedBeforeStart)
                    {
                        // A paused first item from any other sequence makes finalize throw
                        // SiiControlRuntimeException before anything is removed or reset.
                        if (m_SdkSequenceUri.Equals(items[0].SequenceUrl))
                        {
                            Util.InstrumentActionWithTakeControlRetries(
                                () =>
                                {
                                    // Hold mode and the pause after each injection are switched
                                    // off before ContinueToNextInjection. Those are the two
                                    // settings StartInjection switched on.
                                    wcfInstrument.SetDxControlOperationMode(false);
                                    return 0;
                                },
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl);

                            Util.InstrumentActionWithTakeControlRetries(
                                () =>
                                {
                                    wcfInstrument.PauseQueueRunAfterEachInjection(false);
                                    return 0;
                                },
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl);

                            Util.InstrumentActionWithTakeControlRetries(
                                () =>
                                {
                                    wcfInstrument.ContinueToNextInjection();
                                    return 0;
                                },
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl);
                        }
                        else
                        {
                            throw new SiiControlRuntimeException("Current sequence is not a SII controlled.");
                        }
                    }

                    WaitForIdleQueueControl(wcfInstrument);

                // Runs after the wait and has its own retry loop. If it finally throws, the
                // collection keeps its current state instead of becoming Idle.
                RemoveAllQueueControlItems();

                lock (m_InjectionLock)
                {
                    m_CurrentInjection = null;
                }

                // The collection is emptied and then made read-only, so nothing can be added while
                // Idle.
                m_InjectionList.SdkInstrument = null;
                m_InjectionList.Clear(false);
                m_MethodCache.Clear();
                m_InjectionList.IsReadOnly = true;
                InjectionsState = InjectionCollectionState.Idle;
                return 0;
            });
        }

        public ISiiInjectionCollection Injections
        {
            get { return m_InjectionList; }
        }

        /// <summary>
        /// Setting an equal value does nothing. A new value is stored and its notification posted
        /// while m_InjectionLock is held, so concurrent changes are posted in the order they were
        /// applied. The lockTaken pattern releases the monitor only if Enter actually acquired it.
        /// </summary>
        public InjectionCollectionState InjectionsState
        {
            get { return m_InjectionCollectionState; }

            private set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_InjectionLock, ref lockTaken);

                    if (value != m_InjectionCollectionState)
                    {
                        m_InjectionCollectionState = value;
                        // The lambda captures this call's value, so the listener gets the state of
                        // this change even if the field changes again before delivery.
                        m_EventSignalingQueue.Post(() => DoInjectionsStatusChanged(value));
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(m_InjectionLock);
                    }
                }
            }
        }

        /// <summary>
        /// Allowed in Created or Running. The method is resolved through the cache, and missing
        /// volume or position is replaced by the defaults. The new Injection is returned to the
        /// caller without being added to m_InjectionList here. parametersUsed records whether any
        /// default was substituted.
        /// </summary>
        public ISiiInjection CreateInjection(ValueUnitPair volume, string position, SiiInjectionType type, string methodName, object tag)
        {
            return GuardedFunc(() =>
            {
                CheckHasBeenInitialized(Resource.ERR_CreateInjectionWrongState);

                var method = m_MethodCache.GetMethodCacheItem(methodName);

                bool parametersUsed = GetDefaultInjectionParametersAsNeeded(ref volume, ref position);

                return new Injection(m_CmSdk, volume, position, type, method, m_SdkInstrument, tag, parametersUsed);
            });
        }

        /// <summary>
        /// Allowed in Created or Running. The cache may store the method under a name other than
        /// the proposed one, so the caller receives the name actually used. The method is sent to
        /// the instrument only when it is not yet marked as synchronized.
        /// </summary>
        public string AddAndCacheMethod(XmlReader methodReader, string proposedMethodName)
        {
            return GuardedFunc(
                () =>
                {
                    s_Logger.InfoFormat("AddAndCacheMethod called with {0}, {1}", methodReader, proposedMethodName);
                    CheckHasBeenInitialized(Resource.ERR_AddMethodWrongState);

                    var method = m_MethodCache.Add(methodReader, proposedMethodName);

                    SynchronizeInstrumentMethod(method);

                    return method.MethodName;
                });
        }

        /// <summary>
        /// Uses the same state rule as StartInjection and also requires a non-empty name. It then
        /// replaces the cached method and sends it to the instrument if it is not yet synchronized.
        /// </summary>
        public void ReplaceAndCacheMethod(XmlReader methodReader, string methodName)
        {
            GuardedFunc(() =>
            {
                s_Logger.InfoFormat("ReplaceAndCacheMethod called with {0}, {1}", methodReader, methodName);

                IWcfInstrument wcfInstrument =
                    InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                CheckReplaceAndCacheMethod(methodName, wcfInstrument);

                var method = m_MethodCache.Replace(methodReader, methodName);

                SynchronizeInstrumentMethod(method);

                return 0;
            });
        }

        /// <summary>
        /// Makes the first Idle or Preparing injection the current one, locks the collection and
        /// sets hold mode and the pause after each injection. In Created it prepares the instrument
        /// queue and force-starts it. In Running it validates the queue and continues to the next
        /// injection. An invalid result marks the injection and the collection Interrupted and is
        /// returned, not thrown.
        /// </summary>
        public ISiiValidationResult StartInjection(bool holdInject)
        {
            var result = GuardedFunc(() =>
                {
                    s_Logger.InfoFormat("StartInjection holdInject = {0}", holdInject);

                    IWcfInstrument wcfInstrument =
                        InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                    // Created always passes. Running passes only when the current injection is
                    // null or Finished and the first queue item is paused before start.
                    CheckInitializedOrInjectionIsfinished(Resource.ERR_StartInjectionWrongState, wcfInstrument);

                    lock (m_InjectionLock)
                    {
                        // Chosen under the lock because callback threads read and replace
                        // m_CurrentInjection. Example: statuses Finished, Finished, Idle select
                        // the third injection. A list with no Idle or Preparing injection throws
                        // ERR_NoInjectionLeft.
                        m_CurrentInjection = m_InjectionList.FirstOrDefault(item => item.Status == SiiInjectionStatus.Idle || item.Status == SiiInjectionStatus.Preparing) as Injection;
                        if (m_CurrentInjection == null)
                            throw new SiiControlNotAllowedException(
                                Resource.ERR_NoInjectionLeft);
                    }

                    // Read-only until a Finished callback. Injections cannot be added while one is
                    // running.
                    m_InjectionList.IsReadOnly = true;

                    // Stored before the instrument is told, so an InjectStagePaused callback
                    // during this start already sees the current choice.
                    m_HoldInjectStage = holdInject;
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.SetDxControlOperationMode(holdInject);
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.PauseQueueRunAfterEachInjection(true);
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    if (m_InjectionCollectionState == InjectionCollectionState.Created)
                    {
                        // Checked while the state is still Created. A busy queue aborts the call
                        // with an exception and leaves the collection unchanged, apart from the
                        // settings just sent.
                        if (wcfInstrument.GetSequenceQueue().State != QueueState.Idle)
                        {
                            throw
                                new SiiControlNotAllowedException(
                                    Resource.ERR_AnotherSequenceIsRunning);
                        }

                        // The state becomes Running and the injection Started before the queue is
                        // touched. OnInjectionStateChanged ignores everything outside Running, so
                        // callbacks fired by the start below are processed.
                        InjectionsState = InjectionCollectionState.Running;
                        UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Started, null);

                        // Sends a continue command only when the instrument reports that it is
                        // holding.
                        UnholdInstrument(wcfInstrument);

                        // Removes every queue item that is not this class's transient sequence
                        // before the standby method and the start.
                        EnsureSequenceQueueContent(wcfInstrument);

                        // The emergency method is sent as the Standby method. If it fails
                        // validation, the call returns at once with Interrupted states and the
                        // queue is never started. Without an emergency method, an empty Standby
                        // method is sent and its result is ignored.
                        if (m_EmergencyMethodBytes != null)
                        {
                            var resultEmergencyMethod = Util.InstrumentActionWithTakeControlRetries(
                                () => SetTransientMethod(InstrumentMethodKind.Standby, m_EmergencyMethodBytes, EmergencyMethodName),
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl);
                            if (!resultEmergencyMethod.IsValid)
                            {
                                UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted, null);
                                InjectionsState = InjectionCollectionState.Interrupted;
                                return resultEmergencyMethod;
                            }
                        }
                        else
                        {
                            Util.InstrumentActionWithTakeControlRetries(
                                () => SetTransientMethod(InstrumentMethodKind.Standby, null, string.Empty),
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl);
                        }

                        // Sets the queue completion operation to Continuous before the queue is
                        // force-started.
                        Util.InstrumentActionWithTakeControlRetries(
                            () =>
                            {
                                wcfInstrument.SetQueueCompletionOperation(
                                    QueueCompletionOperation.Continuous);
                                return 0;
                            },
                            wcfInstrument,
                            m_Config.MaxRetryTakeControl);

                        // Per-channel progress from an earlier run is dropped. Channels come back
                        // only when recording-started callbacks insert them again with null.
                        lock (m_SignalLockObject)
                        {
                            s_Logger.Debug("m_LastSignalTime.Clear()");
                            m_LastSignalTime.Clear();
                            m_Last3DSpectrum.Clear();
                        }

                        lock (m_SpectraLockObject)
                        {
                            s_Logger.Debug("m_LastSpectraIndex.Clear()");
                            m_LastSpectraIndex.Clear();
                        }

                        // The start result is always returned. When it is invalid, the injection
                        // and the collection are also marked Interrupted.
                        var startOnDxStatusResult = new SiiValidationResult(
                            Util.InstrumentActionWithTakeControlRetries(
                                () =>
                                {
                                    return wcfInstrument.ForceSequenceQueueStart();
                                },
                                wcfInstrument,
                                m_Config.MaxRetryTakeControl).Items);

                        if (!startOnDxStatusResult.IsValid)
                        {
                            UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted, null);
                            InjectionsState = InjectionCollectionState.Interrupted;
                        }

                        return startOnDxStatusResult;
                    }

                    // Later injections are marked Started first and then the queue is checked.
                    // CheckSequenceQueue only validates; the next injection is released further
                    // down.
                    UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Started, null);
                    var validateSequenceResult = new SiiValidationResult(
                        Util.InstrumentActionWithTakeControlRetries(
                            () =>
                            {
                                return wcfInstrument.CheckSequenceQueue();
                            },
                            wcfInstrument,
                            m_Config.MaxRetryTakeControl).Items);

                    if (!validateSequenceResult.IsValid)
                    {
                        UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Interrupted, null);
                        InjectionsState = InjectionCollectionState.Interrupted;
                    }
                    else
                    {
                        // Only the 2D times are cleared on this path. The 3D indexes in
                        // m_Last3DSpectrum keep their values until a 3D recording-started callback
                        // resets a channel to null.
                        lock (m_SignalLockObject)
                        {
                            s_Logger.Debug("m_LastSignalTime.Clear()");
                            m_LastSignalTime.Clear();
                        }

                        lock (m_SpectraLockObject)
                        {
                            s_Logger.Debug("m_LastSpectraIndex.Clear()");
                            m_LastSpectraIndex.Clear();
                        }

                        // Releases the queue item paused before start, so the next injection runs
                        // under the pause-after-each-injection setting.
                        Util.InstrumentActionWithTakeControlRetries(
                            () =>
                            {
                                wcfInstrument.ContinueToNextInjection();
                                return 0;
                            },
                            wcfInstrument,
                            m_Config.MaxRetryTakeControl);
                    }

                    return validateSequenceResult;
                });

            // Logging after the guarded call: the validity flag and each item's level, device and
            // message.
            if (result == null)
            {
                s_Logger.Info("StartInjection returns null");
            }
            else
            {
                s_Logger.InfoFormat(
                    "StartInjection isValid = {0}", result.IsValid);
                foreach (var item in result.Items)
                {
                    s_Logger.InfoFormat("item : {0}: {1}  {2}", item.Level, item.DeviceName, item.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// Requires an Idle or Preparing injection but not any particular collection state. It
        /// removes foreign queue items, takes control of the instrument directly and returns the
        /// queue check without starting anything.
        /// </summary>
        public ISiiValidationResult Validate()
        {
            var result =
                GuardedFunc(
                    () =>
                    {
                        s_Logger.InfoFormat("Validate");

                        lock (m_InjectionLock)
                        {
                            var injection = m_InjectionList.FirstOrDefault(item => item.Status == SiiInjectionStatus.Idle || item.Status == SiiInjectionStatus.Preparing) as Injection;
                            if (injection == null)
                                throw new SiiControlNotAllowedException(
                                    Resource.ERR_NoInjectionLeft);
                        }

                        IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                        EnsureSequenceQueueContent(wcfInstrument);

                        wcfInstrument.TakeOverControl();

                        return
                            new SiiValidationResult(
                            Util.InstrumentActionWithTakeControlRetries(
                                    () =>
                                    {
                                        return wcfInstrument.CheckSequenceQueue();
                                    },
                                    wcfInstrument,
                                    m_Config.MaxRetryTakeControl).Items);
                    });

            return result;
        }

        /// <summary>
        /// Valid only while the current injection is InjectStagePaused, which happens only after
        /// StartInjection(true). The status is set to Injecting before the instrument is told to go
        /// on to the next stage.
        /// </summary>
        public void ContinueWithInjectStage()
        {
            GuardedFunc(() =>
            {
                s_Logger.Info("ContinueWithInjectStage");
                if (m_CurrentInjection == null || m_CurrentInjection.Status != SiiInjectionStatus.InjectStagePaused)
                {
                    throw new SiiControlNotAllowedException(Resource.ERR_WrongStateContineWithInjectStage);
                }

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                UpdateInjectionStatus(m_CurrentInjection, SiiInjectionStatus.Injecting, null);
                Util.InstrumentActionWithTakeControlRetries(
                    () =>
                    {
                        wcfInstrument.ContinueToNextStage();
                        return 0;
                    },
                    wcfInstrument,
                    m_Config.MaxRetryTakeControl);

                return 0;
            });
        }

        /// <summary>
        /// When the queue is Idle and no item is paused before start, only the queue cleanup and
        /// the state change run. Otherwise it locks the collection, turns off hold mode and the
        /// per-injection pause, stops the queue immediately and waits for Idle. Callback handlers
        /// also call this method after exceptions or mismatches.
        /// </summary>
        public void Abort()
        {
            GuardedFunc(() =>
            {
                s_Logger.Info("Abort");

                IWcfInstrument wcfInstrument =
                    InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                var queue = wcfInstrument.GetSequenceQueue();
                if (queue.State == QueueState.Idle && !queue.Items.Any(item => item.State == SequenceQueueItemState.PausedBeforeStart))
                {
                    //ok nothing needs to be aborted here
                }
                else
                {
                    //normal case, but also the case if a non-SII sequence is still running
                    s_Logger.Info("Performing abort operation");
                    // Locks the collection before the stop commands, so nothing can be added while
                    // the abort runs.
                    m_InjectionList.IsReadOnly = true;

                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.SetDxControlOperationMode(false);
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.PauseQueueRunAfterEachInjection(false);
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.StopSequenceQueueImmediately();
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    //queue state is set from 'Running' and 'PausedAfterInject' to 'Idle' when the last injection is done
                    WaitForIdleQueueControl(wcfInstrument);
                }

                // Runs in both branches. A failure after all retries throws out of Abort before
                // the state below is changed.
                RemoveAllQueueControlItems();

                //set state for the other cases => before the last/current injection is finished or no injection has been started yet
                if (m_InjectionCollectionState == InjectionCollectionState.Created ||
                    m_InjectionCollectionState == InjectionCollectionState.Running)
                {
                    // Idle and Interrupted are left as they are. Only Created or Running become
                    // Interrupted.
                    InjectionsState = InjectionCollectionState.Interrupted;
                }

                return 0;
            });
        }

        /// <summary>
        /// Requires Created. Sends the cached method as the SmartXStartup transient method, and
        /// only if that validates does it flag the request and force the SmartX start. The state
        /// change itself arrives later through OnSmartXStatusChanged.
        /// </summary>
        public ISiiValidationResult ExecuteSmartStartup(string methodNamne)
        {
            return GuardedFunc(() =>
            {
                s_Logger.InfoFormat("ExecuteSmartStartup with {0}", methodNamne);
                CheckCreated(Resource.ERR_StartSmartStartup);

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                MethodCacheItem sysConditioningMethod = m_MethodCache.GetMethodCacheItem(methodNamne);
                SiiValidationResult result = Util.InstrumentActionWithTakeControlRetries(
                    () =>
                    {
                        return SetTransientMethod(InstrumentMethodKind.SmartXStartup, sysConditioningMethod.MethodBytes, sysConditioningMethod.SdkMethodName);
                    },
                    wcfInstrument,
                    m_Config.MaxRetryTakeControl);

                // The request flag is set before the start command, so a status callback that
                // arrives while the command is still running is matched.
                if (result.IsValid)
                {
                    m_SmartStartupRequestRunning = true;

                    // All OK, send Start command
                    var resultCheck = Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            return wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.Startup));
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);

                    // When the start call returns no items, the method check result is returned
                    // alone and the request flag stays set.
                    if (resultCheck != null && resultCheck.Items != null)
                    {
                        SiiValidationResult resultCheckItem = new SiiValidationResult(resultCheck.Items);
                        // The start check items are joined with the method check result, so the
                        // caller sees the messages of both steps.
                        result = result.Join(result, resultCheckItem);
                        if (!resultCheckItem.IsValid)
                        {
                            m_SmartStartupRequestRunning = false;
                        }
                    }
                }

                return result;
            });
        }

        /// <summary>
        /// Requires Idle. The flag is set before the request, so a quick SmartStandbyRunning
        /// callback is matched. It is cleared again if the start result is invalid.
        /// </summary>
        public ISiiValidationResult ExecuteSmartStandby()
        {
            return GuardedFunc(() =>
            {
                s_Logger.Info("ExecuteSmartStandby");

                CheckIdle(Resource.ERR_StartSmartStandby);

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
                m_SmartStandbyRequestRunning = true;
                SiiValidationResult result = new SiiValidationResult(
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            return wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.Standby));
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl).Items);

                if (!result.IsValid)
                {
                    m_SmartStandbyRequestRunning = false;
                }

                return result;
            });
        }

        /// <summary>
        /// Same pattern as ExecuteSmartStandby for the shutdown operation, also requiring Idle.
        /// </summary>
        public ISiiValidationResult ExecuteSmartShutdown()
        {
            return GuardedFunc(() =>
            {
                s_Logger.Info("ExecuteSmartShutdown");

                CheckIdle(Resource.ERR_StartSmartShutdown);

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
                m_SmartShutdownRequestRunning = true;
                SiiValidationResult result = new SiiValidationResult(
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            return wcfInstrument.ForceSmartXMethodStart(new StartSmartXParameters(SmartXOperation.Shutdown));
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl).Items);

                if (!result.IsValid)
                {
                    m_SmartShutdownRequestRunning = false;
                }

                return result;
            });
        }

        /// <summary>
        /// The two status events are raised by delegates posted to m_EventSignalingQueue.
        /// Signal2DReceived and Signal3DReceived are raised directly on the polling threads.
        /// </summary>
        public event InjectionStatusChangedHandler InjectionStatusChanged;

        public event InjectionCollectionStateHandler InjectionsStatusChanged;

        public event Signal2DReceivedHandler Signal2DReceived;

        public event Signal3DReceivedHandler Signal3DReceived;

        #endregion public members

        #region private members

        /// <summary>
        /// Substitutes each missing value separately and returns true if at least one default was
        /// used. Example: volume null and position "A1" give the default volume, keep "A1" and
        /// return true. An empty position counts as missing, the same as null.
        /// </summary>
        private bool GetDefaultInjectionParametersAsNeeded(
            ref ValueUnitPair volume,
            ref string position)
        {
            var usedDefaults = false;
            if (volume == null)
            {
                volume = m_DefaultVolume;
                usedDefaults = true;
            }

            if (string.IsNullOrEmpty(position))
            {
                position = m_DefaultPosition;
                usedDefaults = true;
            }

            return usedDefaults;
        }

        /// <summary>
        /// Created passes at once. In Running it throws if the current injection exists and is not
        /// Finished. It then inspects the first queue item: Removed marks the collection
        /// Interrupted and throws SiiControlException, and any state other than PausedBeforeStart
        /// throws. Any other collection state throws.
        /// </summary>
        private void CheckInitializedOrInjectionIsfinished(
            string message, IWcfInstrument wcfInstrument)
        {
            if (m_InjectionCollectionState != InjectionCollectionState.Created)
            {
                if (m_InjectionCollectionState == InjectionCollectionState.Running)
                {
                    //the state can be still running, while all injections are finished and the queue is running the last calibration
                    lock (m_InjectionLock)
                    {
                        if (m_CurrentInjection != null)
                            if (m_CurrentInjection.Status != SiiInjectionStatus.Finished)
                            {
                                throw new SiiControlNotAllowedException(message);
                            }
                    }

                    // Only the first queue item is inspected. It is expected to be this class's
                    // sequence, paused between injections.
                    var firstItemState = wcfInstrument.GetSequenceQueue().Items[0].State;

                    if (firstItemState == SequenceQueueItemState.Removed)
                    {
                        InjectionsState = InjectionCollectionState.Interrupted;

                        throw
                            new SiiControlException(Resource.ERR_InstrumentControllerDown);
                    }

                    if (firstItemState != SequenceQueueItemState.PausedBeforeStart)
                    {
                        throw new SiiControlNotAllowedException(message);
                    }
                }
                else
                {
                    throw new SiiControlNotAllowedException(message);
                }
            }
        }

        /// <summary>
        /// Passes only in Created; used to guard the SmartX startup.
        /// </summary>
        private void CheckCreated(string message)
        {
            if (m_InjectionCollectionState != InjectionCollectionState.Created)
            {
                throw new SiiControlNotAllowedException(message);
            }
        }

        /// <summary>
        /// Passes only in Idle; used to guard SmartX standby and shutdown.
        /// </summary>
        private void CheckIdle(string message)
        {
            if (m_InjectionCollectionState != InjectionCollectionState.Idle)
            {
                throw new SiiControlNotAllowedException(message);
            }
        }

        /// <summary>
        /// Reads the controller's property values without conversion. When System.HoldMode is "1",
        /// it builds an immediate method with one System.Continue step at the initial time of the
        /// ImmediateCommands stage and force-starts it as XML. A null result or a missing property
        /// only logs a warning.
        /// </summary>
        private void UnholdInstrument(IWcfInstrument wcfInstrument)
        {
            // Unhold=Continue ....
            var ctrlVar = wcfInstrument.GetPropertyValues(
                new PropertyValuesRequestParameters(false));

            if (ctrlVar != null && ctrlVar.ContainsKey("System.HoldMode"))
            {
                if (ctrlVar["System.HoldMode"] == "1")
                {
                    s_Logger.Info("Instrument is on hold. Will send continue to get going ...");
                    //NOTE: A continue command is _always_ required on e.g. a hold due to leak. Otherwise the instrument stays in hold mode.
                    using (var sdkInstrumentMethod =
                        m_CmSdk.GetItemFactory()
                               .CreateInstrumentMethod(SiiContinueMethodName, m_SdkInstrument, ScriptType.Immediate))
                    {
                        // The step, its time step and the stage are created through the script's
                        // element factory and nested in that order before the method is
                        // serialized.
                        IStep continueStep =
                            sdkInstrumentMethod.Script.ElementFactory.CreateStep("System.Continue");
                        ITimeStep initialTimeStep =
                            sdkInstrumentMethod.Script.ElementFactory.CreateTimeStep(MethodTime.Initial);
                        initialTimeStep.Steps.Add(continueStep);
                        IStage immediateStage =
                            sdkInstrumentMethod.Script.Stages.GetOrInsertStage("ImmediateCommands");
                        immediateStage.TimeSteps.Add(initialTimeStep);
                        // Serialization to XML comes before Delete. Only the InnerXml string is
                        // sent, so the deleted SDK item is no longer needed.
                        var writer = new CmDataWriter();
                        writer.Target.WriteObject(
                            "Method", sdkInstrumentMethod.GetAdaptee().Method);
                        sdkInstrumentMethod.Delete();
                        Util.InstrumentActionWithTakeControlRetries(
                            () =>
                            {
                                wcfInstrument.ForceStartMethod(writer.XmlDocument.InnerXml);
                                return 0;
                            },
                            wcfInstrument,
                            m_Config.MaxRetryTakeControl);
                    }
                }
            }
            else
            {
                s_Logger.Warn("Unable to check for instrument hold mode.");
            }
        }

        /// <summary>
        /// On timeout it only logs a warning, and the settle sleep runs in both cases. Callers
        /// therefore always go on after at most WaitForAbortTimeout plus
        /// SleepAfterInstrumentQueueIdle.
        /// </summary>
        private void WaitForIdleQueueControl(IWcfInstrument wcfInstrument)
        {
            if (
                    WaitWithTimeout(
                        m_Config.WaitForAbortTimeout,
                    () => { return (wcfInstrument.GetSequenceQueue().State == QueueState.Idle); }))
            {
                s_Logger.WarnFormat("WaitForIdleQueueControl: Timout = {0} [s] reached.", m_Config.WaitForAbortTimeout);
            }

            System.Threading.Thread.Sleep(m_Config.SleepAfterInstrumentQueueIdle);
        }

        /// <summary>
        /// Uses MaxRetryCleanInstrumentQueue as the retry budget.
        /// </summary>
        private void RemoveAllQueueControlItems()
        {
            RemoveAllQueueControlItems(m_Config.MaxRetryCleanInstrumentQueue);
        }

        /// <summary>
        /// Each attempt sets an empty transient sequence and then removes the queue items one by
        /// one. On any exception it logs, sleeps SleepCleanInstrumentQueue and recurses with one
        /// retry fewer, so a budget of 2 allows three attempts in all. Once the budget is exhausted
        /// it throws SiiControlRuntimeException with the last error inside.
        /// </summary>
        private void RemoveAllQueueControlItems(int retry)
        {
            //Note: Here we use the interface level to have a single point of removing items from the queue.
            try
            {
                IWcfInstrument wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                Util.InstrumentActionWithTakeControlRetries(
                    () =>
                    {
                        //Intermediate step to clean and prevent leaking register
                        return wcfInstrument.SetTransientSequence(new SerializedSequence(null));
                    },
                    wcfInstrument,
                    m_Config.MaxRetryTakeControl);

                var sequenceQueue = wcfInstrument.GetSequenceQueue();
                var count = sequenceQueue.Items.Count;
                // The ETag from the latest read goes with each removal and is re-read after it.
                var sequenceQueueETag = sequenceQueue.ETag;
                // The count is read once and index 0 is always removed, because the remaining
                // items shift forward. Example: three items lead to three removals at index 0.
                for (var i = 0; i < count; ++i)
                {
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.RemoveSequenceQueueItemAt(0, sequenceQueueETag);
                            sequenceQueueETag = wcfInstrument.GetSequenceQueue().ETag;
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);
                }
            }
            catch (Exception ex)
            {
                s_Logger.Fatal(ex);
                if (retry > 0)
                {
                    s_Logger.FatalFormat("Retyring to remove all queue items ({0})", retry);
                    System.Threading.Thread.Sleep(m_Config.SleepCleanInstrumentQueue);
                    RemoveAllQueueControlItems(--retry);
                }
                else
                {
                    throw new SiiControlRuntimeException("Failed to clean the instrument queue.", ex);
                }
            }
        }

        /// <summary>
        /// Walks the snapshot from the end, so removing one item does not shift the lower indexes
        /// still to be checked. Example: items [other, this, other] lose index 2 and then index 0,
        /// leaving only this class's item.
        /// </summary>
        private void EnsureSequenceQueueContent(IWcfInstrument wcfInstrument)
        {
            var sequenceQueue = wcfInstrument.GetSequenceQueue();
            var count = sequenceQueue.Items.Count;
            var sequenceQueueETag = sequenceQueue.ETag;
            for (var i = count - 1; i >= 0; --i)
            {
                if (sequenceQueue.Items[i].SequenceUrl != m_SdkSequenceUri)
                {
                    // Copied because a for-loop variable is shared by all iterations, while the
                    // lambda must see this iteration's index.
                    var idx = i;
                    Util.InstrumentActionWithTakeControlRetries(
                        () =>
                        {
                            wcfInstrument.RemoveSequenceQueueItemAt(idx, sequenceQueueETag);
                            sequenceQueueETag = wcfInstrument.GetSequenceQueue().ETag;
                            return 0;
                        },
                        wcfInstrument,
                        m_Config.MaxRetryTakeControl);
                }
            }
        }

        /// <summary>
        /// Applies a status change under m_InjectionLock and posts the notification after the lock
        /// is released. A move from Started to anything other than Ready or Interrupted first
        /// recurses to Ready, so listeners see Started, then Ready, then the new status; the
        /// monitor is reentrant, so the nested lock is allowed. An unchanged status posts nothing,
        /// but a given instrument URI is still stored.
        /// </summary>
        private void UpdateInjectionStatus(Injection injection, SiiInjectionStatus newStatus, Uri instrumentUri = null)
        {
            var dispatchSignal = false;
            var isLastInjection = false;

            lock (m_InjectionLock)
            {
                if (instrumentUri != null)
                {
                    injection.InstrumentInjectionUri = instrumentUri;
                }

                if (injection.Status != newStatus)
                {
                    if (injection.Status == SiiInjectionStatus.Started && newStatus != SiiInjectionStatus.Interrupted &&
                        newStatus != SiiInjectionStatus.Ready)
                    {
                        UpdateInjectionStatus(injection, SiiInjectionStatus.Ready, null);
                    }

                    injection.Status = newStatus;
                    s_Logger.DebugFormat("UpdateInjectionStatus: new status = {0}", newStatus);
                    dispatchSignal = true;
                    // Set for every Finished status. It selects the delayed notification, which
                    // waits for the queue to pause.
                    isLastInjection = injection.Status == SiiInjectionStatus.Finished;
                }
            }

            if (dispatchSignal)
            {
                if (isLastInjection)
                {
                    //wait for queue state paused (of item!), this is happening strictly after the last injection
                    m_EventSignalingQueue.Post(() => DoInjectionStatusChangedDelayed(injection, newStatus));
                }
                else
                {
                    m_EventSignalingQueue.Post(() => DoInjectionStatusChanged(injection, newStatus));
                }
            }
        }

        /// <summary>
        /// Calls check every 250 ms until it returns true or a one-shot timer clears keepTyring;
        /// the period of -1 ms means the timer never repeats. It returns true on timeout and false
        /// on success, and a success that comes after the timer fired also returns true. Example: a
        /// 10 s timeout with check true after 3 s returns false.
        /// </summary>
        private static bool WaitWithTimeout(TimeSpan dueTime, Func<bool> check)
        {
            var keepTyring = true;
            using (new Timer(x => keepTyring = false, null, dueTime, new TimeSpan(0, 0, 0, 0, -1)))
            {
                do
                {
                    if (check())
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(250);
                }
                while (keepTyring);
            }

            return !keepTyring;
        }

        /// <summary>
        /// The state is checked before the name. An empty name raises ArgumentNullException even
        /// though the argument is not null.
        /// </summary>
        private void CheckReplaceAndCacheMethod(
            string methodName,
            IWcfInstrument wcfInstrument)
        {
            CheckInitializedOrInjectionIsfinished(Resource.ERR_ReplaceMethodWrongState, wcfInstrument);

            if (string.IsNullOrEmpty(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
        }

        /// <summary>
        /// Reads System.HomeDirectory unconverted, appends "/Audit Trails" and loads that folder.
        /// Every audit trail whose last update started longer ago than AuditTrailLifeTime is
        /// deleted. Example: with a lifetime of 30 days, a trail last updated 45 days ago is
        /// deleted. Every exception is logged and swallowed, so initialization never fails here.
        /// </summary>
        private void DeleteOldInstrumentAuditTrails()
        {
            try
            {
                string auditTrailBasePath;
                if (
                    m_SdkInstrument.TryGetPropertyValue(
                        "System.HomeDirectory",
                        PropertyValueFormatOption.Unconverted,
                        out auditTrailBasePath))
                {
                    if (!string.IsNullOrEmpty(auditTrailBasePath))
                    {
                        auditTrailBasePath += "/Audit Trails";
                        IFolder instrumentAuditTrailPath;
                        if (m_CmSdk.GetItemFactory()
                                   .TryGetItem(new Uri(auditTrailBasePath), out instrumentAuditTrailPath))
                        {
                            if (m_Config.AuditTrailLifeTime.Milliseconds != -1)
                            {
                                // Deletions run in a new transaction with no timeout. If a
                                // deletion throws, Complete is skipped and the scope is disposed
                                // without completing before the catch logs the error.
                                using (
                                    var transactionScope = new System.Transactions.TransactionScope(
                                        System.Transactions.TransactionScopeOption.RequiresNew,
                                        TimeSpan.MaxValue))
                                {
                                    instrumentAuditTrailPath.Reload();
                                    // The folder is reloaded and its audit trails copied to a list
                                    // first, so deleting items does not change the sequence being
                                    // enumerated.
                                    var auditTrails =
                                        instrumentAuditTrailPath.Children.OfType<IAuditTrail>().ToList();
                                    foreach (var auditTrail in auditTrails)
                                    {
                                        var diff = DateTimeOffset.UtcNow - auditTrail.LastUpdate.StartTime;
                                        if (diff > m_Config.AuditTrailLifeTime)
                                        {
                                            s_Logger.InfoFormat(
                                                "Deleting instrument audit trail {0}", auditTrail.Name);
                                            auditTrail.Delete();
                                            auditTrail.Dispose();
                                        }
                                    }

                                    transactionScope.Complete();
                                }
                            }
                        }
                        else
                        {
                            s_Logger.WarnFormat(
                                "Failed to get audit tails directory {0}", auditTrailBasePath);
                        }
                    }
                }
                else
                {
                    s_Logger.WarnFormat(
                        "Failed to get audittrail base path {0}.", auditTrailBasePath);
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Failed to delete old instrument audit trails.");
                s_Logger.Error(ex);
            }
        }

        /// <summary>
        /// Sends the method as an Immediate transient method and discards the validation result.
        /// </summary>
        private void SetTransientInstrumentMethod(
            byte[] methodBytes,
            string methodName)
        {
            SetTransientMethod(InstrumentMethodKind.Immediate, methodBytes, methodName);
        }

        /// <summary>
        /// A null result or missing check results count as valid. An invalid result logs each item
        /// and is returned to the caller. Callers such as StartInjection wrap this method in the
        /// retry helper as well, so the two retry loops nest.
        /// </summary>
        private SiiValidationResult SetTransientMethod(InstrumentMethodKind type, byte[] methodBytes, string methodName)
        {
            s_Logger.Info(
                string.Format("Sending instrment method {0} ({1}).", methodName, type));

            var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
            SetTransientInstrumentMethodResult result = Util.InstrumentActionWithTakeControlRetries(
                () =>
                {
                    return wcfInstrument.SetTransientInstrumentMethod(
                        new SerializedInstrumentMethod(type, methodBytes));
                },
                wcfInstrument,
                m_Config.MaxRetryTakeControl);

            SiiValidationResult validationResult;
            if (result != null && result.CheckResults != null)
            {
                validationResult = new SiiValidationResult(new Brimerel.Chromeleon.Sdk.Instruments.ReadyCheckResults(result.CheckResults));
            }
            else
            {
                validationResult = new SiiValidationResult();
                validationResult.IsValid = true;
            }

            if (!validationResult.IsValid)
            {
                s_Logger.Info("The instrument method is not valid");
                foreach (var item in validationResult.Items)
                {
                    s_Logger.Info(string.Format("{0}: {1}; {2}", item.Level, item.DeviceName, item.Message));
                }
            }

            return validationResult;
        }

        /// <summary>
        /// Only items not already synced are sent. The item is marked synchronized after sending
        /// even when the instrument reported the method invalid.
        /// </summary>
        private void SynchronizeInstrumentMethod(MethodCacheItem methodCacheItem)
        {
            if (methodCacheItem.State != CacheItemState.SyncedWithCm)
            {
                SetTransientInstrumentMethod(methodCacheItem.MethodBytes, methodCacheItem.SdkMethodName);
                methodCacheItem.SetSynchronized();
            }
        }

        /// <summary>
        /// Pushes the log4net context for this instrument, runs func and always pops the context.
        /// The two generic FaultException clauses must come before the plain FaultException clause,
        /// and that before CommunicationException, since FaultException derives from
        /// CommunicationException. The converted exceptions keep only the fault message, except the
        /// CommunicationException case, which keeps the original as inner exception.
        /// </summary>
        private T GuardedFunc<T>(Func<T> func)
        {
            try
            {
                Util.PushLog4NetContext(m_Config);
                return func();
            }
            catch (FaultException<InstrumentServerFault> ex)
            {
                s_Logger.Fatal("Call from instrument controller returned with an exception.");
                s_Logger.Fatal(ex);
                s_Logger.Fatal(ex.StackTrace);
                var exception = new SiiControlRuntimeException(ex.Message);
                s_Logger.Fatal(exception);
                throw exception;
            }
            catch (FaultException<ControlMissingFault> ex)
            {
                s_Logger.Fatal("Control over the instrument controller has been stolen.");
                s_Logger.Fatal(ex);
                s_Logger.Fatal(ex.StackTrace);
                var exception = new SiiControlRuntimeException(ex.Message);
                s_Logger.Fatal(exception);
                throw exception;
            }
            catch (FaultException ex)
            {
                s_Logger.Fatal("Unhandled exception from instrument controller?");
                s_Logger.Fatal(ex);
                s_Logger.Fatal(ex.StackTrace);
                var exception = new SiiControlRuntimeException(ex.Message);
                s_Logger.Fatal(exception);
                throw exception;
            }
            catch (CommunicationException comEx)
            {
                s_Logger.Fatal(comEx);
                s_Logger.Fatal(comEx.StackTrace);
                var exception = new SiiControlRuntimeException("The connection to the instrument controller has been lost", comEx);
                s_Logger.Fatal(exception);
                throw exception;
            }
            catch (Exception e)
            {
                // Any other exception is logged and rethrown with throw;, which keeps its stack
                // trace.
                s_Logger.Fatal(e);
                throw;
            }
            finally
            {
                Util.PopLog4NetContext();
            }
        }

        #endregion private members

        #region callback members

        /// <summary>
        /// Runs on a callback thread and ignores every report unless the collection is Running.
        /// Preparing is matched against the whole collection; the other statuses go through the
        /// current injection. Any exception is logged and triggers Abort.
        /// </summary>
        private void OnInjectionStateChanged(CallbackArguments injectionArg, SiiInjectionStatus newStatus)
        {
            Util.SetLog4NetThreadContext(m_Config);
            try
            {
                if (m_InjectionCollectionState == InjectionCollectionState.Running)
                {
                    s_Logger.DebugFormat("OnInjectionStateChanged: {0}, {1}", injectionArg, newStatus);

                    switch (newStatus)
                    {
                        case SiiInjectionStatus.Preparing:
                            CheckAndUpdateToPreparingState(injectionArg);
                            break;
                        case SiiInjectionStatus.Started:
                            CheckAndUpdateInjectionState(injectionArg, newStatus);
                            break;
                        case SiiInjectionStatus.InjectStagePaused:
                            // Without a hold request, the paused inject stage is reported as
                            // Injecting, so callers who did not ask to hold never see
                            // InjectStagePaused.
                            CheckAndUpdateInjectionState(injectionArg, m_HoldInjectStage ? newStatus : SiiInjectionStatus.Injecting);
                            break;
                        case SiiInjectionStatus.Running:
                            CheckAndUpdateInjectionState(injectionArg, newStatus);
                            break;
                        case SiiInjectionStatus.Finished:
                            // The collection is reopened for additions before the Finished
                            // notification is posted.
                            m_InjectionList.IsReadOnly = false;
                            CheckAndUpdateInjectionState(injectionArg, newStatus);
                            break;
                        case SiiInjectionStatus.Interrupted:
                            // The collection becomes Interrupted before the injection status
                            // changes, and the current injection is cleared last. The polling
                            // threads then stop requesting data for it.
                            InjectionsState = InjectionCollectionState.Interrupted;
                            CheckAndUpdateInjectionState(injectionArg, newStatus);
                            lock (m_InjectionLock)
                            {
                                m_CurrentInjection = null;
                            }
                            break;
                        default:
                            s_Logger.InfoFormat("OnInjectionStateChanged: Status change to {0} not decoded. Injection {1}", newStatus, injectionArg);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                s_Logger.Fatal(e);
                Abort();
            }
        }

        /// <summary>
        /// Passes in Created or Running; used by CreateInjection and AddAndCacheMethod.
        /// </summary>
        private void CheckHasBeenInitialized(string exceptionMessage)
        {
            if (m_InjectionCollectionState != InjectionCollectionState.Created
                && m_InjectionCollectionState != InjectionCollectionState.Running)
            {
                throw new SiiControlNotAllowedException(exceptionMessage);
            }
        }

        /// <summary>
        /// The current injection's Id must equal the callback's ReplicateId under an invariant
        /// comparison. A mismatch logs a fatal message and aborts instead of updating. Only the
        /// Started report carries the instrument injection URI, which later recording callbacks and
        /// the polling threads compare against.
        /// </summary>
        private void CheckAndUpdateInjectionState(
            CallbackArguments injectionArg, SiiInjectionStatus newStatus)
        {
            // 1. Check if injection id is the expected one => asserion due
            //   to plausibility check => should never happen!? Fatal error indicates code flaw!
            if (!m_CurrentInjection.Id.Equals(injectionArg.ReplicateId, StringComparison.InvariantCulture))
            {
                var message = string.Format("Mismatching injection detected for state change to {0}. Expected = {1}; Found = {2}",
                    newStatus, m_CurrentInjection.Id.ToString(), injectionArg.ToString());
                s_Logger.Fatal(message);
                Abort();
            }
            else
            {
                if (newStatus == SiiInjectionStatus.Started)
                    UpdateInjectionStatus(m_CurrentInjection, newStatus, injectionArg.InjectionUri);
                else
                    UpdateInjectionStatus(m_CurrentInjection, newStatus);
            }
        }

        /// <summary>
        /// Preparing may concern any injection that is still Idle, not only the current one, so the
        /// match is made by Id plus Idle status. If nothing matches, the method aborts.
        /// </summary>
        private void CheckAndUpdateToPreparingState(CallbackArguments injectionArg)
        {
            Injection injection =
                m_InjectionList.FirstOrDefault(
                    item => item.Id.Equals(injectionArg.ReplicateId, StringComparison.InvariantCulture) &&
                            item.Status == SiiInjectionStatus.Idle) as Injection;

            if (injection == null)
            {
                var message = string.Format("Injection {0} not found in SII injection collection", injectionArg);
                s_Logger.Fatal(message);
                Abort();
            }
            else
            {
                UpdateInjectionStatus(injection, SiiInjectionStatus.Preparing);
            }
        }

        /// <summary>
        /// Acts only while Running. A mismatch between the current injection's instrument URI and
        /// the callback's URI only logs an error, unlike state changes, which abort. A match sets
        /// the channel's start time to null, which adds or resets it for Signal2DWorker.
        /// </summary>
        private void OnSignalRecordingStarted(CallbackArguments injectionArg, string signal)
        {
            Util.SetLog4NetThreadContext(m_Config);
            try
            {
                if (m_InjectionCollectionState == InjectionCollectionState.Running)
                {
                    if (!m_CurrentInjection.InstrumentInjectionUri.Equals(injectionArg.InjectionUri))
                    {
                        var message = string.Format(
                            "Mismatching injection detected for started signal {0} recording. Expected = {1}; Found = {2}",
                            signal, m_CurrentInjection.Id.ToString(), injectionArg.ToString());
                        s_Logger.Error(message);
                    }
                    else
                    {
                        var message = string.Format("Signal {0} recording started.", signal);

                        s_Logger.Debug(message);

                        lock (m_SignalLockObject)
                        {
                            m_LastSignalTime[signal] = null;
                        }

                        // The count is read outside the lock and used only for the debug message.
                        message = string.Format("m_LastSignalTime count {0}", m_LastSignalTime.Count);

                        s_SignalLogger.Debug(message);
                    }
                }
                else
                {
                    var message =
                        string.Format("Signal recording {0} not started - status {1}.", signal, m_InjectionCollectionState);
                    s_Logger.Info(message);
                }
            }
            catch (Exception e)
            {
                s_Logger.Fatal(e);
                Abort();
            }
        }

        /// <summary>
        /// Like OnSignalRecordingStarted, but the signal must also be a channel that the parser
        /// flags as 3D under the instrument's root symbol. Without a root symbol no channel
        /// qualifies, and the event is only logged.
        /// </summary>
        private void OnSignal3DRecordingStarted(CallbackArguments injectionArg, string signal)
        {
            Util.SetLog4NetThreadContext(m_Config);
            try
            {
                if (m_InjectionCollectionState == InjectionCollectionState.Running)
                {
                    if (!m_CurrentInjection.InstrumentInjectionUri.Equals(injectionArg.InjectionUri))
                    {
                        var message = string.Format(
                            "Mismatching injection detected for started 3D signal {0} recording. Expected = {1}; Found = {2}",
                            signal, m_CurrentInjection.Id.ToString(), injectionArg.ToString());
                        s_Logger.Error(message);
                    }
                    else
                    {
                        var tdChannel = false;
                        if (m_SdkInstrument != null && m_SdkInstrument.RootSymbol != null)
                        {
                            var channels = Parser.GetChannels(m_SdkInstrument.RootSymbol);
                            foreach (var chan in channels)
                            {
                                if (signal == chan.Name && chan.Is3DChannel)
                                {
                                    tdChannel = true;
                                }
                            }
                        }
                        if (tdChannel)
                        {
                            var message = string.Format("3D Signal {0} recording started.", signal);

                            s_Logger.Debug(message);

                            lock (m_SignalLockObject)
                            {
                                m_Last3DSpectrum[signal] = null;
                            }

                            message = string.Format("m_Last3DSpectrum count {0}", m_Last3DSpectrum.Count);

                            s_SignalLogger.Debug(message);
                        }
                        else
                        {
                            var message = string.Format("3D Signal {0} is no regular 3D Channel.", signal);

                            s_Logger.Debug(message);
                        }
                    }
                }
                else
                {
                    var message =
                        string.Format("3D Signal recording {0} not started - status {1}.", signal, m_InjectionCollectionState);
                    s_Logger.Info(message);
                }
            }
            catch (Exception e)
            {
                s_Logger.Fatal(e);
                Abort();
            }
        }

        /// <summary>
        /// A Running report changes the state only when the matching request flag is set, and it
        /// consumes the flag. A Finished report applies only when the state is the matching Running
        /// value. The Finished state is then posted, followed by Created for startup or Idle for
        /// standby and shutdown. Example: ExecuteSmartStartup in Created leads through
        /// SmartStartupRunning and SmartStartupFinished back to Created.
        /// </summary>
        private void OnSmartXStatusChanged(InjectionCollectionState state)
        {
            switch (state)
            {
                case InjectionCollectionState.SmartStartupRunning:
                    if (m_SmartStartupRequestRunning)
                    {
                        m_SmartStartupRequestRunning = false;
                        InjectionsState = state;
                    }
                    break;

                case InjectionCollectionState.SmartStandbyRunning:
                    if (m_SmartStandbyRequestRunning)
                    {
                        m_SmartStandbyRequestRunning = false;
                        InjectionsState = state;
                    }
                    break;

                case InjectionCollectionState.SmartShutdownRunning:
                    if (m_SmartShutdownRequestRunning)
                    {
                        m_SmartShutdownRequestRunning = false;
                        InjectionsState = state;
                    }
                    break;

                case InjectionCollectionState.SmartStartupFinished:
                    if (InjectionsState == InjectionCollectionState.SmartStartupRunning)
                    {
                        InjectionsState = state;
                        InjectionsState = InjectionCollectionState.Created;
                    }
                    break;

                case InjectionCollectionState.SmartStandbyFinished:
                    if (InjectionsState == InjectionCollectionState.SmartStandbyRunning)
                    {
                        InjectionsState = state;
                        InjectionsState = InjectionCollectionState.Idle;
                    }
                    break;

                case InjectionCollectionState.SmartShutdownFinished:
                    if (InjectionsState == InjectionCollectionState.SmartShutdownRunning)
                    {
                        InjectionsState = state;
                        InjectionsState = InjectionCollectionState.Idle;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each cycle copies the current injection's URI under the lock and requests data for every
        /// tracked 2D channel from its last time. Each channel's time is advanced, and channels
        /// with new points are raised together in Signal2DReceived. A faulted channel drops this
        /// instrument's connection entry; other errors are logged and the loop goes on. The thread
        /// sleeps Signal2DReadCycleTime after every cycle.
        /// </summary>
        private void Signal2DWorker()
        {
            Util.SetLog4NetThreadContext(m_Config);
            while (m_SignalRequestRunning)
            {
                Uri injectionUri = null;
                lock (m_InjectionLock)
                {
                    if (m_CurrentInjection != null && m_CurrentInjection.InstrumentInjectionUri != null)
                    {
                        injectionUri = m_CurrentInjection.InstrumentInjectionUri;
                    }
                }

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                // Requires only a current injection, not its URI, so requests can go out with a
                // null injection URI before the Started report arrives.
                if (wcfInstrument != null && m_CurrentInjection != null && Signal2DReceived != null)
                {
                    try
                    {
                        var singleSignalList = new List<SingleSignalRequest>();
                        lock (m_SignalLockObject)
                        {
                            var msg = string.Format("create SingleSignalRequest count {0}", m_LastSignalTime.Count);

                            s_SignalLogger.Debug(msg);

                            foreach (var entry in m_LastSignalTime)
                            {
                                msg = string.Format("SingleSignalRequest signal: {0}, injection id: {1}, startTime:{2}",
                                entry.Key, injectionUri, entry.Value.HasValue ? entry.Value.ToString() : "null");

                                s_SignalLogger.Debug(msg);

                                // Each request carries the channel's last time; null for channels
                                // whose recording has just started.
                                singleSignalList.Add(new SingleSignalRequest(entry.Key, injectionUri, entry.Value, null));
                            }
                        }
                        var data = wcfInstrument.GetSignalData(new SignalRequests(singleSignalList));
                        var dataPackageDic = new Dictionary<string, ISiiSignal2DDataPackage>();
                        foreach (var signal in data.Signals)
                        {
                            if (signal != null)
                            {
                                var dataPackage = new Signal2DDataPackage();

                                double? lastSignalTime = null;
                                lock (m_SignalLockObject)
                                {
                                    if (m_LastSignalTime.ContainsKey(signal.ChannelName))
                                    {
                                        lastSignalTime = m_LastSignalTime[signal.ChannelName];
                                    }

                                    // Initialize may advance lastSignalTime through the ref
                                    // parameter. A Finished channel is dropped from tracking;
                                    // otherwise a non-null time is written back. Example: a stored
                                    // 12.5 advanced to 14.0 means the next cycle requests from
                                    // 14.0.
                                    dataPackage.Initialize(signal, ref lastSignalTime);
                                    if (signal.State == SignalState.Finished)
                                    {
                                        var msg = string.Format("signal.State finished, it will be removed {0}",
                                                signal.ChannelName);
                                        s_SignalLogger.Debug(msg);
                                        m_LastSignalTime.Remove(signal.ChannelName);
                                    }
                                    else if (lastSignalTime != null)
                                    {
                                        m_LastSignalTime[signal.ChannelName] = lastSignalTime;
                                    }
                                }

                                // Channels without new points are left out, and the event fires
                                // only if at least one channel remains.
                                if (dataPackage.DataPointCount > 0)
                                {
                                    dataPackageDic[signal.ChannelName] = dataPackage;
                                }
                            }
                        }

                        if (dataPackageDic.Count > 0)
                        {
                            Signal2DReceived(dataPackageDic);
                        }
                    }
                    catch (CommunicationObjectFaultedException e)
                    {
                        s_Logger.Error(e);
                        s_Logger.Error("Lost connection to instrument");
                        InstrumentControllerConnection.Remove(m_SdkInstrument);
                    }
                    catch (Exception ex)
                    {
                        s_Logger.Fatal(ex);
                    }
                }
                // The cast drops fractional milliseconds. The loop sleeps even when it did no
                // work.
                Thread.Sleep((int)m_Config.Signal2DReadCycleTime.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Each cycle sends one request per tracked 3D channel, starting at the stored index (0 for
        /// null) and limited to MaxSpectraCount spectra. Every returned spectrum becomes its own
        /// package, and the next index becomes FirstSpectrumIndex plus the number of spectra
        /// received. Unlike the 2D worker, channels stay tracked after they finish, and the cycle
        /// needs the injection URI to be set.
        /// </summary>
        private void Signal3DWorker()
        {
            Util.SetLog4NetThreadContext(m_Config);
            // Local logger named after Signal3DDataPackage; it receives the index mismatch errors.
            var s_logger = LogManager.GetLogger(typeof(Signal3DDataPackage));

            while (m_SpectraRequestRunning)
            {
                Uri injectionUri = null;
                lock (m_InjectionLock)
                {
                    if (m_CurrentInjection != null && m_CurrentInjection.InstrumentInjectionUri != null)
                    {
                        injectionUri = m_CurrentInjection.InstrumentInjectionUri;
                    }
                }

                var wcfInstrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);

                if (wcfInstrument != null && injectionUri != null
                    && Signal3DReceived != null)
                {
                    try
                    {
                        List<NativeSpectraRequest> singleSpectraList = new List<NativeSpectraRequest>();
                        lock (m_SignalLockObject)
                        {
                            var msg = string.Format("create NativeSpectralRequest count {0}", m_Last3DSpectrum.Count);

                            s_SignalLogger.Debug(msg);

                            foreach (var entry in m_Last3DSpectrum)
                            {
                                msg = string.Format("NativeSpectralRequest signal: {0}, injection id: {1}, startTime:{2}",
                                entry.Key, injectionUri, entry.Value);

                                s_SignalLogger.Debug(msg);
                                var startIndex = 0;
                                if (entry.Value != null)
                                {
                                    startIndex = entry.Value.Value;
                                }
                                singleSpectraList.Add(new NativeSpectraRequest(entry.Key, injectionUri, startIndex,
                                    m_Config.MaxSpectraCount));
                            }
                        }
                        Dictionary<string, List<ISiiSignal3DDataPackage>> dataPackageDic = new Dictionary<string, List<ISiiSignal3DDataPackage>>();
                        var sendPackage = false;
                        foreach (var singleSpectraReq in singleSpectraList)
                        {
                            var result = wcfInstrument.GetSpectralFieldData(singleSpectraReq);

                            if (result != null && result.SpectralFieldData != null)
                            {
                                foreach (var singleSpectralFieldData in result.SpectralFieldData)
                                {
                                    if (singleSpectralFieldData.RawSpectra.Count > 0)
                                    {
                                        if (!dataPackageDic.ContainsKey(singleSpectraReq.ChannelName))
                                            dataPackageDic[singleSpectraReq.ChannelName] = new List<ISiiSignal3DDataPackage>();

                                        var state = (SiiSignalState)singleSpectralFieldData.State;
                                        // A field reported Finished whose delivered spectra stop
                                        // short of the total is passed on as InAcquisition.
                                        // Example: first index 100, 50 spectra and a total of 200
                                        // give 150 < 200, so InAcquisition, and the next request
                                        // starts at 150.
                                        if (state == SiiSignalState.Finished && singleSpectralFieldData.FirstSpectrumIndex + singleSpectralFieldData.RawSpectra.Count < singleSpectralFieldData.TotalSpectraCount)
                                        {
                                            System.Diagnostics.Trace.WriteLine(string.Format(" first {0} count{1}  amount{2}", singleSpectralFieldData.FirstSpectrumIndex, singleSpectralFieldData.RawSpectra.Count, singleSpectralFieldData.TotalSpectraCount));
                                            state = SiiSignalState.InAcquisition;
                                        }

                                        for (var i = 0; i < singleSpectralFieldData.RawSpectra.Count; i++)
                                        {
                                            var dataPackage = new Signal3DDataPackage(singleSpectralFieldData, i, state);
                                            dataPackageDic[singleSpectraReq.ChannelName].Add(dataPackage);
                                            sendPackage = true;
                                        }

                                        // A start index differing from the request is only logged.
                                        // The stored index still follows the received data.
                                        if (singleSpectraReq.StartIndex != singleSpectralFieldData.FirstSpectrumIndex)
                                        {
                                            s_logger.Error(string.Format("{0}: Reqested index:{1} Received index:{2}", singleSpectraReq.ChannelName, singleSpectraReq, singleSpectralFieldData.FirstSpectrumIndex));
                                        }
                                        lock (m_SignalLockObject)
                                        {
                                            m_Last3DSpectrum[singleSpectraReq.ChannelName] =
                                                    singleSpectralFieldData.FirstSpectrumIndex + singleSpectralFieldData.RawSpectra.Count;
                                        }

                                    }
                                }
                            }
                        }

                        // Signal3DReceived is raised once per cycle with every channel that
                        // received spectra.
                        if (sendPackage)
                        {
                            Signal3DReceived(dataPackageDic);
                        }
                    }
                    catch (CommunicationObjectFaultedException e)
                    {
                        s_Logger.Error(e);
                        s_Logger.Error("Lost connection to instrument");
                        InstrumentControllerConnection.Remove(m_SdkInstrument);
                    }
                    catch (Exception ex)
                    {
                        s_Logger.Fatal(ex);
                    }
                }
                Thread.Sleep((int)m_Config.Signal3DReadCycleTime.TotalMilliseconds);
            }
        }

        #endregion callback members

        #region queued delegate members

        /// <summary>
        /// Used for Finished. It waits until the queue's first item is PausedBeforeStart or the
        /// queue is empty, at most WaitForQueuePausedTimeout, and a timeout only warns. A listener
        /// that reacts to Finished by calling StartInjection then finds the paused first item that
        /// CheckInitializedOrInjectionIsfinished requires.
        /// </summary>
        private void DoInjectionStatusChangedDelayed(ISiiInjection injection, SiiInjectionStatus newStatus)
        {
            var wcfIntrument = InstrumentControllerConnection.GetWcfInstrument(m_SdkInstrument);
            if (WaitWithTimeout(m_Config.WaitForQueuePausedTimeout, () =>
            {
                var queueItems = wcfIntrument.GetSequenceQueue().Items;
                var queueItem = queueItems.Count > 0 ? queueItems[0] : null;
                return queueItem == null || queueItem.State == SequenceQueueItemState.PausedBeforeStart;
            }))
            {
                s_Logger.WarnFormat("InjectionStatusChangedDelayed: Timout = {0} [s] reached.",
                    m_Config.WaitForQueuePausedTimeout);
            }

            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            InjectionStatusChangedHandler handler = InjectionStatusChanged;
            if (handler != null)
            {
                s_Logger.InfoFormat("DoInjectionStatusChangedDelayed: {0}, {1}", injection.Id, newStatus);
                handler(injection, newStatus);
            }
        }

        private void DoInjectionStatusChanged(ISiiInjection injection, SiiInjectionStatus newStatus)
        {
            InjectionStatusChangedHandler handler = InjectionStatusChanged;
            if (handler != null)
            {
                s_Logger.InfoFormat("DoInjectionStatusChanged: {0}, {1}", injection.Id, newStatus);
                handler(injection, newStatus);
            }
        }

        /// <summary>
        /// Raises InjectionsStatusChanged with the state captured when the change was posted.
        /// </summary>
        private void DoInjectionsStatusChanged(InjectionCollectionState newState)
        {
            InjectionCollectionStateHandler handler = InjectionsStatusChanged;
            if (handler != null)
            {
                s_Logger.InfoFormat("DoInjectionsStatusChanged: {0}", newState);
                handler(newState);
            }
        }

        #endregion queued delegate members

        #endregion members

        #region IDisposable implementation

        /// <summary>
        /// Stops both workers by clearing their flags and joining each with WaitThreadJoinTimeout.
        /// If a join times out, Thread.Abort is tried and a second join decides which message is
        /// logged. The event signaling queue is disposed last. Callback subscriptions and the
        /// instrument queue are left unchanged, and a repeated call only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            if (!m_Disposed)
            {
                // The worker tests its flag only at the top of a cycle, so the first join may wait
                // through one request plus one read cycle sleep.
                m_SignalRequestRunning = false;
                if (m_SignalRequestThread != null)
                {
                    if (!m_SignalRequestThread.Join(m_Config.WaitThreadJoinTimeout))
                    {
                        //second try
                        m_SignalRequestThread.Abort();

                        if (!m_SignalRequestThread.Join(m_Config.WaitThreadJoinTimeout))
                        {
                            s_Logger.Error(string.Format("Thread {0} didn't stop", m_SignalRequestThread.Name));
                        }
                        else
                        {
                            s_Logger.Error(string.Format("Thread {0} stopped after killing", m_SignalRequestThread.Name));
                        }
                    }
                    else
                    {
                        s_Logger.Info(string.Format("Thread {0} stopped", m_SignalRequestThread.Name));
                    }
                    m_SignalRequestThread = null;
                }

                m_SpectraRequestRunning = false;
                if (m_SpectraRequestThread != null)
                {
                    if (!m_SpectraRequestThread.Join(m_Config.WaitThreadJoinTimeout))
                    {
                        //second try
                        m_SpectraRequestThread.Abort();

                        if (!m_SpectraRequestThread.Join(m_Config.WaitThreadJoinTimeout))
                        {
                            s_Logger.Error(string.Format("Thread {0} didn't stop", m_SpectraRequestThread.Name));
                        }
                        else
                        {
                            s_Logger.Error(string.Format("Thread {0} stopped after killing", m_SpectraRequestThread.Name));
                        }
                    }
                    else
                    {
                        s_Logger.Info(string.Format("Thread {0} stopped", m_SpectraRequestThread.Name));
                    }
                    m_SpectraRequestThread = null;
                }

                m_Disposed = true;

                m_EventSignalingQueue.Dispose();
            }

            GC.SuppressFinalize(this);
        }

        #endregion IDisposable implementation

        #region static fields

        /// <summary>
        /// Logger for control operations, callbacks and faults.
        /// </summary>
        private static readonly ILog s_Logger =
            LogManager.GetLogger(typeof(InjectionControl));

        /// <summary>
        /// Signal polling messages go to a logger named after Signal2DDataPackage, so log
        /// configuration can handle them apart from s_Logger.
        /// </summary>
        private static readonly ILog s_SignalLogger =
            LogManager.GetLogger(typeof(Signal2DDataPackage));

        #endregion static fields
    }

    #endregion types
}
