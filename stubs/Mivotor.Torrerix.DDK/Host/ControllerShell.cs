// Stand-in for the instrument controller's command line (part of the in-memory host): a typed
// shell over the controller. Reads one command a line, from a terminal or a pipe.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.Host
{
    public class ControllerShell
    {
        public const string Help =
            "commands:\n" +
            "  list                                   symbols with values, types and parameters\n" +
            "  set <symbol> <value>                   set a property (number or named value)\n" +
            "  cmd <command> [name=value ...]         run a command\n" +
            "  collect start|switch|end <tube>        fraction collection events\n" +
            "  preflight [semantic|pre-exec|emergency|sample] <step> ...\n" +
            "                                         preflight a program; step: [minutes:]Symbol=value\n" +
            "                                         or [minutes:]Command(name=value,...)\n" +
            "  broadcast <name>                       e.g. GetFractionTrayDescription\n" +
            "  seqend                                 sequence end\n" +
            "  wait <seconds>                         let time pass (worker threads keep running)\n" +
            "  ramp <symbol> <start> <end> <minutes>  ramp a double property (flow, concentration)\n" +
            "  sync <minutes>                         the run reaches that program time (sync event)\n" +
            "  batch <injections>                     preflight a batch (sequence) of sample injections\n" +
            "  data                                   data points each channel received since its AcquisitionOn\n" +
            "  quit";

        private readonly InstrumentController m_Controller;

        public ControllerShell(InstrumentController controller)
        {
            m_Controller = controller;
        }

        /// <summary>Commands a start program adds (words of the line; true when handled), and their help lines.</summary>
        public Func<string[], bool> ExtraCommands { get; set; }
        public string ExtraHelp { get; set; }

        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
                    continue;
                if (words[0] == "quit")
                    return;
                m_Controller.Print("> " + line.Trim());
                try
                {
                    Execute(words);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    m_Controller.Print("error: " + e.Message);
                }
            }
        }

        private void Execute(string[] words)
        {
            switch (words[0])
            {
                case "list":
                    foreach (var symbol in m_Controller.Symbols)
                        m_Controller.Print(symbol.Describe());
                    break;
                case "set":
                    m_Controller.SetProperty(Word(words, 1), Word(words, 2));
                    break;
                case "cmd":
                    m_Controller.RunCommand(Word(words, 1), words.Skip(2));
                    break;
                case "collect":
                    m_Controller.Collect(Word(words, 1), int.Parse(Word(words, 2), CultureInfo.InvariantCulture));
                    break;
                case "preflight":
                    var kind = RunKind.PreExecCheck;
                    var steps = words.Skip(1).ToList();
                    bool sample = steps.Count > 0 && steps[0] == "sample";
                    if (sample)
                        steps.RemoveAt(0);
                    if (steps.Count > 0 && steps[0] == "semantic") kind = RunKind.SemanticCheck;
                    else if (steps.Count > 0 && steps[0] == "emergency") kind = RunKind.Emergency;
                    if (steps.Count > 0 && (steps[0] == "semantic" || steps[0] == "emergency" || steps[0] == "pre-exec"))
                        steps.RemoveAt(0);
                    m_Controller.Preflight(kind, steps, sample);
                    break;
                case "broadcast":
                    m_Controller.Broadcast((Broadcast)Enum.Parse(typeof(Broadcast), Word(words, 1)));
                    break;
                case "seqend":
                    m_Controller.SequenceEnd();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(Word(words, 1), CultureInfo.InvariantCulture)));
                    break;
                case "batch":
                    m_Controller.BatchPreflight(int.Parse(Word(words, 1), CultureInfo.InvariantCulture));
                    break;
                case "sync":
                    m_Controller.Sync(double.Parse(Word(words, 1), CultureInfo.InvariantCulture));
                    break;
                case "ramp":
                    m_Controller.Ramp(Word(words, 1), Word(words, 2), Word(words, 3), double.Parse(Word(words, 4), CultureInfo.InvariantCulture));
                    break;
                case "data":
                    foreach (var channel in m_Controller.Devices.OfType<Channel>())
                    {
                        var points = channel.Points;
                        m_Controller.Print(channel.Name + ": " + points.Count.ToString(CultureInfo.InvariantCulture) + " point(s)" +
                            (points.Count > 0 ? string.Format(CultureInfo.InvariantCulture, ", last at {0:F0} ms = {1:G6}", points[points.Count - 1].Retention, points[points.Count - 1].Data) : ""));
                    }
                    break;
                default:
                    if (ExtraCommands != null && ExtraCommands(words))
                        break;
                    m_Controller.Print(Help + (ExtraHelp ?? ""));
                    break;
            }
        }

        private static string Word(string[] words, int index)
        {
            if (index >= words.Length)
                throw new ArgumentException("missing argument; type help");
            return words[index];
        }
    }
}
