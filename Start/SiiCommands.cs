/*
 * Starts an in-process instrument server hosting one HPLC1 instrument, connects to the instrument
 * named on the command line through SiiCtrl, and drives a two-injection run while printing
 * everything the instrument reports. Sii parses the arguments, builds the connection settings with
 * SiiConfiguration and hands the connected instrument to a SiiRun. SiiRun subscribes to
 * collection, injection, signal and audit events in its constructor. Every handler passes its line
 * through Seen into one shared list, and each step of Run blocks in Wait until a line with the
 * expected ending appears there. Once the server has started, the finally block shuts it down
 * however the command ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sii;
using Brimerel.Chromeleon.Sii.Interfaces;
using Mivotor.Torrerix.Instruments.Server;

namespace Start
{
    internal static partial class Program
    {
        /// <summary>The server host the stand-in instrument server runs on: this machine.</summary>
        internal const string SiiServer = "localhost";

        /// <summary>A method that records UV_VIS_1 and PUMP_PRESSURE for one minute.</summary>
        internal const string SiiDefaultMethod =
            "<InstrumentMethod Name='OneMinute'><Stage Name='Run'>" +
            "<TimeStep Time='Initial'><Step Name='Pump.Flow' Value='1.000'/></TimeStep>" +
            "<TimeStep Time='0'><Step Name='UV_VIS_1.AcqOn'/><Step Name='PUMP_PRESSURE.AcqOn'/></TimeStep>" +
            "<TimeStep Time='1'><Step Name='UV_VIS_1.AcqOff'/><Step Name='PUMP_PRESSURE.AcqOff'/></TimeStep>" +
            "</Stage></InstrumentMethod>";

        internal static SiiConfiguration SiiConfiguration(string instrumentName)
        {
            return new SiiConfiguration
            {
                InstrumentName = instrumentName,
                InstrumentServer = SiiServer,
                InstrumentUri = new Uri("net.tcp://" + SiiServer + "/Instruments/" + Uri.EscapeDataString(instrumentName)),
                DataVaultServer = SiiServer,
                DataVault = "ChromeleonLocal",
                KeepAliveCycleTime = TimeSpan.FromSeconds(1),
            };
        }

        /// <summary>
        /// Exit codes: 2 when no instrument is named; 1 when the connection throws
        /// SiiControlException, a Wait times out or validation fails; 0 when the run completes.
        /// </summary>
        [Command("sii", "<instrument> [method.xml] [--edit] [--hold] [--abort] [--smartx] [--server-down]  runs two injections on the stand-in server's HPLC1 through SiiCtrl (part 016)")]
        internal static int Sii(string[] args)
        {
            // Any argument starting with "--" is an option, matched exactly and case-sensitively
            // by SiiRun. Options not listed in the usage text are ignored, and options may appear
            // anywhere in the argument list.
            var options = new HashSet<string>(args.Where(a => a.StartsWith("--")));
            // The first non-option argument is the instrument name and the second, if present, is
            // a method file path. Any further ones are ignored.
            var files = args.Where(a => !a.StartsWith("--")).ToList();
            if (files.Count < 1)
            {
                Console.Error.WriteLine("Usage: sii <instrument> [method.xml] [--edit] [--hold] [--abort] [--smartx] [--server-down]");
                return 2;
            }

            // The server always hosts a single instrument named HPLC1, whatever name the command
            // line gives.
            var server = InstrumentServer.Start(SiiServer, InstrumentDefinition.Hplc("HPLC1"));
            Console.WriteLine("Instrument server stand-in on {0} with {1}", SiiServer, string.Join(", ", server.Instruments.Select(i => i.Name)));
            try
            {
                ISiiInstrument instrument;
                try
                {
                    // Only SiiControlException is turned into exit code 1. Other exceptions
                    // propagate, but the outer finally still stops the server.
                    instrument = SiiCtrl.CreateInstrument(SiiConfiguration(files[0]));
                }
                catch (SiiControlException e)
                {
                    Console.WriteLine("Connect failed: {0}: {1}", e.GetType().Name, e.Message);
                    return 1;
                }

                // The instrument is disposed when this block ends, before the finally shuts the
                // server down.
                using (instrument)
                {
                    Console.WriteLine("Connected to {0}; SmartX supported: {1}", files[0], instrument.SupportsSmartX);
                    foreach (var channel in instrument.GetChannel2DProperties())
                    {
                        Console.WriteLine("  " + channel);
                    }

                    // Only TimeoutException, which Wait throws when its default limit runs out, is
                    // caught here. Errors from reading the method file propagate.
                    try
                    {
                        return new SiiRun(instrument, server, options).Run(files.Count > 1 ? File.ReadAllText(files[1]) : SiiDefaultMethod) ? 0 : 1;
                    }
                    catch (TimeoutException e)
                    {
                        Console.WriteLine(e.Message);
                        return 1;
                    }
                }
            }
            finally
            {
                server.Shutdown();
                Console.WriteLine("Disposed; server stopped.");
            }
        }

        /// <summary>One run of the sii command: prints what the instrument reports and waits for it.</summary>
        private sealed class SiiRun
        {
            /// <summary>
            /// The default limit for Wait. Only waits that use this default throw when the time
            /// runs out.
            /// </summary>
            private static readonly TimeSpan s_Timeout = TimeSpan.FromSeconds(60);
            private readonly ISiiInjectionControl m_Control;
            private readonly InstrumentServer m_Server;
            private readonly HashSet<string> m_Options;
            /// <summary>
            /// Event lines that Wait has not yet consumed. Access is guarded by locking the list
            /// itself, which also serves as the monitor that Seen pulses and Wait waits on.
            /// </summary>
            private readonly List<string> m_Events = new List<string>();

            public SiiRun(ISiiInstrument instrument, InstrumentServer server, HashSet<string> options)
            {
                m_Control = instrument.InjectionControl;
                m_Server = server;
                m_Options = options;
                // The handlers format their lines exactly as Run's Wait calls expect them, for
                // example "Injection #1 (RA1): Finished". If the format changes here, the waits no
                // longer match and time out.
                m_Control.InjectionsStatusChanged += state => Seen("Collection: " + state);
                m_Control.InjectionStatusChanged += (injection, status) => Seen("Injection " + injection.Tag + " (" + injection.Position + "): " + status);
                // Each signal line ends with the signal's State text. Wait("Finished") matches by
                // suffix, so a signal line or an injection line can satisfy it.
                m_Control.Signal2DReceived += signals =>
                {
                    foreach (var signal in signals)
                    {
                        var points = signal.Value.DataPoints.ToList();
                        Seen(string.Format("  Signal {0}: {1} points, {2:0.00}..{3:0.00} {4}, last {5} {6}, {7}",
                            signal.Key, points.Count, points.First().X, points.Last().X, signal.Value.TimeUnit, points.Last().Y, signal.Value.SignalUnit, signal.Value.State));
                    }
                };
                // Audit messages come from the instrument itself rather than from its injection
                // control.
                instrument.AuditTrailMessagesReceived += messages =>
                {
                    foreach (var message in messages)
                    {
                        Seen("  Audit: " + message);
                    }
                };
            }

            /// <summary>
            /// Returns false only when validation fails. Timeouts surface as exceptions.
            /// </summary>
            public bool Run(string methodXml)
            {
                if (m_Options.Contains("--smartx"))
                {
                    // An invalid standby result is printed and skipped without waiting, and the
                    // run carries on.
                    if (Print("ExecuteSmartStandby", m_Control.ExecuteSmartStandby()))
                        Wait("Collection: Idle");
                }

                m_Control.InitializeInjectionCollection(null);
                string methodName;
                using (var reader = XmlReader.Create(new StringReader(methodXml)))
                {
                    // Injections refer to the name AddAndCacheMethod returns, not to the "Method1"
                    // passed in.
                    methodName = m_Control.AddAndCacheMethod(reader, "Method1");
                }

                if (m_Options.Contains("--smartx"))
                {
                    if (Print("ExecuteSmartStartup", m_Control.ExecuteSmartStartup(methodName)))
                        Wait("Collection: SmartStartupFinished");
                }

                // Every injection gets 5 µl, with the unit looked up from the SDK's unit
                // converter.
                var microliter = CmSdk.GetUnitConverter().GetUnit("µl");
                Func<string, string, ISiiInjection> create = (tag, position) => m_Control.CreateInjection(new ValueUnitPair(5, microliter), position, SiiInjectionType.Unknown, methodName, tag);
                // The first injection is created on its own so that its method properties and
                // compatibility can be printed before it joins the run list.
                var first = create("#1", "RA1");
                Console.WriteLine("Method {0}: {1}", methodName, first.GetMethodProperties().ToString().Replace(Environment.NewLine, Environment.NewLine + "  "));
                Console.WriteLine("Method compatible: {0}{1}", first.IsMethodCompatible, string.Concat(first.GetIncompatibleMethodSteps().Select(s => "; unknown step " + s)));
                var injections = m_Control.Injections;
                injections.AddRange(new[] { first, create("#2", "RA2") });
                PrintRunList();
                // Trace of --edit: #1 RA1, #2 RA2 becomes #1 RA1, #3 RA3, #2 RA2 after Insert,
                // then #3 RA3, #2 RA2 after RemoveAt. What Synchronize leaves is read back and
                // printed.
                if (m_Options.Contains("--edit"))
                {
                    injections.Insert(1, create("#3", "RA3"));
                    PrintRunList();
                    injections.RemoveAt(0);
                    PrintRunList();
                    Console.WriteLine("Synchronize with RA1, RA3, RA4:");
                    injections.Synchronize(new[] { create("#4", "RA1"), create("#5", "RA3"), create("#6", "RA4") });
                    PrintRunList();
                }

                // An invalid result returns before any injection starts.
                var validation = m_Control.Validate();
                Print("Validate", validation);
                if (!validation.IsValid)
                {
                    return false;
                }

                var hold = m_Options.Contains("--hold");
                // The loop walks a copy of the list, while the --server-down test below reads the
                // live list through injections[0].
                foreach (var injection in injections.ToList())
                {
                    // The start result is only printed. The Wait calls that follow decide whether
                    // the run goes on.
                    Print("StartInjection", m_Control.StartInjection(hold));
                    // With --hold, the injection pauses before its inject stage. After the pause
                    // line is seen and 500 ms pass, the run continues it.
                    if (hold)
                    {
                        Wait("Injection " + injection.Tag + " (" + injection.Position + "): InjectStagePaused");
                        Thread.Sleep(500);
                        Console.WriteLine("ContinueWithInjectStage");
                        m_Control.ContinueWithInjectStage();
                    }

                    // --abort stops the first injection once it is Running and leaves the loop, so
                    // later injections never start. The collection is still finalized below.
                    if (m_Options.Contains("--abort"))
                    {
                        Wait("Injection " + injection.Tag + " (" + injection.Position + "): Running");
                        Console.WriteLine("Abort");
                        m_Control.Abort();
                        Wait("Collection: Interrupted");
                        break;
                    }

                    // Wait removes every line up to and including its match. The following wait
                    // for "Finished" therefore needs a line printed after this one.
                    Wait("Injection " + injection.Tag + " (" + injection.Position + "): Finished");
                    // The next start requests signals afresh, so the last points are awaited first.
                    Wait("Finished", TimeSpan.FromSeconds(2));

                    // The server outage happens only after the injection at the head of the live
                    // list, and only when at least one more injection remains.
                    if (m_Options.Contains("--server-down") && injection == injections[0] && injections.Count > 1)
                    {
                        Console.WriteLine("The instrument server goes down for 2 s");
                        m_Server.GoDown();
                        Thread.Sleep(2000);
                        m_Server.ComeUp();
                        // Polls every 100 ms until the first server instrument has a subscriber
                        // again. There is no time limit on this loop.
                        while (m_Server.Instruments[0].SubscriberCount == 0)
                        {
                            Thread.Sleep(100);
                        }

                        Console.WriteLine("The instrument server is back; subscribed again");
                    }
                }

                // The run ends once the collection reports Idle again.
                m_Control.FinalizeInjectionCollection();
                Wait("Collection: Idle");
                // One more audit trail poll before the instrument is disposed.
                Thread.Sleep(1500);
                return true;
            }

            private void PrintRunList()
            {
                Console.WriteLine("Run list: {0}", string.Join(", ", m_Control.Injections.Select(i => i.Tag + " " + i.Position + " " + i.Volume)));
            }

            /// <summary>
            /// Prints the verdict followed by each item's level, device and message, and returns
            /// IsValid so callers can branch on it.
            /// </summary>
            private static bool Print(string call, ISiiValidationResult result)
            {
                Console.WriteLine("{0}: {1}{2}", call, result.IsValid ? "valid" : "invalid", string.Concat(result.Items.Select(i => "; " + i.Level + " " + i.DeviceName + ": " + i.Message)));
                return result.IsValid;
            }

            private void Seen(string line)
            {
                lock (m_Events)
                {
                    // Printing inside the lock keeps console order equal to list order when events
                    // arrive on several threads.
                    Console.WriteLine(line);
                    m_Events.Add(line);
                    Monitor.PulseAll(m_Events);
                }
            }

            /// <summary>Waits until a line ending in the text is printed, and forgets the lines up to it.</summary>
            private void Wait(string ending, TimeSpan? timeout = null)
            {
                // When a timeout is given, running out returns silently and keeps the lines. Only
                // the default 60 s limit throws.
                var end = DateTime.UtcNow + (timeout ?? s_Timeout);
                lock (m_Events)
                {
                    int index;
                    // Example: with ["Collection: Running", "Injection #1 (RA1): Running",
                    // "Injection #1 (RA1): Finished"], Wait("Finished") finds index 2 and clears
                    // all three. The first match wins, so an older matching line satisfies the
                    // wait before a newer one.
                    while ((index = m_Events.FindIndex(e => e.EndsWith(ending))) < 0)
                    {
                        var left = end - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            if (timeout == null)
                            {
                                throw new TimeoutException("No \"" + ending + "\" within " + s_Timeout);
                            }

                            return;
                        }

                        // Monitor.Wait releases the lock so that Seen can add a line and pulse.
                        // The loop then re-checks the list and the remaining time.
                        Monitor.Wait(m_Events, left);
                    }

                    // Discarding the lines before the match stops a later Wait from matching an
                    // event that came earlier.
                    m_Events.RemoveRange(0, index + 1);
                }
            }
        }
    }
}
