/*
 * Console command that opens the ASX280FC configuration form through its IConfigurationPlugin
 * interface, using the configuration from a file or the driver's default, and prints the results
 * when the dialog returns true.
 */
using System;
using System.IO;
using Brimerel.ASX280FC;
using Brimerel.ASX280FC.Config;
using Mivotor.Torrerix.DDK;
using Mivotor.Torrerix.DDK.Host;

namespace Start
{
    internal static partial class Program
    {
        [Command("asx280fc-config", "[config.xml] [debug]  opens the ASX-280 configuration dialog (part 003; ports from part 004's driver); prints the XML, report and connect info on OK")]
        internal static int Asx280fcConfig(string[] args)
        {
            var driver = new ASX280FCDriver();
            string xml = args.Length > 0 ? File.ReadAllText(args[0]) : driver.Configuration;
            using (var form = new ConfigurationForm())
            {
                var plugin = (IConfigurationPlugin)form;
                plugin.Configuration = xml;
                // The host receives the driver and a debug flag that is set only when the second
                // argument is exactly "debug".
                bool ok = plugin.ShowConfigurationDialog(new ConfigurationHost(driver, args.Length > 1 && args[1] == "debug"));
                if (!ok)
                {
                    // A false result prints "cancelled" and exits with 1; the using block still
                    // disposes the form.
                    Console.WriteLine("cancelled");
                    return 1;
                }
                // This prints the configuration that the plug-in holds after the dialog, not the
                // XML passed in.
                Console.WriteLine(plugin.Configuration);
                Console.Write(plugin.ConfigurationReport);
                Console.WriteLine("Connect info: " + ((IConfigurationDescriptors)form).ConnectInfo);
            }
            return 0;
        }
    }
}
