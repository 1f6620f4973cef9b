/*
 * Console command and host class for running the Acquity configuration plug-in from the console.
 * The command sorts its arguments, builds an AcquityInstrument from device strings, and gives the
 * plug-in either a saved XML or a fresh configuration from NewConfiguration. It shows the dialog
 * with an AcquityConfigHost and, on OK, prints and saves the result. During the dialog, the host
 * answers the plug-in's SendReceive calls by passing each command to the instrument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK;
using Talrelor.Acquity.Config;
using Talrelor.Acquity.Driver;
using Talrelor.VelnoZa;

namespace Start
{
    internal static partial class Program
    {
        [Command("acquity-config", "[config.xml] [TYPE#SERIAL;...] [--debug]  opens the Acquity configuration plug-in (parts 001/002) against the stand-in instrument; on OK prints the XML, the report and the connect info and saves the XML")]
        internal static int AcquityConfig(string[] args)
        {
            bool debug = args.Contains("--debug");
            string[] rest = args.Where(a => a != "--debug").ToArray();
            // Arguments are told apart by content rather than position: the first one without '#'
            // is the path and the first one with '#' is the device list. For example, "a.xml
            // ACQ-SM#1 --debug" gives path a.xml, devices ACQ-SM#1 and debug on.
            string path = rest.FirstOrDefault(a => !a.Contains("#"));
            string devices = rest.FirstOrDefault(a => a.Contains("#")) ?? AcquityConfigHost.DefaultDevices;

            // A path that does not exist yet starts a new configuration but is still used for
            // saving on OK.
            string xml = path != null && File.Exists(path) ? File.ReadAllText(path) : AcquityConfigHost.NewConfiguration();
            var host = new AcquityConfigHost(new AcquityInstrument(devices.Split(';')), debug);
            Console.WriteLine("Instrument devices: " + string.Join(", ", host.Instrument.Devices));
            Console.WriteLine(path != null && File.Exists(path) ? "Configuration: " + path : "Configuration: new (wizard)");

            var plugin = new AcquityConfigUi();
            IConfigurationPlugin configuration = plugin;
            configuration.Configuration = xml;
            // Success is judged by the form's DialogResult, not by the returned changed flag, so
            // pressing OK without edits still prints and saves the result.
            bool changed = configuration.ShowConfigurationDialog(host);
            if (plugin.DialogResult != DialogResult.OK)
            {
                Console.WriteLine("Dialog closed without OK (changed: " + changed + ").");
                return 1;
            }

            string result = configuration.Configuration;
            Console.WriteLine("== Configuration");
            Console.WriteLine(result);
            Console.WriteLine("== Report");
            Console.WriteLine(configuration.ConfigurationReport);
            Console.WriteLine("== Connect info");
            Console.WriteLine(((IConfigurationDescriptors)plugin).ConnectInfo);
            // Without a path, the result is only printed.
            if (path != null)
            {
                File.WriteAllText(path, result);
                Console.WriteLine("Saved to " + path);
            }
            return 0;
        }
    }

    /// <summary>
    /// The configuration program's side of the plug-in exchange: the debug flag and the channel to the
    /// (stand-in) instrument driver.
    /// </summary>
    public class AcquityConfigHost : IConfigDriverExchange, IConfigSendReceive
    {
        /// <summary>
        /// Semicolon-separated TYPE#SERIAL entries, which the command splits before passing them to
        /// AcquityInstrument.
        /// </summary>
        public const string DefaultDevices = "ACQ-BSM#B1001;ACQ-SM#S2002;ACQ-CM#C3003;ACQ-TUV#T4004";

        public AcquityConfigHost(AcquityInstrument instrument, bool debugMode)
        {
            Instrument = instrument;
            DebugMode = debugMode;
        }

        public AcquityInstrument Instrument { get; private set; }

        public bool DebugMode { get; private set; }

        public IWin32Window ParentWindow
        {
            // No parent window is offered to the plug-in.
            get { return null; }
        }

        public void SendReceive(string command, out string answer)
        {
            // Both send methods forward the command unchanged to the instrument and return its
            // answer, so the extended variant behaves the same as this one.
            answer = Instrument.SendReceive(command);
        }

        public void SendReceiveEx(string command, out string answer)
        {
            answer = Instrument.SendReceive(command);
        }

        /// <summary>The configuration a newly added Acquity system starts with: no devices yet, wizard on.</summary>
        public static string NewConfiguration()
        {
            // The Configuration object is serialized to XML, the same text form the plug-in
            // receives when the command reads a saved file.
            return XmlSerializerDeserializer.Serialize(new Configuration
            {
                Driver = new Driver
                {
                    ConfigVersion = 3.2,
                    OperationMode = OperationMode.Real,
                    SystemPressureUnit = "psi",
                    InitialConfig = true,
                    MainDevice = new MainDevice { InstrumentName = "Acquity", Description = "Acquity system" },
                    DeviceConfigs = new List<DeviceConfig>()
                }
            });
        }
    }
}
