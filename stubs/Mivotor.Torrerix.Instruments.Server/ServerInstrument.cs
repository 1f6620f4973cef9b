// Stand-in for one instrument of the instrument server (the IWcfInstrument side): it keeps the
// sequence queue with the transient sequence, its injections and methods, runs the queue through
// the stages of each injection when started, raises the DX control events in order, records
// signal points while an injection runs and keeps an online audit trail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using Mivotor.InstrumentServerInterfaces;
using AuditLevel = Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel;
using Mivotor.Torrerix.Instruments.Client;
using Mivotor.Torrerix.Instruments.Server.Interfaces;

namespace Mivotor.Torrerix.Instruments.Server
{
    public class ServerInstrument : IWcfInstrument
    {
        private static readonly double[] s_Wavelengths = Enumerable.Range(0, 11).Select(i => 200.0 + 20 * i).ToArray();
        private readonly object m_Lock = new object();
        private readonly InstrumentServer m_Server;
        private readonly List<DxControlChannel> m_Subscribers = new List<DxControlChannel>();
        private readonly List<QueueEntry> m_Queue = new List<QueueEntry>();
        private readonly Dictionary<string, MethodData> m_Methods = new Dictionary<string, MethodData>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, SignalBuffer> m_Signals = new Dictionary<string, SignalBuffer>();
        private readonly List<OnlineAuditTrailMessage> m_AuditTrail = new List<OnlineAuditTrailMessage>();
        private readonly Dictionary<string, string> m_Properties = new Dictionary<string, string>();
        private QueueEntry m_Transient;
        private MethodData m_SmartStartupMethod;
        private QueueState m_QueueState = QueueState.Idle;
        private int m_ETag;
        private bool m_HoldAtInject;
        private bool m_PauseAfterEachInjection;
        private bool m_Continue;
        private bool m_ContinueStage;
        private bool m_Stop;
        private bool m_ControlMissing;
        private bool m_SmartXRunning;

        internal ServerInstrument(InstrumentServer server, InstrumentDefinition definition)
        {
            m_Server = server;
            Definition = definition;
            m_Properties["System.HoldMode"] = "0";
            m_Properties["System.HomeDirectory"] = "file:///Instruments/" + definition.Name;
            Client = new Client.Instrument(this);
        }

        public string Name { get { return Definition.Name; } }
        public InstrumentDefinition Definition { get; private set; }
        public InstrumentServer Server { get { return m_Server; } }
        public Client.Instrument Client { get; private set; }

        public int SubscriberCount
        {
            get { lock (m_Subscribers) return m_Subscribers.Count; }
        }

        /// <summary>The injections of the transient sequence as the server holds them, in order.</summary>
        public IList<ServerInjection> TransientInjections
        {
            get { lock (m_Lock) return m_Transient == null ? new List<ServerInjection>() : m_Transient.Injections.ToList(); }
        }

        /// <summary>Another client takes control: commands fail with ControlMissingFault until TakeOverControl.</summary>
        public void TakeControlByOtherClient()
        {
            lock (m_Lock) m_ControlMissing = true;
        }

        /// <summary>The instrument goes on hold (e.g. after a leak); a System.Continue step releases it.</summary>
        public void Hold()
        {
            lock (m_Lock) m_Properties["System.HoldMode"] = "1";
            Audit("Instrument on hold.", AuditLevel.Warning);
        }

        #region IWcfInstrument

        public SequenceQueue GetSequenceQueue()
        {
            m_Server.CheckUp();
            lock (m_Lock)
            {
                return new SequenceQueue
                {
                    State = m_QueueState,
                    ETag = m_ETag.ToString(CultureInfo.InvariantCulture),
                    Items = m_Queue.Select(e => new SequenceQueueItem { SequenceUrl = e.SequenceUrl, State = e.State }).ToList(),
                };
            }
        }

        public void StopSequenceQueueImmediately()
        {
            lock (m_Lock)
            {
                CheckControl();
                if (m_QueueState == QueueState.Running)
                {
                    m_Stop = true;
                    Monitor.PulseAll(m_Lock);
                }
                else
                {
                    m_QueueState = QueueState.Idle;
                }
            }

            Audit("Sequence queue stopped.", AuditLevel.Normal);
        }

        public bool SetTransientSequence(SerializedSequence sequence)
        {
            lock (m_Lock)
            {
                CheckControl();
                if (sequence.Data == null)
                {
                    if (m_Transient != null)
                    {
                        m_Transient.Injections.Clear();
                    }
                }
                else
                {
                    var data = Serialized.Read(sequence.Data);
                    var url = new Uri(Serialized.Member(data, "Url"));
                    m_Queue.Remove(m_Transient);
                    m_Transient = new QueueEntry { SequenceUrl = url, State = SequenceQueueItemState.Queued };
                    m_Queue.Add(m_Transient);
                }

                m_ETag++;
            }

            return true;
        }

        public bool SetTransientInjections(SerializedInjections injections)
        {
            lock (m_Lock)
            {
                CheckControl();
                if (m_Transient == null)
                {
                    throw Fault("There is no transient sequence.");
                }

                var list = m_Transient.Injections;
                if (injections.Injections == null)
                {
                    if (injections.Index < 0 || injections.Index + injections.Count > list.Count)
                    {
                        throw Fault("No injections to remove at " + injections.Index + ".");
                    }

                    list.RemoveRange(injections.Index, injections.Count);
                }
                else
                {
                    if (injections.Index < 0 || injections.Index > list.Count)
                    {
                        throw Fault("Cannot insert injections at " + injections.Index + ".");
                    }

                    list.InsertRange(injections.Index, injections.Injections.Select(ServerInjection.From));
                }

                m_ETag++;
            }

            return true;
        }

        public SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method)
        {
            var items = new List<ReadyCheckResultItem>();
            MethodData data = method.Data == null ? null : MethodData.From(method.Data);
            lock (m_Lock)
            {
                CheckControl();
                if (data != null)
                {
                    items.AddRange(data.UnknownSteps(this).Select(step => new ReadyCheckResultItem(AuditLevel.Error, Name, "Unknown command " + step + " in method " + data.Name + ".")));
                }

                switch (method.Kind)
                {
                    case InstrumentMethodKind.Standby:
                        break;
                    case InstrumentMethodKind.SmartXStartup:
                        m_SmartStartupMethod = data;
                        break;
                    default:
                        if (data != null)
                        {
                            m_Methods[data.Name] = data;
                        }

                        break;
                }
            }

            return new SetTransientInstrumentMethodResult { CheckResults = items };
        }

        public void SetDxControlOperationMode(bool holdAtInjectStage)
        {
            lock (m_Lock)
            {
                CheckControl();
                m_HoldAtInject = holdAtInjectStage;
            }
        }

        public void PauseQueueRunAfterEachInjection(bool pause)
        {
            lock (m_Lock)
            {
                CheckControl();
                m_PauseAfterEachInjection = pause;
            }
        }

        public void ContinueToNextInjection()
        {
            lock (m_Lock)
            {
                CheckControl();
                if (m_Transient == null || m_Transient.State != SequenceQueueItemState.PausedBeforeStart)
                {
                    throw Fault("The queue is not paused before an injection.");
                }

                m_Continue = true;
                Monitor.PulseAll(m_Lock);
            }
        }

        public void ContinueToNextStage()
        {
            lock (m_Lock)
            {
                CheckControl();
                m_ContinueStage = true;
                Monitor.PulseAll(m_Lock);
            }
        }

        public void SetQueueCompletionOperation(QueueCompletionOperation operation)
        {
            lock (m_Lock)
            {
                CheckControl();
            }
        }

        public ReadyCheckResult ForceSequenceQueueStart()
        {
            lock (m_Lock)
            {
                CheckControl();
                var items = Check();
                if (items.Any(i => i.Level == AuditLevel.Error || i.Level == AuditLevel.ErrorAck))
                {
                    return new ReadyCheckResult { Items = items };
                }

                if (m_QueueState == QueueState.Running)
                {
                    items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "The queue is already running."));
                    return new ReadyCheckResult { Items = items };
                }

                m_QueueState = QueueState.Running;
                m_Transient.State = SequenceQueueItemState.Running;
                m_Stop = false;
                m_Continue = false;
                m_ETag++;
                new Thread(() => RunQueue(m_Transient)) { IsBackground = true, Name = "Queue of " + Name }.Start();
                return new ReadyCheckResult { Items = items };
            }
        }

        public ReadyCheckResult CheckSequenceQueue()
        {
            lock (m_Lock)
            {
                CheckControl();
                return new ReadyCheckResult { Items = Check() };
            }
        }

        public void TakeOverControl()
        {
            m_Server.CheckUp();
            lock (m_Lock) m_ControlMissing = false;
        }

        public IDictionary<string, string> GetPropertyValues(PropertyValuesRequestParameters parameters)
        {
            m_Server.CheckUp();
            lock (m_Lock) return new Dictionary<string, string>(m_Properties);
        }

        public void ForceStartMethod(string methodXml)
        {
            var steps = MethodData.FromXml(methodXml).Steps;
            lock (m_Lock)
            {
                CheckControl();
                foreach (var step in steps)
                {
                    if (step.Key == "System.Continue")
                    {
                        m_Properties["System.HoldMode"] = "0";
                    }
                    else if (step.Value != null)
                    {
                        m_Properties[step.Key] = step.Value;
                    }
                }
            }

            Audit("Immediate method executed: " + string.Join(", ", steps.Select(s => s.Key)), AuditLevel.Normal);
        }

        public void RemoveSequenceQueueItemAt(int index, string eTag)
        {
            lock (m_Lock)
            {
                CheckControl();
                if (eTag != m_ETag.ToString(CultureInfo.InvariantCulture))
                {
                    throw Fault("The queue has changed meanwhile.");
                }

                if (index < 0 || index >= m_Queue.Count)
                {
                    throw Fault("There is no queue item at " + index + ".");
                }

                if (m_Queue[index].State == SequenceQueueItemState.Running)
                {
                    throw Fault("A running queue item cannot be removed.");
                }

                if (m_Queue[index] == m_Transient)
                {
                    m_Transient = null;
                }

                m_Queue.RemoveAt(index);
                m_ETag++;
            }
        }

        public ReadyCheckResult ForceSmartXMethodStart(StartSmartXParameters parameters)
        {
            var items = new List<ReadyCheckResultItem>();
            lock (m_Lock)
            {
                CheckControl();
                if (!Client.SupportsFeature(InstrumentFeature.SmartX))
                {
                    items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "The instrument does not support SmartX."));
                }
                else if (m_QueueState != QueueState.Idle || m_SmartXRunning)
                {
                    items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "The queue is busy."));
                }
                else if (parameters.Operation == SmartXOperation.Startup && m_SmartStartupMethod == null)
                {
                    items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "No smart startup method is set."));
                }
                else
                {
                    m_SmartXRunning = true;
                    new Thread(() => RunSmartX(parameters.Operation)) { IsBackground = true }.Start();
                }
            }

            return new ReadyCheckResult { Items = items };
        }

        public SignalData GetSignalData(SignalRequests requests)
        {
            m_Server.CheckUp();
            var result = new SignalData { Signals = new List<SingleSignalData>() };
            lock (m_Lock)
            {
                foreach (var request in requests.Requests)
                {
                    SignalBuffer buffer;
                    var key = request.Injection + "|" + request.ChannelName;
                    if (request.Injection == null || !m_Signals.TryGetValue(key, out buffer))
                    {
                        result.Signals.Add(new SingleSignalData { ChannelName = request.ChannelName, State = SignalState.NotPresent });
                        continue;
                    }

                    var data = new SingleSignalData
                    {
                        ChannelName = request.ChannelName,
                        Times = new List<double>(),
                        SignalValues = new List<double>(),
                        State = buffer.Finished ? SignalState.Finished : SignalState.InAcquisition,
                        SignalUnit = buffer.Unit,
                        TimeUnit = "min",
                    };
                    for (var i = 0; i < buffer.Times.Count; i++)
                    {
                        var time = buffer.Times[i];
                        if ((!request.StartTime.HasValue || time > request.StartTime.Value) && (!request.EndTime.HasValue || time <= request.EndTime.Value))
                        {
                            data.Times.Add(time);
                            data.SignalValues.Add(buffer.Values[i]);
                        }
                    }

                    result.Signals.Add(data);
                }
            }

            return result;
        }

        /// <summary>At most MaxCount spectra of a 3D channel from StartIndex on.</summary>
        public SpectralFieldResult GetSpectralFieldData(NativeSpectraRequest request)
        {
            m_Server.CheckUp();
            var data = new SpectralFieldData { FirstSpectrumIndex = request.StartIndex, RawSpectra = new List<double[]>(), RetentionTimes = new List<double>(), Wavelengths = s_Wavelengths, State = SignalState.NotPresent };
            lock (m_Lock)
            {
                SignalBuffer buffer;
                if (request.Injection != null && m_Signals.TryGetValue(request.Injection + "|" + request.ChannelName, out buffer) && buffer.Spectra != null)
                {
                    var count = Math.Max(0, Math.Min(request.MaxCount, buffer.Spectra.Count - request.StartIndex));
                    data.RawSpectra.AddRange(buffer.Spectra.Skip(request.StartIndex).Take(count));
                    data.RetentionTimes.AddRange(buffer.Times.Skip(request.StartIndex).Take(count));
                    data.TotalSpectraCount = buffer.Spectra.Count;
                    data.State = buffer.Finished ? SignalState.Finished : SignalState.InAcquisition;
                    data.XAxisUnit = "nm";
                    data.SignalUnit = buffer.Unit;
                    data.TimeUnit = "min";
                }
            }

            return new SpectralFieldResult { SpectralFieldData = new List<SpectralFieldData> { data } };
        }

        public OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request)
        {
            m_Server.CheckUp();
            lock (m_AuditTrail)
            {
                IEnumerable<OnlineAuditTrailMessage> messages;
                if (request.LastMessageId != null)
                {
                    var index = m_AuditTrail.FindIndex(m => m.Id == request.LastMessageId);
                    messages = m_AuditTrail.Skip(Math.Max(index, 0));
                }
                else
                {
                    messages = m_AuditTrail.Where(m => m.Time >= request.From);
                }

                return new OnlineAuditTrailData { Messages = messages.ToList() };
            }
        }

        #endregion

        internal void AddSubscriber(DxControlChannel channel)
        {
            lock (m_Subscribers) m_Subscribers.Add(channel);
        }

        internal void RemoveSubscriber(DxControlChannel channel)
        {
            lock (m_Subscribers) m_Subscribers.Remove(channel);
        }

        internal bool HasSymbol(string path)
        {
            return Definition.Symbols.Contains(path, StringComparer.OrdinalIgnoreCase)
                || Definition.Channels.Any(c => string.Equals(c.Name, path, StringComparison.OrdinalIgnoreCase)
                                                || string.Equals(c.Name + ".AcqOn", path, StringComparison.OrdinalIgnoreCase)
                                                || string.Equals(c.Name + ".AcqOff", path, StringComparison.OrdinalIgnoreCase));
        }

        private void CheckControl()
        {
            m_Server.CheckUp();
            if (m_ControlMissing)
            {
                throw new FaultException<ControlMissingFault>(new ControlMissingFault(), "Another client controls " + Name + ".");
            }
        }

        private static FaultException<InstrumentServerFault> Fault(string message)
        {
            return new FaultException<InstrumentServerFault>(new InstrumentServerFault(), message);
        }

        /// <summary>Ready check of the transient sequence's pending injections.</summary>
        private List<ReadyCheckResultItem> Check()
        {
            var items = new List<ReadyCheckResultItem>();
            var pending = m_Transient == null ? new List<ServerInjection>() : m_Transient.Injections.Where(i => i.State == InjectionState.Pending).ToList();
            if (pending.Count == 0)
            {
                items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "There is no injection to run in the queue."));
            }

            foreach (var injection in pending)
            {
                if (!m_Methods.ContainsKey(injection.MethodName ?? string.Empty))
                {
                    items.Add(new ReadyCheckResultItem(AuditLevel.Error, Name, "Injection " + injection.ReplicateId + ": unknown instrument method " + injection.MethodName + "."));
                }

                if (Definition.InjectDeviceNames.Count > 0)
                {
                    if (!Definition.SamplerPositions.Contains(injection.Position))
                    {
                        items.Add(new ReadyCheckResultItem(AuditLevel.Error, "Sampler", "Injection " + injection.ReplicateId + ": position " + injection.Position + " does not exist."));
                    }

                    if (injection.Volume < Definition.MinimumVolume || injection.Volume > Definition.MaximumVolume)
                    {
                        items.Add(new ReadyCheckResultItem(AuditLevel.Error, "Sampler", "Injection " + injection.ReplicateId + ": volume " + injection.Volume + " is out of range."));
                    }
                }
            }

            if (m_Properties["System.HoldMode"] == "1")
            {
                items.Add(new ReadyCheckResultItem(AuditLevel.Warning, Name, "The instrument is on hold."));
            }

            return items;
        }

        private void Raise(string name, string stage = null, ServerInjection injection = null, string additionalData = null)
        {
            var properties = new EventProperties
            {
                Name = name,
                Stage = stage,
                Instrument = Name,
                Injection = injection == null ? null : injection.Uri,
                ReplicateId = injection == null ? null : injection.ReplicateId,
                AdditionalData = additionalData,
            };
            lock (m_Subscribers)
            {
                foreach (var subscriber in m_Subscribers)
                {
                    subscriber.Post(properties);
                }
            }
        }

        private void Audit(string text, AuditLevel level)
        {
            lock (m_AuditTrail)
            {
                m_AuditTrail.Add(new OnlineAuditTrailMessage
                {
                    Id = (m_AuditTrail.Count + 1).ToString(CultureInfo.InvariantCulture),
                    Time = DateTime.Now,
                    Level = level.ToString(),
                    Text = text,
                });
            }
        }

        /// <summary>Waits under the lock until the condition holds or the queue is stopped; false when stopped.</summary>
        private bool WaitFor(Func<bool> condition, int milliseconds = Timeout.Infinite)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!m_Stop && !condition())
            {
                var left = milliseconds == Timeout.Infinite ? Timeout.Infinite : (int)Math.Max(0, (end - DateTime.UtcNow).TotalMilliseconds);
                if (left == 0)
                {
                    break;
                }

                Monitor.Wait(m_Lock, left);
            }

            return !m_Stop;
        }

        private bool Pause(int milliseconds)
        {
            lock (m_Lock)
            {
                WaitFor(() => false, milliseconds);
                return !m_Stop;
            }
        }

        private void RunQueue(QueueEntry entry)
        {
            Audit("Sequence queue started.", AuditLevel.Normal);
            while (true)
            {
                ServerInjection injection;
                lock (m_Lock)
                {
                    injection = m_Stop ? null : entry.Injections.FirstOrDefault(i => i.State == InjectionState.Pending);
                    if (injection == null)
                    {
                        entry.State = m_Stop ? SequenceQueueItemState.Interrupted : SequenceQueueItemState.Finished;
                        m_QueueState = QueueState.Idle;
                        m_ETag++;
                        break;
                    }

                    injection.State = InjectionState.Running;
                }

                if (!RunInjection(entry, injection))
                {
                    continue;
                }

                lock (m_Lock)
                {
                    if (m_PauseAfterEachInjection)
                    {
                        entry.State = SequenceQueueItemState.PausedBeforeStart;
                        m_Continue = false;
                        m_ETag++;
                        WaitFor(() => m_Continue);
                        entry.State = SequenceQueueItemState.Running;
                        m_ETag++;
                    }
                }
            }

            Raise("NewQueueStateIdle");
        }

        /// <summary>Runs one injection through its stages; false when the queue was stopped meanwhile.</summary>
        private bool RunInjection(QueueEntry entry, ServerInjection injection)
        {
            injection.Uri = entry.SequenceUrl.ToString().TrimEnd('/') + "/" + injection.ReplicateId;
            MethodData method;
            lock (m_Lock) m_Methods.TryGetValue(injection.MethodName ?? string.Empty, out method);
            var stage = Definition.StageMilliseconds;
            var buffers = new List<SignalBuffer>();

            Audit("Injection " + injection.ReplicateId + " started.", AuditLevel.Normal);
            Raise("InjectionStart", null, injection);
            Raise("BroadcastStageChanged", "InstrumentSetup", injection);
            var ok = Pause(stage);
            if (ok)
            {
                Raise("BroadcastStageChanged", "Equilibration", injection);
                ok = Pause(stage);
            }

            if (ok)
            {
                Raise("BroadcastStageChanged", "InjectPreparation", injection);
                ok = Pause(stage);
            }

            if (ok)
            {
                Raise("BroadcastStageChanged", "Inject", injection);
                lock (m_Lock)
                {
                    m_ContinueStage = false;
                    ok = !m_HoldAtInject || WaitFor(() => m_ContinueStage);
                }
            }

            if (ok)
            {
                Raise("BroadcastInjectResponse", null, injection);
                lock (m_Lock)
                {
                    foreach (var channel in Definition.Channels.Where(c => method != null && method.AcquiredChannels.ContainsKey(c.Name)))
                    {
                        var window = method.AcquiredChannels[channel.Name];
                        var buffer = new SignalBuffer { Unit = channel.Unit, Channel = channel.Name, From = window.Key, To = window.Value ?? double.MaxValue, Spectra = channel.Is3D ? new List<double[]>() : null };
                        m_Signals[injection.Uri + "|" + channel.Name] = buffer;
                        buffers.Add(buffer);
                    }
                }

                foreach (var buffer in buffers)
                {
                    Raise(buffer.Spectra == null ? "StartedSignalRecording" : "Started3DFieldRecording", null, injection, buffer.Channel);
                }

                Raise("BroadcastStageChanged", "Run", injection);
                ok = Record(entry, injection, method == null ? 0 : method.RunTime, buffers);
            }

            lock (m_Lock)
            {
                foreach (var buffer in buffers)
                {
                    buffer.Finished = true;
                }

                injection.State = ok ? InjectionState.Finished : InjectionState.Interrupted;
            }

            if (!ok)
            {
                Audit("Injection " + injection.ReplicateId + " interrupted.", AuditLevel.Warning);
                Raise("InjectionInterrupted", null, injection);
                return false;
            }

            Raise("BroadcastStageChanged", "StopRun", injection);
            Audit("Injection " + injection.ReplicateId + " finished.", AuditLevel.Normal);
            Raise("InjectionFinished", null, injection);
            return true;
        }

        /// <summary>Appends signal points as method time passes; half way through the next injection is prepared.</summary>
        private bool Record(QueueEntry entry, ServerInjection injection, double runTime, List<SignalBuffer> buffers)
        {
            var start = DateTime.UtcNow;
            var step = 1.0 / Definition.PointsPerMinute;
            var points = (int)Math.Round(runTime * Definition.PointsPerMinute);
            var written = 0;
            var prepared = false;
            while (written < points)
            {
                if (!Pause(20))
                {
                    return false;
                }

                var now = (DateTime.UtcNow - start).TotalMilliseconds / Definition.MillisecondsPerMinute;
                lock (m_Lock)
                {
                    for (; written < points && (written + 1) * step <= now; written++)
                    {
                        var time = Math.Round((written + 1) * step, 6);
                        foreach (var buffer in buffers.Where(b => time >= b.From && time <= b.To))
                        {
                            var value = SignalValue(buffer.Channel, time, runTime);
                            buffer.Times.Add(time);
                            buffer.Values.Add(value);
                            if (buffer.Spectra != null)
                            {
                                // One absorption band around 260 nm, scaled by the signal.
                                buffer.Spectra.Add(s_Wavelengths.Select(w => Math.Round(value * Math.Exp(-Math.Pow((w - 260) / 40, 2)), 3)).ToArray());
                            }
                        }
                    }
                }

                if (!prepared && now >= runTime / 2)
                {
                    prepared = true;
                    ServerInjection next;
                    lock (m_Lock) next = entry.Injections.FirstOrDefault(i => i.State == InjectionState.Pending);
                    if (next != null)
                    {
                        Raise("InjectionPreparationStarted", null, next);
                    }
                }
            }

            return true;
        }

        /// <summary>A baseline with two Gaussian peaks at 30% and 60% of the run; pressure channels stay near a level.</summary>
        private static double SignalValue(string channel, double time, double runTime)
        {
            if (channel.IndexOf("PRESS", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Math.Round(150 + 2 * Math.Sin(time * 10), 2);
            }

            var width = Math.Max(runTime * 0.03, 1e-6);
            Func<double, double, double> peak = (center, height) => height * Math.Exp(-Math.Pow((time - center) / width, 2) / 2);
            return Math.Round(0.5 + peak(runTime * 0.3, 100) + peak(runTime * 0.6, 60), 3);
        }

        private void RunSmartX(SmartXOperation operation)
        {
            Audit("Smart " + operation + " started.", AuditLevel.Normal);
            Raise("NewQueueStateExecutingSmart" + operation);
            Thread.Sleep(Definition.StageMilliseconds * 3);
            lock (m_Lock) m_SmartXRunning = false;
            Audit("Smart " + operation + " finished.", AuditLevel.Normal);
            Raise("NewQueueStateIdle", null, null, "ExecutingSmart" + operation);
        }

        private class QueueEntry
        {
            public Uri SequenceUrl;
            public SequenceQueueItemState State;
            public readonly List<ServerInjection> Injections = new List<ServerInjection>();
        }

        private class SignalBuffer
        {
            public string Channel;
            public string Unit;
            public List<double[]> Spectra;
            public double From;
            public double To;
            public bool Finished;
            public readonly List<double> Times = new List<double>();
            public readonly List<double> Values = new List<double>();
        }
    }

    public enum InjectionState { Pending, Running, Finished, Interrupted }

    /// <summary>An injection of the transient sequence as the server read it from its serialized form.</summary>
    public class ServerInjection
    {
        public string ReplicateId { get; set; }
        public string MethodName { get; set; }
        public string Position { get; set; }
        public double Volume { get; set; }
        public InjectionState State { get; set; }
        public string Uri { get; set; }

        internal static ServerInjection From(byte[] data)
        {
            var document = Serialized.Read(data);
            return new ServerInjection
            {
                ReplicateId = Serialized.Member(document, "ReplicateId"),
                MethodName = Serialized.Member(document, "InstrumentMethodName"),
                Position = Serialized.Member(document, "Position"),
                Volume = double.Parse(Serialized.Member(document, "Volume") ?? "0", CultureInfo.InvariantCulture),
            };
        }
    }

    /// <summary>An instrument method as the server reads it: name and script steps.</summary>
    internal class MethodData
    {
        public string Name;
        /// <summary>Step names with their values (null without one).</summary>
        public List<KeyValuePair<string, string>> Steps = new List<KeyValuePair<string, string>>();
        /// <summary>Channels with an AcqOn step, with the minutes they are recorded from and to (null: to the end).</summary>
        public Dictionary<string, KeyValuePair<double, double?>> AcquiredChannels = new Dictionary<string, KeyValuePair<double, double?>>(StringComparer.OrdinalIgnoreCase);
        public double RunTime;

        public static MethodData From(byte[] data)
        {
            var document = Serialized.Read(data);
            var method = FromXml(Serialized.Member(document, "Script") ?? "<InstrumentMethod/>");
            method.Name = Serialized.Member(document, "Name");
            return method;
        }

        /// <summary>Reads the steps out of an instrument method script (Stage/TimeStep/Step elements), wherever it is embedded.</summary>
        public static MethodData FromXml(string xml)
        {
            var method = new MethodData();
            var document = new XmlDocument();
            document.LoadXml(xml);
            var scripts = document.GetElementsByTagName("Script").Cast<XmlElement>().Select(e => e.GetAttribute("value")).Where(v => v.StartsWith("<")).ToList();
            if (scripts.Count > 0)
            {
                document.LoadXml(scripts[0]);
            }

            foreach (XmlElement timeStep in document.GetElementsByTagName("TimeStep"))
            {
                double time;
                var timed = double.TryParse(timeStep.GetAttribute("Time"), NumberStyles.Float, CultureInfo.InvariantCulture, out time);
                foreach (XmlElement step in timeStep.GetElementsByTagName("Step"))
                {
                    var name = step.GetAttribute("Name");
                    method.Steps.Add(new KeyValuePair<string, string>(name, step.HasAttribute("Value") ? step.GetAttribute("Value") : null));
                    if (name.EndsWith(".AcqOn", StringComparison.OrdinalIgnoreCase))
                    {
                        method.AcquiredChannels[name.Substring(0, name.Length - ".AcqOn".Length)] = new KeyValuePair<double, double?>(timed ? time : 0, null);
                    }
                    else if (name.EndsWith(".AcqOff", StringComparison.OrdinalIgnoreCase) && timed)
                    {
                        KeyValuePair<double, double?> window;
                        var channel = name.Substring(0, name.Length - ".AcqOff".Length);
                        if (method.AcquiredChannels.TryGetValue(channel, out window))
                        {
                            method.AcquiredChannels[channel] = new KeyValuePair<double, double?>(window.Key, time);
                        }
                    }
                }

                if (timed)
                {
                    method.RunTime = Math.Max(method.RunTime, time);
                }
            }

            return method;
        }

        public IEnumerable<string> UnknownSteps(ServerInstrument instrument)
        {
            return Steps.Select(s => s.Key).Where(name => !instrument.HasSymbol(name));
        }
    }

    /// <summary>Reads objects serialized by CmDataWriter.SerializeObjectToCompressedData: gzip-compressed XML with one element per member.</summary>
    internal static class Serialized
    {
        public static XmlDocument Read(byte[] data)
        {
            string xml;
            if (data.Length > 1 && data[0] == 0x1f && data[1] == 0x8b)
            {
                using (var stream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    xml = reader.ReadToEnd();
                }
            }
            else
            {
                xml = Encoding.UTF8.GetString(data);
            }

            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        /// <summary>The value of the first element with this name: its value attribute, else its text.</summary>
        public static string Member(XmlDocument document, string name)
        {
            var element = document.GetElementsByTagName(name).Cast<XmlElement>().FirstOrDefault();
            if (element == null)
            {
                return null;
            }

            return element.HasAttribute("value") ? element.GetAttribute("value") : element.InnerText;
        }
    }
}
