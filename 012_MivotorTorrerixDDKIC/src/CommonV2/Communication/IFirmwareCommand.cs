using System;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    /// <summary>The common interface for all commands</summary>
    public interface IFirmwareCommand : IEquatable<IFirmwareCommand>
    {
        #region Properties

        IFirmwareCommandInfo FirmwareCommandInfo { get; }

        /// <summary>Callback function to be invoked according to CallbackTime</summary>
        Action<byte[]> DeviceCallback { get; }

        /// <summary> Time to invoke the callback function</summary>
        CallbackTime CallbackTime { get; }

        /// <summary>
        /// CommandDataSize and CommandSize are derived from this payload, so they change when it is
        /// replaced.
        /// </summary>
        byte[] CommandData { get; set; }

        uint CommandDataSize { get; }

        uint CommandSize { get; }

        #endregion

        bool Equals(IFirmwareCommand other);
    }
}
