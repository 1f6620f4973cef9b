/*
 * Tests that drive an instrument through SiiCtrl against an InstrumentServer started in the same
 * process on localhost. They cover run-list edits, synchronizing the run list, the order of
 * injection status events, 2D and 3D signal delivery, smart standby and startup, audit trail
 * messages, reconnection and disposal. The nested Rig starts a server with one instrument,
 * connects to it, and records every injection and collection status change as text in a queue.
 * Tests read that queue through Seen and poll it with WaitFor. Injections can only be created
 * after Initialize has cached a method, because CreateInjection refers to the method by the name
 * that call returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sii;
using Brimerel.Chromeleon.Sii.Interfaces;
using Mivotor.Torrerix.Instruments.Server;
using Xunit;

namespace Embedded.Tests
{
    /// <summary>Part 016: an instrument run through SiiCtrl against the in-process instrument server stand-in.</summary>
    public class SiiTests
    {
        /// <summary>
        /// Times are in minutes: the method-properties test reads Time 0.5 back as 0.5 minutes.
        /// Acquisition on UV_VIS_1 therefore spans X from 0 to 1, which the signal test relies on.
        /// The spectral test swaps the channel name for 3DFIELD by text replacement.
        /// </summary>
        private const string Method =
            "<InstrumentMethod><Stage Name='Run'>" +
            "<TimeStep Time='0'><Step Name='UV_VIS_1.AcqOn'/></TimeStep>" +
            "<TimeStep Time='1'><Step Name='UV_VIS_1.AcqOff'/></TimeStep>" +
            "</Stage></InstrumentMethod>";

        /// <summary>A started server with HPLC1 (a fast one) and the instrument connected through SiiCtrl.</summary>
        private sealed class Rig : IDisposable
        {
            public readonly InstrumentServer Server;
            public readonly ServerInstrument ServerInstrument;
            public readonly ISiiInstrument Instrument;
            /// <summary>
            /// Entries are "tag:status" for injections and "collection:state" for the collection,
            /// in arrival order, so tests can compare exact sequences.
            /// </summary>
            public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
            /// <summary>
            /// Set by Initialize and passed to every CreateInjection call that Injection makes.
            /// </summary>
            public string MethodName;

            /// <summary>
            /// With smartX false the definition's Features are cleared, and SupportsSmartX then
            /// reports false. With spectral true a 3D channel is added next to the default 2D
            /// channels.
            /// </summary>
            public Rig(bool smartX = true, bool spectral = false)
            {
                var definition = InstrumentDefinition.Hplc("HPLC1");
                if (spectral)
                {
                    definition.Channels.Add(new ChannelDefinition { Name = "3DFIELD", Unit = "mAU", Minimum = -10, Maximum = 3000, Is3D = true });
                }

                // Only 300 ms per method minute, so the one-minute Method finishes in well under
                // the 10 s that WaitFor allows. The abort test raises this value so that its run
                // lasts long enough.
                definition.MillisecondsPerMinute = 300;
                definition.StageMilliseconds = 10;
                if (!smartX)
                {
                    definition.Features.Clear();
                }

                // The server must be up and know HPLC1 before CreateInstrument is called. Asking
                // for a name the server lacks throws, as the unknown-instrument test shows.
                Server = InstrumentServer.Start("localhost", definition);
                ServerInstrument = Server.Instruments[0];
                Instrument = SiiCtrl.CreateInstrument(Configuration("HPLC1"));
                // Subscribing before any Initialize lets the Created state and every later status
                // land in Events.
                Control.InjectionStatusChanged += (injection, status) => Events.Enqueue(injection.Tag + ":" + status);
                Control.InjectionsStatusChanged += state => Events.Enqueue("collection:" + state);
            }

            public ISiiInjectionControl Control
            {
                get { return Instrument.InjectionControl; }
            }

            /// <summary>
            /// Static, so the unknown-instrument test can build a configuration without a Rig. The
            /// short read and keep-alive cycles keep polling delays far below WaitFor's default
            /// timeout.
            /// </summary>
            public static SiiConfiguration Configuration(string name)
            {
                return new SiiConfiguration
                {
                    InstrumentName = name,
                    InstrumentServer = "localhost",
                    InstrumentUri = new Uri("net.tcp://localhost/Instruments/" + name),
                    WaitThreadJoinTimeout = TimeSpan.FromSeconds(1),
                    KeepAliveCycleTime = TimeSpan.FromMilliseconds(200),
                    MessageReadCycleTime = TimeSpan.FromMilliseconds(100),
                    Signal2DReadCycleTime = TimeSpan.FromMilliseconds(50),
                    Signal3DReadCycleTime = TimeSpan.FromMilliseconds(50),
                    SleepAfterInstrumentQueueIdle = TimeSpan.FromMilliseconds(10),
                    WaitForAbortTimeout = TimeSpan.FromSeconds(5),
                    WaitForQueuePausedTimeout = TimeSpan.FromSeconds(5),
                };
            }

            /// <summary>
            /// A new reader each time, because an XmlReader is consumed once it has been read.
            /// </summary>
            public static XmlReader Read(string xml)
            {
                return XmlReader.Create(new StringReader(xml));
            }

            /// <summary>
            /// A null emergencyMethodXml passes a null reader rather than an empty document. Tests
            /// call this again after FinalizeInjectionCollection to open a fresh collection.
            /// </summary>
            public void Initialize(string methodXml = Method, string emergencyMethodXml = null)
            {
                Control.InitializeInjectionCollection(emergencyMethodXml == null ? null : Read(emergencyMethodXml));
                MethodName = Control.AddAndCacheMethod(Read(methodXml), "Method1");
            }

            public ISiiInjection Injection(string position, string tag = null)
            {
                // Every injection is 5 µl and of type Unknown. The tag defaults to the position so
                // that events can always be told apart by it.
                return Control.CreateInjection(new ValueUnitPair(5, CmSdk.GetUnitConverter().GetUnit("µl")), position, SiiInjectionType.Unknown, MethodName, tag ?? position);
            }

            public List<string> Seen(string prefix)
            {
                // Example: Events "a:Started", "b:Preparing", "a:Ready" give Seen("a") =
                // ["Started", "Ready"]. Matching on prefix plus colon keeps "a" from matching a
                // tag such as "ab".
                return Events.Where(e => e.StartsWith(prefix + ":")).Select(e => e.Substring(prefix.Length + 1)).ToList();
            }

            /// <summary>
            /// The condition is checked before the first sleep, so a condition that is already true
            /// returns at once. Otherwise it is polled every 20 ms, and the assertion fails the
            /// test once the deadline passes.
            /// </summary>
            public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
            {
                var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
                while (!condition())
                {
                    Assert.True(DateTime.UtcNow < end, "timed out");
                    Thread.Sleep(20);
                }
            }

            public void Dispose()
            {
                // The instrument is disposed before the server shuts down, so its unsubscribe and
                // disconnect reach a running server.
                Instrument.Dispose();
                Server.Shutdown();
            }
        }

        [Fact]
        public void ConnectToAnUnknownInstrumentGivesSiiControlException()
        {
            // A separate server, because the request is for HPLC9, which this definition does not
            // contain. The finally block shuts it down even when the assertion fails.
            var server = InstrumentServer.Start("localhost", InstrumentDefinition.Hplc("HPLC1"));
            try
            {
                var e = Assert.Throws<SiiControlException>(() => SiiCtrl.CreateInstrument(Rig.Configuration("HPLC9")));
                Assert.Contains("HPLC9", e.Message);
            }
            finally
            {
                server.Shutdown();
            }
        }

        [Fact]
        public void ListsTheInstrumentsChannels()
        {
            using (var rig = new Rig())
            {
                var channels = rig.Instrument.GetChannel2DProperties();
                // The default Hplc definition has these two 2D channels in this order, and no 3D
                // channel unless the Rig adds one.
                Assert.Equal(new[] { "UV_VIS_1", "PUMP_PRESSURE" }, channels.Select(c => c.Name));
                Assert.Equal(new[] { "Evaluation", "Diagnostic" }, channels.Select(c => c.ChannelType.ToString()));
                Assert.Equal(new[] { "mAU", "bar" }, channels.Select(c => c.Unit));
                Assert.Equal(3000, channels[0].MaximumSignalValue);
                Assert.Empty(rig.Instrument.GetChannel3DProperties());
            }
        }

        [Fact]
        public void RunListEditsReachTheInstrumentServer()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                // Trace: [RA1], then [RA1 RA2 RA3], then [RA1 RA4 RA2 RA3], then [RA5 RA1 RA4 RA2
                // RA3]. RemoveAt(0) gives [RA1 RA4 RA2 RA3], removing the item at index 2 drops
                // RA2, and the indexer replaces RA1 with RA6.
                var injections = rig.Control.Injections;
                injections.Add(rig.Injection("RA1"));
                injections.AddRange(new[] { rig.Injection("RA2"), rig.Injection("RA3") });
                injections.Insert(1, rig.Injection("RA4"));
                injections.InsertRange(0, new[] { rig.Injection("RA5") });
                injections.RemoveAt(0);
                injections.Remove(injections[2]);
                injections[0] = rig.Injection("RA6");

                Assert.Equal(new[] { "RA6", "RA4", "RA3" }, injections.Select(i => i.Position));
                // Each client injection Id must appear as a server ReplicateId, in the same order,
                // after every kind of edit.
                Assert.Equal(injections.Select(i => i.Id), rig.ServerInstrument.TransientInjections.Select(i => i.ReplicateId));
                Assert.Equal(new[] { "RA6", "RA4", "RA3" }, rig.ServerInstrument.TransientInjections.Select(i => i.Position));
            }
        }

        [Fact]
        public void SynchronizeMakesTheRunListMatchWithFewestEdits()
        {
            // Each pair is the run list before and the wanted run list, as space-separated
            // positions. The cases cover an insert and replace, a reorder, clearing the list,
            // filling an empty list, and a mixed reorder with a removal.
            var cases = new[]
            {
                new[] { "RA1 RA2 RA3", "RA1 RA5 RA3 RA6" },
                new[] { "RA1 RA2 RA3", "RA3 RA1" },
                new[] { "RA1 RA2", "" },
                new[] { "", "RA4 RA5" },
                new[] { "RA1 RA2 RA3 RA4", "RA2 RA4 RA1" },
            };
            using (var rig = new Rig())
            {
                foreach (var c in cases)
                {
                    // A fresh collection per case, finalized at the end of the loop before the
                    // next Initialize.
                    rig.Initialize();
                    var before = c[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => rig.Injection(p)).ToList();
                    rig.Control.Injections.AddRange(before);
                    // The wanted injections are new objects, so any object from before that is
                    // still in the list was kept by Synchronize rather than added.
                    var wanted = c[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => rig.Injection(p)).ToList();

                    rig.Control.Injections.Synchronize(wanted);

                    Assert.Equal(wanted.Select(i => i.Position), rig.Control.Injections.Select(i => i.Position));
                    Assert.Equal(rig.Control.Injections.Select(i => i.Id), rig.ServerInstrument.TransientInjections.Select(i => i.ReplicateId));
                    // Injections that stay are kept, not replaced.
                    var kept = rig.Control.Injections.Count(before.Contains);
                    // The count of positions the two lists share in order is the most injections
                    // that can stay. Equality with kept means nothing was replaced needlessly.
                    // Example: "RA1 RA2 RA3 RA4" to "RA2 RA4 RA1" shares 2 (RA2, RA4), so exactly
                    // two are kept.
                    var common = Lcs(before.Select(i => i.Position).ToList(), wanted.Select(i => i.Position).ToList());
                    Assert.Equal(common, kept);
                    rig.Control.FinalizeInjectionCollection();
                }

                // A finished injection at the front is left out of the comparison and stays.
                rig.Initialize();
                rig.Control.Injections.AddRange(new[] { rig.Injection("RA1", "a"), rig.Injection("RA2", "b"), rig.Injection("RA3", "c") });
                // StartInjection starts only the first waiting injection, so only a runs and
                // finishes here.
                rig.Control.StartInjection(false);
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
                // Taken before Synchronize so that Assert.Same can prove RA2 was kept, not
                // recreated.
                var b = rig.Control.Injections[1];
                // RA1 is finished and is left out of the comparison. Of RA2 and RA3, RA2 is
                // matched and RA3 is replaced by RA4.
                rig.Control.Injections.Synchronize(new[] { rig.Injection("RA2"), rig.Injection("RA4") });
                Assert.Equal(new[] { "RA1", "RA2", "RA4" }, rig.Control.Injections.Select(i => i.Position));
                Assert.Same(b, rig.Control.Injections[1]);
                Assert.Equal(rig.Control.Injections.Select(i => i.Id), rig.ServerInstrument.TransientInjections.Select(i => i.ReplicateId));
            }
        }

        private static int Lcs(IList<string> a, IList<string> b)
        {
            // l[i, j] is the length of the longest run of equal items, in order, within the first
            // i items of a and the first j of b. Row and column 0 stay 0, so an empty list gives
            // 0. Example: [RA1 RA2 RA3] against [RA3 RA1] gives 1.
            var l = new int[a.Count + 1, b.Count + 1];
            for (var i = 1; i <= a.Count; i++)
                for (var j = 1; j <= b.Count; j++)
                    l[i, j] = a[i - 1] == b[j - 1] ? l[i - 1, j - 1] + 1 : Math.Max(l[i - 1, j], l[i, j - 1]);
            return l[a.Count, b.Count];
        }

        [Fact]
        public void ValidateFindsAnUnknownSamplerPosition()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1"));
                // RA1 is a known sampler position. RA99 makes the result invalid, and one item
                // names it.
                Assert.True(rig.Control.Validate().IsValid);

                rig.Control.Injections.Add(rig.Injection("RA99"));
                var result = rig.Control.Validate();
                Assert.False(result.IsValid);
                Assert.Contains(result.Items, item => item.Message.Contains("RA99"));
            }
        }

        [Fact]
        public void InjectionsRunToFinishedOneAfterTheOther()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                rig.Control.Injections.AddRange(new[] { rig.Injection("RA1", "a"), rig.Injection("RA2", "b") });

                // Each call starts one injection, so b needs its own StartInjection after a has
                // finished.
                Assert.True(rig.Control.StartInjection(false).IsValid);
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
                Assert.True(rig.Control.StartInjection(false).IsValid);
                Rig.WaitFor(() => rig.Seen("b").Contains("Finished"));
                rig.Control.FinalizeInjectionCollection();
                Rig.WaitFor(() => rig.Seen("collection").LastOrDefault() == "Idle");

                Assert.Equal(new[] { "Started", "Ready", "Injecting", "Running", "Finished" }, rig.Seen("a"));
                // Only b reports Preparing, ahead of Started. The collection ends Idle only after
                // FinalizeInjectionCollection.
                Assert.Equal(new[] { "Preparing", "Started", "Ready", "Injecting", "Running", "Finished" }, rig.Seen("b"));
                Assert.Equal(new[] { "Created", "Running", "Idle" }, rig.Seen("collection"));
                // Once the collection is finalized and idle, nothing is left in the server's
                // sequence queue.
                Assert.Empty(rig.Server.Instruments[0].GetSequenceQueue().Items);
            }
        }

        [Fact]
        public void HeldInjectionWaitsAtTheInjectStageUntilContinued()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1", "a"));
                // Continuing is refused while no injection is held at the inject stage.
                Assert.Throws<SiiControlNotAllowedException>(() => rig.Control.ContinueWithInjectStage());

                // Passing true holds the injection before injecting, which shows as
                // InjectStagePaused.
                rig.Control.StartInjection(true);
                Rig.WaitFor(() => rig.Seen("a").Contains("InjectStagePaused"));
                // The wait checks that the injection stays paused instead of moving on by itself.
                Thread.Sleep(200);
                Assert.Equal(SiiInjectionStatus.InjectStagePaused, rig.Control.Injections[0].Status);

                rig.Control.ContinueWithInjectStage();
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
                Assert.Equal(new[] { "Started", "Ready", "InjectStagePaused", "Injecting", "Running", "Finished" }, rig.Seen("a"));
            }
        }

        [Fact]
        public void AbortInterruptsTheRunningInjection()
        {
            using (var rig = new Rig())
            {
                // Changed on the server's definition before the run starts. At 20000 ms per minute
                // the run is still Running when Abort arrives.
                rig.ServerInstrument.Definition.MillisecondsPerMinute = 20000;
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1", "a"));
                rig.Control.StartInjection(false);
                Rig.WaitFor(() => rig.Seen("a").Contains("Running"));

                rig.Control.Abort();

                Rig.WaitFor(() => rig.Seen("a").Contains("Interrupted"));
                Assert.Equal(InjectionCollectionState.Interrupted, rig.Control.InjectionsState);
                var queue = rig.ServerInstrument.GetSequenceQueue();
                // After an abort the server queue is idle and empty, besides the collection being
                // Interrupted.
                Assert.Equal(QueueState.Idle, queue.State);
                Assert.Empty(queue.Items);
            }
        }

        [Fact]
        public void AbortBeforeAnyStartInterruptsTheCollectionAndEmptiesTheQueue()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1", "a"));
                // Abort with nothing started still interrupts the collection and withdraws the
                // injection already sent to the server.
                rig.Control.Abort();
                Assert.Equal(InjectionCollectionState.Interrupted, rig.Control.InjectionsState);
                Assert.Empty(rig.ServerInstrument.TransientInjections);
            }
        }

        [Fact]
        public void Signal2DPointsArriveOnceAndInTimeOrder()
        {
            using (var rig = new Rig())
            {
                var points = new List<double>();
                var finished = new ManualResetEvent(false);
                // Points are collected only from the UV_VIS_1 package, and the Finished package
                // state ends the wait.
                rig.Control.Signal2DReceived += signals =>
                {
                    ISiiSignal2DDataPackage package;
                    if (signals.TryGetValue("UV_VIS_1", out package))
                    {
                        Assert.Equal("mAU", package.SignalUnit);
                        points.AddRange(package.DataPoints.Select(p => p.X));
                        if (package.State == SiiSignalState.Finished)
                        {
                            finished.Set();
                        }
                    }
                };
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1"));
                rig.Control.StartInjection(false);

                Assert.True(finished.WaitOne(10000));
                // Exactly 100 points with X 0.01 through 1.00: a point read twice or skipped
                // between polls would change the count or the sequence. Rounding to 6 places
                // absorbs floating-point error in X.
                Assert.Equal(100, points.Count);
                Assert.Equal(Enumerable.Range(1, 100).Select(i => i / 100.0), points.Select(t => Math.Round(t, 6)));
            }
        }

        [Fact]
        public void SpectraOfA3DChannelArriveOnceAndInTimeOrder()
        {
            using (var rig = new Rig(spectral: true))
            {
                // Only the spectral Rig has this 3D channel.
                Assert.Equal("3DFIELD", Assert.Single(rig.Instrument.GetChannel3DProperties()).Name);
                var spectra = new List<ISiiSignal3DDataPackage>();
                rig.Control.Signal3DReceived += all =>
                {
                    List<ISiiSignal3DDataPackage> packages;
                    if (all.TryGetValue("3DFIELD", out packages))
                    {
                        // The handler runs on another thread while the test thread reads the
                        // count, so both sides lock the list.
                        lock (spectra) spectra.AddRange(packages);
                    }
                };
                rig.Initialize(Method.Replace("UV_VIS_1", "3DFIELD"));
                var injection = rig.Injection("RA1");
                Assert.Equal("3DFIELD", Assert.Single(injection.GetMethodProperties().Channels3D).Name);
                rig.Control.Injections.Add(injection);
                rig.Control.StartInjection(false);

                Rig.WaitFor(() => { lock (spectra) return spectra.Count >= 100; });
                // A further wait, so that any spectra delivered twice would have arrived before
                // the list is compared.
                Thread.Sleep(200);
                Assert.Equal(Enumerable.Range(1, 100).Select(i => i / 100.0), spectra.Select(p => Math.Round(p.RetentionTime, 6)));
                // The first spectrum spans 200 to 400 in steps of 20, which makes 11 points, in
                // nm.
                Assert.Equal(new[] { 200.0, 220, 240, 260, 280, 300, 320, 340, 360, 380, 400 }, spectra[0].DataPoints.Select(p => p.X));
                Assert.Equal("nm", spectra[0].XAxisUnit);
            }
        }

        [Fact]
        public void MethodPropertiesAndIncompatibleStepsOfAnInjection()
        {
            using (var rig = new Rig())
            {
                // An Initial time step holds settings applied before time zero. Acquisition runs
                // from 0.5 to 2, and those become the method's start and stop times.
                rig.Initialize(
                    "<InstrumentMethod><Stage Name='Run'>" +
                    "<TimeStep Time='Initial'><Step Name='Oven.Temperature' Value='30'/><Step Name='Pump.Flow' Value='1'/></TimeStep>" +
                    "<TimeStep Time='0.5'><Step Name='UV_VIS_1.AcqOn'/></TimeStep>" +
                    "<TimeStep Time='2'><Step Name='UV_VIS_1.AcqOff'/></TimeStep>" +
                    "</Stage></InstrumentMethod>");
                var injection = rig.Injection("RA1");

                var properties = injection.GetMethodProperties();
                Assert.Equal(TimeSpan.FromMinutes(0.5), properties.StartTime);
                Assert.Equal(TimeSpan.FromMinutes(2), properties.StopTime);
                var channel = Assert.Single(properties.Channels2D);
                Assert.Equal("UV_VIS_1", channel.Name);
                Assert.Equal(TimeSpan.FromMinutes(0.5), channel.StartTime);
                // Oven.Temperature is reported as incompatible with this instrument, while
                // Pump.Flow is accepted.
                Assert.False(injection.IsMethodCompatible);
                Assert.Equal(new[] { "Oven.Temperature" }, injection.GetIncompatibleMethodSteps().Select(s => s.Name));
                // "Unknown" names no cached method, so creating the injection throws.
                Assert.Throws<SiiControlException>(() => rig.Control.CreateInjection(null, null, SiiInjectionType.Blank, "Unknown", null));
            }
        }

        [Fact]
        public void SmartStandbyFromIdleAndSmartStartupFromCreated()
        {
            using (var rig = new Rig())
            {
                Assert.True(rig.Instrument.SupportsSmartX);
                // Smart startup needs a collection created by Initialize, so it is refused while
                // the instrument is idle.
                Assert.Throws<SiiControlNotAllowedException>(() => rig.Control.ExecuteSmartStartup("Method1"));
                Assert.True(rig.Control.ExecuteSmartStandby().IsValid);
                // Standby from idle produces three collection events, ending back at Idle.
                Rig.WaitFor(() => rig.Seen("collection").Count == 3);
                Assert.Equal(new[] { "SmartStandbyRunning", "SmartStandbyFinished", "Idle" }, rig.Seen("collection"));

                rig.Initialize();
                Assert.True(rig.Control.ExecuteSmartStartup(rig.MethodName).IsValid);
                // Initialize adds Created as the fourth event, and startup adds three more, making
                // seven. Skip(3) drops the standby events.
                Rig.WaitFor(() => rig.Seen("collection").LastOrDefault() == "Created" && rig.Seen("collection").Count == 7);
                Assert.Equal(new[] { "Created", "SmartStartupRunning", "SmartStartupFinished", "Created" }, rig.Seen("collection").Skip(3));
            }

            using (var rig = new Rig(smartX: false))
            {
                Assert.False(rig.Instrument.SupportsSmartX);
                // Without features, smart shutdown returns an invalid result instead of throwing.
                Assert.False(rig.Control.ExecuteSmartShutdown().IsValid);
            }
        }

        [Fact]
        public void OnlineAuditTrailMessagesArriveOnce()
        {
            using (var rig = new Rig())
            {
                var texts = new ConcurrentQueue<string>();
                rig.Instrument.AuditTrailMessagesReceived += messages =>
                {
                    foreach (var message in messages)
                    {
                        texts.Enqueue(message.Text);
                    }
                };
                // Each Hold yields one audit trail message.
                rig.ServerInstrument.Hold();
                Rig.WaitFor(() => texts.Count == 1);
                rig.ServerInstrument.Hold();
                Rig.WaitFor(() => texts.Count == 2);
                // This spans several message read cycles, so a message delivered again would show
                // up as a third entry.
                Thread.Sleep(300);
                Assert.Equal(new[] { "Instrument on hold.", "Instrument on hold." }, texts);
            }
        }

        [Fact]
        public void KeepAliveResubscribesAfterTheServerCameBack()
        {
            using (var rig = new Rig())
            {
                // The connected instrument holds one subscription on the server.
                Assert.Equal(1, rig.ServerInstrument.SubscriberCount);
                rig.Server.GoDown();
                Assert.Equal(0, rig.ServerInstrument.SubscriberCount);
                // The server stays down for longer than two keep-alive cycles, so the client
                // notices the loss before the server returns.
                Thread.Sleep(500);
                rig.Server.ComeUp();
                // The keep-alive cycle subscribes again. The run afterwards shows that the control
                // path works too, not only the subscription.
                Rig.WaitFor(() => rig.ServerInstrument.SubscriberCount == 1);

                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1", "a"));
                rig.Control.StartInjection(false);
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
            }
        }

        [Fact]
        public void DisposeUnsubscribesAndDisconnects()
        {
            // Not in a using block, because the test disposes the instrument itself and then shuts
            // the server down.
            var rig = new Rig();
            rig.Instrument.Dispose();
            Assert.Equal(0, rig.ServerInstrument.SubscriberCount);
            Assert.Equal(Progress.NotStarted, rig.Instrument.SdkInstrument.Connection);
            rig.Server.Shutdown();
        }

        [Fact]
        public void ControlHeldByAnotherClientIsTakenOver()
        {
            using (var rig = new Rig())
            {
                rig.Initialize();
                // Another client holds control, yet the Add still reaches the server, so the
                // control is taken over.
                rig.ServerInstrument.TakeControlByOtherClient();
                rig.Control.Injections.Add(rig.Injection("RA1"));
                Assert.Single(rig.ServerInstrument.TransientInjections);
            }
        }

        [Fact]
        public void RunListRefusesInvalidEdits()
        {
            using (var rig = new Rig())
            {
                // Before Initialize the run list is read-only, whatever is added.
                Assert.Throws<ReadOnlyException>(() => rig.Control.Injections.Add(null));
                rig.Initialize();
                var injection = rig.Injection("RA1", "a");
                rig.Control.Injections.Add(injection);
                // The same injection object cannot be added twice.
                Assert.Throws<SiiControlException>(() => rig.Control.Injections.Add(injection));
                rig.Control.Injections.Add(rig.Injection("RA2", "b"));

                rig.Control.StartInjection(false);
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
                // The finished injection a may be removed. After that, b at the front can no
                // longer be removed, and the collection cannot be finalized.
                rig.Control.Injections.RemoveAt(0);
                Assert.Throws<SiiControlNotAllowedException>(() => rig.Control.Injections.RemoveAt(0));
                Assert.Throws<SiiControlNotAllowedException>(() => rig.Control.FinalizeInjectionCollection());
            }
        }

        [Fact]
        public void StartReleasesAHeldInstrumentAndStopsOnAnInvalidEmergencyMethod()
        {
            using (var rig = new Rig())
            {
                // The instrument is on hold before the start, and StartInjection sets
                // System.HoldMode back to "0".
                rig.ServerInstrument.Hold();
                rig.Initialize();
                rig.Control.Injections.Add(rig.Injection("RA1", "a"));
                rig.Control.StartInjection(false);
                Assert.Equal("0", rig.ServerInstrument.GetPropertyValues(new PropertyValuesRequestParameters(false))["System.HoldMode"]);
                Rig.WaitFor(() => rig.Seen("a").Contains("Finished"));
                rig.Control.FinalizeInjectionCollection();

                // The second collection is given an emergency method containing a Valve.Open step.
                // Starting then returns an invalid result and leaves the collection Interrupted.
                rig.Initialize(Method, "<InstrumentMethod><Stage Name='Run'><TimeStep Time='0'><Step Name='Valve.Open'/></TimeStep></Stage></InstrumentMethod>");
                rig.Control.Injections.Add(rig.Injection("RA2", "b"));
                Assert.False(rig.Control.StartInjection(false).IsValid);
                Assert.Equal(InjectionCollectionState.Interrupted, rig.Control.InjectionsState);
            }
        }
    }
}
