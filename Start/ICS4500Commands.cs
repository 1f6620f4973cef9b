/*
 * Builds the ICS-4500 driver, optionally replaces its configuration with a file's text, wraps it
 * in an InstrumentController that prints to the console, then initialises and connects it. Once
 * connected, a shell reads commands from standard input and adds three of its own: `send` passes a
 * query to the driver's OnSendReceive, `error` raises or clears firmware error codes, and `usb`
 * attaches or lists USB devices. ICS4500Host.ErrorLink inserts an error link into the driver's
 * communication on first use and returns that same link on every later call. When the shell ends,
 * the driver is disconnected, exited, disposed, and the process is ended.
 */
using System;
using System.IO;
using ICS4500ErrorRegister;
using Mivotor.Torrerix.DDK.Helpers;
using Mivotor.Torrerix.DDK.Host;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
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
            // Init must run before Connect. A failure in either is reported with the innermost
            // exception's message, the driver is disposed, and the command returns 1 without
            // starting the shell.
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
                ExtraHelp = "\n  send <query>                           a host query to the driver (OnSendReceive), e.g. IsModuleIdle" +
                            "\n  error [<code> | clear <code>]          the device reports a firmware error code from now on, or stops; no code: list them" +
                            "\n  usb [<address>]                        attaches a stand-in device (boot loader) at the USB address; no address: list them and what they received",
                ExtraCommands = words =>
                {
                    // Returns true when it handled the line and false otherwise; a bare "send"
                    // with no query gives false.
                    if (words[0] == "error")
                        return Ics4500Error(driver, words);
                    if (words[0] == "usb")
                        return Ics4500Usb(words);
                    if (words[0] != "send" || words.Length < 2)
                        return false;
                    // The words after "send" are rejoined with single spaces, so "send
                    // IsModuleIdle" sends "IsModuleIdle".
                    driver.OnSendReceive(controller, string.Join(" ", words, 1, words.Length - 1), out string reply);
                    Console.WriteLine("reply: " + reply);
                    return true;
                },
            };
            shell.Run(Console.In);
            // Teardown order: controller disconnect, then driver Exit, then Dispose.
            controller.DisconnectDriver();
            driver.Exit();
            driver.Dispose();
            // A firmware download left unfinished keeps the driver's USB link open, and its
            // thread would keep the program alive: end it here.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// With one address, attaches a device there and then lists every attached device; with
        /// none, it only lists; with more words, it returns false.
        /// </summary>
        private static bool Ics4500Usb(string[] words)
        {
            if (words.Length == 2)
                MUsbTcpComm.Attach(new MUsbTcpDevice(words[1]));
            else if (words.Length != 1)
                return false;
            foreach (var device in MUsbTcpComm.Attached)
                Console.WriteLine("usb " + device.Address + ": " + (device.Downloading ? "downloading, " : device.Downloaded ? "downloaded, " : "") +
                                  device.Blocks.Count + " firmware blocks, " + device.Firmware.Length + " bytes");
            return true;
        }

        private static bool Ics4500Error(ICS4500Driver driver, string[] words)
        {
            // Without a connection there is no link to wrap, so the command reports "not
            // connected" and still counts as handled.
            if (driver.Communication == null)
            {
                Console.WriteLine("not connected");
                return true;
            }
            var errors = ICS4500Host.ErrorLink(driver);
            // Codes must parse as ushort (0–65535). For example, "error abc" fails the parse, has
            // two words, and returns false. After a raise or clear, the current list is printed.
            if (words.Length == 3 && words[1] == "clear" && ushort.TryParse(words[2], out ushort cleared))
                errors.Clear(cleared);
            else if (words.Length == 2 && ushort.TryParse(words[1], out ushort code))
                errors.Raise(code);
            else if (words.Length != 1)
                return false;
            Console.WriteLine("device reports errors: " + (errors.Errors.Count == 0 ? "none" : string.Join(", ", errors.Errors)));
            return true;
        }
    }

    public static class ICS4500Host
    {
        /// <summary>The error register stand-in in front of the connected driver's link; put there on first use.</summary>
        public static ICS4500ErrorLink ErrorLink(ICS4500Driver driver)
        {
            var communication = (Communication)driver.Communication;
            // The check for an existing link makes repeated calls share one register, so codes
            // raised earlier stay listed.
            if (communication.DataProvider is ICS4500ErrorLink existing)
                return existing;
            // The new link wraps the provider that was there, which it replaces.
            var errorLink = new ICS4500ErrorLink(communication.DataProvider);
            // The driver builds its communication itself; the link is swapped under it.
            typeof(Communication).GetProperty("DataProvider").SetValue(communication, errorLink);
            return errorLink;
        }
    }
}
