/*
 * Runs a command exchange with a device through a data provider. A worker thread takes firmware
 * commands from a queue, writes each one as a host-to-device packet, reads the length-prefixed
 * response and passes it to the status-command callbacks registered under the response's unique
 * command id. Once a get-all exchange has finished, the idle part of the loop polls the device for
 * a change count, fetches single changes one per pass, and asks for errors. Multi-packet and
 * firmware-download commands clear a shared flag that holds back the queue until their end
 * response is processed. An optional communication lock filters which commands may run, and a
 * timer drops the lock once its time has elapsed. Open must run before commands flow, and Close or
 * Dispose stop the timer, the thread and the provider.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Mivotor.Torrerix.Symbols;
using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Timer = System.Timers.Timer;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
public class Communication : ICommunication, IDisposable
{
	static readonly AuditLevel s_DebugLevel = VerboseAuditLevels.Audit0;
	/// <summary>
	/// Commands that answer with a stream of packets closed by an end-of-multiple-response marker.
	/// Executing one clears m_CanExecuteCommand, and only HandledEndOfMultipleResponses sets it
	/// again, so the queue and the polling stay paused until the marker arrives.
	/// </summary>
	public static readonly IDictionary<MultiplePacketsType, IFirmwareCommandInfo> MultiplePacketsCommands = new Dictionary<MultiplePacketsType, IFirmwareCommandInfo>
		{
			{MultiplePacketsType.GetAll, new FirmwareCommandInfo(CommandType.Handshake, 2, "get all")},
			{MultiplePacketsType.GetConfig, new FirmwareCommandInfo(CommandType.Handshake, 5, "get config")}
		};
	/// <summary>
	/// Download commands are also blocking. Their responses are read with
	/// FirmwareDownloadResponseTimeout and claimed by HandledFirmwareDownload, and only the End
	/// command sets m_CanExecuteCommand again.
	/// </summary>
	public static readonly IDictionary<FirmwareDownloadCmd, IFirmwareCommandInfo> FirmwareDownloadCommands = new Dictionary<FirmwareDownloadCmd, IFirmwareCommandInfo>
		{
			{FirmwareDownloadCmd.Start, new FirmwareCommandInfo(CommandType.DownloadFirmware, 1, "start download")},
			{FirmwareDownloadCmd.Download, new FirmwareCommandInfo(CommandType.DownloadFirmware, 2, "firmware download")},
			{FirmwareDownloadCmd.End, new FirmwareCommandInfo(CommandType.DownloadFirmware, 3, "end download")}
		};
	/// <summary>
	/// The three polling commands that DoTasks sends while the queue is idle: change count, then
	/// one single change per pass, then error.
	/// </summary>
	public static readonly IFirmwareCommand ChangesCountCommand = FirmwareCommand.CreateCommand(new FirmwareCommandInfo(CommandType.Handshake, 6, "get change count"));
	public static readonly IFirmwareCommand SingleChangeCommand = FirmwareCommand.CreateCommand(new FirmwareCommandInfo(CommandType.Handshake, 7, "get single change"));
	public static readonly IFirmwareCommand GetErrorCommand = FirmwareCommand.CreateCommand(new FirmwareCommandInfo(CommandType.Error, 0, "get error"));
	/// <summary>
	/// Cached id under which generic firmware error packets are forwarded to the status callbacks
	/// registered for the get error command.
	/// </summary>
	static readonly uint s_GetErrorCommandUniqueId = GetErrorCommand.FirmwareCommandInfo.UniqueCommandId;
	/// <summary>
	/// Ids that a communication lock permits when the lock arrives without its own
	/// PermittedCommands. The setter appends the current status ids to a copy of this list.
	/// </summary>
	static readonly List<uint> s_AllowedCommmandsDuringCalibration = new List<uint> { SingleChangeCommand.FirmwareCommandInfo.UniqueCommandId, ChangesCountCommand.FirmwareCommandInfo.UniqueCommandId, GetErrorCommand.FirmwareCommandInfo.UniqueCommandId };
	public static readonly string AckString = "ack";
	static readonly string s_WorkerThreadNameFormat = "Communication thread: {0}";
	/// <summary>
	/// Error codes above this value are command-specific. Subtracting it gives the ResponseError
	/// value, so code 9995 maps to 5. Codes up to and including this value are treated as generic.
	/// </summary>
	static readonly ushort s_CommandErrorCodeStart = 9990;

	/// <summary>
	/// A response whose command data equals these bytes is an acknowledgement and is consumed by
	/// HandledAckPacket.
	/// </summary>
	internal static readonly byte[] AckBytes = Encoding.ASCII.GetBytes(AckString);
	/// <summary>
	/// Both transfer buffers are allocated at this size. ReadPacket clips its copies to it and logs
	/// when a packet would not fit.
	/// </summary>
	internal static readonly ushort MaxUsbBufferSize = 0x344c;
	static readonly TimeSpan s_DefaultResponseTimeout = TimeSpan.FromSeconds(8);
	/// <summary>
	/// Used to drain stale packets after an open, and also as a marker in ReadPacket: a timeout
	/// with exactly this span is not counted as a read error.
	/// </summary>
	static readonly TimeSpan s_SyncResponseTimeout = TimeSpan.FromMilliseconds(500);
	static readonly TimeSpan s_DefaultFirmwareDownloadResponseTimeout = TimeSpan.FromSeconds(15);
	static readonly TimeSpan s_DefaultStopThreadTimeout = TimeSpan.FromSeconds(2);
	/// <summary>
	/// Serves both as the lock-expiry timer interval and as the minimum number of milliseconds
	/// between change-count polls in DoTasks.
	/// </summary>
	static readonly int m_DefaultStatusUpdateInterval = 500; // 0.5s
	static readonly string s_SleepTimeBetweenCommandsKey = "SleepMsBetweenCommands";
	/// <summary>
	/// Applied only when reading the registry value throws. If the key is simply absent,
	/// SleepTimeBetweenCommands keeps its current value, which is TimeSpan.Zero until first set.
	/// </summary>
	static readonly double s_SleepTimeBetweenCommandsDefault = 1;
	/// <summary>
	/// Reads whose reported duration exceeds this many milliseconds are logged by
	/// LogLongTimeToRead.
	/// </summary>
	static readonly long s_LogTimeout = 100; // 100ms
	/// <summary>
	/// Maximum number of characters kept when a packet dump or a long-read message is written to
	/// the audit.
	/// </summary>
	static readonly int s_MaxBytesLogged = 32;
	/// <summary>
	/// Pause between opening the provider and starting the worker thread.
	/// </summary>
	static readonly TimeSpan s_DelayBeforeStart = TimeSpan.FromMilliseconds(100);

	/// <summary>
	/// Measures time since the last change-count poll, or since get-all finished. DoTasks stops it
	/// to read it and then restarts or resets it.
	/// </summary>
	readonly Stopwatch m_Stopwatch = new Stopwatch();
	/// <summary>
	/// Not readonly because CreateHostToDevicePacket receives it by ref and may replace it.
	/// </summary>
	byte[] m_SendBuffer = new byte[MaxUsbBufferSize];
	/// <summary>
	/// Holds the packet most recently read. Its contents are only valid until the next read, so
	/// ReadPacket returns a copy.
	/// </summary>
	readonly byte[] m_ReceivedBuffer = new byte[MaxUsbBufferSize];
	/// <summary>
	/// Guarded by locking on the queue itself. Equal commands are not enqueued twice.
	/// </summary>
	readonly Queue<IFirmwareCommand> m_CommandsQueue = new Queue<IFirmwareCommand>();
	int m_MaxRetries = 3;
	int m_MaxReadResponseError = 5;
	int m_MaxSendCmdTimeoutError = 5;
	int m_MaxWrongDataSizeError = 5;
	int m_MaxCommandMismatchError = 5;

	/// <summary>
	/// Serialises whole command exchanges in Execute with changes to the communication lock, so a
	/// lock is never swapped mid-exchange.
	/// </summary>
	readonly object m_LockObject = new object();
	/// <summary>
	/// Setting it asks the worker to stop. Dispose nulls it, which also makes StopTask true.
	/// </summary>
	AutoResetEvent m_ThreadStopEvent = new AutoResetEvent(false);
	CommunicationLock m_CommunicationLock;
	/// <summary>
	/// Status commands grouped by unique command id. One id can map to several commands, and each
	/// of their callbacks receives the response data.
	/// </summary>
	readonly IDictionary<uint, IList<IFirmwareCommand>> m_StatusCommands = new Dictionary<uint, IList<IFirmwareCommand>>();
	/// <summary>
	/// Set when the end packet of a get-all exchange is processed, and cleared by Open and whenever
	/// get-all is transmitted. Queued commands and polling wait for it.
	/// </summary>
	bool m_GetAllDone;
	/// <summary>
	/// False while a blocking (multi-packet or firmware-download) command is in progress.
	/// </summary>
	bool m_CanExecuteCommand;
	/// <summary>
	/// Filled directly from a change-count response by HandledChangesCountPacket and decremented
	/// once for each single-change request.
	/// </summary>
	short m_ChangesCount;
	/// <summary>
	/// When true, the next Execute first drains packets left over from before the open. It is set
	/// by Open and by a USB reopen.
	/// </summary>
	bool m_FirstExecutedCommandAfterOpen;
	Timer m_StatusUpdateTimer;
	/// <summary>
	/// TempLog writes only while this is positive. Open resets it to zero.
	/// </summary>
	int m_SuccessiveBadStatusPolls;
	int m_TotalReadResponseError;
	int m_TotalSendCmdTimeoutError;
	int m_TotalWrongDataSizeError;
	/// <summary>
	/// Caps response-mismatch warnings at m_MaxCommandMismatchError per Open.
	/// </summary>
	int m_CommandMismatchLoggedCount;
	/// <summary>
	/// Computed in Open as the sum of the three error limits, giving 15 with the defaults.
	/// </summary>
	int m_MaxFailedCmds;
	/// <summary>
	/// Counts command-specific firmware errors that were logged. Open does not reset it, so the cap
	/// applies across reopens.
	/// </summary>
	ushort m_TotalFailedCmds;
	Thread m_Thread;

		TimeSpan SleepTimeBetweenCommands { get; set; }

		/// <summary>
		/// Created when get-all is transmitted. ProcessPacket adds every dispatched response id to
		/// it, and LogNotUpdatedStatus compares it with the status commands.
		/// </summary>
		IList<uint> ResponsesFromGetAll { get; set; }

		public string UsbAddress
		{
			get { return DataProvider.UsbAddress; }
		}

		public TimeSpan DelayBeforeCheckResponse { get; set; }

		public TimeSpan IntervalToCheckResponse { get; set; }

		internal ICommunicationContext Context { get; set; }

		public bool CanExecuteCommand
		{
			get { return m_CanExecuteCommand; }
		}

		public IDataProvider DataProvider { get; private set; }

		public int MaxRetries
		{
			get { return m_MaxRetries; }
			set { m_MaxRetries = value; }
		}

		public int MaxReadResponseError
		{
			get { return m_MaxReadResponseError; }
			set { m_MaxReadResponseError = value; }
		}

		public int MaxSendCmdTimeoutError
		{
			get { return m_MaxSendCmdTimeoutError; }
			set { m_MaxSendCmdTimeoutError = value; }
		}

		public int MaxWrongDataSizeError
		{
			get { return m_MaxWrongDataSizeError; }
			set { m_MaxWrongDataSizeError = value; }
		}

		public int MaxFailedCmds
		{
			get { return m_MaxFailedCmds; }
			set { m_MaxFailedCmds = value; }
		}

		/// <summary>
		/// True when the last error packet carried a non-zero code. DoTasks then sends another
		/// error request on its next idle pass.
		/// </summary>
		bool MoreError { get; set; }

		bool StopTask
		{
			// Any one of closing, sending a disconnect command or disposing the stop event ends
			// the worker loop and skips further sends.
			get { return IsCommunicationClosed || SentDisconnectCommand || null == m_ThreadStopEvent; }
		}

		public bool IsCommunicationClosed { get; private set; }

		/// <summary>
		/// Any object that is not this class counts as closed, as does an instance whose send
		/// buffer is null.
		/// </summary>
		public static bool IsClosed(ICommunication iCommunication)
		{
			var communication = iCommunication as Communication;
			return communication == null || communication.SendBuffer == null || communication.IsCommunicationClosed;
		}

		public TimeSpan FirmwareDownloadResponseTimeout { get; set; }

		public TimeSpan ResponseTimeout { get; set; }

		protected byte[] SendBuffer
		{
			get { return m_SendBuffer; }
		}

		protected byte[] ReceivedBuffer
		{
			get { return m_ReceivedBuffer; }
		}

		Timer StatusUpdateTimer
		{
			// The first access creates the timer, subscribes OnTimeElapsed and starts it, so lock
			// expiry is checked every 500 ms from then on.
			get
			{
				if (m_StatusUpdateTimer == null)
				{
					m_StatusUpdateTimer = new Timer { Interval = m_DefaultStatusUpdateInterval };
					m_StatusUpdateTimer.Elapsed += OnTimeElapsed;
					m_StatusUpdateTimer.Start();
				}
				return m_StatusUpdateTimer;
			}
		}

		public CommunicationLock CommunicationLock
		{
			get { return m_CommunicationLock; }
			// Runs under m_LockObject, so assigning or clearing a lock waits for any command
			// exchange in progress.
			set
			{
				lock (m_LockObject)
				{
					if (m_CommunicationLock != value)
					{
						Action<CommunicationLockState> callback = null;
						// A lock that arrives without a permitted list receives the
						// calibration-allowed ids plus the status ids known at this moment. Status
						// commands added later are not included.
						if (value != null && value.PermittedCommands == null)
						{
							var permittedCommands = new List<uint>(s_AllowedCommmandsDuringCalibration);
							permittedCommands.AddRange(GetStatusCommandUniqueIds());
							value.PermittedCommands = permittedCommands;
						}
						// The old lock's callback is captured before the field is overwritten, so
						// clearing the lock still reports Finished to whoever set it.
						if (value == null) callback = m_CommunicationLock.Callback;
						m_CommunicationLock = value;
						if (callback != null) callback(CommunicationLockState.Finished);
					}
				}
			}
		}

		bool SentDisconnectCommand { get; set; }
		 
		/// <summary>
		/// The context is also handed to the provider, so both of them log and disconnect through
		/// the same context.
		/// </summary>
		public Communication(ICommunicationContext context, IDataProvider dataProvider)
		{
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            Context = context;
            DataProvider = dataProvider;
            DataProvider.Context = context;
		}

		/// <summary>
		/// Executes on the calling thread rather than through the queue, with a callback that sets
		/// an event once the response is handled. The callback fires only from the ack,
		/// firmware-download or end-of-multiple-response handlers. Any other response leaves the
		/// event unset, and the method then throws after the timeout. It returns true without
		/// sending when communication is already closed.
		/// </summary>
		public bool SendBlockingCommand<T>(IFirmwareCommandInfo firmwareCommand, T data, Action<byte[]> callback, bool disconnectCommand, TimeSpan timeout)
		{
			if (IsCommunicationClosed) return true;
			// Any blocking command overwrites this flag, so a later non-disconnect call clears it
			// again. A disconnect first drops leading upload commands from the queue, and then
			// passes checkStopTask false so that its own send is not skipped now that StopTask is
			// true.
			SentDisconnectCommand = disconnectCommand;
			if (disconnectCommand) RemoveFrontUploadCommands();
			using (var callbackEvent = new ManualResetEvent(false))
			{
				if (data == null)
				{
					Execute(FirmwareCommand.CreateCommand(firmwareCommand, buffer =>
						{
							if (callback != null) callback(buffer);
							callbackEvent.Set();
						}, CallbackTime.AfterReceived), !disconnectCommand);
				}
				else
				{
					Execute(FirmwareCommand.CreateCommand(firmwareCommand, data, buffer =>
						{
							if (callback != null) callback(buffer);
							callbackEvent.Set();
						}, CallbackTime.AfterReceived), !disconnectCommand);
				}
				// A timeout throws CommunicationException. The command may still have been written
				// to the device.
				if (!callbackEvent.WaitOne(timeout))
					throw new CommunicationException(
						string.Format(CultureInfo.CurrentCulture, Error.TimeoutToCompleteBlockingCommand, firmwareCommand));
				if (disconnectCommand) DriverHelper.DebugLog(Context, "sent disconnect, queued cmds = {0}", m_CommandsQueue.Count);
				return true;
			}
		}

		public bool Open()
		{
			// With the default limits this gives 5 + 5 + 5 = 15 logged command failures.
			m_MaxFailedCmds = MaxReadResponseError + MaxSendCmdTimeoutError + MaxWrongDataSizeError;
			m_ChangesCount = 0;
			SentDisconnectCommand = false;
			MoreError = false;

			// This first access also creates the timer. Only the lock-expiry timer runs here;
			// status polling is driven by the worker thread.
			StatusUpdateTimer.Start();
			m_SuccessiveBadStatusPolls = 0;
			m_TotalReadResponseError = 0;
			m_TotalSendCmdTimeoutError = 0;
			m_TotalWrongDataSizeError = 0;
			m_CanExecuteCommand = true;
			m_GetAllDone = false;
			m_FirstExecutedCommandAfterOpen = true;
			FirmwareDownloadResponseTimeout = s_DefaultFirmwareDownloadResponseTimeout;
			ResponseTimeout = s_DefaultResponseTimeout;

			m_CommandMismatchLoggedCount = 0;
		    
            m_Stopwatch.Reset();
            m_Stopwatch.Start();

		    var success = true;
			try
			{
				DataProvider.Open();
				// The worker starts only after this pause.
				Thread.Sleep(s_DelayBeforeStart);
				StartThread();
				// Reads the inter-command pause after the thread has started, so the worker's
				// first commands may use the previous value.
				GetSleepTimeBetweenCommands();
			}
			catch (SEHException e)
			{
				AuditException(AuditLevel.Error, e);
				Context.DisconnectDriver();
				success = false;
			}
			catch (Exception e)
			{
				AuditException(AuditLevel.Error, e);
				Context.DisconnectDriver();
				success = false;
			}
			// StartThread already cleared the flag, and this line sets it again when any step
			// failed.
			IsCommunicationClosed = !success;
			return success;
		}

		/// <summary>
		/// Setting IsCommunicationClosed before StopThread makes StopTask true, so the worker loop
		/// exits. The provider is closed in the finally block even when stopping the thread throws.
		/// Close can also run on the worker thread itself, from error handling, and StopThread then
		/// skips the join.
		/// </summary>
		public void Close()
		{
			try{
                if (m_StatusUpdateTimer != null)
                {
                    m_StatusUpdateTimer.Stop();
                }

                m_CommandsQueue.Clear();
                IsCommunicationClosed = true;

                StopThread();
            }
			catch (SEHException e){
                Context.DisconnectDriver();
                AuditException(AuditLevel.Error, e);
            }
			catch (Exception e) {
                Context.DisconnectDriver();
                AuditException(AuditLevel.Error, e);
            }
			finally
			{
				DataProvider.Close();
			}
		}

		/// <summary>
		/// Wraps the bare command info in a command with no callback. A command equal to one
		/// already queued is dropped.
		/// </summary>
		public void QueueCmd(IFirmwareCommandInfo firmwareCommand)
		{
			if (firmwareCommand == null) throw new ArgumentNullException("firmwareCommand");
			AddCmdToQueue(new FirmwareCommand(firmwareCommand));
		}

		public void QueueCmd(IFirmwareCommand command)
		{
			if (command == null) throw new ArgumentNullException("command");
			AddCmdToQueue(command);
		}

		void AddCmdToQueue(IFirmwareCommand command)
		{
			lock (m_CommandsQueue) // queue is not thread safe in .Net < 4.0
			{
				// The check and the enqueue happen under one lock, so two threads cannot both add
				// equal commands.
				if (!m_CommandsQueue.Any(commandInQueue => commandInQueue.Equals(command))) m_CommandsQueue.Enqueue(command);
			}
		}

		/// <summary>
		/// Removes only the leading run of upload commands and stops at the first non-upload or
		/// null entry. Upload commands later in the queue stay.
		/// </summary>
		void RemoveFrontUploadCommands()
		{
			lock (m_CommandsQueue) // queue is not thread safe in .Net < 4.0
			{
				while (m_CommandsQueue.Count > 0 && m_CommandsQueue.Peek() != null && CommunicationHelper.IsUploadCommand(m_CommandsQueue.Peek().FirmwareCommandInfo))
				{
					m_CommandsQueue.Dequeue();
				}
			}
		}

		/// <summary>
		/// Returns false when the write was short. After a complete write, a callback registered
		/// for AfterSent is invoked with null, so it never receives response data.
		/// </summary>
		public bool SendCommand(IFirmwareCommand command)
		{
			if (!TransmitCommand(command))
				return false;
			if (!HasCallbackAfterSent(command))
				return true;
			command.DeviceCallback(null);
			return true;
		}

		void CreateThread()
		{
			// A Thread object can be started only once. StopThread therefore nulls the field and
			// StartThread creates a fresh thread on the next Open.
			m_Thread = new Thread(ThreadProcedure)
                           {
                               Name = string.Format(CultureInfo.InvariantCulture, s_WorkerThreadNameFormat, DataProvider.ProductName)
                           };
		}

		void StartThread()
		{
			if (m_Thread == null) CreateThread();
			m_ThreadStopEvent.Reset();
			m_Thread.Start();
            IsCommunicationClosed = false;
		}

		/// <summary>
		/// Signals the stop event and joins for up to 2 s. If that fails it aborts the thread and
		/// joins for another 2 s, and the message reports the total of 2 * 2 = 4 seconds. When
		/// called from the worker itself it only drops the reference, because a thread cannot join
		/// itself.
		/// </summary>
		void StopThread()
		{
			if (m_Thread == null) return;
			m_ThreadStopEvent.Set();
			if (m_Thread != Thread.CurrentThread)
			{
				if (!m_Thread.Join(s_DefaultStopThreadTimeout))
				{
					DriverHelper.DebugLog(Context, "Aborting communication thread");
					m_Thread.Abort();
					if (!m_Thread.Join(s_DefaultStopThreadTimeout))
					{
						string message = String.Format(CultureInfo.CurrentCulture, 
							"Communication thread could be terminated after {0} seconds", 
							2 * s_DefaultStopThreadTimeout.Seconds);
						DriverHelper.DebugLog(Context, message);
					}
					else
					{
						string message = String.Format(CultureInfo.CurrentCulture, 
							"Communication thread terminates after {0} seconds", 
							s_DefaultStopThreadTimeout.Seconds);
						DriverHelper.DebugLog(Context,message);
					}
					m_Thread = null;
				}
				else
				{
					DriverHelper.DebugLog(Context, "Communication thread terminates.");
				}
			}
			m_Thread = null;
		}

		/// <summary>
		/// Each iteration waits 1 ms on the stop event and then runs DoTasks, so the loop polls
		/// continuously. Exceptions are audited and the loop carries on. An abort is reset so the
		/// loop can re-check StopTask and leave normally.
		/// </summary>
		protected void ThreadProcedure()
		{
			while (!StopTask)
			{
				if (m_ThreadStopEvent.WaitOne(1)) break;
				try
				{
					DoTasks();
				}
				catch (ThreadAbortException e) // may be raised by Thread.Abort
				{
					Thread.ResetAbort();
					DriverHelper.DebugLog(Context, e.Message);
				}
				catch (Exception e)
				{
					AuditException(AuditLevel.Error, e);
				}
			}
		}

		/// <summary>
		/// Rebuilds the id-to-commands map from the context's symbol groups. Groups that are null,
		/// or whose StatusCommands is null, are skipped and logged. Holding the lock keeps
		/// HandleCallbacksForResponse from dispatching against a half-built map.
		/// </summary>
		public void UpdateStatusCommandCollection()
		{
			lock (m_StatusCommands)
			{
				m_StatusCommands.Clear();
				foreach (var symbolGroup in Context.CmSymbolGroups)
				{
					if (symbolGroup != null && symbolGroup.StatusCommands != null)
					{
						foreach (var command in symbolGroup.StatusCommands)
						{
							var id = command.FirmwareCommandInfo.UniqueCommandId;
							if (!m_StatusCommands.ContainsKey(id)) m_StatusCommands[id] = new List<IFirmwareCommand>();
							m_StatusCommands[id].Add(command);
						}
					}
					else
					{
						DriverHelper.DebugLog(Context, "Assert: either symbol group or its StatusCommands is null");
					}
				}
				DriverHelper.DebugLog(Context, "Complete GetStatusCommands");
			}
		}

		/// <summary>
		/// Returns the live Keys view of the map, not a copy. The lock only covers taking the
		/// reference, so callers must copy it straight away, as the CommunicationLock setter does.
		/// </summary>
		IEnumerable<uint> GetStatusCommandUniqueIds()
		{
			IEnumerable<uint> list;
			lock (m_StatusCommands)
			{
				list = m_StatusCommands != null ? m_StatusCommands.Keys : null;
			}
			return list;
		}

		/// <summary>
		/// Close runs before the stop event is disposed and nulled, so the worker has already been
		/// signalled. The timer handler is detached before the timer is disposed.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Close();
				m_ThreadStopEvent.Close();
				m_ThreadStopEvent = null;
                if (m_StatusUpdateTimer != null)
                {
                    m_StatusUpdateTimer.Elapsed -= OnTimeElapsed;
                    m_StatusUpdateTimer.Close();
                    m_StatusUpdateTimer.Dispose();
                    m_StatusUpdateTimer = null;
                }

                DataProvider.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region private

		/// <summary>
		/// First drains the queue while nothing blocks, pausing SleepTimeBetweenCommands between
		/// commands and returning if the stop event fires during a pause. When the queue is empty
		/// and get-all has finished, it polls. With no pending changes and at least 500 ms since
		/// the last poll, it sends change count. If the answer is 3, the next three passes each
		/// send one single-change request, counting 3, 2, 1, 0, before the next change-count poll.
		/// </summary>
		void DoTasks()
		{
			IFirmwareCommand command;
			while (!StopTask && TryGetNextCommand(out command))
			{
                // Clears m_CanExecuteCommand before a blocking command is sent, so
                // TryGetNextCommand hands out nothing more until it completes.
                CheckBlockingExecution(command);
				Execute(command);

				if (StopTask || m_ThreadStopEvent.WaitOne(SleepTimeBetweenCommands))
				    return;
			}

			if (!StopTask && m_CanExecuteCommand && m_GetAllDone)
			{
				var postChangesCountCommand = false;
			    // The stopwatch is stopped to read it and restarted in the else branch, so elapsed
			    // time keeps adding up across passes until a poll resets it.
			    m_Stopwatch.Stop();
				if (m_ChangesCount == 0 && m_Stopwatch.ElapsedMilliseconds >= m_DefaultStatusUpdateInterval)
				{
             	    m_Stopwatch.Reset();
                    m_Stopwatch.Start();
					Execute(ChangesCountCommand);
					postChangesCountCommand = true;
				}
				else
				{
					m_Stopwatch.Start();
					if (m_ChangesCount > 0)
					{
						Execute(SingleChangeCommand);
						m_ChangesCount--;
					}
				}
				// An error request follows every change-count poll, and also follows any pass in
				// which the previous error packet reported a non-zero code.
				if (postChangesCountCommand || MoreError)
				{
					Execute(GetErrorCommand);
				}
			}
		}

		/// <summary>
		/// Runs once after each open or reopen. It reads leftover packets with the 500 ms sync
		/// timeout and processes them against the current command with mismatch checks off,
		/// stopping at the first timeout. That timeout is not counted as an error. A leftover
		/// end-of-multiple-response packet processed here can set m_CanExecuteCommand again.
		/// </summary>
		void CheckSyncCommands(IFirmwareCommand command)
		{
            /*Read any packets for any uncompleted commands that were sent after last open of this instance*/
			if (m_FirstExecutedCommandAfterOpen)
			{
				byte[] readPacket;
				int count = 0;
                while (ReadPacket(command, out readPacket, s_SyncResponseTimeout))
				{
					ProcessPacket(command, readPacket, false);
					Context.AuditMessage(s_DebugLevel, String.Format(CultureInfo.CurrentCulture, "### Sync ProcessPacket for cmd = {0}", command));
					if (StopTask || m_ThreadStopEvent.WaitOne(0)) break;
					count++;
				}
				Context.AuditMessage(s_DebugLevel, String.Format(CultureInfo.CurrentCulture, "### Sync ReadPacketCount = {0}", count));
				m_FirstExecutedCommandAfterOpen = false;
			}
		}

		/// <summary>
		/// Blocking means multi-packet or firmware-download, and such a command stops the queue
		/// until its completion handler runs.
		/// </summary>
		void CheckBlockingExecution(IFirmwareCommand command)
		{
			if (BlockingExecutionCommand(command))
			{
                m_CanExecuteCommand = false;
			    Context.AuditMessage(s_DebugLevel,
			                         string.Format(CultureInfo.CurrentCulture, "+++ BlockingExecutionCommand cmd = {0}, m_CanExecuteCommand = {1}", command,
			                                       m_CanExecuteCommand));
			}
		}

		/// <summary>
		/// Called on a timer thread every 500 ms. The setter waits on m_LockObject, so an expired
		/// lock is released only between command exchanges.
		/// </summary>
		void OnTimeElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
            if (CommunicationLock != null && CommunicationLock.HasLockTimeElapsed)
            {
                CommunicationLock = null;
            }
		}

		/// <summary>
		/// While a lock is set, only its lock command (which reports Locked) and the permitted
		/// commands go through, and anything else reports Ignored and returns false. Under
		/// m_LockObject it reopens a closed USB link, drains stale packets, sends, pauses, and then
		/// reads. A single-response packet is processed after the lock is released. SEH exceptions
		/// close communication and disconnect the driver, while other exceptions only return false.
		/// </summary>
		bool Execute(IFirmwareCommand command, bool checkStopTask)
		{
			if (m_CommunicationLock != null)
			{
				// LockCommandId is supposed to be set when Calibration Enable/Disable command is sent, in which case we should allow it to complete
				if (command.FirmwareCommandInfo.UniqueCommandId == m_CommunicationLock.LockCommandId)
				{
					m_CommunicationLock.Callback(CommunicationLockState.Locked);
				}
				else if (!m_CommunicationLock.CanExecuteCommand(command))
				{
					m_CommunicationLock.Callback(CommunicationLockState.Ignored);
					Context.AuditMessage(VerboseAuditLevels.Audit0, string.Format(CultureInfo.CurrentCulture, "Ignored command id = {0:x}", command.FirmwareCommandInfo.CommandId));
					return false;
				}
			}
            
            var success = false;
            byte[] readPacket = null;
			try
			{
                lock (m_LockObject)
				{
                    CheckBlockingExecution(command);
					var executionTimes = 0;
					
					// Disconnect commands pass checkStopTask false, so they still go out after
					// StopTask has become true.
					if (!StopTask || !checkStopTask)
					{
						if (!DataProvider.IsOpenUsb())
						{
							DataProvider.ReOpen();
							m_FirstExecutedCommandAfterOpen = true;
							TempLog("### After ReOpen IsOpenUsb = {0}", DataProvider.IsOpenUsb());
						}
						CheckSyncCommands(command);
                        success =  SendCommand(command);
						// If the stop event is signalled during the pause, nothing is read and the
						// result of the send alone is returned.
						if (success && m_ThreadStopEvent != null && m_ThreadStopEvent.WaitOne(SleepTimeBetweenCommands) == false)
						{
							if (IsMultipleResponsesCommand(command.FirmwareCommandInfo))
							{
								// Reads until an end packet sets m_CanExecuteCommand again, a read
								// times out or fails, or a stop is requested. Each packet is
								// processed inside this loop.
								while (!m_CanExecuteCommand)
								{
                                    if (!ReadPacket(command, out readPacket))
                                    {
                                        break;
                                    }
                                    ProcessPacket(command, readPacket);
									if (StopTask || m_ThreadStopEvent.WaitOne(0))
									{
										break;
									}
								}
                                // These packets were already processed in the loop, so clearing
                                // the reference prevents a second processing below.
                                readPacket = null;
							}
							else
							{
                                success = ReadPacket(command, out readPacket);
							}
						}
						executionTimes++;
					}
				}

			    if (readPacket != null)
			    {
			        // A packet shorter than the length header throws here and is caught below as a
			        // failed command.
			        if (readPacket.Length >= CommunicationHelper.LengthBytes)
			        {
                        success = ProcessPacket(command, readPacket);
			        }
			        else
			        {
			            throw new CommunicationException();
			        }
			    }

			}
			catch (SEHException e)
			{
				AuditException(AuditLevel.Error, e);
				Close();
				Context.DisconnectDriver();
                success = false;
			}
			catch (Exception e)
			{
				AuditException(AuditLevel.Message, e);
				success = false;
			}
			return success;
		}

		public bool Execute(IFirmwareCommand command)
		{
		    // Returns false without sending when communication is closed.
		    return !IsCommunicationClosed && Execute(command, true);
		}

		/// <summary>
		/// Hands out a command only when no blocking command is running and get-all has finished.
		/// Until then queued commands stay queued.
		/// </summary>
		bool TryGetNextCommand(out IFirmwareCommand command)
		{
			var result = false;
			command = null;
			lock (m_CommandsQueue) // queue is not thread safe in .Net < 4.0
			{
				if (m_CanExecuteCommand && m_CommandsQueue.Count > 0 && m_GetAllDone)
				{
					command = m_CommandsQueue.Dequeue();
					result = true;
				}
			}
			return result;
            }

        /// <summary>
        /// Builds the packet in the send buffer and writes it. Sending get-all first resets the
        /// response tracking and m_GetAllDone. A short write counts as a wrong-size error, and
        /// every failed write also counts as a send-timeout error. A complete write resets the
        /// send-timeout count.
        /// </summary>
        bool TransmitCommand(IFirmwareCommand command)
        {
			// finish the host to device packet and save the checksum
            var length = CommunicationHelper.CreateHostToDevicePacket(command, ref m_SendBuffer);
			var sent = false;
            uint writeSize = 0;
			var packetSent = new byte[length];
			Array.Copy(SendBuffer, 0, packetSent, 0, length);
			if (IsGetAllCommand(command))
			{
				ResponsesFromGetAll = new List<uint>();
				m_GetAllDone = false;
			}
			DataProvider.Write(SendBuffer, length, ref writeSize);
			if (writeSize < length)
			{
				LogCommunicationError(command, AuditLevel.Message, ref m_TotalWrongDataSizeError, 
				                      MaxWrongDataSizeError,
				                      Error.WrongDataSizeToRead, Error.MaxWrongDataSizeErrorReached, false);
				if (writeSize == 0)
				{
					DriverHelper.DebugLog(Context,
						              "Command ({0}): DataProvider.Write returns 0. If this happens in simulation mode, check whether emulation handler or status commands are missing",
						              command);
				}
			}
			else
			{
				sent = true;
				m_TotalSendCmdTimeoutError = 0;
			}
			if (sent == false)
			{
				LogCommunicationError(command, AuditLevel.Error,
				                      ref m_TotalSendCmdTimeoutError,
				                      MaxSendCmdTimeoutError,
				                      Error.TimeoutToSendCommand, Error.MaxTimeoutToSendCommand, true);
			}
			return sent;
		}

        /// <summary>
        /// Raises the counter on every call but logs only while it is within the limit. When it
        /// reaches the limit exactly, it logs the limit message and optionally closes and
        /// disconnects. With a limit of 5, the fifth failure disconnects and later ones are silent.
        /// Callers reset the counter on success.
        /// </summary>
        void LogCommunicationError(IFirmwareCommand command, AuditLevel auditLevel, ref int totalTimeoutError, 
			int maxTimeoutError, string errorMessage, string maxErrorMessage, bool disconnectDriver)
        {
            totalTimeoutError++;
            if (totalTimeoutError <= maxTimeoutError)
            {
                Context.AuditMessage(auditLevel, string.Format(CultureInfo.CurrentCulture, errorMessage, command));
                if (totalTimeoutError == maxTimeoutError)
                {
                    Context.AuditMessage(auditLevel, string.Format(CultureInfo.CurrentCulture, maxErrorMessage, maxTimeoutError));
					if (disconnectDriver)
					{
						Close();
						Context.DisconnectDriver();
					}
                }
            }
        }

        internal bool ReadPacket(IFirmwareCommand sentCommand, out byte[] readPacket)
        {	
            // Download commands wait up to 15 s by default, and everything else 8 s.
            return ReadPacket(sentCommand, out readPacket, IsFirmwareDownloadCommand(sentCommand.FirmwareCommandInfo)
                        ? FirmwareDownloadResponseTimeout
                        : ResponseTimeout);
        }

        /// <summary>
        /// Reads the length header, takes the total length from it and then reads the remaining
        /// total minus 2 bytes, and accepts the result if its last byte is the delimiter. A header
        /// that alone is an end-of-multiple-response marker is accepted as is. A short header read
        /// just loops until the time limit, so the timeout bounds the number of header attempts.
        /// </summary>
        internal bool ReadPacket(IFirmwareCommand sentCommand, out byte[] readPacket, TimeSpan timeoutTimeSpan)
        {

            if (DataProvider == null)
            {
                throw new InvalidOperationException("Attempt to write to closed emulator");
            }

            readPacket = null;
            var receivedPacket = false;
            uint readBytes = 0;
            var packet = new Byte[CommunicationHelper.LengthBytes];
            int waitMaxMs = (int)timeoutTimeSpan.TotalMilliseconds;
            
            Stopwatch sw = Stopwatch.StartNew();
            while (!receivedPacket && sw.ElapsedMilliseconds < waitMaxMs)
            {
                var readTime = DataProvider.Read(packet, CommunicationHelper.LengthBytes, ref readBytes);
                // The length is taken from the header buffer even after a short read. It is only
                // used once the full header has arrived.
                var totalBytes = CommunicationHelper.GetPacketLength(packet);
                LogLongTimeToRead(readTime, packet, totalBytes);
            	
                if (readBytes == CommunicationHelper.LengthBytes)
                {
                    Array.Copy(packet, 0, m_ReceivedBuffer, 0, packet.Length);
                    if (CommunicationHelper.IsEndOfGetMultipleResponse(m_ReceivedBuffer))
                    {
                        receivedPacket = true;
                    }
                    else
                    {
                        readBytes = 0;

                        var packet2 = new Byte[totalBytes - 2];
                        readTime = DataProvider.Read(packet2, unchecked((uint)(totalBytes - 2)), ref readBytes);
                        if (readBytes == packet2.Length)
                        {
                            // A negative remainder means the packet exceeds the buffer. This is
                            // logged, and the copies below are clipped to the buffer size.
                            int bufferRemaining = m_ReceivedBuffer.Length - packet.Length - packet2.Length;
                            if (bufferRemaining < 0)
                            {
                                Context.AuditMessage(AuditLevel.Message,
                                    String.Format(CultureInfo.CurrentCulture, Error.AllocatedBufferShort, Math.Abs(bufferRemaining), packet2.Length));
                            }
                            Array.Copy(packet2, 0, m_ReceivedBuffer, packet.Length, Math.Min(m_ReceivedBuffer.Length - packet.Length, packet2.Length));

                            var allPackets = new Byte[totalBytes];
                            Array.Copy(m_ReceivedBuffer, 0, allPackets, 0, Math.Min(m_ReceivedBuffer.Length, totalBytes));
                            LogLongTimeToRead(readTime, allPackets, totalBytes);

                            // Only the last byte is checked. A bad delimiter returns false at once
                            // without counting a read error.
                            if (CheckPacketDelimiter(allPackets))
                            {
                                receivedPacket = true;
                                m_TotalReadResponseError = 0;
                            }
                            else
                            {
                                Context.AuditMessage(AuditLevel.Message,
                                                     String.Format(CultureInfo.CurrentCulture,
                                                                   Error.InvalidPacketDelimiter,
                                                                   totalBytes/16, totalBytes%16,
                                                                   BitConverter.ToString(allPackets).Substring(0, Math.Min(s_MaxBytesLogged, allPackets.Length))));
                                // This returns false with readPacket still null, so callers see
                                // a failed read. The read-error counter is not reset in this case.
                                return false;
                            }
                        }
                        /* readBytes == 0 can happen if read data from USB only partly complete
                         * If timeout exceeds, LogCommunicationError will log the timeout */
                        else if (readBytes != 0)
                        {
                            LogCommunicationError(sentCommand, AuditLevel.Message,
                                ref m_TotalWrongDataSizeError, MaxWrongDataSizeError,
                                Error.WrongDataSizeToRead, Error.MaxWrongDataSizeErrorReached, false);
                            return false;
                        }
                    }
                }
            }
			
            // The size is read again from the shared buffer's header, and the packet is copied out
            // so the caller is unaffected by the next read.
            if (receivedPacket)
			{
				var size = CommunicationHelper.GetPacketLength(m_ReceivedBuffer);
				readPacket = new Byte[size];
                Array.Copy(m_ReceivedBuffer, 0, readPacket, 0, size);
			}
            else if (timeoutTimeSpan != s_SyncResponseTimeout)
            {
				LogCommunicationError(sentCommand, AuditLevel.Message,
					ref m_TotalReadResponseError, MaxReadResponseError,
					Error.TimeoutToReadResponse, Error.MaxTimeoutToReceiveResponse, false);
			}
			return receivedPacket;
		}

		/// <summary>
		/// An end marker sets m_CanExecuteCommand again and fires an AfterReceived callback with
		/// null. For get-all it also marks get-all done and restarts the polling stopwatch, so the
		/// first change-count poll comes 500 ms later.
		/// </summary>
		bool HandledEndOfMultipleResponses(IFirmwareCommand sentCommand, byte[] packet)
		{
			if (CommunicationHelper.IsEndOfGetMultipleResponse(packet))
			{
				m_CanExecuteCommand = true;
				if (HasCallbackAfterReceived(sentCommand)) sentCommand.DeviceCallback(null);
			    Context.AuditMessage(s_DebugLevel, "+++ End of multiple packets m_CanExecuteCommand = true");
				if (IsGetAllCommand(sentCommand)) 
				{
					m_GetAllDone = true;
					m_Stopwatch.Reset();
					m_Stopwatch.Start(); // start timer for sending SingleChangeCommands and ErrorCommands
				}
				return true;
			}
			return false;
		}

		[Conditional("DEBUG")]
		void SimulatePacket()
		{
		}

		/// <summary>
		/// Only multi-part reads whose first two bytes are not both zero and whose reported read
		/// time exceeds 100 are logged. A header-only buffer has length LengthBytes and is skipped.
		/// The whole message is cut to 32 characters.
		/// </summary>
		void LogLongTimeToRead(long waitMax, Byte[] bytes, int totalBytes)
		{
			if (bytes.Length != CommunicationHelper.LengthBytes && (bytes[0] != 0 || bytes[1] != 0) && waitMax > s_LogTimeout)
			{
				var message = String.Format(CultureInfo.CurrentCulture, Error.ReadPacketWaitOverlimit, waitMax,
					totalBytes / 16, totalBytes % 16, BitConverter.ToString(bytes));
				Context.AuditMessage(s_DebugLevel, message.Substring(0, Math.Min(message.Length, s_MaxBytesLogged)));
			}
		}

		/// <summary>
		/// Debug builds only. After get-all it logs every status id that no get-all response
		/// updated, skipping groups made up only of upload-data or error commands, and then
		/// discards the tracking list.
		/// </summary>
		[Conditional("DEBUG")]
		internal void LogNotUpdatedStatus(IFirmwareCommand sentCommand)
		{
			if (IsGetAllCommand(sentCommand))
			{
				foreach (KeyValuePair<uint, IList<IFirmwareCommand>> keyValuePair in m_StatusCommands)
				{
					if (!ResponsesFromGetAll.Contains(keyValuePair.Key) &&
					    NeedToLogCommand(keyValuePair.Value) && keyValuePair.Value.Count > 0)
					{
						Context.AuditMessage(s_DebugLevel, String.Format(CultureInfo.CurrentCulture,
						                                                 "GetAll: no state update for command: {0}", keyValuePair.Value[0]));
					}
				}
				ResponsesFromGetAll = null;
			}
		}

        internal void LogMessage(string message)
        {
            LogMessage(s_DebugLevel, message);
		}

        /// <summary>
        /// Writes the message both to the driver debug log and to the context audit.
        /// </summary>
        internal void LogMessage(AuditLevel level, string message)
		{
			DriverHelper.DebugLog(Context, message);
			Context.AuditMessage(level, message);
		}

		/// <summary>
		/// True when at least one command in the group is neither upload-data nor the get error
		/// command. An empty group gives false.
		/// </summary>
		bool NeedToLogCommand(IList<IFirmwareCommand> commands)
		{
			foreach (IFirmwareCommand command in commands)
			{
				if (command.FirmwareCommandInfo.CommandType != CommandType.UploadData && command.Equals(GetErrorCommand)==false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Handlers are tried in a fixed order: end marker, parse, rejection of type None, error,
		/// change count, firmware download, ack. Error packets are claimed first, so they are never
		/// dispatched as status data. The download handler judges by the sent command, so any
		/// response to a download, including an ack, is consumed there.
		/// </summary>
		internal bool ProcessPacket(IFirmwareCommand sentCommand, Byte[] packet, bool checkMismatching = true)
		{
			if (HandledEndOfMultipleResponses(sentCommand, packet)) return true;
			var receivedCommand = FirmwareCommand.FromBytes(packet);
			if (receivedCommand.FirmwareCommandInfo.CommandType == CommandType.None)
			{
				Context.AuditMessage(AuditLevel.Message, String.Format(CultureInfo.CurrentCulture, Error.CommandTypeNone, sentCommand));
				return false;
			}

			if (HandledErrorPacket(sentCommand, receivedCommand, packet) || 
				HandledChangesCountPacket(receivedCommand) ||
				HandledFirmwareDownload(sentCommand, receivedCommand) ||
				HandledAckPacket(sentCommand, receivedCommand))
				return true;

			// A mismatch is only logged. Dispatch continues by the received command's id
			// regardless.
			CheckResponseMatching(sentCommand, receivedCommand, checkMismatching);
			var uniqueId = receivedCommand.FirmwareCommandInfo.UniqueCommandId;
			if (ResponsesFromGetAll != null) ResponsesFromGetAll.Add(uniqueId);

			HandleCallbacksForResponse(uniqueId, sentCommand, receivedCommand, receivedCommand.CommandData);
			return true;
		}

		/// <summary>
		/// Calls the callback of every status command registered under the id. One callback
		/// throwing is audited as a warning and does not stop the others. The map lock is held
		/// during callbacks, so a rebuild waits for them.
		/// </summary>
		void HandleCallbacksForResponse(uint uniqueId, IFirmwareCommand sentCommand, IFirmwareCommand receivedCommand, byte[] data)
		{
			lock (m_StatusCommands)
			{
				if (m_StatusCommands.ContainsKey(uniqueId))
				{
					foreach (var command in m_StatusCommands[uniqueId])
					{
						if (command.DeviceCallback != null)
						{
							try
							{
								command.DeviceCallback(data);
							} catch (Exception e)
							{
								var message = String.Format(CultureInfo.CurrentCulture, Error.ResponseHandlerException, command, sentCommand, e.Message);
                                AuditException(AuditLevel.Warning, e);
								Context.AuditMessage(AuditLevel.Warning, message);
							}
						}
					}
				}
			}
		}

		bool HandledAckPacket(IFirmwareCommand sentCommand, IFirmwareCommand receivedCommand)
		{
			// An AfterReceived callback on the sent command receives null, not the ack bytes.
			if (receivedCommand != null && DriverHelper.ArrayEquals(AckBytes, receivedCommand.CommandData))
			{
				if (HasCallbackAfterReceived(sentCommand)) sentCommand.DeviceCallback(null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Claims any response while the sent command is a firmware download. The callback receives
		/// the ASCII name of the received command. Without a callback the response is still
		/// consumed and only logged. End download sets m_CanExecuteCommand again.
		/// </summary>
		bool HandledFirmwareDownload(IFirmwareCommand sentCommand, IFirmwareCommand receivedCommand)
		{
			var info = receivedCommand.FirmwareCommandInfo;
			if (IsFirmwareDownloadCommand(sentCommand.FirmwareCommandInfo))
			{
				if (IsEndFirmwareDownloadCommand(sentCommand.FirmwareCommandInfo))
				{
					m_CanExecuteCommand = true;
					Context.AuditMessage(s_DebugLevel, "+++ IsEndFirmwareDownloadCommand m_CanExecuteCommand = true");
				}
				if (HasCallbackAfterReceived(sentCommand))
				{
					sentCommand.DeviceCallback(Encoding.ASCII.GetBytes(info.CommandName));
					return true;
				}
				DriverHelper.DebugLog(Context, "Error: invalid response for {0}", receivedCommand);
				return true;
			}
			return false;
		}

		bool HandledChangesCountPacket(IFirmwareCommand command)
		{
            // TryConvertToValue writes straight into m_ChangesCount, so a recognised change-count
            // response replaces any pending count.
            if (command.FirmwareCommandInfo.Equals(ChangesCountCommand.FirmwareCommandInfo) 
                && ByteConverterHelper.TryConvertToValue(command.CommandData, out m_ChangesCount))
			{
				return true;
			}
			return false;
		}
		 
		/// <summary>
		/// Skips the check for multi-packet commands and for single-change requests, whose
		/// responses carry other ids, and after m_MaxCommandMismatchError warnings (5 by default)
		/// since the last Open.
		/// </summary>
		bool CheckResponseMatching(IFirmwareCommand sentCommand, IFirmwareCommand receivedCommand, bool checkMismatching)
		{
			var result = true;
			if (checkMismatching && m_CommandMismatchLoggedCount < m_MaxCommandMismatchError &&
				!ProcessingMultipleResonsesCommand(sentCommand) && // it's expected that multiple packets will not match, don't bother checking
				!sentCommand.Equals(SingleChangeCommand) && // required GetSingleChanged is different from the response
                receivedCommand.FirmwareCommandInfo.UniqueCommandId != sentCommand.FirmwareCommandInfo.UniqueCommandId)
			{
				var message = String.Format(CultureInfo.CurrentCulture, Error.ProcessedResponseMismatch, receivedCommand, sentCommand);
				Context.AuditMessage(AuditLevel.Warning, message);
				m_CommandMismatchLoggedCount++;
				result = false;
			}
			return result;
		}

		bool IsGetAllCommand(IFirmwareCommand command)
		{
			return command != null && MultiplePacketsCommands[MultiplePacketsType.GetAll].Equals(command.FirmwareCommandInfo);
		}

		public static bool IsUploadDataCommand(IFirmwareCommandInfo command)
		{
			return CommunicationHelper.UploadDataCommands.Values.Any(cmd => cmd.Equals(command));
		}

		static bool IsFirmwareDownloadCommand(IFirmwareCommandInfo command)
		{
			return FirmwareDownloadCommands.Values.Any(cmd => cmd.Equals(command));
		}

		static bool IsEndFirmwareDownloadCommand(IFirmwareCommandInfo command)
		{
			return command.Equals(FirmwareDownloadCommands[FirmwareDownloadCmd.End]);
		}

		public static bool IsMultipleResponsesCommand(IFirmwareCommandInfo command)
		{
			return MultiplePacketsCommands.Values.Any(cmd => cmd.Equals(command));
		}

		bool ProcessingMultipleResonsesCommand(IFirmwareCommand sentCommand)
		{
			return sentCommand != null && MultiplePacketsCommands.Values.Contains(sentCommand.FirmwareCommandInfo);
		}

		bool HasCallbackAfterSent(IFirmwareCommand sentCommand)
		{
			return sentCommand.DeviceCallback != null && sentCommand.CallbackTime == CallbackTime.AfterSent;
		}

		bool HasCallbackAfterReceived(IFirmwareCommand sentCommand)
		{
			return sentCommand.DeviceCallback != null && sentCommand.CallbackTime == CallbackTime.AfterReceived;
		}

		/// <summary>
		/// Any packet typed Error is consumed. Code 0 clears MoreError. Codes above 9990 are
		/// command-specific and logged up to MaxFailedCmds times, after which they go to the debug
		/// log only. Codes from 1 to 9990 are forwarded as the whole packet, not only its data, to
		/// the get error status callbacks.
		/// </summary>
		bool HandledErrorPacket(IFirmwareCommand sentCommand, IFirmwareCommand receivedCommand, byte[] packet)
		{
			if (CommunicationHelper.GetCommandType(packet) == CommandType.Error)
			{
				var firmwareError = CommunicationHelper.FromBytes(packet);
				MoreError = (firmwareError.Code != 0);
				if (MoreError)
				{
					if (firmwareError.Code > s_CommandErrorCodeStart) // end of list of generic errors
					{
						var errorMessage = Common.DriverHelper.GetErrorMessage((ResponseError)(firmwareError.Code - s_CommandErrorCodeStart));
						if (m_TotalFailedCmds < MaxFailedCmds)
						{
							m_TotalFailedCmds++;
							Context.AuditMessage(AuditLevel.Message, String.Format(CultureInfo.CurrentCulture,
							                                                     Error.ExecuteCommandError2, sentCommand, errorMessage));
							if (m_TotalFailedCmds == MaxFailedCmds)
							{
								var errorMessage1 = String.Format(CultureInfo.CurrentCulture, Error.MaxFailedCmdsReached, MaxFailedCmds);
								Context.AuditMessage(AuditLevel.Message, errorMessage1);
							}
						}
						else
						{
							DriverHelper.DebugLog(Context, "Error: {0} (command related error not logged due to over {1})", errorMessage,
							                      MaxFailedCmds);
						}
					}
					else
					{
						HandleCallbacksForResponse(s_GetErrorCommandUniqueId, sentCommand, receivedCommand, packet);
					}
				}
				return true;
			}
			return false;
		}

		bool CheckPacketDelimiter(byte[] packet)
		{
			return (packet[packet.Length - 1] == CommunicationHelper.PacketDelimiter);
		}

		bool BlockingExecutionCommand(IFirmwareCommand command)
		{
			return BlockingExecutionCommand(command.FirmwareCommandInfo);
		}

		/// <summary>
		/// These are exactly the commands that stop the queue until a completion handler runs.
		/// </summary>
		bool BlockingExecutionCommand(IFirmwareCommandInfo commandInfo)
		{
			return IsMultipleResponsesCommand(commandInfo) || IsFirmwareDownloadCommand(commandInfo);
		}

		/// <summary>
		/// Reads a per-product registry value in milliseconds. A value that cannot be unboxed as
		/// int throws and falls back to 1 ms. A missing key leaves the current pause unchanged.
		/// </summary>
		void GetSleepTimeBetweenCommands()
		{
			try
			{
				object sleepMs = null;
				if (SharedHelper.TryGetRegistryKeyValue(DataProvider.ProductName,  
						s_SleepTimeBetweenCommandsKey, ref sleepMs))
				{				
					SleepTimeBetweenCommands = TimeSpan.FromMilliseconds((int)sleepMs);
				}
			}
			catch (Exception)
			{
				SleepTimeBetweenCommands = TimeSpan.FromMilliseconds(s_SleepTimeBetweenCommandsDefault);
			}
		}

		/// <summary>
		/// The message goes to the given level and the stack trace to the debug level.
		/// </summary>
		void AuditException(AuditLevel level, Exception e)
		{
			Context.AuditMessage(level, e.Message);
			Context.AuditMessage(s_DebugLevel, e.StackTrace);
		}

	    void TempLog(string format, params object[] args)
	    {
	        // Writes only while m_SuccessiveBadStatusPolls is positive, and Open resets it to
	        // zero.
	        if (m_SuccessiveBadStatusPolls > 0)
	        {
	            Context.AuditMessage(s_DebugLevel, String.Format(CultureInfo.CurrentCulture, format, args));
	        }
	    }
		#endregion
	}
}
