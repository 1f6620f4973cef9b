// Stand-in for the platform's configuration program (part of the in-memory host): what it hands a
// configuration plug-in's dialog; requests of the dialog go to the driver's OnSendReceive.
using System.Windows.Forms;

namespace Mivotor.Torrerix.DDK.Host
{
    public class ConfigurationHost : IConfigDriverExchange, IConfigSendReceive
    {
        private readonly IDriverSendReceive m_Driver;

        public ConfigurationHost(IDriverSendReceive driver, bool debugMode)
        {
            m_Driver = driver;
            DebugMode = debugMode;
        }

        public bool DebugMode { get; }
        public IWin32Window ParentWindow { get { return null; } }

        public void SendReceive(string input, out string output)
        {
            // The configuration program talks to a driver that is not loaded into an instrument
            // controller, so there is no IDDK to hand it.
            m_Driver.OnSendReceive(null, input, out output);
        }

        /// <summary>The extended channel goes to the same driver.</summary>
        public void SendReceiveEx(string input, out string output)
        {
            SendReceive(input, out output);
        }
    }
}
