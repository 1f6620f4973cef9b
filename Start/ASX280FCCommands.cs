/*
 * Console command that runs the ASX280FC driver through an InstrumentController. It optionally
 * loads a configuration XML, initializes and connects, and then passes console input to a
 * ControllerShell until the input ends.
 */
using System;
using System.IO;
using Brimerel.ASX280FC;
using Mivotor.Torrerix.DDK.Host;

namespace Start
{
    internal static partial class Program
    {
        [Command("asx280fc", "[config.xml]     ASX-280 driver (part 004) on the stand-in instrument controller: Init, Connect, then a typed shell (also from a pipe; 'help')")]
        internal static int Asx280fc(string[] args)
        {
            var driver = new ASX280FCDriver();
            if (args.Length > 0)
                driver.Configuration = File.ReadAllText(args[0]);
            var controller = new InstrumentController(driver, Console.Out);
            try
            {
                controller.Init();
                controller.Connect();
            }
            catch (Exception e)
            {
                // If Init or Connect throws, the driver is disposed and the command exits with 1
                // without starting the shell.
                Console.WriteLine("connect failed: " + e.Message);
                driver.Dispose();
                return 1;
            }
            new ControllerShell(controller).Run(Console.In);
            // After the shell returns, the driver is disconnected before it is disposed.
            controller.DisconnectDriver();
            driver.Dispose();
            return 0;
        }
    }
}
