using System;
using System.IO;
using Mivotor.Torrerix.DDK.Host;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver;

namespace Start
{
    internal static partial class Program
    {
        [Command("ics4500", "[config.xml]     ICS-4500 driver (part 012) on the stand-in instrument controller: Init, InitPorts, Connect (simulation: its emulator), then a typed shell with 'send <query>' (also from a pipe; 'help')")]
        internal static int Ics4500(string[] args)
        {
            var driver = new ICS4500Driver();
            if (args.Length > 0)
                driver.Configuration = File.ReadAllText(args[0]);
            // The driver polls its status: print a property only when its value changes.
            var controller = new InstrumentController(driver, Console.Out) { PrintRepeatedValues = false };
            try
            {
                controller.Init();
                controller.Connect();
            }
            catch (Exception e)
            {
                Console.WriteLine("connect failed: " + e.GetBaseException().Message);
                driver.Dispose();
                return 1;
            }
            var shell = new ControllerShell(controller)
            {
                ExtraHelp = "\n  send <query>                           a host query to the driver (OnSendReceive), e.g. IsModuleIdle",
                ExtraCommands = words =>
                {
                    if (words[0] != "send" || words.Length < 2)
                        return false;
                    driver.OnSendReceive(controller, string.Join(" ", words, 1, words.Length - 1), out string reply);
                    Console.WriteLine("reply: " + reply);
                    return true;
                },
            };
            shell.Run(Console.In);
            controller.DisconnectDriver();
            driver.Exit();
            driver.Dispose();
            return 0;
        }
    }
}
