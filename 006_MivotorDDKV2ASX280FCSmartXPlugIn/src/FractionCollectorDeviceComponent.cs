/*
 * Builds the fraction collector's shutdown and standby components: the move to the rinse position
 * goes only under the shutdown node, while the valve switch to drain goes under both the shutdown
 * and standby nodes.
 */
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Torrerix.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;
using Mivotor.Torrerix.DDK.V2.Symbols.Client;

namespace Mivotor.DDK.V2.ASX280FC.SmartXPlugIn.ShutdownComponents
{
    internal class FractionCollectorDeviceComponent : ShutdownStandbyDeviceBase
    {
        public FractionCollectorDeviceComponent(ISmartXPlugIn plugIn, ISymbol deviceSymbol,
            ISmartXSettingsNode shutdownParentSettingsNode, ISmartXSettingsNode standbyParentSettingsNode) :
            base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
        {
        }

        public override void CreateComponents()
        {
            CreateMoveToRinsePosComponents();
            CreateSwitchValveToDrainComponents();
        }

        private void CreateMoveToRinsePosComponents()
        {
            // The instance is not kept here. Standby gets no rinse move.
            _ = new MoveToRinsePositionComponent(Shutdown, DeviceSymbol, ShutdownParentNode);
        }

        private void CreateSwitchValveToDrainComponents()
        {
            _ = new SwitchValveToDrainComponent(Shutdown, DeviceSymbol, ShutdownParentNode);
            // Standby mode is paired with the standby parent node, just as shutdown is paired with
            // the shutdown node above.
            _ = new SwitchValveToDrainComponent(Standby, DeviceSymbol, StandbyParentNode);
        }
    }
}
