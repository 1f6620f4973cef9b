using System;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary> interface is the top level interface all commands share in common</summary>
    public interface IFirmwareCommandInfo : IEquatable<IFirmwareCommandInfo>
    {
        CommandType CommandType { get; }

        UInt16 CommandId { get; }

        String CommandName { get; }

        /// <summary>
        /// Distinguishes commands that share a CommandId but differ in CommandType.
        /// </summary>
        UInt32 UniqueCommandId { get; }

        bool Equals(IFirmwareCommandInfo other);
    }
}
