using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.ASX280FC.SmartXPlugIn.ShutdownComponents
{
    /// <summary>A step of the fraction collector; it adds itself to its parent node.</summary>
    internal abstract class FractionCollectorComponent : ISmartXComponent
    {
        protected FractionCollectorComponent(ShutdownMode mode, ISymbol deviceSymbol, ISmartXSettingsNode parent, string step)
        {
            Mode = mode;
            MethodLine = deviceSymbol.Name + "." + step;
            parent.Components.Add(this);
        }

        public ShutdownMode Mode { get; }
        public string MethodLine { get; }
    }

    /// <summary>Runs the driver's RinsePosition command (valve to drain, head to the rinse point, valve to collect).</summary>
    internal class MoveToRinsePositionComponent : FractionCollectorComponent
    {
        public MoveToRinsePositionComponent(ShutdownMode mode, ISymbol deviceSymbol, ISmartXSettingsNode parent)
            : base(mode, deviceSymbol, parent, "RinsePosition")
        {
        }
    }

    /// <summary>Sets the driver's Valve property to Drain.</summary>
    internal class SwitchValveToDrainComponent : FractionCollectorComponent
    {
        public SwitchValveToDrainComponent(ShutdownMode mode, ISymbol deviceSymbol, ISmartXSettingsNode parent)
            : base(mode, deviceSymbol, parent, "Valve = Drain")
        {
        }
    }
}
