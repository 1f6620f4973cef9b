/*
 * Pairs one config node with a preflight device and tracks that node's configuration state and its
 * integer property.
 */
using Chrom = Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>
    /// This is a helper class for configuration.
    /// </summary>
    class ConfiguredElectrolytic
    {
        public ConfiguredElectrolytic(ConfigNode configNode, IPreflightDevice device)
        {
            ConfiguredNode = configNode;
            PreflightDevice = device;
            // Each new instance starts as NotConfigured, and Property stays null until a caller
            // assigns it.
            ConfigurableState = ConfigurableState.NotConfigured;
            Property = null;
        }

        internal ConfigNode ConfiguredNode { get; set; }
        internal ConfigurableState ConfigurableState { get; set; }
        internal Chrom.IIntProperty Property { get; set; }
        internal IPreflightDevice PreflightDevice { get; set; }
    }
}
