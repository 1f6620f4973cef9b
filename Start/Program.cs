/*
 * Dispatches the program's commands by their first argument. Commands finds every static method
 * marked with CommandAttribute anywhere in the assembly, sorted by name. Main calls the one whose
 * name equals the first argument, passing the remaining arguments and returning its int result as
 * the exit code. With no match, it lists each command with its usage and exits with 2. An
 * exception from a command is reduced to its innermost message and exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Start
{
    /// <summary>Marks a static method <c>int Name(string[] args)</c> of this program as a command.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class CommandAttribute : Attribute
    {
        public CommandAttribute(string name, string usage)
        {
            Name = name;
            Usage = usage;
        }

        public string Name { get; }
        public string Usage { get; }
    }

    /// <summary>The program's start: picks a command by its first argument.</summary>
    internal static partial class Program
    {
        /// <summary>
        /// Static methods of any visibility, on all types in the assembly, are scanned. If two
        /// share a name, Main takes the first one after the sort.
        /// </summary>
        internal static IEnumerable<Tuple<CommandAttribute, MethodInfo>> Commands()
        {
            return from m in typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                   let a = m.GetCustomAttribute<CommandAttribute>()
                   where a != null
                   orderby a.Name
                   select Tuple.Create(a, m);
        }

        /// <summary>
        /// The Windows Forms windows that the print and query commands open need a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        internal static int Main(string[] args)
        {
            // Command names are compared case-sensitively.
            var command = args.Length > 0 ? Commands().FirstOrDefault(c => c.Item1.Name == args[0]) : null;
            if (command == null)
            {
                Console.Error.WriteLine(args.Length > 0 ? "Unknown command: " + args[0] : "No command given.");
                Console.Error.WriteLine("Commands:");
                foreach (var c in Commands())
                    Console.Error.WriteLine("  " + c.Item1.Name + " " + c.Item1.Usage);
                return 2;
            }
            try
            {
                // The marked method must return int, or the cast throws; the arguments after the
                // command name are passed as a single string array.
                return (int)command.Item2.Invoke(null, new object[] { args.Skip(1).ToArray() });
            }
            catch (Exception e)
            {
                // Invoke wraps a command's exception in TargetInvocationException, so
                // GetBaseException recovers the original message; newlines are replaced to keep it
                // on one line.
                Console.Error.WriteLine(e.GetBaseException().Message.Replace(Environment.NewLine, " "));
                return 1;
            }
        }
    }
}
