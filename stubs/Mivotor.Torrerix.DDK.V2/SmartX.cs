// Stand-in for the DDK V2 instrument method editor's SmartX API: the settings tree a plug-in adds
// its shutdown and standby steps to, the device symbols it is given, and the base class of a
// device's shutdown/standby steps. Written from the callers in part 006.
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.Torrerix.DDK.V2.Symbols.Client
{
    /// <summary>A symbol of the instrument as the method editor sees it.</summary>
    public interface ISymbol
    {
        string Name { get; }
        /// <summary>The driver that created the device symbol.</summary>
        string DriverID { get; }
    }

    public class Symbol : ISymbol
    {
        public Symbol(string name, string driverID)
        {
            Name = name;
            DriverID = driverID;
        }

        public string Name { get; }
        public string DriverID { get; }
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX
{
    /// <summary>A step the editor writes into the instrument method.</summary>
    public interface ISmartXComponent
    {
        ShutdownMode Mode { get; }
        /// <summary>The method line, e.g. "Device.Command" or "Device.Property = Value".</summary>
        string MethodLine { get; }
    }

    public interface ISmartXSettingsNode
    {
        string Name { get; }
        IList<ISmartXComponent> Components { get; }
    }

    public class SmartXSettingsNode : ISmartXSettingsNode
    {
        public SmartXSettingsNode(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IList<ISmartXComponent> Components { get; } = new List<ISmartXComponent>();
    }

    /// <summary>A SmartX plug-in: adds the shutdown and standby steps of the devices it knows.</summary>
    public interface ISmartXPlugIn
    {
        void CreateShutdownStandbyComponents(IEnumerable<ISymbol> deviceSymbols, ISmartXSettingsNode shutdownNode, ISmartXSettingsNode standbyNode);
    }
}

namespace Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents
{
    public enum ShutdownMode
    {
        Shutdown,
        Standby,
    }

    /// <summary>Base of a device's shutdown and standby steps.</summary>
    public abstract class ShutdownStandbyDeviceBase
    {
        protected ShutdownStandbyDeviceBase(ISmartXPlugIn plugIn, ISymbol deviceSymbol, ISmartXSettingsNode shutdownParentNode, ISmartXSettingsNode standbyParentNode)
        {
            PlugIn = plugIn;
            DeviceSymbol = deviceSymbol;
            ShutdownParentNode = shutdownParentNode;
            StandbyParentNode = standbyParentNode;
        }

        protected ISmartXPlugIn PlugIn { get; }
        protected ISymbol DeviceSymbol { get; }
        protected ISmartXSettingsNode ShutdownParentNode { get; }
        protected ISmartXSettingsNode StandbyParentNode { get; }
        protected ShutdownMode Shutdown { get { return ShutdownMode.Shutdown; } }
        protected ShutdownMode Standby { get { return ShutdownMode.Standby; } }

        public abstract void CreateComponents();
    }
}
