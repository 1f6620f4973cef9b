/*
 * Drives the Acquity configuration dialog through its private controls, read by reflection,
 * against an in-memory AcquityInstrument held by an AcquityConfigHost. Show loads a configuration
 * XML, opens the dialog and runs a test's user step from the Shown event; the step ends the dialog
 * through Finish or by setting DialogResult, and Read then deserializes the configuration the
 * dialog leaves behind. ExistingConfiguration builds a configuration with InitialConfig false from
 * the instrument's data through ConfigHelper, so a test can open the dialog on devices that are
 * already set up. The last tests call ConfigHelper and the configuration types directly, without a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Start;
using Talrelor.Acquity.Config;
using Talrelor.Acquity.Driver;
using Talrelor.VelnoZa;
using Xunit;

namespace Embedded.Tests
{
    /// <summary>Parts 001 and 002: the Acquity configuration plug-in against the stand-in instrument.</summary>
    public class AcquityConfigTests
    {
        /// <summary>
        /// Reads a non-public instance field by name, so a test can reach controls and state the
        /// dialog keeps private. The field must be declared on the owner's runtime type: GetField
        /// then returns null for an unknown or renamed field, and the call fails with a
        /// NullReferenceException rather than an assertion message.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each match before its own children, and
        /// still descends into a match, so nested controls of type T are found too.
        /// </summary>
        private static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>Shows the plug-in as Start does; <paramref name="user"/> acts on the shown dialog.</summary>
        private static AcquityConfigUi Show(string xml, AcquityConfigHost host, Action<AcquityConfigUi> user)
        {
            // A fresh dialog per call, so no state carries over between tests or between the two
            // dialogs of one test.
            var ui = new AcquityConfigUi();
            // Set by the Shown handler; an assertion that fails inside the modal dialog cannot
            // leave ShowConfigurationDialog, so it is kept here and rethrown after the dialog has
            // closed.
            Exception failure = null;
            // The user step runs only once the dialog is on screen, inside its modal loop, which
            // is when its pages and controls accept focus and clicks.
            ui.Shown += (s, e) =>
            {
                // On failure the dialog is cancelled; without this ShowConfigurationDialog would
                // never return and the test would hang.
                try { user(ui); }
                catch (Exception ex) { failure = ex; ui.DialogResult = DialogResult.Cancel; }
            };
            ((IConfigurationPlugin)ui).Configuration = xml;
            ((IConfigurationPlugin)ui).ShowConfigurationDialog(host);
            // Closed, so that other tests looking for open forms don't find it.
            ui.Dispose();
            // The failure is wrapped so the original assertion stays visible as the inner
            // exception.
            if (failure != null)
                throw new Exception("user step failed", failure);
            // The disposed dialog is still returned: Read and the report tests take its
            // Configuration property after closing.
            return ui;
        }

        /// <summary>As a click on Finish: focus leaves the page (which validates it), then the click.</summary>
        private static void Finish(AcquityConfigUi ui)
        {
            // Focus must really move to the button; otherwise the page is never validated and its
            // edits would not reach the stored configuration, which is why the result is asserted.
            var finish = Field<Button>(ui, "buFinish");
            Assert.True(finish.Focus());
            // The click itself ends the dialog with DialogResult.OK in the wizard test.
            finish.PerformClick();
        }

        /// <summary>The wizard of a new configuration, all offered devices chosen, then Next.</summary>
        private static void ChooseAllDevicesAndNext(AcquityConfigUi ui)
        {
            // The first wizard page holds the device choice: three single-choice combo boxes and a
            // checked list of detectors.
            var page = Field<CommonSettingsPage>(ui, "m_FirstPage");
            // Index 0 picks the first device each combo box offers.
            foreach (string combo in new[] { "m_CoboPumps", "m_CoboSamplers", "m_CoboColumns" })
                Field<ComboBox>(page, combo).SelectedIndex = 0;
            // Every detector in the list is checked, so all offered detectors take part.
            var detectors = Field<CheckedListBox>(page, "m_DetectorCheckBoxList");
            for (int i = 0; i < detectors.Items.Count; i++)
                detectors.SetItemChecked(i, true);
            // Next builds one page per chosen device from the choices above.
            Field<Button>(ui, "buNext").PerformClick();
        }

        /// <summary>
        /// The dialog hands its result back as XML through IConfigurationPlugin.Configuration; this
        /// turns it back into the object model for assertions.
        /// </summary>
        private static Configuration Read(AcquityConfigUi ui)
        {
            // Reading the configuration property does not need the dialog to be open, so this
            // works on the disposed dialog returned by Show.
            return XmlSerializerDeserializer.Deserialize<Configuration>(((IConfigurationPlugin)ui).Configuration);
        }

        /// <summary>A configuration as the wizard leaves it, built through part 001 from the instrument's data.</summary>
        private static string ExistingConfiguration(AcquityInstrument instrument)
        {
            // Starts from the host's empty new configuration and marks it as no longer the initial
            // one, so the dialog treats it as an existing setup.
            var config = XmlSerializerDeserializer.Deserialize<Configuration>(AcquityConfigHost.NewConfiguration());
            config.Driver.InitialConfig = false;
            // The device configurations come from the instrument's configuration, status and plate
            // setup text, plus the connected-device map built from its device list.
            var helper = new ConfigHelper();
            config.Driver.DeviceConfigs = helper.CreateConfigFromTalrelorData(
                new ParamtersForBuildingConfig
                {
                    TalrelorConfig = instrument.Configuration,
                    TalrelorStatus = instrument.StatusDetail,
                    TalrelorPlateSetup = new CmdResponse(instrument.SendReceive("GetPlateSetup")).GetValueOfTypeFromObjectArr<string>()
                },
                helper.GetConnectedDevicesDictionaryFromString(instrument.Devices));
            // Returned as XML, the form the plugin's Configuration property takes.
            return XmlSerializerDeserializer.Serialize(config);
        }

        /// <summary>
        /// Runs the whole wizard on the default device set, then checks that two devices without a
        /// serial number do not block it.
        /// </summary>
        [Fact]
        public void WizardBuildsTheFirstConfigurationFromTheInstrumentsDevices()
        {
            // The second argument false keeps debug mode off; compare the debug test, which passes
            // true.
            var host = new AcquityConfigHost(new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';')), false);
            var ui = Show(AcquityConfigHost.NewConfiguration(), host, u =>
            {
                ChooseAllDevicesAndNext(u);
                // Five pages after Next: the common settings page plus one page for each of the
                // four devices asserted below.
                Assert.Equal(5, Field<System.Collections.IList>(u, "m_Pages").Count);
                Finish(u);
            });

            // OK means Finish closed the dialog and accepted the configuration.
            Assert.Equal(DialogResult.OK, ui.DialogResult);
            var driver = Read(ui).Driver;
            Assert.False(driver.InitialConfig);
            // NumberOfDevices on the main device counts the device configurations the wizard
            // wrote.
            Assert.Equal(4, driver.MainDevice.NumberOfDevices);
            // Each device configuration carries its serial in the SerialNo string property; the
            // order here matches the order of the InitFramework command below.
            Assert.Equal(new[] { "C3003", "T4004", "B1001", "S2002" },
                         driver.DeviceConfigs.Select(d => d.StringProperties.Single(p => p.CmPropertyName == "SerialNo").Value));
            // The autosampler is stored as the derived SamplerConfig type, not as a plain device
            // configuration.
            Assert.IsType<SamplerConfig>(driver.DeviceConfigs.Single(d => d.DeviceType == AcquityDeviceType.AutoSampler));
            // Finishing the wizard sends one InitFramework command naming each device as
            // type#serial, separated by semicolons.
            Assert.Contains("InitFramework;ACQ-CM#C3003;ACQ-TUV#T4004;ACQ-BSM#B1001;ACQ-SM#S2002;", host.Instrument.Commands);

            // Devices reported without a serial share the empty one; choosing both is no error.
            host = new AcquityConfigHost(new AcquityInstrument(new[] { "ACQ-BSM#", "ACQ-SM#" }), false);
            // Both devices report an empty serial, so their serial keys are equal.
            Show(AcquityConfigHost.NewConfiguration(), host, u =>
            {
                ChooseAllDevicesAndNext(u);
                // An enabled Next button after choosing both shows that the equal serials were not
                // rejected.
                Assert.True(Field<Button>(u, "buNext").Enabled);
                // Cancelled, since only the state of the page matters here.
                u.DialogResult = DialogResult.Cancel;
            });
        }

        /// <summary>
        /// Opens a demo-mode configuration on an instrument that reports no devices, then asks for
        /// live mode.
        /// </summary>
        [Fact]
        public void WhenLiveModeCannotBeDetectedThePageFallsBackToDemoPlaybackAndStoresIt()
        {
            // Starts in DemoRead; the device list is emptied afterwards, so the configuration
            // still names devices the instrument no longer reports.
            var instrument = new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';'));
            var config = XmlSerializerDeserializer.Deserialize<Configuration>(ExistingConfiguration(instrument));
            config.Driver.OperationMode = OperationMode.DemoRead;
            instrument.Devices.Clear();
            Show(XmlSerializerDeserializer.Serialize(config), new AcquityConfigHost(instrument, false), u =>
            {
                // m_RbDemoOff stands for live operation; checking it makes the page look for the
                // instrument's devices.
                var page = Field<CommonSettingsPage>(u, "m_FirstPage");
                // the message that live mode cannot be activated
                var timer = new Timer { Interval = 100 };
                // Setting Checked opens a modal message box and blocks until it closes; this timer
                // runs inside that box's message loop and closes it, matched by type name because
                // the type is not referenced here.
                timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => f.Close());
                // Started before the setter, since the setter does not return while the box is
                // open.
                timer.Start();
                Field<RadioButton>(page, "m_RbDemoOff").Checked = true;
                // Disposing stops the timer once the setter has returned.
                timer.Dispose();
                // With no devices found the page switches back to DemoRead rather than staying on
                // live mode.
                Assert.True(Field<RadioButton>(page, "m_RbDemoRead").Checked);
                // the mode that leaving the page stores
                Assert.Equal(OperationMode.DemoRead, Field<OperationMode>(page, "m_ActiveMode"));
                // Cancelled: the stored mode is checked through the page field, not through the
                // saved configuration.
                u.DialogResult = DialogResult.Cancel;
            });
        }

        /// <summary>
        /// Edits the pump and sampler pages of a fresh wizard and checks what Finish writes for
        /// them.
        /// </summary>
        [Fact]
        public void WizardEditsNamesAndSamplerPlatesAndAddsTheSampleOrganizer()
        {
            var host = new AcquityConfigHost(new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';')), false);
            var ui = Show(AcquityConfigHost.NewConfiguration(), host, u =>
            {
                ChooseAllDevicesAndNext(u);
                // The page list after Next: the common page first, then one device page per chosen
                // device.
                var pages = Field<System.Collections.IList>(u, "m_Pages").Cast<Control>().ToList();
                var pump = pages.OfType<DeviceView>().Single(p => p.GetCurrentConfig().DeviceType == AcquityDeviceType.Pump);
                Field<TextBox>(pump, "teboModuleName").Text = "Pump_1";
                // The pump's pressure channel is found by its default display name,
                // SystemPressure, because the text box has no field of its own.
                All<TextBox>(pump).First(t => t.Text == "SystemPressure").Text = "Pressure_1";
                var sampler = pages.OfType<DeviceView>().Single(p => p.GetCurrentConfig().DeviceType == AcquityDeviceType.AutoSampler);
                var plates = Field<SamplerPlateConfig>(sampler, "m_SamplerPlateConfigControl");
                // Three plates make the plate grid show three rows; the third, index 2, gets a
                // plate name here while the first two keep their default names.
                Field<TextBox>(plates, "teboNumOfPlates").Text = "3";
                var grid = Field<DataGridView>(plates, "m_PlateGrid");
                grid.Rows[2].Cells[1].Value = "384WellPlateDef";
                // Every device page is validated, skipping the common page at index 0, so the text
                // box and grid edits are committed before Finish reads them.
                foreach (ContainerControl page in pages.Skip(1))
                    Assert.True(page.ValidateChildren());
                Finish(u);
            });

            var devices = Read(ui).Driver.DeviceConfigs;
            var pumpConfig = devices.Single(d => d.DeviceType == AcquityDeviceType.Pump);
            Assert.Equal("Pump_1", pumpConfig.InstrumentName);
            Assert.Equal("Pressure_1", pumpConfig.Channels[0].DisplayName);
            var samplerConfig = (SamplerConfig)devices.Single(d => d.DeviceType == AcquityDeviceType.AutoSampler);
            // Plate definitions keep the grid's row order, with positions numbered from 1.
            Assert.Equal(new[] { "ANSI-48Vial2mLHolder", "96WellPlateDef", "384WellPlateDef" },
                         samplerConfig.PlateConfig.PlateDefinitions.Select(p => p.PlateName));
            Assert.Equal(new[] { 1, 2, 3 }, samplerConfig.PlateConfig.PlateDefinitions.Select(p => p.Position));
            // The sampler ends up with exactly one sub-module, the sample organizer.
            Assert.True(samplerConfig.HasSampleOrganizer);
            Assert.Equal(AcquityDeviceType.SampleOrganizer, samplerConfig.SubModules.Single().DeviceType);
        }

        /// <summary>
        /// Switches the system pressure unit from psi to bar on an existing configuration and
        /// checks the rescaled limits and factor.
        /// </summary>
        [Fact]
        public void PressureUnitChosenOnTheCommonPageRescalesThePressuresOnceAndIsStored()
        {
            var instrument = new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';'));
            var ui = Show(ExistingConfiguration(instrument), new AcquityConfigHost(instrument, false), u =>
            {
                var page = Field<CommonSettingsPage>(u, "m_FirstPage");
                var units = Field<ComboBox>(page, "m_CoboPressUnit");
                // The unit combo box offers exactly these three units, in this order.
                Assert.Equal(new[] { "psi", "bar", "MPa" }, units.Items.Cast<string>());
                units.SelectedItem = "bar";
                // Validating the dialog applies the new unit to the configuration before Finish.
                Assert.True(u.ValidateChildren());
                Finish(u);
            });

            var driver = Read(ui).Driver;
            Assert.Equal("bar", driver.SystemPressureUnit);
            var pump = driver.DeviceConfigs.Single(d => d.DeviceType == AcquityDeviceType.Pump);
            // The pump's pressure channel takes the new unit, and its signal factor becomes the
            // psi-to-bar factor 0.0689476, compared to 6 decimals.
            Assert.Equal("bar", pump.Channels[0].Signal.Unit);
            Assert.Equal(0.0689476, pump.Channels[0].Signal.SignalFactor, 6);
            // Pressure limits are converted and stored as whole numbers in bar, both on the
            // channel signal and on the MaxPressure property.
            Assert.Equal(1034, pump.Channels[0].Signal.MaxVal);
            Assert.Equal(1034, pump.NumericProperties.Single(p => p.CmPropertyName == "MaxPressure").MaxVal);
            var oven = driver.DeviceConfigs.Single(d => d.DeviceType == AcquityDeviceType.Oven);
            // The oven's channel is not a pressure channel, so its maximum of 90 is left alone.
            Assert.Equal(90, oven.Channels[0].Signal.MaxVal);
            // The report text names the chosen unit.
            Assert.Contains("System Pressure Unit: bar", ((IConfigurationPlugin)ui).ConfigurationReport);
        }

        /// <summary>
        /// Builds the text report from an existing configuration without ever showing the dialog.
        /// </summary>
        [Fact]
        public void ReportListsModeDevicesChannelsInjectionAndPlates()
        {
            var instrument = new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';'));
            string report, connectInfo;
            // Setting Configuration alone is enough for ConfigurationReport and ConnectInfo; no
            // dialog is shown.
            using (var ui = new AcquityConfigUi())
            {
                IConfigurationPlugin plugin = ui;
                plugin.Configuration = ExistingConfiguration(instrument);
                report = plugin.ConfigurationReport;
                connectInfo = ui.ConnectInfo;
            }

            Assert.Contains("Operation Mode: Real", report);
            Assert.Contains("Device Name: SampleManager", report);
            Assert.Contains("Channel Name: UV_A", report);
            Assert.Contains("Loop Size: 10 µl", report);
            Assert.Contains("1. ANSI-48Vial2mLHolder", report);
            Assert.Contains("2. 96WellPlateDef", report);
            // ConnectInfo follows the operation mode, Real here, the mode the report names too.
            Assert.Equal("Real", connectInfo);

            // A configuration as the sample format shows it: its devices are Device elements.
            using (var ui = new AcquityConfigUi())
            {
                IConfigurationPlugin plugin = ui;
                // Device configurations written as Device elements still load; xsi:type selects
                // the derived DetectorConfig type for the second one.
                plugin.Configuration = "<Configuration xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><Driver><OperationMode>Real</OperationMode>" +
                    "<MainDevice><InstrumentName>Hutch</InstrumentName></MainDevice><DeviceConfigs>" +
                    "<Device><DeviceType>Oven</DeviceType><InstrumentName>Oven_1</InstrumentName></Device>" +
                    "<Device xsi:type='DetectorConfig'><DeviceType>Detector</DeviceType><InstrumentName>TUV_1</InstrumentName></Device>" +
                    "</DeviceConfigs></Driver></Configuration>";
                report = plugin.ConfigurationReport;
            }
            Assert.Contains("Device Name: Oven_1", report);
            Assert.Contains("Device Name: TUV_1", report);
        }

        /// <summary>
        /// In debug mode, edits the detector's channel grid, writes the dump file through the dump
        /// window and checks both the stored channels and the dumped text.
        /// </summary>
        [Fact]
        public void DebugModeEditsTheChannelGridAndDumpsTheInstrumentData()
        {
            var instrument = new AcquityInstrument(AcquityConfigHost.DefaultDevices.Split(';'));
            // GetTempFileName creates an empty file; the dump window writes into it and the test
            // deletes it after reading.
            string dump = Path.GetTempFileName();
            // True turns debug mode on, which gives each device a GenericDeviceView with an
            // editable channel grid.
            var ui = Show(ExistingConfiguration(instrument), new AcquityConfigHost(instrument, true), u =>
            {
                var views = Field<System.Collections.IList>(u, "m_Pages").OfType<GenericDeviceView>().ToList();
                Assert.Equal(4, views.Count);
                var detector = views.Single(v => v.GetCurrentConfig().DeviceType == AcquityDeviceType.Detector);
                var grid = Field<DataGridView>(detector, "m_ChannelDataGrid");
                // The detector's tab is selected first, so its grid is visible and can take focus.
                Field<TabControl>(u, "m_TabControl").SelectedTab = (TabPage)detector.Parent;
                grid.Focus();
                // Row 1 becomes current before its cells change, so the edits belong to the row
                // that is left below.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                grid.Rows[1].Cells[1].Value = AcquityChannelType.Diagnostic;
                grid.Rows[1].Cells[2].Value = 2.5;
                // Moving the current cell to row 0 leaves row 1.
                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Leaving the row validates it; Mono's grid never raises these two events itself.
                var rowValidating = new DataGridViewCellCancelEventArgs(0, 1);
                typeof(DataGridView).GetMethod("OnRowValidating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { rowValidating });
                // Cancel stays false, so the edited row passed validation.
                Assert.False(rowValidating.Cancel);
                typeof(DataGridView).GetMethod("OnRowValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, 1) });
                // Removes the first channel, UV_A, so the edited UV_B is the only channel left.
                Field<BindingSource>(detector, "channelCfgDataBindingObjectBindingSource").RemoveAt(0);

                var timer = new Timer { Interval = 100 };
                // Clicking the dump button opens a modal DumpWindow and blocks; this timer polls
                // inside its loop until the window exists, fills in the path, runs the three dumps
                // and closes it.
                timer.Tick += (s, e) =>
                {
                    var window = Application.OpenForms.OfType<DumpWindow>().FirstOrDefault();
                    if (window == null)
                        return;
                    // Stopped first, so the buttons are clicked only once even if the dumps take
                    // longer than a tick.
                    timer.Stop();
                    Field<TextBox>(window, "teboDumpPath").Text = dump;
                    foreach (string button in new[] { "budumpConfig", "buDumpMethod", "buDumpActiveChannels" })
                        Field<Button>(window, button).PerformClick();
                    window.Close();
                };
                timer.Start();
                // Back on the first tab, so the dump button is visible when clicked.
                Field<TabControl>(u, "m_TabControl").SelectedIndex = 0;
                Field<Button>(Field<CommonSettingsPage>(u, "m_FirstPage"), "m_BuDumpInfos").PerformClick();
                // Closing a window does not dispose it, so any dump window left open is disposed
                // here.
                foreach (var window in Application.OpenForms.OfType<DumpWindow>().ToList())
                    window.Dispose();
                Finish(u);
            });

            var tuv = Read(ui).Driver.DeviceConfigs.Single(d => d.DeviceType == AcquityDeviceType.Detector);
            // The debug flag passed to the host is stored in the configuration.
            Assert.True(Read(ui).Driver.DebugModeActive);
            var channel = tuv.Channels.Single();
            // Only UV_B remains, carrying the channel type and factor set in row 1.
            Assert.Equal("UV_B", channel.DisplayName);
            Assert.Equal(AcquityChannelType.Diagnostic, channel.Type);
            Assert.Equal(2.5, channel.Signal.SignalFactor);
            string dumped = File.ReadAllText(dump);
            File.Delete(dump);
            // The file holds the instrument's configuration, its method and its active channels,
            // one for each dump button.
            Assert.Contains("<TuvConfig><SerialNumber>T4004</SerialNumber></TuvConfig>", dumped);
            Assert.Contains("<TuvMethod><ChannelAEnabled>true</ChannelAEnabled>", dumped);
            Assert.Contains("<Channel Device=\"TuvMethod\">ChannelB</Channel>", dumped);
        }

        /// <summary>
        /// Moves the pressure unit from psi to bar to MPa and back to psi on a single pump.
        /// </summary>
        [Fact]
        public void PressureUnitChangedTwiceScalesTheLimitsFromTheirUnitAndKeepsTheFactorFromPsi()
        {
            var instrument = new AcquityInstrument(new[] { "ACQ-BSM#B1" });
            double maxInMPa = 0, factorInMPa = 0;
            var ui = Show(ExistingConfiguration(instrument), new AcquityConfigHost(instrument, false), u =>
            {
                var page = Field<CommonSettingsPage>(u, "m_FirstPage");
                foreach (string unit in new[] { "bar", "MPa", "psi" })
                {
                    Field<ComboBox>(page, "m_CoboPressUnit").SelectedItem = unit;
                    Assert.True(u.ValidateChildren());
                    // The page's working configuration is read after each change, before Finish
                    // saves anything.
                    var pump = Field<Configuration>(page, "m_Config").Driver.DeviceConfigs.Single();
                    if (unit == "MPa")
                    {
                        maxInMPa = pump.NumericProperties.Single(p => p.CmPropertyName == "MaxPressure").MaxVal;
                        factorInMPa = pump.Channels[0].Signal.SignalFactor;
                    }
                }
                Finish(u);
            });

            // Each limit is converted from the unit it had just before: the 1034 bar seen in the
            // psi-to-bar test becomes 103 MPa, not 103.4.
            Assert.Equal(103, maxInMPa);
            // The factor is not built up step by step: in MPa it is 0.00689476, the psi-to-MPa
            // factor itself.
            Assert.Equal(0.00689476, factorInMPa, 8);
            var pumpInPsi = Read(ui).Driver.DeviceConfigs.Single();
            // Converting the rounded 103 MPa back gives 14939 psi, so each change of unit loses
            // what the rounding dropped.
            Assert.Equal(14939, pumpInPsi.NumericProperties.Single(p => p.CmPropertyName == "MaxPressure").MaxVal);
            // Back in psi the factor is 1 again, as it is computed from psi each time.
            Assert.Equal(1, pumpInPsi.Channels[0].Signal.SignalFactor, 6);
        }

        /// <summary>
        /// Converts a configuration in the old Parameter-element format and checks what is kept.
        /// </summary>
        [Fact]
        public void OldConfigurationKeepsOnlyThePlatesItNames()
        {
            var instrument = new AcquityInstrument(new[] { "ACQ-SM#S1" });
            const string old =
                "<Configuration><Driver><Parameter name='Demo Mode'>0</Parameter>" +
                "<Device name='MainDevice'><Parameter name='Device Name' description='old system'>Acquity5</Parameter></Device>" +
                "<SubDevices><Device><Parameter name='Device Name'>Unknown_5</Parameter><Parameter name='Device Type'>NoSuchConfig</Parameter></Device>" +
                "<Device><Parameter name='Device Name'>Sampler_5</Parameter><Parameter name='Device Type'>SmConfig</Parameter></Device></SubDevices>" +
                "<Sampler><Injection><Parameter name='Loop Size'>20</Parameter></Injection>" +
                "<Plate name='Plate1'><Parameter name='Plate Name'>384WellPlateDef</Parameter></Plate>" +
                "<Plate name='Plate2'><Parameter name='Plate Name'></Parameter></Plate></Sampler>" +
                "<Channels><Channel><Parameter name='Unit'>bar</Parameter></Channel></Channels></Driver></Configuration>";

            // The old XML is passed as CmCurrentConfig, together with the instrument's
            // configuration, status and supported plates.
            var config = new ConfigHelper().ConvertConfigOldToNew(new ParamtersForBuildingConfig
            {
                CmCurrentConfig = old,
                TalrelorConfig = instrument.Configuration,
                TalrelorStatus = instrument.StatusDetail,
                TalrelorPlateSetup = instrument.SupportedPlates
            });

            // The converted configuration is marked with version 3.1.
            Assert.Equal(3.1, config.Driver.ConfigVersion);
            // The system pressure unit is taken from the unit of the old channel.
            Assert.Equal("bar", config.Driver.SystemPressureUnit);
            // The device of type NoSuchConfig is dropped; only the SmConfig device becomes a
            // configuration, a SamplerConfig, keeping its old name.
            var sampler = (SamplerConfig)config.Driver.DeviceConfigs.Single();
            Assert.Equal("Sampler_5", sampler.InstrumentName);
            Assert.Equal(20, sampler.InjectInfo.LoopSize.Value);
            // The second old plate has an empty name and is left out, so only the named plate
            // remains.
            Assert.Equal(new[] { "384WellPlateDef" }, sampler.PlateConfig.PlateDefinitions.Select(p => p.PlateName));
        }

        /// <summary>
        /// Two detectors of one type each get their own configuration, and Clone gives an
        /// independent copy.
        /// </summary>
        [Fact]
        public void TwoDevicesOfOneTypeGetTheirOwnConfigurations()
        {
            var instrument = new AcquityInstrument(new[] { "ACQ-TUV#T1", "ACQ-TUV#T2" });
            var devices = XmlSerializerDeserializer.Deserialize<Configuration>(ExistingConfiguration(instrument)).Driver.DeviceConfigs;

            // One configuration per serial, in the order the instrument lists them.
            Assert.Equal(new[] { "T1", "T2" }, devices.Select(d => d.StringProperties.Single(p => p.CmPropertyName == "SerialNo").Value));
            var copy = (DeviceConfig)devices[0].Clone();
            copy.Channels[0].DisplayName = "Changed";
            // Renaming the copy's channel leaves the original's channel unchanged.
            Assert.Equal("UV_A", devices[0].Channels[0].DisplayName);

            // XML this version does not know is kept in the copy.
            var signal = XmlSerializerDeserializer.Deserialize<NumericProperty>("<NumericProperty Origin='old'><Unit>bar</Unit><Extra>1</Extra></NumericProperty>");
            var signalCopy = (NumericProperty)signal.Clone();
            // The clone carries the unknown element and attribute over unchanged.
            Assert.Equal("<Extra>1</Extra>", signalCopy.XElements.Single().OuterXml);
            Assert.Equal("old", signalCopy.XAttributes.Single().Value);
        }

        /// <summary>
        /// Builds the serial-to-type map of connected devices from type#serial entries.
        /// </summary>
        [Fact]
        public void ConnectedDeviceListKeepsAcquityAndW2EntriesAndTheFirstOfADuplicateSerial()
        {
            var helper = new ConfigHelper();
            var devices = helper.GetConnectedDevicesDictionaryFromString(
                new[] { "ACQ-TUV#1", "w2100#2", "ACQ-PDA#1", "OTHER#3", "ACQ-BSM", "ACQ-SM#" });

            // The key is the serial: ACQ-TUV keeps serial 1 and the later ACQ-PDA#1 is dropped;
            // w2100 is kept; OTHER#3 has another prefix; ACQ-BSM has no serial part and ACQ-SM# an
            // empty one, and neither appears.
            Assert.Equal(new Dictionary<string, string> { { "1", "ACQ-TUV" }, { "2", "w2100" } }, devices);
            // An empty list gives null, not an empty map.
            Assert.Null(helper.GetConnectedDevicesDictionaryFromString(new string[0]));
        }
    }
}
