using System;

namespace Brimerel.Chromeleon.Sii
{
    /// <summary>
    /// Names the instrument a configuration belongs to.
    /// </summary>
    public class InstrumentConfiguration
    {
        public string InstrumentName { get; set; }
    }

    /// <summary>
    /// Where the instrument and its data vault are, and the timing of the connection and its workers.
    /// </summary>
    public class SiiConfiguration : InstrumentConfiguration
    {
        public string InstrumentServer { get; set; }
        public Uri InstrumentUri { get; set; }
        public string DataVaultServer { get; set; }
        public string DataVault { get; set; }

        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public TimeSpan WaitThreadJoinTimeout { get; set; } = TimeSpan.FromSeconds(2);
        public TimeSpan KeepAliveCycleTime { get; set; } = TimeSpan.FromSeconds(5);
        public TimeSpan MessageReadCycleTime { get; set; } = TimeSpan.FromSeconds(1);
        public TimeSpan WaitForAbortTimeout { get; set; } = TimeSpan.FromSeconds(30);
        public TimeSpan SleepAfterInstrumentQueueIdle { get; set; } = TimeSpan.FromMilliseconds(200);
        public TimeSpan SleepCleanInstrumentQueue { get; set; } = TimeSpan.FromMilliseconds(500);
        /// <summary>Audit trails older than this are deleted; a value with milliseconds part -1 keeps them all.</summary>
        public TimeSpan AuditTrailLifeTime { get; set; } = TimeSpan.FromDays(30);
        public TimeSpan Signal2DReadCycleTime { get; set; } = TimeSpan.FromMilliseconds(200);
        public TimeSpan Signal3DReadCycleTime { get; set; } = TimeSpan.FromMilliseconds(500);
        public TimeSpan WaitForQueuePausedTimeout { get; set; } = TimeSpan.FromSeconds(10);

        public int MaxRetryTakeControl { get; set; } = 3;
        public int MaxRetryCleanInstrumentQueue { get; set; } = 3;
        public int MaxSpectraCount { get; set; } = 100;
    }
}
