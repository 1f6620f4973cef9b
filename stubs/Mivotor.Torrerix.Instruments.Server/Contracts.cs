// Stand-in for the instrument server's WCF contracts (data transfer types, enums, faults), written
// from what Brimerel.Chromeleon.Sii calls; no real WCF is involved, calls stay in this process.
using System;
using System.Collections.Generic;

namespace Mivotor.Torrerix.Common.Symbols.Interfaces
{
    public enum AuditLevel { Normal, Warning, Error, ErrorAck }
}

namespace Mivotor.Torrerix.Instruments.Client
{
    public enum InstrumentFeature { SmartX, Compression, BackwardCompatibility2x }
}

namespace Mivotor.Torrerix.Instruments.Server.Interfaces
{
    using Mivotor.Torrerix.Common.Symbols.Interfaces;

    public class ReadyCheckResultItem
    {
        public ReadyCheckResultItem(AuditLevel level, string deviceName, string message)
        {
            Level = level;
            DeviceName = deviceName;
            Message = message;
        }

        public AuditLevel Level { get; private set; }
        public string DeviceName { get; private set; }
        public string Message { get; private set; }
    }
}

namespace Mivotor.InstrumentServerInterfaces
{
    public class OnlineAuditTrailRequest
    {
        public OnlineAuditTrailRequest(DateTime from) { From = from; }
        public OnlineAuditTrailRequest(string lastMessageId) { LastMessageId = lastMessageId; }
        public DateTime From { get; private set; }
        public string LastMessageId { get; private set; }
    }

    public class OnlineAuditTrailMessage
    {
        public string Id { get; set; }
        public DateTime Time { get; set; }
        public string Level { get; set; }
        public string Text { get; set; }
    }

    public class OnlineAuditTrailData
    {
        public List<OnlineAuditTrailMessage> Messages { get; set; }
    }
}

namespace Mivotor.Torrerix.Instruments.Server
{
    using Mivotor.InstrumentServerInterfaces;
    using Mivotor.Torrerix.Instruments.Server.Interfaces;

    public interface IWcfInstrumentDxControlCallback
    {
        void OnEventOccurred(EventProperties properties);
    }

    public interface IWcfInstrumentDxControl
    {
        int InterfaceVersion();
        void Subscribe(SubscriptionParameters parameters);
        void Unsubscribe(UnsubscriptionParameters parameters);
    }

    public interface IWcfInstrument
    {
        SequenceQueue GetSequenceQueue();
        void StopSequenceQueueImmediately();
        bool SetTransientSequence(SerializedSequence sequence);
        bool SetTransientInjections(SerializedInjections injections);
        SetTransientInstrumentMethodResult SetTransientInstrumentMethod(SerializedInstrumentMethod method);
        void SetDxControlOperationMode(bool holdAtInjectStage);
        void PauseQueueRunAfterEachInjection(bool pause);
        void ContinueToNextInjection();
        void ContinueToNextStage();
        void SetQueueCompletionOperation(QueueCompletionOperation operation);
        ReadyCheckResult ForceSequenceQueueStart();
        ReadyCheckResult CheckSequenceQueue();
        void TakeOverControl();
        IDictionary<string, string> GetPropertyValues(PropertyValuesRequestParameters parameters);
        void ForceStartMethod(string methodXml);
        void RemoveSequenceQueueItemAt(int index, string eTag);
        ReadyCheckResult ForceSmartXMethodStart(StartSmartXParameters parameters);
        SignalData GetSignalData(SignalRequests requests);
        SpectralFieldResult GetSpectralFieldData(NativeSpectraRequest request);
        OnlineAuditTrailData GetOnlineAuditTrail(OnlineAuditTrailRequest request);
    }

    public class EventProperties
    {
        public string Injection { get; set; }
        public string Instrument { get; set; }
        public string Stage { get; set; }
        public string Name { get; set; }
        public string ReplicateId { get; set; }
        public string AdditionalData { get; set; }
    }

    public class SubscriptionParameters
    {
        public SubscriptionParameters(string instrumentName) { InstrumentName = instrumentName; }
        public string InstrumentName { get; private set; }
    }

    public class UnsubscriptionParameters
    {
    }

    public enum QueueState { Idle, Running }

    public enum SequenceQueueItemState { Queued, Running, PausedBeforeStart, Finished, Interrupted, Removed }

    public enum QueueCompletionOperation { Stop, Continuous }

    public enum InstrumentMethodKind { Immediate, Standby, SmartXStartup }

    public enum SmartXOperation { Startup, Standby, Shutdown }

    public enum SignalState { UnknownEnumValue, NotPresent, InAcquisition, Finished, Error }

    public class SequenceQueueItem
    {
        public Uri SequenceUrl { get; set; }
        public SequenceQueueItemState State { get; set; }
    }

    public class SequenceQueue
    {
        public QueueState State { get; set; }
        public List<SequenceQueueItem> Items { get; set; }
        public string ETag { get; set; }
    }

    public class SerializedSequence
    {
        public SerializedSequence(byte[] data) { Data = data; }
        public byte[] Data { get; private set; }
    }

    /// <summary>Either injections to insert at Index, or Count injections to remove at Index.</summary>
    public class SerializedInjections
    {
        public SerializedInjections(int index, IList<byte[]> injections) { Index = index; Injections = injections; }
        public SerializedInjections(int index, int count) { Index = index; Count = count; }
        public int Index { get; private set; }
        public IList<byte[]> Injections { get; private set; }
        public int Count { get; private set; }
    }

    public class SerializedInstrumentMethod
    {
        public SerializedInstrumentMethod(InstrumentMethodKind kind, byte[] data) { Kind = kind; Data = data; }
        public InstrumentMethodKind Kind { get; private set; }
        public byte[] Data { get; private set; }
    }

    public class SetTransientInstrumentMethodResult
    {
        public List<ReadyCheckResultItem> CheckResults { get; set; }
    }

    public class ReadyCheckResult
    {
        public List<ReadyCheckResultItem> Items { get; set; }
    }

    public class StartSmartXParameters
    {
        public StartSmartXParameters(SmartXOperation operation) { Operation = operation; }
        public SmartXOperation Operation { get; private set; }
    }

    public class PropertyValuesRequestParameters
    {
        public PropertyValuesRequestParameters(bool converted) { }
    }

    public class SingleSignalRequest
    {
        public SingleSignalRequest(string channelName, Uri injection, double? startTime, double? endTime)
        {
            ChannelName = channelName;
            Injection = injection;
            StartTime = startTime;
            EndTime = endTime;
        }

        public string ChannelName { get; private set; }
        public Uri Injection { get; private set; }
        public double? StartTime { get; private set; }
        public double? EndTime { get; private set; }
    }

    public class SignalRequests
    {
        public SignalRequests(List<SingleSignalRequest> requests) { Requests = requests; }
        public List<SingleSignalRequest> Requests { get; private set; }
    }

    public class SingleSignalData
    {
        public string ChannelName { get; set; }
        public List<double> Times { get; set; }
        public List<double> SignalValues { get; set; }
        public SignalState State { get; set; }
        public string SignalUnit { get; set; }
        public string TimeUnit { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class SignalData
    {
        public List<SingleSignalData> Signals { get; set; }
    }

    public class NativeSpectraRequest
    {
        public NativeSpectraRequest(string channelName, Uri injection, int startIndex, int maxCount)
        {
            ChannelName = channelName;
            Injection = injection;
            StartIndex = startIndex;
            MaxCount = maxCount;
        }

        public string ChannelName { get; private set; }
        public Uri Injection { get; private set; }
        public int StartIndex { get; private set; }
        public int MaxCount { get; private set; }
    }

    /// <summary>Spectra of one 3D channel from FirstSpectrumIndex on; RawSpectra[i] was taken at RetentionTimes[i] over Wavelengths.</summary>
    public class SpectralFieldData
    {
        public int FirstSpectrumIndex { get; set; }
        public int TotalSpectraCount { get; set; }
        public List<double[]> RawSpectra { get; set; }
        public List<double> RetentionTimes { get; set; }
        public double[] Wavelengths { get; set; }
        public SignalState State { get; set; }
        public string XAxisUnit { get; set; }
        public string SignalUnit { get; set; }
        public string TimeUnit { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class SpectralFieldResult
    {
        public List<SpectralFieldData> SpectralFieldData { get; set; }
    }

    public class InstrumentServerFault { }

    public class ControlMissingFault { }
}
