/*
 * Console command that asks the ASX280FC SmartX plug-in to build shutdown and standby steps for a
 * list of device symbols, then prints each step's method line under its node's name.
 */
using System;
using System.Linq;
using Mivotor.DDK.V2.ASX280FC.SmartXPlugIn;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Start
{
    internal static partial class Program
    {
        [Command("asx280fc-shutdown", "[device[=driverID] ...]  builds the shutdown and standby steps of the ASX-280 SmartX plug-in (part 006) for the devices (default: FractionCollector of Brimerel.ASX280FC) and prints them")]
        internal static int Asx280fcShutdown(string[] args)
        {
            // Each argument is a device name with an optional =driverID: for example, "Pump=X"
            // gives Symbol("Pump", "X"), while "Pump" gives the plug-in's DriverID. Text after a
            // second '=' is dropped. With no arguments, a single FractionCollector symbol is used.
            var devices = (args.Length > 0 ? args : new[] { "FractionCollector" })
                .Select(a => a.Split('='))
                .Select(p => (ISymbol)new Symbol(p[0], p.Length > 1 ? p[1] : ASX280FCSmartXPlugIn.DriverID)).ToList();
            var shutdown = new SmartXSettingsNode("Shutdown");
            var standby = new SmartXSettingsNode("Standby");
            // The plug-in fills the component lists of both nodes, which are then printed in the
            // order shutdown, standby.
            new ASX280FCSmartXPlugIn().CreateShutdownStandbyComponents(devices, shutdown, standby);
            foreach (var node in new[] { shutdown, standby })
            {
                Console.WriteLine(node.Name + ":");
                foreach (var component in node.Components)
                    Console.WriteLine("  " + component.MethodLine);
            }
            return 0;
        }
    }
}
