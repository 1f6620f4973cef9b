// Stand-in for the PalPlus scheduler web service: implements part 014's PalPlusSchedulerWebserviceSoap and
// serves it over BasicHttpBinding on a loopback address. It keeps the connected CDS, the lock, the access
// mode, the readiness, settings, timing data, the schedule and the sample queue in memory. Samples do not
// advance by themselves: the first queued sample is the running one while the executor is enabled, and in
// stepwise execution StepToNextActivity finishes it.
namespace Telbezo.Palplus.Scheduler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Telbezo.Palplus.Scheduler.PalPlusSchedulerWebservice;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class SchedulerStandIn : PalPlusSchedulerWebserviceSoap
    {
        private const long MaximumScriptSize = 1024 * 1024;

        private sealed class QueueEntry
        {
            public string ClientId;
            public ScriptType Script;
        }

        private readonly object sync = new object();
        private readonly Dictionary<string, string> connectedCds = new Dictionary<string, string>();
        private readonly Dictionary<string, bool> cdsReady = new Dictionary<string, bool>();
        private readonly Dictionary<Tuple<string, string>, MethodTimingInformationDataType> timings = new Dictionary<Tuple<string, string>, MethodTimingInformationDataType>();
        private readonly List<ScriptType> schedule = new List<ScriptType>();
        private readonly List<QueueEntry> queue = new List<QueueEntry>();
        private SchedulerSettingsType settings = new SchedulerSettingsType();
        private SchedulerAccessMode accessMode = SchedulerAccessMode.Shared;
        private string lockOwner;
        private bool executorEnabled = true;
        private bool stepwise;

        /// <summary>The address the service listens on, once started.</summary>
        public Uri Address { get; private set; }

        /// <summary>
        /// Hosts a new stand-in on <paramref name="address"/>, which must name 127.0.0.1 or localhost;
        /// port 0 picks a free port.
        /// </summary>
        public static ServiceHost Start(string address, out SchedulerStandIn scheduler)
        {
            var builder = new UriBuilder(address);
            if (builder.Host != "127.0.0.1" && builder.Host != "localhost")
                throw new ArgumentException("The scheduler stand-in listens on this machine only: " + address);
            if (builder.Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                builder.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            scheduler = new SchedulerStandIn { Address = builder.Uri };
            var host = new ServiceHost(scheduler);
            host.AddServiceEndpoint(typeof(PalPlusSchedulerWebserviceSoap), new BasicHttpBinding(), builder.Uri);
            host.Open();
            return host;
        }

        private QueueEntry Running
        {
            get { return executorEnabled ? queue.FirstOrDefault() : null; }
        }

        private IEnumerable<QueueEntry> Queued
        {
            get { return queue.Where(e => e != Running); }
        }

        public string[] GetConnectedCds()
        {
            lock (sync) return connectedCds.Values.ToArray();
        }

        public SchedulerSettingsType ReadSchedulerSettings()
        {
            lock (sync) return settings;
        }

        public SchedulerSettingsType WriteSchedulerSettings(string clientId, SchedulerSettingsType newSettings)
        {
            lock (sync) return settings = newSettings;
        }

        /// <summary>Connects the client's CDS and gives it the lock if no other client holds it.</summary>
        public bool Lock(string clientId, string cdsDescription)
        {
            lock (sync)
            {
                connectedCds[clientId] = cdsDescription;
                if (lockOwner != null && lockOwner != clientId)
                    return false;
                lockOwner = clientId;
                return true;
            }
        }

        /// <summary>Releases the client's lock and disconnects its CDS.</summary>
        public void Unlock(string clientId)
        {
            lock (sync)
            {
                if (lockOwner == clientId)
                    lockOwner = null;
                connectedCds.Remove(clientId);
                cdsReady.Remove(clientId);
            }
        }

        public bool CanLock(string clientId)
        {
            lock (sync) return lockOwner == null || lockOwner == clientId;
        }

        public string GetSystemConfigurationInformation()
        {
            lock (sync)
                return string.Format("PalPlus scheduler stand-in at {0}: {1} CDS connected, executor {2}, {3} access",
                    Address, connectedCds.Count, executorEnabled ? "enabled" : "disabled", accessMode);
        }

        public void SetAccessMode(string clientId, SchedulerAccessMode newMode)
        {
            lock (sync)
            {
                if (lockOwner != clientId)
                    throw new FaultException("Only the client holding the lock may change the access mode.");
                accessMode = newMode;
            }
        }

        public SchedulerAccessMode GetAccessMode()
        {
            lock (sync) return accessMode;
        }

        public MethodTimingInformationDataType ReadTimingInformationData(string methodName, string methodHash)
        {
            MethodTimingInformationDataType data;
            lock (sync) return timings.TryGetValue(Tuple.Create(methodName, methodHash), out data) ? data : null;
        }

        public void WriteTimingInformationData(string methodName, string methodHash, MethodTimingInformationDataType sampleTimingInformationData)
        {
            lock (sync) timings[Tuple.Create(methodName, methodHash)] = sampleTimingInformationData;
        }

        public void DeleteTimingInformationData(string methodName, string methodHash)
        {
            lock (sync) timings.Remove(Tuple.Create(methodName, methodHash));
        }

        public void DeleteAllTimingInformationData()
        {
            lock (sync) timings.Clear();
        }

        public int GetNumberOfStoredTimingInfos()
        {
            lock (sync) return timings.Count;
        }

        public void DeleteSchedule()
        {
            lock (sync) schedule.Clear();
        }

        public void CalculateSchedule(string clientId, ScriptType[] samplesToCalculate)
        {
            lock (sync)
            {
                schedule.Clear();
                schedule.AddRange(samplesToCalculate ?? new ScriptType[0]);
            }
        }

        public TimingInformationDataType ReadSchedule(string[] sampleIds, bool includeResources)
        {
            return ReadEntireSchedule();
        }

        public TimingInformationDataType ReadEntireSchedule()
        {
            lock (sync) return schedule.Count > 0 ? new TimingInformationDataType() : null;
        }

        public SampleExecutionStatusDataType GetSampleExecutionStatus(string clientId)
        {
            lock (sync) return queue.Any(e => e.ClientId == clientId) ? new SampleExecutionStatusDataType() : null;
        }

        public SequenceStatusDataType GetSequenceStatus(string clientId)
        {
            lock (sync) return queue.Any(e => e.ClientId == clientId) ? new SequenceStatusDataType() : null;
        }

        /// <summary>A client may execute samples while the executor is enabled and the access is shared or its own.</summary>
        public bool CanExecuteSample(string clientId)
        {
            lock (sync) return executorEnabled && (accessMode == SchedulerAccessMode.Shared || lockOwner == clientId);
        }

        public void ExecuteSamples(string clientId, ScriptType[] samplesToExecute, bool useOverlappingScheduler)
        {
            lock (sync)
            {
                if (!CanExecuteSample(clientId))
                    throw new FaultException("The scheduler does not accept samples from this client now.");
                foreach (var script in samplesToExecute ?? new ScriptType[0])
                    queue.Add(new QueueEntry { ClientId = clientId, Script = script });
            }
        }

        public ExecuteSamplesStepwise1 ExecuteSamplesForTesting(ExecuteSamplesStepwise request)
        {
            lock (sync) stepwise = true;
            return new ExecuteSamplesStepwise1();
        }

        public GetExecutionLogResponse GetExecutionLog(GetExecutionLogRequest request)
        {
            return new GetExecutionLogResponse();
        }

        /// <summary>Removes the client's samples that are not running yet.</summary>
        public void StopMySamples(string clientId)
        {
            lock (sync)
            {
                var running = Running;
                queue.RemoveAll(e => e.ClientId == clientId && e != running);
            }
        }

        public void AbortMySamples(string clientId)
        {
            lock (sync) queue.RemoveAll(e => e.ClientId == clientId);
        }

        /// <summary>Removes the samples of the clients whose CDS connected under <paramref name="roleName"/>.</summary>
        public void AbortTheirSamples(string roleName)
        {
            lock (sync)
                queue.RemoveAll(e => connectedCds.TryGetValue(e.ClientId, out var description) && description == roleName);
        }

        public void AbortAllSamples()
        {
            lock (sync) queue.Clear();
        }

        public bool IsCdsReady(string clientId)
        {
            bool ready;
            lock (sync) return cdsReady.TryGetValue(clientId, out ready) && ready;
        }

        public void SetCdsReady(string clientId, bool state)
        {
            lock (sync) cdsReady[clientId] = state;
        }

        public void DisableStepwiseExecution()
        {
            lock (sync) stepwise = false;
        }

        /// <summary>In stepwise execution, finishes the running sample.</summary>
        public void StepToNextActivity()
        {
            lock (sync)
            {
                var running = Running;
                if (stepwise && running != null)
                    queue.Remove(running);
            }
        }

        public void DisableExecutor()
        {
            lock (sync) executorEnabled = false;
        }

        public void EnableExecutor()
        {
            lock (sync) executorEnabled = true;
        }

        public int GetTotalNumberOfQueuedSamples()
        {
            lock (sync) return Queued.Count();
        }

        public int GetNumberOfQueuedSamples(string clientId)
        {
            lock (sync) return Queued.Count(e => e.ClientId == clientId);
        }

        public int GetTotalNumberOfRunningSamples()
        {
            lock (sync) return Running != null ? 1 : 0;
        }

        public SampleExecutionInformationType CurrentlyRunningSample(string clientId)
        {
            lock (sync)
            {
                var running = Running;
                return running != null && running.ClientId == clientId ? new SampleExecutionInformationType() : null;
            }
        }

        public long GetMaximumScriptSize()
        {
            return MaximumScriptSize;
        }
    }
}
