namespace Brimerel.Chromeleon.Sii.Implementation 
{
	using System;
	using System.ServiceModel;

	using log4net;

	using Brimerel.Chromeleon.Sii.Interfaces;

	using Mivotor.Torrerix.Instruments.Server;

	/// <summary>
	/// ConcurrencyMode.Single lets WCF deliver one callback at a time, so handlers raised from
	/// OnEventOccurred never run concurrently on this instance; UseSynchronizationContext = false
	/// keeps callbacks off any UI context.
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Single, UseSynchronizationContext = false)]
	internal class InstrumentCallback : ISiiInstrumentCallback, IWcfInstrumentDxControlCallback
	{
        #region Fields

        /// <summary>
        /// The logger is keyed to Instrument, not InstrumentCallback, so these messages appear
        /// under the Instrument logger name.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Instrument));

        /// <summary>
        /// Is send by the instrument server when the instrument has 
        /// injected, this also means the instrument enters the stage "StageInject"
        /// The client should immediately start the raw data recorder
        /// It is used to switch the state of raw data to "running"
        /// </summary>
        private const string BroadcastInjectResponse = "BroadcastInjectResponse";

        /// <summary>
        /// The instrument server is sending this event after all asynchronous
        /// detectors (scan) have been finished (Retention0 crossed).
        /// The client should immediately stop the raw data recorder.
        /// It is not valid for one time runs of client PC's and switching to "ready".
        /// </summary>
        private const string BroadcastRetentionZeroCrossed = "BroadcastRetentionZeroCrossed";

        /// <summary>
        /// Can be sent while switching stages. Mainly used to get informations
        /// entering or leaving the stages "StageInject" and "StageRun".
        /// Retrieve the stage name from the EventProperties.Stage property.
        /// </summary>
        private const string BroadcastStageChanged = "BroadcastStageChanged";

        /// <summary>
        /// The instrument signals the setup state and has to be setup completely.
        /// </summary>
        private const string StageInstrumentSetup = "InstrumentSetup";

        /// <summary>
        /// The instrument signals that it is equilibrating.
        /// </summary>
        private const string StageEquilibration = "Equilibration";

        /// <summary>
        /// The instrument signals that it is preparing for injection.
        /// </summary>
        private const string StageInjectPreparation = "InjectPreparation";

        /// <summary>
        /// The instrument signals that it is injecting.
        /// </summary>
        private const string StageInject = "Inject";

        /// <summary>
        /// The instrument signals that it is starting the run.
        /// </summary>
        private const string StageStartRun = "StartRun";

        /// <summary>
        /// The instrument signals that it is in run.
        /// </summary>
        private const string StageRun = "Run";

        /// <summary>
        /// The instrument signals that it should return to Ready/Standby.
        /// The subsystems are still busy with the shutdown program.
        /// </summary>
        private const string StageStopRun = "StopRun";

        /// <summary>
        /// The instrument signals that it has started the injection.
        /// </summary>
        private const string InjectionStart = "InjectionStart";

        /// <summary>
        /// The instrument signals that it has finished the injection
        /// </summary>
        private const string InjectionFinished = "InjectionFinished";

        /// <summary>
        /// The instrument signals that it has been interrupted.
        /// </summary>
        private const string InjectionInterrupted = "InjectionInterrupted";

        /// <summary>
        /// The instrument signals that it has started preparing the injection.
        /// </summary>
        private const string InjectionPreparationStarted = "InjectionPreparationStarted";

        /// <summary>
        /// Raised when the raw data recording of a signal has started.
        /// It contains the name of the signal for which the recording has started.
        /// </summary>
        private const string StartedSignalRecording = "StartedSignalRecording";

        /// <summary>
        /// Raised when the raw data recording of a 3D field has started.
        /// It contains the name of the signal for which the recording has started.
        /// </summary>
        private const string Started3DFieldRecording = "Started3DFieldRecording";

        /// <summary>
        /// Raised when the instrument returns to "Idle" state so the client can
        /// determine if it should update the instrument state to "Ready"
        /// </summary>
        private const string NewQueueStateIdle = "NewQueueStateIdle";

        /// <summary>
        /// Raised when the instrument begins its startup procedure.
        /// </summary>
        private const string ExecutingSmartStartup = "ExecutingSmartStartup";

        /// <summary>
        /// Raised when the instrument begins its standby procedure.
        /// </summary>
        private const string ExecutingSmartStandby = "ExecutingSmartStandby";

        /// <summary>
        /// Raised when the instrument begins its shutdown procedure.
        /// </summary>
        private const string ExecutingSmartShutdown = "ExecutingSmartShutdown";

        /// <summary>
        /// Raised when the injection state changes while executing the wakeup
        /// </summary>
        private const string StateExecutingWakeUp = "NewQueueStateExecutingWakeUp";

        /// <summary>
        /// Raised when the injection state changes while executing the startup
        /// </summary>
        private const string StateExecutingSmartStartup = "NewQueueStateExecutingSmartStartup";

        /// <summary>
        /// Raised when the injection state changes while executing the standby
        /// </summary>
        private const string StateExecutingSmartStandby = "NewQueueStateExecutingSmartStandby";

        /// <summary>
        /// Raised when the injection state changes while executing the shutdown
        /// </summary>
        private const string StateExecutingSmartShutdown = "NewQueueStateExecutingSmartShutdown";
        #endregion

        #region Public Events

        public event InjectionStateCallbackHandler InjectionStateChanged;

        public event InstrumentSignalCallback SignalRecordingStarted;

        public event InstrumentSignalCallback Signal3DRecordingStarted;

        public event SmartXCallbackHandler SmartXStatusChanged;

        #endregion

        #region Public Methods

        /// <summary>Handle the event occurred</summary>
        /// <param name="properties">The event properties</param>
        public void OnEventOccurred(EventProperties properties)
		{
			try
			{
				// Logged before any parsing so that an event whose Injection string fails Uri
				// construction is still traceable.
				s_Logger.Debug($"OnEventOccurred: Injection: {properties.Injection}, Instrument: {properties.Instrument}, Stage: {properties.Stage}, Name: {properties.Name}");

				// A null injection stays null in the arguments; only the Injection string is
				// turned into a Uri, and a malformed one throws UriFormatException into the catch
				// below.
				Uri injectionUri = null;
				// Null or empty ReplicateId is normalised to an empty string, so handlers never
				// receive null for it.
				string replicateId = string.Empty;

				if (properties.Injection != null)
				{
					injectionUri = new Uri(properties.Injection);
				}

				if (!string.IsNullOrEmpty(properties.ReplicateId))
				{
                    replicateId = properties.ReplicateId;
				}
				
				CallbackArguments injectionArg = new CallbackArguments(injectionUri, replicateId);

                // Event names are matched exactly and case-sensitively; an unknown name only
                // reaches the debug log and raises nothing.
                switch (properties.Name)
				{
                    case BroadcastStageChanged:
						// Only Setup, Inject and StartRun/Run map to a status; Equilibration,
						// InjectPreparation and StopRun are recognised but deliberately raise
						// nothing, which keeps them out of the "Not encoded" log.
						switch (properties.Stage)
						{
							case StageInstrumentSetup:
								CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Started);
								break;
							case StageEquilibration:
							case StageInjectPreparation:
							case StageStopRun:
								break;
							case StageInject:
								// The Inject stage reports InjectStagePaused, while the
								// BroadcastInjectResponse event below reports Running for the same
								// injection, so subscribers may see both in sequence.
								CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.InjectStagePaused);
								break;
							case StageStartRun:
							case StageRun:
								CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Running);
                                break;
						    default:
						        s_Logger.Debug($"OnEventOccurred: Not encoded Stage:{properties.Stage}");
						        break;
						}

                        break;

					case BroadcastInjectResponse:
					// Despite its description as the signal to stop recording, retention-zero
					// crossing is reported as Running like the inject response.
					case BroadcastRetentionZeroCrossed:
                        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Running);
						break;

					case InjectionStart:
						// Both InjectionStart and the InstrumentSetup stage produce Started, so
						// Started can arrive twice for one injection.
						CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Started);
						break;

					case InjectionFinished:
						CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Finished);
						break;

					case InjectionInterrupted:
						CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Interrupted);
						break;

                    case InjectionPreparationStarted:
				        CallInstrumentStateChanged(injectionArg, SiiInjectionStatus.Preparing);
				        break;

					case StartedSignalRecording:
						// The signal name is passed through from AdditionalData unchanged and may
						// be null.
						if (SignalRecordingStarted != null)
						{
							SignalRecordingStarted(injectionArg, properties.AdditionalData);
						}
                        break;

					case Started3DFieldRecording:
						if (Signal3DRecordingStarted != null)
						{
							Signal3DRecordingStarted(injectionArg, properties.AdditionalData);
						}
						break;

					case NewQueueStateIdle:
						// On returning to idle, AdditionalData names the procedure that just
						// ended; any other value, including null, raises nothing.
						switch (properties.AdditionalData)
						{
							case ExecutingSmartStartup:
								CallSmartXStatusChanged(InjectionCollectionState.SmartStartupFinished);
								break;

							case ExecutingSmartStandby:
							    CallSmartXStatusChanged(InjectionCollectionState.SmartStandbyFinished);
								break;

							case ExecutingSmartShutdown:
							    CallSmartXStatusChanged(InjectionCollectionState.SmartShutdownFinished);
								break;
						}
						break;

			        case StateExecutingWakeUp:
			        // A wakeup is reported as SmartStartupRunning; there is no separate wakeup
			        // state.
			        case StateExecutingSmartStartup:
			            CallSmartXStatusChanged(InjectionCollectionState.SmartStartupRunning);
			            break;

			        case StateExecutingSmartStandby:
			            CallSmartXStatusChanged(InjectionCollectionState.SmartStandbyRunning);
			            break;

			        case StateExecutingSmartShutdown:
			            CallSmartXStatusChanged(InjectionCollectionState.SmartShutdownRunning);
			            break;

                    default:
						s_Logger.Debug($"OnEventOccurred: Not encoded Name:{properties.Name}");
						break;
				}
			}
			catch (Exception ex)
			{
				// Logged as fatal and rethrown unchanged, so the exception still propagates back
				// through the WCF callback channel; throw preserves the original stack trace.
				s_Logger.Fatal(ex);
				throw;
			}
		}

		#endregion

		#region Private Methods

        /// <summary>
        /// No subscriber means the status is silently dropped. The null check and the call read the
        /// field twice, which is consistent under the Single concurrency mode only if subscriptions
        /// change on the same thread.
        /// </summary>
        private void CallInstrumentStateChanged(CallbackArguments injectionArg , SiiInjectionStatus status)
		{
			if (InjectionStateChanged != null)
			{
				InjectionStateChanged(injectionArg, status);
			}
		}

        /// <summary>
        /// Same pattern as CallInstrumentStateChanged: a missing subscriber drops the state without
        /// logging.
        /// </summary>
        private void CallSmartXStatusChanged(InjectionCollectionState state)
		{
			if (SmartXStatusChanged != null)
			{
				SmartXStatusChanged(state);
			}
		}

		#endregion
    }
}
