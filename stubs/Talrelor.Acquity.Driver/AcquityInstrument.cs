// Stand-in for the Acquity instrument and its driver, which answer the configuration plug-in (part 002)
// through IConfigSendReceive.SendReceiveEx. It knows the devices it is given ("TYPE#SERIAL"), answers
// the SendRecieveCommands of part 001 by name (reply format: see CmdResponse) and is found by its
// connect info by the instrument client and the LAN connection stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Talrelor.Acquity.Driver
{
  public class AcquityInstrument
  {
    private static readonly Dictionary<string, AcquityInstrument> s_Instruments = new Dictionary<string, AcquityInstrument>();
    private static int s_Count;

    /// <summary>Plate types the instrument knows: name, rows, columns, spacing, diameter, x, y.</summary>
    private static readonly object[][] s_PlateTypes =
    {
      new object[] { "ANSI-48Vial2mLHolder", 6, 8, 14.0, 10.0, 128.0, 86.0 },
      new object[] { "96WellPlateDef", 8, 12, 9.0, 6.4, 127.8, 85.5 },
      new object[] { "384WellPlateDef", 16, 24, 4.5, 2.0, 127.8, 77.88 }
    };

    /// <summary>Channels each device type reports in its method.</summary>
    private static readonly Dictionary<string, string[]> s_Channels = new Dictionary<string, string[]>
    {
      { "BSM", new[] { "SystemPressure", "PrimaryPressureA" } },
      { "SM", new[] { "SampleTemperature" } },
      { "CM", new[] { "ColumnTemperature" } },
      { "TUV", new[] { "ChannelA", "ChannelB" } },
      { "PDA", new[] { "Channel1", "Field3D" } }
    };

    public AcquityInstrument(IEnumerable<string> devices)
    {
      Devices = devices.Where(d => !string.IsNullOrEmpty(d)).ToList();
      ActiveDevices = new List<string>(Devices);
      DemoFiles = new List<string>();
      PlateSetup = new List<string> { "ANSI-48Vial2mLHolder", "96WellPlateDef" };
      Commands = new List<string>();
      ConnectInfo = string.Format(CultureInfo.InvariantCulture, "localhost/AcquityStandIn/{0}", ++s_Count);
      lock (s_Instruments)
      {
        s_Instruments[ConnectInfo] = this;
      }
    }

    /// <summary>Connected devices, "TYPE#SERIAL".</summary>
    public List<string> Devices { get; private set; }

    /// <summary>Devices the framework was last initialized with.</summary>
    public List<string> ActiveDevices { get; private set; }

    public List<string> DemoFiles { get; private set; }

    /// <summary>Plate type name per tray position (1-based).</summary>
    public List<string> PlateSetup { get; private set; }

    public bool RealMode { get; private set; }

    public int ConsoleLaunches { get; private set; }

    /// <summary>Every command received, in order.</summary>
    public List<string> Commands { get; private set; }

    public string ConnectInfo { get; private set; }

    public static AcquityInstrument Find(string connectInfo)
    {
      AcquityInstrument instrument;
      lock (s_Instruments)
      {
        return connectInfo != null && s_Instruments.TryGetValue(connectInfo, out instrument) ? instrument : null;
      }
    }

    /// <summary>
    /// Answers one command: its SendRecieveCommands name, then ";"-separated arguments.
    /// </summary>
    public string SendReceive(string command)
    {
      Commands.Add(command);
      string[] parts = (command ?? string.Empty).Split(';');
      string[] devices = parts.Skip(1).Where(p => p.Contains("#")).ToArray();
      switch (parts[0])
      {
        case "ListDemoFileNames":
          return Ok(string.Join(";", DemoFiles));
        case "GetConnectedDevices":
          return Ok(string.Concat(Devices.Select(d => d + ";")));
        case "ChangeToDemoMode":
          RealMode = false;
          return Ok(string.Empty);
        case "IsRealModePossible":
          return Devices.Count > 0 ? Ok(string.Empty) : Error("No instrument is connected.");
        case "ChangeToRealMode":
          string missing = devices.FirstOrDefault(d => !Devices.Contains(d));
          if (missing != null || Devices.Count == 0)
          {
            return Error("Device not connected: " + (missing ?? "none"));
          }
          RealMode = true;
          return Ok(string.Empty);
        case "InitFramework":
          ActiveDevices = devices.Where(d => Devices.Contains(d)).ToList();
          return Ok(string.Empty);
        case "GetDallenorConfiguration":
          return Ok(Configuration);
        case "GetStatusDetail":
          return Ok(StatusDetail);
        case "GetPlateSetup":
          return Ok(PlatesXml("PlateSetup", PlateSetup));
        case "GetSupportedPlates":
          return Ok(SupportedPlates);
        case "GetConnectionInfo":
          return Ok(ConnectInfo);
        case "GetComputerName":
          return Ok(Environment.MachineName);
        default:
          return Error("Unknown command: " + parts[0]);
      }
    }

    /// <summary>Commands over the LAN connection.</summary>
    public string Execute(Cmd cmd)
    {
      Commands.Add(cmd.ToString());
      ConsoleLaunches++;
      return Ok(string.Empty);
    }

    /// <summary>Config node per active device, e.g. TuvConfig with the serial number.</summary>
    public string Configuration
    {
      get
      {
        bool hasOrganizer = Devices.Any(d => TypeOf(d) == "SO");
        var root = new XElement("Configuration");
        foreach (string device in ActiveDevices)
        {
          string type = TypeOf(device);
          var node = new XElement(NodeName(type, "Config"), new XElement("SerialNumber", SerialOf(device)));
          switch (type)
          {
            case "BSM":
              node.Add(new XElement("MaxPressure", 15000));
              break;
            case "SM":
              node.Add(new XElement("LoopSize", 10), new XElement("NeedleVolume", 15),
                       new XElement("HasElevator", hasOrganizer ? "true" : "false"), new XElement("OrganizerShelves", hasOrganizer ? 2 : 0));
              break;
            case "CM":
              node.Add(new XElement("MaxTemperature", 90));
              break;
          }
          root.Add(node);
        }
        return root.ToString(SaveOptions.DisableFormatting);
      }
    }

    /// <summary>Status node per active device, named after its config node (Config → StatusDetail).</summary>
    public string StatusDetail
    {
      get
      {
        var root = new XElement("Status");
        foreach (string device in ActiveDevices)
        {
          root.Add(new XElement(NodeName(TypeOf(device), "StatusDetail"),
                                new XElement("FirmwareVersion", "1.00"),
                                new XElement("State", RealMode ? "Idle" : "Demo")));
        }
        return root.ToString(SaveOptions.DisableFormatting);
      }
    }

    public string SupportedPlates
    {
      get { return PlatesXml("SupportedPlates", s_PlateTypes.Select(p => (string)p[0])); }
    }

    /// <summary>A method enabling every channel of the active devices.</summary>
    public string DefaultMethod
    {
      get
      {
        var root = new XElement("Method");
        foreach (string device in ActiveDevices)
        {
          string[] channels;
          var node = new XElement(NodeName(TypeOf(device), "Method"));
          if (s_Channels.TryGetValue(TypeOf(device), out channels))
          {
            node.Add(channels.Select(c => new XElement(c + "Enabled", "true")));
          }
          root.Add(node);
        }
        return root.ToString(SaveOptions.DisableFormatting);
      }
    }

    /// <summary>The channels a method enables: every element named "…Enabled" holding true.</summary>
    public string GetChannels(string method)
    {
      var result = new XElement("Channels");
      foreach (XElement element in XDocument.Parse(method).Descendants())
      {
        if (element.Name.LocalName.EndsWith("Enabled", StringComparison.Ordinal) && element.Value.Trim() == "true")
        {
          string name = element.Name.LocalName;
          result.Add(new XElement("Channel", new XAttribute("Device", element.Parent.Name.LocalName),
                                  name.Substring(0, name.Length - "Enabled".Length)));
        }
      }
      return result.ToString(SaveOptions.DisableFormatting);
    }

    private static string PlatesXml(string rootName, IEnumerable<string> plateNames)
    {
      var root = new XElement(rootName);
      int position = 1;
      foreach (string name in plateNames)
      {
        object[] type = s_PlateTypes.FirstOrDefault(p => (string)p[0] == name);
        if (type != null)
        {
          root.Add(new XElement("Plate", new XElement("Position", position),
                                new XElement("PlateDef",
                                             new XElement("Name", name), new XElement("Rows", type[1]), new XElement("Columns", type[2]),
                                             new XElement("ColumnSpacing", type[3]), new XElement("RowSpacing", type[3]),
                                             new XElement("Diameter", type[4]), new XElement("yDimension", type[6]),
                                             new XElement("xDimension", type[5]))));
        }
        position++;
      }
      return root.ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>"ACQ-TUV#123" → "TUV"; other families keep their whole type ("W2100").</summary>
    private static string TypeOf(string device)
    {
      string type = device.Split('#')[0];
      return type.StartsWith("ACQ-", StringComparison.Ordinal) ? type.Substring(4) : type;
    }

    private static string SerialOf(string device)
    {
      string[] pair = device.Split('#');
      return pair.Length > 1 ? pair[1] : string.Empty;
    }

    /// <summary>"TUV", "Config" → "TuvConfig".</summary>
    private static string NodeName(string type, string suffix)
    {
      return type.Substring(0, 1).ToUpperInvariant() + type.Substring(1).ToLowerInvariant() + suffix;
    }

    private static string Ok(string payload)
    {
      return CmdResponse.Create(Result.Success, payload);
    }

    private static string Error(string message)
    {
      return CmdResponse.Create(Result.Error, message);
    }
  }
}
