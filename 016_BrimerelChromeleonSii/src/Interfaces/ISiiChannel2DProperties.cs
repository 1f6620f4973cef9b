/*
 * Extends the basic channel properties with a unit, an optional digit count and a channel type for
 * 2D channels.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    public interface ISiiChannel2DProperties : ISiiChannelProperties
    {
        string Unit { get; }

        int? Digits { get; }

        SiiChannelType ChannelType { get; }
    }
}
