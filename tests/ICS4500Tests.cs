/*
 * Drives the instrument driver through an InstrumentController host against its emulated device.
 * It checks what reaches the device and what comes back as property text, audits, channel points
 * and input ports. Most tests connect with Connected, passing a configuration XML when needed, and
 * end with Close. Device answers arrive asynchronously, so most checks poll with WaitFor or
 * WaitForValue until the expected text appears or ten seconds pass. One test feeds error packets
 * straight into the error manager without a host, and the last runs the Start program as a child
 * process and talks to it through standard input.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.DDK.Host;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver;
using Xunit;

namespace Embedded.Tests
{
    public class ICS4500Tests
    {
        /// <summary>
        /// Creates a driver and applies the configuration XML before Init when one is given;
        /// otherwise the driver keeps its default. It then runs Init followed by Connect. The
        /// driver comes back through the out parameter because Close needs it.
        /// </summary>
        private static InstrumentController Connected(out ICS4500Driver driver, string configuration = null)
        {
            driver = new ICS4500Driver();
            if (configuration != null)
                driver.Configuration = configuration;
            var controller = new InstrumentController(driver);
            controller.Init();
            controller.Connect();
            return controller;
        }

        /// <summary>
        /// Undoes Connected in reverse: the host disconnects first, then the driver exits and is
        /// disposed.
        /// </summary>
        private static void Close(InstrumentController controller, ICS4500Driver driver)
        {
            controller.DisconnectDriver();
            driver.Exit();
            driver.Dispose();
        }

        /// <summary>Waits until the emulated device has answered (its status is polled twice a second).</summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            // Checks the condition before each sleep, so a condition that already holds returns at
            // once. Polling runs every 50 ms, and after ten seconds the assertion fails with the
            // named expectation.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        private static void WaitForValue(InstrumentController controller, string name, string value)
        {
            // Compares exact text, units and formatting included, so the tests spell out digits
            // and units as the property prints them.
            WaitFor(() => Value(controller, name) == value, name + " = " + value);
        }

        private static string Value(InstrumentController controller, string name)
        {
            // The symbol must be a Property; any other symbol type makes the cast throw
            // InvalidCastException.
            return ((Property)controller.FindSymbol(name)).ValueText;
        }

        private static string Send(ICS4500Driver driver, InstrumentController controller, string query)
        {
            // Goes straight to the driver's host-query handler, bypassing the controller's
            // symbols; the reply is whatever the driver writes to the out parameter.
            driver.OnSendReceive(controller, query, out string reply);
            return reply;
        }

        /// <summary>
        /// Connects by hand instead of through Connected so the session state can be checked right
        /// after Connect.
        /// </summary>
        [Fact]
        public void ConnectThroughTheEmulatorReportsIdentityAnswersHostQueriesAndDisconnects()
        {
            var driver = new ICS4500Driver();
            var controller = new InstrumentController(driver);
            controller.Init();
            controller.Connect();

            Assert.Equal(CommunicationSession.Connected, driver.CommunicationSession);
            // Identity values are padded, so they are trimmed before comparing.
            Assert.Equal("Simulation", Value(controller, "ICS4500.SerialNumber").Trim());
            Assert.Equal("1.0.0", Value(controller, "ICS4500.FirmwareVersion"));
            Assert.Equal("Simulation", Value(controller, "CD.SerialNo").Trim());
            Assert.Equal(5, controller.InputPorts.Count);

            // The query carries an argument after the pipe. The reply is pipe-separated, with
            // serial number and firmware version first.
            var info = Send(driver, controller, "GetSerialNumber_FirmwareVersion_HardwareOptions|Demo").Split('|');
            Assert.Equal(new[] { "Simulation", "1.0.0" }, info.Take(2).Select(s => s.Trim()));
            Assert.Equal("Simulation", Send(driver, controller, "CDSerialNumber").Trim());
            Assert.Equal("Yes", Send(driver, controller, "IsModuleIdle"));
            // An unknown query answers with an empty string rather than failing.
            Assert.Equal(string.Empty, Send(driver, controller, "NoSuchQuery"));

            controller.DisconnectDriver();
            // After DisconnectDriver the driver has dropped its communication object.
            Assert.Null(driver.Communication);
            driver.Exit();
            driver.Dispose();
        }

        [Fact]
        public void PumpFlowRampPressureLimitsPrimeAndOffReachTheEmulatedPump()
        {
            var controller = Connected(out var driver);
            // Setting a nominal flow also turns the pump on. The flow reads back with three
            // decimals and its unit.
            controller.SetProperty("ICS4500.Flow.Nominal", "1.2");
            WaitForValue(controller, "ICS4500.Flow", "1.200 ml/min");
            WaitForValue(controller, "ICS4500.PumpMode", "1 (On)");
            controller.SetProperty("ICS4500.Pressure.PressureUpperLimit", "3000");
            // The limit echoes back with two decimals in psi.
            WaitForValue(controller, "ICS4500.Pressure.PressureUpperLimit", "3000.00 psi");

            // A ramp keeps its start flow, sent when the run reaches the next sync.
            controller.Ramp("ICS4500.Flow.Nominal", "1.5", "2.0", 1.0);
            controller.Sync(0.0);
            WaitForValue(controller, "ICS4500.Flow", "1.500 ml/min");

            // Prime and Off are commands without parameters; each changes PumpMode, which shows
            // number and name.
            controller.RunCommand("ICS4500.Prime", Enumerable.Empty<string>());
            WaitForValue(controller, "ICS4500.PumpMode", "2 (Prime)");
            controller.RunCommand("ICS4500.Off", Enumerable.Empty<string>());
            WaitForValue(controller, "ICS4500.PumpMode", "0 (Off)");
            Close(controller, driver);
        }

        [Fact]
        public void AFlowOutsideTheConfiguredRangeIsSetToItsLimitInMicroliters()
        {
            // The configuration selects flow unit 1 with a maximum of 300. The flow is then
            // reported as 300 with one decimal in microliters per minute.
            var controller = Connected(out var driver, "<Configuration><Driver><General><SimulationMode>True</SimulationMode></General><Pump><Flow><Unit>1</Unit><Maximum>300</Maximum></Flow></Pump></Driver></Configuration>");
            WaitForValue(controller, "ICS4500.Flow", "300.0 µl/min");
            Close(controller, driver);
        }

        [Fact]
        public void MasterListQueriesOnAnotherThreadDoNotWaitForTheFirst()
        {
            // The first call runs on the test thread. A monitor lock is reentrant for its owner,
            // so a lock left held could only show on another thread: the pool call would block and
            // Wait would fail after five seconds.
            MasterList.GetConfiguredDevices("0000:0000");
            var other = System.Threading.Tasks.Task.Run(() => MasterList.GetConfiguredDevices("0000:0000"));
            Assert.True(other.Wait(TimeSpan.FromSeconds(5)), "the master list's lock was kept");
        }

        [Fact]
        public void DetectorDataReachesTheChannelFromAcquisitionOnUntilOffAndABadWaveformIsRejected()
        {
            var controller = Connected(out var driver);
            // Cell control and a data collection rate of 10 are set before acquisition starts.
            controller.SetProperty("CD.CellControl", "Normal");
            controller.SetProperty("CD.Data_Collection_Rate", "10");
            WaitForValue(controller, "CD.CellControl", "0 (Normal)");
            // The detector's data arrive as points on the channel named CD.
            var channel = controller.Devices.OfType<Channel>().Single(c => c.Name == "CD");

            controller.RunCommand("CD.AcquisitionOn", Enumerable.Empty<string>());
            WaitFor(() => channel.Points.Count >= 5, "CD data points");
            controller.RunCommand("CD.AcquisitionOff", Enumerable.Empty<string>());
            // The first pause lets points already in flight land. The count must then stay the
            // same over the next 700 ms, which is seven intervals at this rate.
            Thread.Sleep(300);
            var stopped = channel.Points.Count;
            Thread.Sleep(700);
            Assert.Equal(stopped, channel.Points.Count);
            // 10 Hz: a point every 100 ms.
            Assert.Equal(100.0, channel.Points[1].Retention - channel.Points[0].Retention, 3);

            // Two first steps (time 0) without a last step between them.
            controller.Preflight(RunKind.SemanticCheck, new[]
            {
                "ED.Waveform(Time=0,Potential=0.1,LastStep=0,Ramp=0,GainRegion=0,Integration=0)",
                "ED.Waveform(Time=0,Potential=0.2,LastStep=1,Ramp=0,GainRegion=0,Integration=0)",
            });
            // The semantic check reports the missing last step as an abort audit.
            Assert.Contains("Abort: Wf no last step", controller.Audits);
            Close(controller, driver);
        }

        [Fact]
        public void ColumnTemperatureHeatsUpToANewSetPointAndBecomesReady()
        {
            var controller = Connected(out var driver);
            // A ready band of 0.5 degrees around the set point of 36.5.
            controller.SetProperty("Column_TC.ReadyTempDelta", "0.5");
            controller.SetProperty("Column_TC.TemperatureSet", "36.5");
            WaitForValue(controller, "Column_TC.Status", "0 (Under_temperature)");
            // Read without waiting, right after the status shows under temperature, so the state
            // must already be NotReady at that moment.
            Assert.Equal("0 (NotReady)", Value(controller, "Column_TC.TemperatureState"));
            WaitForValue(controller, "Column_TC.TemperatureState", "1 (Ready)");
            WaitForValue(controller, "Column_TC.TemperatureActual", "36.5 °C");
            WaitForValue(controller, "Column_TC.Status", "2 (At_setpoint)");
            Close(controller, driver);
        }

        [Fact]
        public void RelaysValvesAndTheInjectValveInputPortFollowTheEmulatedDevice()
        {
            var controller = Connected(out var driver);
            // Three outputs are switched before any wait. Each read-back state shows the number
            // and name of the new position.
            controller.RunCommand("Relay_1.Closed", Enumerable.Empty<string>());
            controller.RunCommand("TTL_1.Off", Enumerable.Empty<string>());
            controller.RunCommand("HP_Valve.B", Enumerable.Empty<string>());
            WaitForValue(controller, "Relay_1.State", "1 (Closed)");
            WaitForValue(controller, "TTL_1.State", "1 (Off)");
            WaitForValue(controller, "HP_Valve.ActualState", "1 (B)");

            // The inject valve's position is also reported as an input port.
            var injectPort = controller.InputPorts.Single(p => p.Name == "InjectValve");
            controller.RunCommand("InjectValve.Load", Enumerable.Empty<string>());
            // Updates > 0 tells a reported off state from a port that was never updated.
            WaitFor(() => !injectPort.State && injectPort.Updates > 0, "inject valve input off");
            controller.RunCommand("InjectValve.Inject", Enumerable.Empty<string>());
            WaitFor(() => injectPort.State, "inject valve input on (remote inject)");
            // Switching the inject valve leaves every TTL input port off.
            Assert.All(controller.InputPorts.Where(p => p.Name.StartsWith("TTL_Input", StringComparison.Ordinal)), p => Assert.False(p.State));
            Close(controller, driver);
        }

        [Fact]
        public void CalibrationTakesTheLockUpdatesCurrentValuesAndRefusesASecondOneMeanwhile()
        {
            var controller = Connected(out var driver);
            // The first calibration sets CalibrationInProgress at once, since it is read without
            // waiting. A second calibration sent meanwhile is refused with an error audit.
            controller.RunCommand("CD_Calibration.CellOffsetDummyLoad", Enumerable.Empty<string>());
            Assert.Equal("1 (True)", Value(controller, "CD_Calibration.CalibrationInProgress"));
            controller.RunCommand("Column_TC_Calibration.Heater", new[] { "HeaterSet1=40", "HeaterSet2=50", "HeaterMeasured1=41", "HeaterMeasured2=52" });
            Assert.Contains("Error: Calibration in progress command ingored", controller.Audits);

            // Today's date in the month/day/year form that the calibration date text starts with;
            // the invariant culture keeps the separator a slash.
            var today = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            WaitFor(() => Value(controller, "CD_Calibration.FineOffsetCurrentDate").StartsWith(today, StringComparison.Ordinal), "calibration result");
            // The new current value is exactly 1 with six decimals, and the previous date must not
            // have been set to today.
            Assert.Equal("1.000000", Value(controller, "CD_Calibration.FineOffsetCurrentVal"));
            Assert.False(Value(controller, "CD_Calibration.FineOffsetPreviousDate").StartsWith(today, StringComparison.Ordinal));
            // Once the result is in, the flag is expected to drop back.
            WaitForValue(controller, "CD_Calibration.CalibrationInProgress", "0 (False)");
            Close(controller, driver);
        }

        [Fact]
        public void ElectrolyticsOnTheirConnectorsTakeConcentrationCurrentAndMode()
        {
            // The configuration enables four electrolytic modules, and each is then reported on
            // its own connector, A through D.
            var controller = Connected(out var driver,
                "<Configuration><Driver><General><SimulationMode>True</SimulationMode></General><Pump>" +
                "<Suppressor><Checked>True</Checked></Suppressor><EluentGenerator><Checked>True</Checked></EluentGenerator>" +
                "<CR_TC><Checked>True</Checked></CR_TC><PS21><Checked>True</Checked></PS21></Pump></Driver></Configuration>");
            Assert.Equal("1 (Suppressor)", Value(controller, "Electrolytics.ConnectorAType"));
            Assert.Equal("1 (CR_TC)", Value(controller, "Electrolytics.ConnectorBType"));
            Assert.Equal("1 (EluentGenerator)", Value(controller, "Electrolytics.ConnectorCType"));
            Assert.Equal("1 (AUX_PS_1_Constant_Current)", Value(controller, "Electrolytics.ConnectorDType"));
            Assert.Equal("09/01/2017", Value(controller, "EluentGenerator.CartridgeExpirationDate").Trim());

            // Five settings are sent before any read-back is awaited, so each must reach the
            // device on its own.
            controller.SetProperty("EluentGenerator.Concentration", "20");
            controller.SetProperty("EluentGenerator.Mode", "On");
            controller.SetProperty("Suppressor.CurrentSet", "50");
            controller.SetProperty("CR_TC_1.CR_TC", "On");
            controller.SetProperty("Aux_PowerSupply_1.Mode", "On");
            WaitForValue(controller, "EluentGenerator.Mode", "1 (On)");
            // Concentration reads back with two decimals in mM, while CurrentSet reads back as the
            // bare number.
            WaitForValue(controller, "EluentGenerator.Concentration", "20.00 mM");
            WaitForValue(controller, "Suppressor.CurrentSet", "50");
            WaitForValue(controller, "CR_TC_1.CR_TC", "1 (On)");
            WaitForValue(controller, "Aux_PowerSupply_1.Mode", "1 (On)");

            // A sample's program warns of the expired cartridge (09/01/2017).
            controller.Preflight(RunKind.PreExecCheck, new[] { "EluentGenerator.Concentration=20" }, true);
            Assert.Contains("Message: Eg cartridge expiration warning", controller.Audits);
            Close(controller, driver);
        }

        [Fact]
        public void BatchPreflightAbortsUntilTheConsumablesAreApproved()
        {
            var controller = Connected(out var driver);
            const string refusal = "Abort: Obtain consumables approved caution messages from driver.";
            // Before approval, this batch preflight produces the refusal exactly once.
            controller.BatchPreflight(2);
            Assert.Single(controller.Audits, refusal);
            controller.RunCommand("ICS4500.ApproveConsumables", Enumerable.Empty<string>());
            // Audits accumulate, so Single after the second run proves the approved batch added no
            // refusal.
            controller.BatchPreflight(2);
            Assert.Single(controller.Audits, refusal);
            Close(controller, driver);
        }

        [Fact]
        public void RfidSlotsAssignDeleteAndRescanAndTheSeparatorGetsItsQarPeakNamesFromQarXml()
        {
            // With RFID enabled, the emulator reports a first separator with its product id.
            var controller = Connected(out var driver, "<Configuration><Driver><General><SimulationMode>True</SimulationMode></General><Pump><Rfid>true</Rfid></Pump></Driver></Configuration>");
            Assert.Equal("035391", Value(controller, "ICS4500.Separator1.ProductId"));
            // Peak names are filled after connecting, so the first one is waited for. Slot 07
            // holds the last name, and slot 08 shows n.a.
            WaitForValue(controller, "ICS4500.Separator1.QARPeakName01", "Fluoride");
            Assert.Equal("Sulfate", Value(controller, "ICS4500.Separator1.QARPeakName07"));
            Assert.Equal("n.a.", Value(controller, "ICS4500.Separator1.QARPeakName08"));

            controller.RunCommand("ICS4500.RfidDelete01", Enumerable.Empty<string>());
            // RFID assignment states read back as number and name: 3 after delete, 2 after assign.
            WaitForValue(controller, "ICS4500.RfidAssigned01", "3 (Deleted)");
            controller.RunCommand("ICS4500.RfidAssign01", Enumerable.Empty<string>());
            WaitForValue(controller, "ICS4500.RfidAssigned01", "2 (Assigned)");
            controller.RunCommand("ICS4500.Rescan", Enumerable.Empty<string>());
            // RescanStatus is read without waiting, so the command must switch it to Scanning at
            // once.
            Assert.Equal("1 (Scanning)", Value(controller, "ICS4500.RescanStatus"));
            WaitForValue(controller, "ICS4500.RescanStatus", "0 (Ready)");
            Close(controller, driver);
        }

        [Fact]
        public void PreflightRefusesABadSerialNumberACellWithoutFlowInASampleAndAcquisitionWithoutRate()
        {
            var controller = Connected(out var driver);
            // A program with an invalid serial number produces an error audit.
            controller.Preflight(RunKind.PreExecCheck, new[] { "ICS4500.SetSerialNo=ABC" });
            Assert.Contains("Error: Invalid serial no", controller.Audits);

            // Turning the cell on with flow 0 is refused once.
            controller.Preflight(RunKind.PreExecCheck, new[] { "ICS4500.Flow.Nominal=0", "ED.CellControl=On" }, true);
            Assert.Single(controller.Audits, "Error: Cant turn on cell");
            controller.Preflight(RunKind.PreExecCheck, new[] { "ICS4500.Flow.Nominal=1", "ICS4500.PumpMode=On", "ED.CellControl=On" }, true);
            // With flow 1 and the pump on, the same request passes, so the error count stays at
            // one.
            Assert.Single(controller.Audits, "Error: Cant turn on cell");

            // The program turns acquisition on at 0.5 and off at 1 without setting a data
            // collection rate, which is refused.
            controller.Preflight(RunKind.PreExecCheck, new[] { "CD.CellControl=Normal", "0.5:CD.AcquisitionOn", "1:CD.AcquisitionOff" });
            Assert.Contains("Error: Must set dcr before acq on", controller.Audits);
            Close(controller, driver);
        }

        [Fact]
        public void CdSlopeCalibrationLeavesTheQdMidRangeSlopeAlone()
        {
            var controller = Connected(out var driver);
            // The CD slope calibration sets the CD mid slope to 2. The one-second pause gives any
            // update to the QD value time to show before it is checked to still read 1.
            controller.RunCommand("CD_Calibration.CellSlopeConstant", Enumerable.Empty<string>());
            WaitForValue(controller, "CD_Calibration.MidSlopeCurrentVal", "2.0000000000");
            Thread.Sleep(1000);
            Assert.Equal("1.0000000000", Value(controller, "QD_Calibration.MidSlopeCurrentVal"));
            Close(controller, driver);
        }

        [Fact]
        public void PumpDegasSlopeCalibrationRunsThroughTheEmulator()
        {
            var controller = Connected(out var driver);
            // The flag reads 1 right after the command and drops to 0 when the emulated
            // calibration ends.
            controller.RunCommand("ICS4500_Calibration.Slope", Enumerable.Empty<string>());
            Assert.Equal("1 (True)", Value(controller, "ICS4500_Calibration.CalibrationInProgress"));
            WaitForValue(controller, "ICS4500_Calibration.CalibrationInProgress", "0 (False)");
            Close(controller, driver);
        }

        /// <summary>
        /// Records audits and responses as "level: message" lines so the error manager's output can
        /// be compared as text; Respond ignores the numeric code.
        /// </summary>
        private class ErrorContext : IErrorContext
        {
            public readonly List<string> Lines = new List<string>();

            public void Audit(Mivotor.Torrerix.Symbols.AuditLevel auditLevel, string message)
            {
                Lines.Add(auditLevel + ": " + message);
            }

            public void Respond(ushort errorCode, DriverError driverError)
            {
                Lines.Add(driverError.Level + ": " + driverError.Message);
            }
        }

        /// <summary>
        /// Builds the raw bytes of a firmware Error command carrying the code, a level text and a
        /// short ASCII payload, the form ProcessErrorBuffer takes.
        /// </summary>
        private static byte[] ErrorPacket(ushort code, string level)
        {
            return FirmwareCommand.ToBytes(new FirmwareCommand(new FirmwareCommandInfo(CommandType.Error, code, level), Encoding.ASCII.GetBytes("error")));
        }

        [Fact]
        public void FirmwareErrorsAreReportedOnceAndClearedAfterTwoPollsWithoutThem()
        {
            var context = new ErrorContext();
            var table = new Dictionary<ushort, DriverError>
            {
                { 0, new DriverError("No error", DriverErrorLevel.Ignore) },
                { 1, new DriverError("Leak sensor wet", DriverErrorLevel.Warning) },
            };
            // The table maps code 0 to an ignorable no-error entry and code 1 to a warning; the
            // third argument is null.
            var manager = new AsciiErrorManager(context, table, null);

            // The same code twice is reported once.
            manager.ProcessErrorBuffer(ErrorPacket(1, "Warning"));
            manager.ProcessErrorBuffer(ErrorPacket(1, "Warning"));
            Assert.Equal(new[] { "Warning: Leak sensor wet" }, context.Lines);

            // One packet with code 0 leaves the error standing; only the second one without it
            // clears the error with an information line.
            manager.ProcessErrorBuffer(ErrorPacket(0, "info"));
            Assert.Single(context.Lines);
            manager.ProcessErrorBuffer(ErrorPacket(0, "info"));
            Assert.Equal("Information: Error Cleared: Leak sensor wet", context.Lines[1]);

            // Code 7 is not in the table. It is reported once as an unknown code at warning level,
            // as two hex digits, whatever level the packet names, which gives three lines in all.
            manager.ProcessErrorBuffer(ErrorPacket(7, "Serious"));
            manager.ProcessErrorBuffer(ErrorPacket(7, "Serious"));
            Assert.Equal("Warning: ASCIIError: Unknown Error Code = 0x07", context.Lines[2]);
            Assert.Equal(3, context.Lines.Count);
        }
    
        [Fact]
        public void DeviceErrorsArePolledAuditedAtTheirLevelOnceAndClearedWhenAnotherErrorStays()
        {
            var controller = Connected(out var driver);
            // ErrorLink gives the test a handle on the emulated device's errors, which the driver
            // picks up by polling.
            var device = Start.ICS4500Host.ErrorLink(driver);

            device.Raise(1);
            WaitFor(() => controller.Audits.Contains("Warning: Leak sensor wet"), "the leak error");
            device.Raise(3);
            WaitFor(() => controller.Audits.Contains("Abort: Load inject valve error"), "the valve error");
            // Error 1 is cleared while error 3 still stands, and the clear must still be reported.
            device.Clear(1);
            WaitFor(() => controller.Audits.Contains("Information: Error Cleared: Leak sensor wet"), "the leak error cleared");
            device.Clear(3);
            // Waits through further polls so that a repeated report would show.
            Thread.Sleep(1000);

            // Polled many times while they stood, each error was reported once.
            Assert.Single(controller.Audits, "Warning: Leak sensor wet");
            Assert.Single(controller.Audits, "Abort: Load inject valve error");
            Close(controller, driver);
        }
    
        [Fact]
        public void FirmwareDownloadSendsTheFileInBlocksToTheDeviceAtTheAddress()
        {
            var controller = Connected(out var driver);
            var file = System.IO.Path.GetTempFileName();
            // 2600 bytes, each i*7 wrapped to a byte, so blocks sent out of order would change the
            // content.
            var firmware = Enumerable.Range(0, 2600).Select(i => (byte)(i * 7)).ToArray();
            System.IO.File.WriteAllBytes(file, firmware);
            var device = new Mivotor.Torrerix.DDK.Helpers.MUsbTcpDevice("USB-7");
            // Attaches an emulated USB device under the name used in the command.
            Mivotor.Torrerix.DDK.Helpers.MUsbTcpComm.Attach(device);
            try
            {
                // The start query takes the device name and the file path separated by pipes. Each
                // DownloadFirmware answers OK until the last, which answers Done.
                Assert.Equal("OK", Send(driver, controller, "StartDownloadFirmware|USB-7|" + file));
                Assert.Equal("OK", Send(driver, controller, "DownloadFirmware"));
                Assert.Equal("OK", Send(driver, controller, "DownloadFirmware"));
                Assert.Equal("Done", Send(driver, controller, "DownloadFirmware"));

                // 2600 bytes split into blocks of at most 1024: 1024 + 1024 + 552.
                Assert.Equal(new[] { 1024, 1024, 552 }, device.Blocks.Select(block => block.Length));
                Assert.Equal(firmware, device.Firmware);
                Send(driver, controller, "FirmwareDownloaded");
            }
            finally
            {
                // Detached and cleaned up even when an assertion fails.
                Mivotor.Torrerix.DDK.Helpers.MUsbTcpComm.Detach(device);
                Close(controller, driver);
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void StartTakesTheDriverOfflineWhenItAsksAndEndsAfterQuitThoughADownloadWasLeftUnfinished()
        {
            // An empty temp file; the download is started but never continued.
            var file = System.IO.Path.GetTempFileName();
            // Runs the Start program under mono with the driver argument, with standard input and
            // output redirected.
            var start = Process.Start(new ProcessStartInfo("mono", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe") + " ics4500")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            });
            // Reading starts before any input is written, so the child cannot block on a full
            // output pipe.
            var output = start.StandardOutput.ReadToEndAsync();
            // Attaches a USB device, starts a download and quits; closing standard input then
            // marks the end of the commands.
            start.StandardInput.Write("usb USB-7\nsend StartDownloadFirmware|USB-7|" + file + "\nquit\n");
            start.StandardInput.Close();
            // Waits up to a minute, then kills the process so that a hang does not leave it
            // running.
            bool ended = start.WaitForExit(60000);
            if (!ended)
                start.Kill();
            // Deleted before the assertions, so it is removed even when one fails.
            System.IO.File.Delete(file);

            Assert.True(ended, "Start did not end after quit");
            // Output is read only after the process has ended, so the whole transcript is there.
            Assert.Contains("driver asked to disconnect", output.Result);
            Assert.DoesNotContain("disconnect failed", output.Result);
        }
    }
}
