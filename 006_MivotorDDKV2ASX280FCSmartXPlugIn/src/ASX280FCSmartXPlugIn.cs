using System.Collections.Generic;
using Mivotor.DDK.V2.ASX280FC.SmartXPlugIn.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.ASX280FC.SmartXPlugIn
{
    /// <summary>SmartX plug-in of the ASX-280 fraction collector: its shutdown and standby steps.</summary>
    public class ASX280FCSmartXPlugIn : ISmartXPlugIn
    {
        /// <summary>The DriverID of the ASX-280 driver.</summary>
        public const string DriverID = "Brimerel.ASX280FC";

        public void CreateShutdownStandbyComponents(IEnumerable<ISymbol> deviceSymbols, ISmartXSettingsNode shutdownNode, ISmartXSettingsNode standbyNode)
        {
            foreach (ISymbol device in deviceSymbols)
            {
                if (device.DriverID == DriverID)
                    new FractionCollectorDeviceComponent(this, device, shutdownNode, standbyNode).CreateComponents();
            }
        }
    }
}
