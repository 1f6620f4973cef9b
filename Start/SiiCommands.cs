using System;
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
            };
        }

        [Command("sii", "<instrument> [method.xml]  runs two injections on the stand-in server's HPLC1 through SiiCtrl (part 016)")]
        internal static int Sii(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: sii <instrument> [method.xml]");
                return 2;
            }

            var server = InstrumentServer.Start(SiiServer, InstrumentDefinition.Hplc("HPLC1"));
            Console.WriteLine("Instrument server stand-in on {0} with {1}", SiiServer, string.Join(", ", server.Instruments.Select(i => i.Name)));
            try
            {
                ISiiInstrument instrument;
                try
                {
                    instrument = SiiCtrl.CreateInstrument(SiiConfiguration(args[0]));
                }
                catch (SiiControlException e)
                {
                    Console.WriteLine("Connect failed: {0}: {1}", e.GetType().Name, e.Message);
                    return 1;
                }

                using (instrument)
                {
                    Console.WriteLine("Connected to {0}; SmartX supported: {1}", args[0], instrument.SupportsSmartX);
                    foreach (var channel in instrument.GetChannel2DProperties())
                    {
                        Console.WriteLine("  " + channel);
                    }

                    return RunInjections(instrument, args.Length > 1 ? File.ReadAllText(args[1]) : SiiDefaultMethod) ? 0 : 1;
                }
            }
            finally
            {
                server.Shutdown();
                Console.WriteLine("Disposed; server stopped.");
            }
        }

        private static bool RunInjections(ISiiInstrument instrument, string methodXml)
        {
            var control = instrument.InjectionControl;
            var finished = new AutoResetEvent(false);
            var idle = new ManualResetEvent(false);
            var signalsFinished = new AutoResetEvent(false);
            control.InjectionsStatusChanged += state =>
            {
                Console.WriteLine("Collection: {0}", state);
                if (state == InjectionCollectionState.Idle || state == InjectionCollectionState.Interrupted)
                {
                    idle.Set();
                }
            };
            control.InjectionStatusChanged += (injection, status) =>
            {
                Console.WriteLine("Injection {0} ({1}): {2}", injection.Tag, injection.Position, status);
                if (status == SiiInjectionStatus.Finished || status == SiiInjectionStatus.Interrupted)
                {
                    finished.Set();
                }
            };
            control.Signal2DReceived += signals =>
            {
                foreach (var signal in signals)
                {
                    var points = signal.Value.DataPoints.ToList();
                    Console.WriteLine("  Signal {0}: {1} points, {2:0.00}..{3:0.00} {4}, last {5} {6}, {7}",
                        signal.Key, points.Count, points.First().X, points.Last().X, signal.Value.TimeUnit, points.Last().Y, signal.Value.SignalUnit, signal.Value.State);
                }

                if (signals.Values.Any(signal => signal.State == SiiSignalState.Finished))
                {
                    signalsFinished.Set();
                }
            };
            instrument.AuditTrailMessagesReceived += messages =>
            {
                foreach (var message in messages)
                {
                    Console.WriteLine("  Audit: " + message);
                }
            };

            control.InitializeInjectionCollection(null);
            string methodName;
            using (var reader = XmlReader.Create(new StringReader(methodXml)))
            {
                methodName = control.AddAndCacheMethod(reader, "Method1");
            }

            var microliter = CmSdk.GetUnitConverter().GetUnit("µl");
            var first = control.CreateInjection(new ValueUnitPair(5, microliter), "RA1", SiiInjectionType.Unknown, methodName, "#1");
            var second = control.CreateInjection(new ValueUnitPair(10, microliter), "RA2", SiiInjectionType.Unknown, methodName, "#2");
            Console.WriteLine("Method {0}: {1}", methodName, first.GetMethodProperties().ToString().Replace(Environment.NewLine, Environment.NewLine + "  "));
            Console.WriteLine("Method compatible: {0}{1}", first.IsMethodCompatible, string.Concat(first.GetIncompatibleMethodSteps().Select(s => "; unknown step " + s)));
            control.Injections.AddRange(new[] { first, second });
            Console.WriteLine("Run list: {0}", string.Join(", ", control.Injections.Select(i => i.Tag + " " + i.Position + " " + i.Volume)));

            var validation = control.Validate();
            Console.WriteLine("Validate: {0}{1}", validation.IsValid ? "valid" : "invalid", string.Concat(validation.Items.Select(i => "; " + i.Level + " " + i.DeviceName + ": " + i.Message)));
            if (!validation.IsValid)
            {
                return false;
            }

            for (var i = 0; i < control.Injections.Count; i++)
            {
                var result = control.StartInjection(false);
                Console.WriteLine("StartInjection: {0}{1}", result.IsValid ? "valid" : "invalid", string.Concat(result.Items.Select(item => "; " + item.Level + ": " + item.Message)));
                if (!result.IsValid || !finished.WaitOne(TimeSpan.FromSeconds(60)))
                {
                    control.Abort();
                    return false;
                }

                // The next start requests signals afresh, so the last points are awaited first.
                signalsFinished.WaitOne(TimeSpan.FromSeconds(2));
            }

            control.FinalizeInjectionCollection();
            idle.WaitOne(TimeSpan.FromSeconds(10));
            // One more audit trail poll before the instrument is disposed.
            Thread.Sleep(1500);
            return true;
        }
    }
}
