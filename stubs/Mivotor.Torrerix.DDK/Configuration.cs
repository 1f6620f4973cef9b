// Stand-in for the DDK's configuration plug-in API (Mivotor.Torrerix.DDK): what a driver's
// configuration dialog implements and what the host's configuration program hands it.
using System;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.HelpTopics;

namespace Mivotor.Torrerix.DDK
{
    /// <summary>Names the icon the configuration program shows for the driver.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomIconAttribute : Attribute
    {
        public CustomIconAttribute(string fileName)
        {
        }
    }

    public enum InstrumentID
    {
        Instrument1,
    }

    public interface IConfigurationPlugin
    {
        string Configuration { get; set; }
        string ConfigurationReport { get; }
        bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange);
    }

    public interface IConfigurationDescriptors
    {
        string ConnectInfo { get; }
        string InstrumentInfo(InstrumentID instrument);
    }

    public interface IConfigDriverExchange
    {
        bool DebugMode { get; }
        IWin32Window ParentWindow { get; }
    }

    /// <summary>Passes a request of the configuration plug-in to its driver.</summary>
    public interface IConfigSendReceive
    {
        void SendReceive(string input, out string output);

        /// <summary>The same for the plug-ins that use the extended channel (part 002).</summary>
        void SendReceiveEx(string input, out string output);
    }

    /// <summary>Opens the help for a topic; the stand-in has no help system and prints the topic.</summary>
    public class HelpManager
    {
        public void CallHelpSystem(IntPtr owner, TopicId topic)
        {
            Console.WriteLine("help: " + topic);
        }
    }
}

namespace Mivotor.Torrerix.DDK.HelpTopics
{
    public enum TopicId
    {
        GeneralConfigurationofDriver,
        CntxtGroupGeneral,
        CommonSettingsPage,
        HidKey_AcquityDetector3DChannelSettings,
        HidKey_AcquityDetectorChannelSettings,
        HidKey_AcquityAutomatedSamplerSettings,
        HidKey_AcquityPumpChannelSettings,
        UUCDetectorReference,
    }
}
