/*
 * Saves, loads, lists, renames or deletes panel sets or panels in a folder, choosing a set manager
 * or a panel manager from the action name. While the action runs, every ObjectsChanged
 * notification is collected under a lock, and each one is printed afterwards with the names of its
 * entries. The command waits for the listing that subscribing brings before the action starts;
 * after a save, rename or delete it waits for a further notification plus 300 ms. The manager is
 * unsubscribed before printing and disposed at the end. Exit codes are 0 for success, 1 for a
 * failed load, save or show, and 2 for bad usage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;

namespace Start
{
    internal static partial class Program
    {
        /// <summary>
        /// The upper bound of each wait; a notification that never comes delays the command by at
        /// most this long.
        /// </summary>
        private static readonly TimeSpan s_NotificationWait = TimeSpan.FromSeconds(2);

        [Command("panels", "<folder> <action> [name] [file]  panel sets (.xml): save-set <name> <file of panel names, one a line>, list-sets, load-set, rename-set <old> <new>, delete-set; panels (.panx): save <name> <file.panx>, list, load, show (control panel XML), rename <old> <new>, delete; prints the change notifications that arrive meanwhile (part 007)")]
        internal static int Panels(string[] args)
        {
            // Fewer than a folder and an action prints usage and returns 2.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: panels <folder> <action> [name] [file]");
                return 2;
            }
            string action = args[1];
            // "list-sets" does not end in "-set", so it is named separately; "save-set",
            // "load-set", "rename-set" and "delete-set" match the suffix.
            bool panelSet = action.EndsWith("-set", StringComparison.Ordinal) || action == "list-sets";
            FileStorageManager manager = panelSet
                ? new PanelSetStorageManager(args[0])
                : new PanelStorageManager(args[0]);
            // Every action runs as the current Windows user with an "Operator" role.
            var user = new LogonUserData(new User(Environment.UserName, Environment.UserName), new LogonRole("Operator"));

            var notifications = new List<XElement>();
            var arrived = new AutoResetEvent(false);
            // The handler may run on another thread, so the list is locked, and the event releases
            // one pending wait per Set.
            EventHandler<ObjectsChangedEventArgs> handler = (sender, e) =>
            {
                lock (notifications) notifications.Add(e.QueryInfo);
                arrived.Set();
            };
            manager.ObjectsChanged += handler;
            // The first subscriber gets the listing before the action.
            arrived.WaitOne(s_NotificationWait);
            // The action receives only the arguments after the folder and action: the name, then a
            // file or new name.
            int result = RunPanelAction(manager, user, action, args.Skip(2).ToArray());
            // Only actions that change storage wait for a change notification; list, load and show
            // run on without waiting.
            if (action.StartsWith("save", StringComparison.Ordinal) || action.StartsWith("rename", StringComparison.Ordinal) || action.StartsWith("delete", StringComparison.Ordinal))
            {
                arrived.WaitOne(s_NotificationWait);
                Thread.Sleep(300);
            }
            manager.ObjectsChanged -= handler;
            lock (notifications)
            {
                foreach (var listing in notifications)
                {
                    // Each notification's child elements give the names; an entry without a Name
                    // attribute prints as empty.
                    var names = listing.Elements().Select(e => (string)e.Attribute("Name"));
                    Console.WriteLine("notification: {0} [{1}]", listing.Name, String.Join(", ", names));
                }
            }
            manager.Dispose();
            return result;
        }

        /// <summary>
        /// The name is null when no third argument was given. save, save-set, rename and rename-set
        /// also read args[1].
        /// </summary>
        private static int RunPanelAction(FileStorageManager manager, LogonUserData user, string action, string[] args)
        {
            string name = args.Length > 0 ? args[0] : null;
            switch (action)
            {
                case "save-set":
                    var set = new SinglePanelSetData { Name = name };
                    // Blank lines are skipped and each remaining line is trimmed before it becomes
                    // a panel address.
                    foreach (var panel in File.ReadAllLines(args[1]).Where(line => line.Trim().Length > 0))
                        set.Panels.Add(SinglePanelData.PanelAddress(panel.Trim()));
                    manager.SaveObject(user, name, set.ToBytes());
                    Console.WriteLine("saved {0}: {1}", name, set.ToXElement());
                    return 0;
                case "load-set":
                    var loaded = SinglePanelSetData.Create(manager.LoadObject(user, name));
                    Console.WriteLine(loaded.ToXElement());
                    Console.WriteLine("published as {0}; visible to {1}: {2}", loaded.ToServiceInfo().Address, user.User.Name, loaded.AllowsAccessTo(user));
                    return 0;
                case "save":
                    byte[] data = File.ReadAllBytes(args[1]);
                    // Create gives null for data that is not a panel; the command then returns 1
                    // without saving anything.
                    var panelData = SinglePanelData.Create(data);
                    if (panelData == null)
                    {
                        Console.Error.WriteLine("{0} holds no PanelItem.xml: not a panel", args[1]);
                        return 1;
                    }
                    manager.SaveObject(user, name, data);
                    Console.WriteLine("saved {0}: {1}", name, panelData.ToXElement());
                    return 0;
                case "load":
                    var panelItem = SinglePanelData.Create(manager.LoadObject(user, name));
                    Console.WriteLine(panelItem.ToXElement());
                    Console.WriteLine("published as {0}; visible to {1}: {2}", panelItem.ToServiceInfo().Address, user.User.Name, panelItem.AllowsAccessTo(user));
                    return 0;
                case "show":
                    int count = 0;
                    // The manager is cast to IStreamingPanel, and each control panel XML is
                    // printed as it streams; none found returns 1.
                    foreach (var controlPanel in ((IStreamingPanel)manager).StreamControlPanelXml(name, null))
                    {
                        Console.WriteLine(controlPanel);
                        count++;
                    }
                    Console.WriteLine("{0} control panel(s)", count);
                    return count > 0 ? 0 : 1;
                case "list":
                case "list-sets":
                    Console.WriteLine(manager.QueryObjects("*"));
                    return 0;
                case "rename":
                case "rename-set":
                    manager.RenameObject(user, name, args[1]);
                    // Reports whether the new name exists after the rename; the delete case below
                    // does the same for the deleted name.
                    Console.WriteLine("renamed {0} to {1}; {1} exists: {2}", name, args[1], manager.ObjectExists(args[1]));
                    return 0;
                case "delete":
                case "delete-set":
                    manager.DeleteObject(user, name);
                    Console.WriteLine("deleted {0}; exists: {1}", name, manager.ObjectExists(name));
                    return 0;
                // An unknown action reaches this point only after a manager was created and the
                // first notification awaited, and then returns 2.
                default:
                    Console.Error.WriteLine("unknown action: " + action);
                    return 2;
            }
        }
    }
}
