/*
 * Internal contract whose only member, HasCommand, reports whether a device has a command.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    internal interface IPreflightDevice
    {
        bool HasCommand { get; }
    }
}
