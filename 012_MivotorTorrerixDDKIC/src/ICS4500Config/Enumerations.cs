/*
 * Option enumerations for the ICS-4500 configuration, where Electrolytic is a bit set so several
 * modules fit in one value.
 */
using System;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Config
{
    [Flags]
    internal enum Electrolytic
    {
        /// <summary>
        /// Each member owns one bit, so Srs1 | Egc1 is 0x0003 and a mask tests each module.
        /// </summary>
        Srs1 = 0x0001,
        Egc1 = 0x0002,
        Crtc1 = 0x0004,
        Egc3 = 0x0008,
        Srs2 = 0x0010,
        Crtc2 = 0x0020,
        Ps21 = 0x0040,
        Egc2 = 0x0080,
        Ps22 = 0x0100,
        Srs3 = 0x0200,
        OneC = 0x0400,
        TwoC = 0x0800,
        ThreeC = 0x1000
    }

    internal enum ConstantType
    {
        ConstantCurrent,
        ConstantVoltage,
        /// <summary>
        /// Count is 2, the number of modes before it; None follows as 3.
        /// </summary>
        Count,
        None
    }

    public enum Connector
    {
        A,
        B,
        C,
        D,
        E,
        F
    };

    internal enum ChannelConfiguration
    {
        Aux_PowerSupply_1,
        Aux_PowerSupply_2
    }

    internal enum FlowLimitConditions
    {
        NoEgcNoSuppressor,
        EgcOrSuppressor
    }
}
