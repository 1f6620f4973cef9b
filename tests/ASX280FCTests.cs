/*
 * Tests the ASX-280 fraction collector driver in two ways. The simulation tests drive an
 * InstrumentController in process and read its symbols and audits directly. The serial tests run a
 * Python device script on a pseudo-terminal link and run Start.exe with the driver as a child
 * process. Serial compiles a preload shim with gcc, writes a configuration that names the link as
 * the port, and waits for the device to report "device on". It then pipes the test's commands plus
 * "quit" into Start and returns Start's printed output together with the device's log. The
 * preflight tests count audits before each call so that they compare only the new audits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Brimerel.ASX280FC;
using Brimerel.ASX280FC.Config;
using Mivotor.DDK.V2.ASX280FC.SmartXPlugIn;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Host;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Client = Mivotor.Torrerix.DDK.V2.Symbols.Client;
using Mivotor.Torrerix.Symbols;
using Xunit;

namespace Embedded.Tests
{
    /// <summary>Parts 003, 004 and 006: the ASX-280 fraction collector.</summary>
    public class ASX280FCTests
    {
        /// <summary>
        /// Builds a driver with a simulation configuration on COM1, wraps it in a controller, and
        /// calls Init before Connect. The caller owns the result and ends it with DisconnectDriver.
        /// </summary>
        private static InstrumentController Simulated(out ASX280FCDriver driver, int channels = 2)
        {
            driver = new ASX280FCDriver();
            driver.Configuration = Configuration(true, "COM1", channels);
            var controller = new InstrumentController(driver);
            controller.Init();
            controller.Connect();
            return controller;
        }

        /// <summary>
        /// SimulationMode is written as the literal "true" or "false" and logging is always off.
        /// The port is a COM name in simulation and the pseudo-terminal link path on the serial
        /// path. The channel count fills the detection channel maximum.
        /// </summary>
        private static string Configuration(bool simulation, string port, int channels)
        {
            return "<Configuration><Driver>" +
                "<General name=\"General\"><Parameter name=\"SimulationMode\">" + (simulation ? "true" : "false") + "</Parameter><Parameter name=\"EnableLogging\">false</Parameter></General>" +
                "<Communication name=\"Communication\"><Parameter name=\"Port\">" + port + "</Parameter></Communication>" +
                "<Device name=\"Fraction Collector\"><Parameter name=\"Device Name\">FractionCollector</Parameter>" +
                "<Parameter name=\"Maximum Number Of Detection Channels\">" + channels + "</Parameter></Device></Driver></Configuration>";
        }

        /// <summary>
        /// The found symbol is cast to Property, so a command name throws InvalidCastException. A
        /// name that isn't found gives null, and reading ValueText on it throws
        /// NullReferenceException.
        /// </summary>
        private static string Value(InstrumentController controller, string name)
        {
            return ((Property)controller.FindSymbol(name)).ValueText;
        }

        // ---- the serial path: the device stand-in on a pseudo-terminal, Start in a child process

        private static readonly Lazy<string> Root = new Lazy<string>(() =>
        {
            // Walks up from the test output directory until the device script appears, so the
            // tests work from any build output depth. Lazy means the walk runs only once.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/ASX280Device/asx280_device.py")))
                dir = dir.Parent;
            return dir.FullName;
        });

        /// <summary>
        /// The shell is not used, so file and arguments go straight to the process. Standard output
        /// is redirected only when a builder is passed. Standard input is redirected only when a
        /// preload library is passed, and only the Start run passes one and writes commands to it.
        /// </summary>
        private static Process Run(string file, string arguments, StringBuilder output = null, string preload = null)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = output != null, RedirectStandardInput = preload != null };
            if (preload != null)
                info.EnvironmentVariables["LD_PRELOAD"] = preload;
            var process = Process.Start(info);
            if (output != null)
            {
                // OutputDataReceived fires on a thread-pool thread, so each line is appended under
                // a lock on the builder. A null Data marks the end of the stream and is skipped.
                process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
            }
            return process;
        }

        private static void WaitFor(StringBuilder output, string text, int seconds = 20)
        {
            // Polls every 50 ms until the text shows up or the time runs out. A timeout does not
            // fail here; the later assertions report what was missing.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!Text(output).Contains(text) && DateTime.Now < end)
                Thread.Sleep(50);
        }

        private static string Text(StringBuilder output)
        {
            // Takes the same lock as the output handler, so a snapshot is never read in the middle
            // of an append.
            lock (output) return output.ToString();
        }

        /// <summary>Runs asx280fc against the device stand-in; returns Start's output and what the device received and answered.</summary>
        private static Tuple<string, string> Serial(string commands, int channels = 2, string deviceOptions = "", Action<Process, StringBuilder> afterConnect = null)
        {
            // One random base name gives the link path the device script opens, the configuration
            // file (.xml) and the compiled shim (.so). The finally block deletes all three.
            string link = Path.Combine(Path.GetTempPath(), "asx280-" + Guid.NewGuid().ToString("N"));
            string config = link + ".xml";
            string shim = link + ".so";
            // The compile is awaited so that the shim file exists before Start is launched with it
            // preloaded.
            Run("gcc", "-shared -fPIC -o " + shim + " " + Path.Combine(Root.Value, "stubs/ASX280Device/ptyshim.c") + " -ldl").WaitForExit();
            File.WriteAllText(config, Configuration(false, link, channels));
            var deviceOutput = new StringBuilder();
            var device = Run("python3", Path.Combine(Root.Value, "stubs/ASX280Device/asx280_device.py") + " " + link + " " + deviceOptions, deviceOutput);
            try
            {
                // Start must not try to open the port before the device script has created the
                // link.
                WaitFor(deviceOutput, "device on");
                var output = new StringBuilder();
                var start = Run("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe") + " asx280fc " + config, output, shim);
                // Any line containing "connect" ends the wait, including a failed connect, so a
                // refused device still reaches the command step.
                WaitFor(output, "connect");
                // Lets a test act on the device once the driver is connected, for example to
                // silence it before commands are sent.
                afterConnect?.Invoke(device, output);
                try
                {
                    // Closing standard input after "quit" ends Start's input. If Start already
                    // exited after a failed connect, the pipe is closed and the write throws
                    // IOException.
                    start.StandardInput.Write(commands + "\nquit\n");
                    start.StandardInput.Close();
                }
                catch (IOException)
                {
                    // Start ended: the connect failed
                }
                // The timed wait bounds a hung Start to 60 s. The parameterless wait that follows
                // also waits for the redirected output to be fully read, so the returned text is
                // complete.
                Assert.True(start.WaitForExit(60000), "Start did not end");
                start.WaitForExit();
                return Tuple.Create(Text(output), Text(deviceOutput));
            }
            finally
            {
                // The device script is killed on every path, including a failed assertion, before
                // its link and the temporary files are removed.
                device.Kill();
                device.WaitForExit();
                File.Delete(config);
                File.Delete(link);
                File.Delete(shim);
            }
        }

        private static string Received(string deviceLog)
        {
            // Keeps only device log lines that begin with "< " (what the device received), strips
            // that prefix and any trailing carriage return, and joins them with spaces. For
            // example, "< VERSS" and "< VER" give "VERSS VER".
            return string.Join(" ", deviceLog.Split('\n').Where(l => l.StartsWith("< ", StringComparison.Ordinal)).Select(l => l.Substring(2).Trim()));
        }

        // ---- one test per job

        [Fact]
        public void ConnectChecksTheModelReadsFirmwareAndRacksAndWarnsOfOldFirmware()
        {
            // Firmware 1.02 is below the recommended 1.03, so connecting must audit a warning. The
            // rack option sets Rack2 to 96.
            var result = Serial("list", deviceOptions: "--version 1.02 --racks 54,96,0,0,0,0");
            // The connect handshake must start with exactly this sequence of queries, in this
            // order.
            Assert.StartsWith("VERSS VERSS VER SOL=0 SOLMODE=0 NEXTMODE=2 GETRACKS", Received(result.Item2));
            Assert.Contains("FractionCollector.ModelNumber = ASX-280-FC  text", result.Item1);
            Assert.Contains("FractionCollector.FirmwareVersion = 1.02  text", result.Item1);
            Assert.Contains("audit FractionCollector Warning: Firmware version 1.02 is older than the recommended version 1.03.", result.Item1);
            Assert.Contains("FractionCollector.Rack2 = 96 (96Pos)  0..97", result.Item1);
            // quit straight after connecting: the worker ends without polling the closed port
            Assert.DoesNotContain("does not answer", result.Item1);
        }

        [Fact]
        public void ConnectRefusesAnotherDeviceModel()
        {
            var result = Serial("list", deviceOptions: "--model Other");
            // With another model, the handshake stops after the two VERSS queries and the connect
            // fails.
            Assert.Equal("VERSS VERSS", Received(result.Item2));
            Assert.Contains("audit FractionCollector Error: The connected device is not an ASX-280 fraction collector.", result.Item1);
            Assert.Contains("connect failed: Connection to the device failed.", result.Item1);
        }

        [Fact]
        public void ConnectInSimulationCreatesTheFractionCollectorWithItsSymbols()
        {
            // In simulation the firmware reads "(Simulation)" and the device exposes exactly 17
            // symbols.
            var controller = Simulated(out var driver);
            var device = (FractionCollection)controller.Devices.Single();
            Assert.Equal("FractionCollector", device.Name);
            Assert.Equal(17, device.Symbols.Count);
            Assert.Equal("(Simulation)", Value(controller, "FirmwareVersion"));
            Assert.Equal("96 (96Pos)", Value(controller, "Rack1"));
            Assert.Equal(96, device.TotalNumberInstalled);
            controller.DisconnectDriver();
            driver.Dispose();
        }

        [Fact]
        public void ManualControlSendsEachSettingAndCommandToTheDevice()
        {
            // With zero detection channels, the command list covers settings, movement, reset and
            // the rinse position.
            var result = Serial("set Valve Collect\nset CollectMode Vertical\nset MovementMode Continue\nset TubePosition 7\n" +
                "cmd MoveTo x=12.5 y=3\ncmd Reset\ncmd RinsePosition\nlist", channels: 0);
            // Removing " VER" drops the poll queries that interleave with the commands. The traced
            // conversions are: TubePosition 7 is sent as POS=6, and MoveTo x=12.5 y=3 as
            // ABS=125-30.
            Assert.EndsWith("SOL=1 NEXTMODE=1 SOLMODE=1 POS=6 ABS=125-30 SOL=0 HOME SOL=1 SOL=0 ABS=0-0 SOL=1", Received(result.Item2).Replace(" VER", ""));
            // Carriage returns are removed, and the trailing line feed stops a longer value such
            // as 70 from matching.
            Assert.Contains("FractionCollector.TubePosition = 7  1..384\n", result.Item1.Replace("\r", ""));
            Assert.Contains("FractionCollector.CollectMode = 1 (Vertical)  1..2", result.Item1);
            Assert.Contains("FractionCollector.MovementMode = 1 (Continue)  0..1", result.Item1);
            Assert.Contains("FractionCollector.Valve = 1 (Collect)  0..1", result.Item1);
        }

        [Fact]
        public void CollectingMovesTubesAndValveAndTheLastTubeAborts()
        {
            // Each tube n goes out as POS=n-1. Tube 97 is sent as POS=96 and then the run aborts
            // because the last tube was reached.
            var result = Serial("collect start 1\ncollect switch 2\ncollect end 3\ncollect start 97");
            Assert.EndsWith("POS=0 SOL=1 POS=1 SOL=0 POS=2 POS=96", Received(result.Item2).Replace(" VER", ""));
            Assert.Contains("audit FractionCollector Abort: Last tube reached.", result.Item1);
            // the valve was not opened for the tube that was not reached
            Assert.DoesNotContain("Valve", result.Item1.Split(new[] { "> collect start 97" }, StringSplitOptions.None)[1]);
        }

        [Fact]
        public void PreflightTransfersTheRacksToTheDevice()
        {
            // Preflight rack values reach the device as one SETRACKS command with the six sizes
            // joined by dashes, and valid racks give no audit.
            var result = Serial("preflight Rack1=96 Rack2=54 Rack3=0 Rack4=0 Rack5=0 Rack6=0\nlist");
            Assert.Contains("SETRACKS=96-54-0-0-0-0", Received(result.Item2));
            Assert.Contains("FractionCollector.Rack2 = 54 (54Pos)  0..97", result.Item1);
            Assert.DoesNotContain("audit", result.Item1);
        }

        [Fact]
        public void TrayDescriptionBroadcastGivesTheInstalledTubes()
        {
            var controller = Simulated(out _);
            // Racks of 96 and 54 give 96 + 54 = 150 installed tubes once the tray description is
            // broadcast.
            controller.Preflight(RunKind.PreExecCheck, new[] { "Rack1=96", "Rack2=54", "Rack3=0", "Rack4=0", "Rack5=0", "Rack6=0" });
            controller.Broadcast(Broadcast.GetFractionTrayDescription);
            var device = (FractionCollection)controller.Devices.Single();
            Assert.Equal(150, device.TotalNumberInstalled);
            // Counts "<Tray " occurrences by splitting and subtracting one: one tray for each of
            // the two racks in use.
            Assert.Equal(2, device.TrayDescription.Split(new[] { "<Tray " }, StringSplitOptions.None).Length - 1);
            controller.DisconnectDriver();
        }

        [Fact]
        public void SequenceEndMovesToTheRinsePositionOnlyWhenSet()
        {
            // The first seqend moves to the rinse position. After MoveToRinsePosOnSeqEnd is set to
            // No, the second seqend sends nothing, so ABS=0-0 appears only once.
            var result = Serial("seqend\nset MoveToRinsePosOnSeqEnd No\nseqend");
            Assert.EndsWith("SOL=0 ABS=0-0 SOL=1", Received(result.Item2).Replace(" VER", ""));
            Assert.Single(Received(result.Item2).Split(' '), c => c == "ABS=0-0");
        }

        [Fact]
        public void SilentDeviceAbortsAndTheDriverDisconnects()
        {
            // Sends SIGUSR1 to the device script after the connect and sleeps 200 ms so the signal
            // lands before the commands. The "wait 12" command gives the driver time to run out of
            // retries.
            var result = Serial("set Valve Collect\nwait 12", afterConnect: (device, output) =>
            {
                Run("kill", "-USR1 " + device.Id).WaitForExit();
                Thread.Sleep(200);
            });
            // The expected sequence is one retry warning, then an abort for the empty answer, then
            // an abort that asks the driver to disconnect, and the output ends with the
            // disconnect.
            Assert.Contains("audit FractionCollector High: The device did not answer in time; 1 attempts left.", result.Item1);
            Assert.Contains("audit FractionCollector Abort: Invalid response received from the device: ''.", result.Item1);
            Assert.Contains("audit FractionCollector Abort: The device does not answer; the driver disconnects.", result.Item1);
            Assert.Contains("driver asked to disconnect", result.Item1);
            Assert.EndsWith("disconnected", result.Item1.Trim());
        }

        // ---- the preflight rules (job 4), in simulation

        private static string[] PreflightAudits(InstrumentController controller, RunKind kind, params string[] steps)
        {
            // Counting the audits before the call lets a shared controller run several preflights
            // while each check sees only its own audits.
            int before = controller.Audits.Count;
            controller.Preflight(kind, steps);
            return controller.Audits.Skip(before).ToArray();
        }

        [Fact]
        public void RackAndModeSettingsAreRefusedAfterTheInitialSectionExceptInAnEmergency()
        {
            // Each "1.0:" prefix places a step after the initial section. Emergency runs are
            // checked only with the first four steps, which are the refused rack and mode
            // settings.
            var controller = Simulated(out _, channels: 0);
            var later = new[] { "1.0:Rack1=96", "1.0:CollectMode=1", "1.0:Rack(Rack1=96)", "1.0:MoveToRinsePosOnSeqEnd=0", "1.0:TubePosition=2" };
            Assert.Equal(new[]
            {
                "Error: Rack1 can only be set in the initial section of the program.",
                "Error: CollectMode can only be set in the initial section of the program.",
                "Error: The Rack command can only be used in the initial section of the program.",
                "Error: MoveToRinsePosOnSeqEnd can only be set in the initial section of the program.",
                "Warning: TubePosition is only checked in the initial section of the program.",
            }, PreflightAudits(controller, RunKind.PreExecCheck, later));
            Assert.Empty(PreflightAudits(controller, RunKind.Emergency, later.Take(4).ToArray()));
            controller.DisconnectDriver();
        }

        [Fact]
        public void SawVerticalWithContinueIsAnErrorAndOneUnknownModeAWarning()
        {
            // SawVertical combined with Continue is an error. A CollectMode without a MovementMode
            // can't be checked and gives only a warning.
            var controller = Simulated(out _);
            Assert.Equal(new[] { "Error: CollectMode SawVertical can't be used with MovementMode Continue." },
                PreflightAudits(controller, RunKind.PreExecCheck, "CollectMode=SawVertical", "MovementMode=Continue"));
            Assert.Equal(new[] { "Warning: CollectMode and MovementMode are not both known; their combination can't be checked." },
                PreflightAudits(controller, RunKind.SemanticCheck, "CollectMode=Vertical"));
            controller.DisconnectDriver();
        }

        [Fact]
        public void RackCombinationsAndTubePositionsAreCheckedAgainstTheRacks()
        {
            // A used rack after an unused one is refused, and Rack1 keeps its previous 96
            // afterwards. Setting Rack1 alone leaves the combination uncheckable, which gives a
            // warning. Six bottle racks hold six tubes, so tube 7 is an error.
            var controller = Simulated(out _, channels: 0);
            // a rack after an unused one
            Assert.Equal(new[] { "Error: Illegal combination of rack types." },
                PreflightAudits(controller, RunKind.PreExecCheck, "Rack(Rack1=96,Rack2=0,Rack3=54,Rack4=0,Rack5=0,Rack6=0)"));
            Assert.Equal("96 (96Pos)", Value(controller, "Rack1"));
            Assert.Equal(new[] { "Warning: Not all rack types are specified; the rack combination can't be checked." },
                PreflightAudits(controller, RunKind.SemanticCheck, "Rack1=54"));
            // six bottles hold six tubes
            Assert.Equal(new[] { "Error: The tube position is beyond the tubes of the installed racks." },
                PreflightAudits(controller, RunKind.PreExecCheck, "Rack1=Bottle", "Rack2=Bottle", "Rack3=Bottle", "Rack4=Bottle", "Rack5=Bottle", "Rack6=Bottle", "TubePosition=7"));
            // a tube position beyond the new racks goes back to 1 before the run
            controller.SetProperty("TubePosition", "100");
            // Position 100 lies beyond a single 54 rack, so the preflight resets TubePosition to 1
            // and applies the new rack.
            PreflightAudits(controller, RunKind.PreExecCheck, "Rack1=54", "Rack2=0", "Rack3=0", "Rack4=0", "Rack5=0", "Rack6=0");
            Assert.Equal("1", Value(controller, "TubePosition"));
            Assert.Equal("54 (54Pos)", Value(controller, "Rack1"));
            controller.DisconnectDriver();
        }

        [Fact]
        public void ConfigurationDialogEditsTheSettingsAndRejectsAnInvalidName()
        {
            // Drives the modal dialog with a WinForms timer on the UI thread, running one step
            // every 300 ms. Step one enters a name that starts with a digit. Step two closes the
            // resulting message box. Step three enters valid values and confirms.
            var driver = new ASX280FCDriver();
            using (var form = new ConfigurationForm())
            {
                var plugin = (IConfigurationPlugin)form;
                plugin.Configuration = driver.Configuration;
                // Searches child controls recursively; Single requires exactly one match for the
                // name.
                Control Find(string name) => form.Controls.Find(name, true).Single();
                var steps = new Queue<Action>(new Action[]
                {
                    () => { Find("textboxDeviceName").Text = "9Collector"; form.BeginInvoke(() => ((Button)Find("buttonOK")).PerformClick()); },
                    () =>
                    {
                        // the error message box; the dialog stays open behind it
                        var messages = Application.OpenForms.Cast<Form>().Where(f => f != form && !f.InvokeRequired).ToList();
                        Assert.Equal("MessageBoxForm", messages.Single().GetType().Name);
                        messages.ForEach(f => f.Close());
                    },
                    () =>
                    {
                        Assert.True(form.Visible);
                        Find("textboxDeviceName").Text = "Collector_2";
                        ((NumericUpDown)Find("numericupdownMaximumNumberChannels")).Value = 5;
                        ((CheckBox)Find("checkSimulationMode")).Checked = false;
                        ((Button)Find("buttonOK")).PerformClick();
                    },
                });
                // An exception in a step is stored and the dialog is cancelled so that ShowDialog
                // returns. The stored failure is then asserted after the dialog closes.
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                Exception failure = null;
                timer.Tick += (s, e) =>
                {
                    try { if (steps.Count > 0) steps.Dequeue()(); }
                    catch (Exception ex) { failure = ex; timer.Stop(); form.DialogResult = DialogResult.Cancel; }
                };
                // The timer starts only once the dialog is shown, so the first step never runs
                // against a form that isn't on screen yet.
                form.Shown += (s, e) => timer.Start();
                bool ok = plugin.ShowConfigurationDialog(new ConfigurationHost(driver, false));
                timer.Dispose();
                Assert.Null(failure);
                Assert.True(ok);
                Assert.Contains("<Parameter name=\"Device Name\">Collector_2</Parameter>", plugin.Configuration);
                Assert.Contains("<Parameter name=\"Maximum Number Of Detection Channels\">5</Parameter>", plugin.Configuration);
                Assert.Contains("<Parameter name=\"SimulationMode\">false</Parameter>", plugin.Configuration);
                Assert.Contains("\t\tSimulation Mode: Off", plugin.ConfigurationReport);
                // The connect info comes from the serial port chosen in the combo box.
                Assert.Equal(Find("comboboxSerialPort").Text, ((IConfigurationDescriptors)form).ConnectInfo);
            }
        }

        [Fact]
        public void ShutdownGetsRinseAndDrainStandbyOnlyDrain()
        {
            // Only the symbol whose driver ID matches this plug-in gets components; the pump
            // symbol from another driver adds none. Shutdown moves to the rinse position and then
            // switches the valve to Drain, while standby only switches the valve.
            var shutdown = new SmartXSettingsNode("Shutdown");
            var standby = new SmartXSettingsNode("Standby");
            new ASX280FCSmartXPlugIn().CreateShutdownStandbyComponents(
                new Client.ISymbol[] { new Client.Symbol("FC", ASX280FCSmartXPlugIn.DriverID), new Client.Symbol("Pump", "Other.Driver") }, shutdown, standby);
            Assert.Equal(new[] { "FC.RinsePosition", "FC.Valve = Drain" }, shutdown.Components.Select(c => c.MethodLine));
            Assert.Equal(new[] { "FC.Valve = Drain" }, standby.Components.Select(c => c.MethodLine));
        }
    }
}
