using System.IO;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// IDetectorBase includes an object which performs all of the common operations of a detector,
    /// as well as management of the constituent CmSymbolGroup.
    /// </summary>
    public interface IDetectorBase
    {
        /// <summary>
        /// Holds a binary reader associated with demo data file
        /// </summary>
        BinaryReader DemoReader { get; }

        /// <summary>
        /// Defines firmware command information for data collection rate
        /// </summary>
        IFirmwareCommandInfo ModuleDataCollectionRateCommandInfo { get; }
    }
}
