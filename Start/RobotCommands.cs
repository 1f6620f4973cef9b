/*
 * Two console commands cover the scheduler integration. The scheduler command starts
 * SchedulerStandIn at an address taken from the arguments or the application settings. It then
 * opens a WCF client over BasicHttpBinding to the address the started host reports, and
 * RunScheduler drives the contract through one scripted session, printing each answer on its own
 * line. The client factory and the host are closed even when the session throws. The second
 * command lists the extension provider's scripts with their lengths, then those of its resources
 * whose keys are not script names.
 */
using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Telbezo.Palplus.Integration.Driver.Brimerel;
using Telbezo.Palplus.Scheduler;
using Telbezo.Palplus.Scheduler.PalPlusSchedulerWebservice;

namespace Start
{
    internal static partial class Program
    {
        [Command("scheduler", "[address]       hosts the PalPlus scheduler stand-in on loopback and runs the contract through WCF (part 014)")]
        internal static int Scheduler(string[] args)
        {
            // An address given on the command line takes precedence over the
            // PalPlusSchedulerAddress application setting.
            var address = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["PalPlusSchedulerAddress"];
            SchedulerStandIn scheduler;
            var host = SchedulerStandIn.Start(address, out scheduler);
            // The client connects to scheduler.Address as reported by Start, not to the raw
            // address argument.
            var factory = new ChannelFactory<PalPlusSchedulerWebserviceSoap>(new BasicHttpBinding(), new EndpointAddress(scheduler.Address));
            try
            {
                Console.WriteLine("Scheduler stand-in listening on " + scheduler.Address);
                RunScheduler(factory.CreateChannel(), Console.Out);
            }
            finally
            {
                // The client factory is closed first, while the host still listens, and the host
                // is closed even if the session failed.
                factory.Close();
                host.Close();
            }
            return 0;
        }

        /// <summary>Runs each operation group of the scheduler contract once and prints the answers.</summary>
        internal static void RunScheduler(PalPlusSchedulerWebserviceSoap client, System.IO.TextWriter output)
        {
            // Each line shows the call label padded to 58 columns, followed by the answer as
            // Describe renders it.
            Action<string, object> print = (call, answer) => output.WriteLine("{0,-58} {1}", call, Describe(answer));
            // cds-1 runs the session. cds-2 is used to query what a second connected client may do
            // once cds-1 has set exclusive access.
            const string me = "cds-1";
            const string other = "cds-2";
            print("Lock(cds-1, \"Chromatography station 1\")", client.Lock(me, "Chromatography station 1"));
            print("Lock(cds-2, \"Chromatography station 2\")", client.Lock(other, "Chromatography station 2"));
            print("GetConnectedCds()", client.GetConnectedCds());
            print("CanLock(cds-2)", client.CanLock(other));
            // A call with no return value is followed by a query, and the printed label names both
            // calls, for example SetCdsReady then IsCdsReady.
            client.SetCdsReady(me, true);
            print("SetCdsReady(cds-1, true); IsCdsReady(cds-1)", client.IsCdsReady(me));
            client.SetAccessMode(me, SchedulerAccessMode.Exclusive);
            print("SetAccessMode(cds-1, Exclusive); GetAccessMode()", client.GetAccessMode());
            print("CanExecuteSample(cds-2)", client.CanExecuteSample(other));
            // With cds-1 in exclusive mode, this call from cds-2 may be refused. A FaultException
            // is printed as the answer instead of ending the session, while any other exception
            // still propagates.
            try
            {
                client.ExecuteSamples(other, new[] { new ScriptType() }, false);
                print("ExecuteSamples(cds-2, 1 script)", "accepted");
            }
            catch (FaultException fault)
            {
                print("ExecuteSamples(cds-2, 1 script)", "fault: " + fault.Message);
            }
            print("WriteSchedulerSettings(cds-1, settings)", client.WriteSchedulerSettings(me, new SchedulerSettingsType()));
            // Timing data is stored under hash-1 but read back under hash-2, so the read shows the
            // answer for a hash not written in this session.
            client.WriteTimingInformationData("Liquid_Basic", "hash-1", new MethodTimingInformationDataType());
            print("WriteTimingInformationData; GetNumberOfStoredTimingInfos()", client.GetNumberOfStoredTimingInfos());
            print("ReadTimingInformationData(Liquid_Basic, hash-2)", client.ReadTimingInformationData("Liquid_Basic", "hash-2"));
            client.CalculateSchedule(me, new[] { new ScriptType(), new ScriptType() });
            print("CalculateSchedule(cds-1, 2 scripts); ReadEntireSchedule()", client.ReadEntireSchedule());
            print("CanExecuteSample(cds-1)", client.CanExecuteSample(me));
            // Unlike the cds-2 attempt, a fault here is not caught and ends the whole run.
            client.ExecuteSamples(me, new[] { new ScriptType(), new ScriptType(), new ScriptType() }, true);
            print("ExecuteSamples(cds-1, 3 scripts)", "accepted");
            print("GetTotalNumberOfRunningSamples()", client.GetTotalNumberOfRunningSamples());
            print("GetTotalNumberOfQueuedSamples()", client.GetTotalNumberOfQueuedSamples());
            print("GetSampleExecutionStatus(cds-1)", client.GetSampleExecutionStatus(me));
            print("CurrentlyRunningSample(cds-1)", client.CurrentlyRunningSample(me));
            print("ExecuteSamplesForTesting (ExecuteSamplesStepwise)", client.ExecuteSamplesForTesting(new ExecuteSamplesStepwise()));
            // StepToNextActivity sits between the two queue queries, so the output shows how
            // cds-1's queue looks after it.
            client.StepToNextActivity();
            print("StepToNextActivity(); GetNumberOfQueuedSamples(cds-1)", client.GetNumberOfQueuedSamples(me));
            print("GetExecutionLog()", client.GetExecutionLog(new GetExecutionLogRequest()));
            // StopMySamples and then AbortMySamples are each followed by a running-sample count,
            // so their results can be compared.
            client.StopMySamples(me);
            print("StopMySamples(cds-1); GetNumberOfQueuedSamples(cds-1)", client.GetNumberOfQueuedSamples(me));
            print("GetTotalNumberOfRunningSamples()", client.GetTotalNumberOfRunningSamples());
            client.AbortMySamples(me);
            print("AbortMySamples(cds-1); GetTotalNumberOfRunningSamples()", client.GetTotalNumberOfRunningSamples());
            print("GetSystemConfigurationInformation()", client.GetSystemConfigurationInformation());
            print("GetMaximumScriptSize()", client.GetMaximumScriptSize());
            // Both clients unlock, so the final GetConnectedCds shows the list after both have
            // left.
            client.Unlock(me);
            client.Unlock(other);
            print("Unlock(cds-1); Unlock(cds-2); GetConnectedCds()", client.GetConnectedCds());
        }

        /// <summary>
        /// Turns an answer into one printable value. Null becomes (none), and a string array
        /// becomes its items in brackets. An object from the namespace of ScriptType that is not an
        /// enum prints only its type name. Anything else, including any enum answer, prints its
        /// ToString, so an enum prints its value name.
        /// </summary>
        private static string Describe(object answer)
        {
            if (answer == null)
                return "(none)";
            var array = answer as string[];
            if (array != null)
                return "[" + string.Join(", ", array) + "]";
            return answer.GetType().Namespace == typeof(ScriptType).Namespace && !(answer is Enum) ? answer.GetType().Name : answer.ToString();
        }

        [Command("palplus-scripts", "          lists the PalPlus scripts of the Brimerel extension provider and its labels (part 015)")]
        internal static int PalPlusScripts(string[] args)
        {
            var provider = new BrimerelScriptExtensionProvider();
            var scripts = provider.GetScripts().ToList();
            Console.WriteLine(scripts.Count + " scripts:");
            foreach (var script in scripts)
                Console.WriteLine("  {0,-40} {1,5} characters", script.Name, script.ScriptText.Length);
            var culture = Thread.CurrentThread.CurrentUICulture;
            // The header names the current UI culture and prints (invariant) for the invariant
            // culture's empty name.
            Console.WriteLine("Labels for UI culture " + (culture.Name.Length > 0 ? culture.Name : "(invariant)") + ":");
            // Resource entries whose key equals a script name are left out, and the remaining
            // labels are sorted by key with ordinal comparison.
            var labels = provider.GetResources().Cast<System.Collections.DictionaryEntry>()
                .Where(e => !scripts.Any(s => s.Name == (string)e.Key)).OrderBy(e => (string)e.Key, StringComparer.Ordinal);
            foreach (var label in labels)
                Console.WriteLine("  {0,-45} {1}", label.Key, label.Value);
            return 0;
        }
    }
}
