/*
 * Starts a scheduler web service through SchedulerStandIn.Start and opens a WCF SOAP channel to
 * it. One client then works through locking, access mode, settings and timing data, schedule
 * calculation, sample execution and unlocking. Later assertions read back what earlier calls set,
 * such as the held lock or the stored timing info, so the calls must keep this order. The factory
 * and host are torn down in finally, whether or not an assertion fails.
 */
using System;
using System.ServiceModel;
using Telbezo.Palplus.Scheduler;
using Telbezo.Palplus.Scheduler.PalPlusSchedulerWebservice;
using Xunit;

namespace Embedded.Tests
{
    public class PalPlusSchedulerTests
    {
        [Fact]
        public void EachOperationGroupReachesTheSchedulerThroughWcfAndItsAnswerComesBack()
        {
            SchedulerStandIn scheduler;
            // The requested port is 0, so the client connects to scheduler.Address rather than to
            // this string.
            var host = SchedulerStandIn.Start("http://127.0.0.1:0/PalPlusSchedulerWebservice", out scheduler);
            // The 20-second send timeout bounds each call, so a hung service fails the test
            // instead of blocking it.
            var binding = new BasicHttpBinding { SendTimeout = TimeSpan.FromSeconds(20) };
            var factory = new ChannelFactory<PalPlusSchedulerWebserviceSoap>(binding, new EndpointAddress(scheduler.Address));
            try
            {
                var client = factory.CreateChannel();
                // The first Lock, by "a", succeeds, and the second, by "b", is refused while "a"
                // holds it; both stations still appear as connected, in call order.
                Assert.True(client.Lock("a", "Station A"));
                Assert.False(client.Lock("b", "Station B"));
                Assert.Equal(new[] { "Station A", "Station B" }, client.GetConnectedCds());
                client.SetAccessMode("a", SchedulerAccessMode.Exclusive);
                Assert.Equal(SchedulerAccessMode.Exclusive, client.GetAccessMode());
                Assert.NotNull(client.WriteSchedulerSettings("a", new SchedulerSettingsType()));
                client.WriteTimingInformationData("Liquid_Basic", "h", new MethodTimingInformationDataType());
                Assert.Equal(1, client.GetNumberOfStoredTimingInfos());
                client.CalculateSchedule("a", new[] { new ScriptType() });
                Assert.NotNull(client.ReadSchedule(new[] { "1" }, true));

                // Two scripts are submitted, yet the expected counts are one running and one
                // queued for "a".
                client.ExecuteSamples("a", new[] { new ScriptType(), new ScriptType() }, false);
                Assert.Equal(1, client.GetTotalNumberOfRunningSamples());
                Assert.Equal(1, client.GetNumberOfQueuedSamples("a"));
                Assert.NotNull(client.CurrentlyRunningSample("a"));
                Assert.NotNull(client.ExecuteSamplesForTesting(new ExecuteSamplesStepwise()));
                client.StepToNextActivity();
                // After StepToNextActivity the total queue is expected to be empty.
                Assert.Equal(0, client.GetTotalNumberOfQueuedSamples());
                Assert.NotNull(client.GetExecutionLog(new GetExecutionLogRequest()));
                client.AbortMySamples("a");
                Assert.Equal(0, client.GetTotalNumberOfRunningSamples());

                // Once "a" unlocks, CanLock reports that "b" may take the lock.
                client.Unlock("a");
                Assert.True(client.CanLock("b"));
                Assert.Equal(1024 * 1024, client.GetMaximumScriptSize());
            }
            finally
            {
                // Abort tears the factory and its channels down at once, without the graceful
                // close that Close would attempt on a possibly faulted channel.
                factory.Abort();
                host.Close();
            }
        }
    }
}
