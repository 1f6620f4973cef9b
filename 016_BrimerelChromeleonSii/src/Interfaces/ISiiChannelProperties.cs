/*
 * Common channel description: a name plus the minimum and maximum signal values.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    public interface ISiiChannelProperties
    {
        string Name { get; }

        double MinimumSignalValue { get; }

        double MaximumSignalValue { get; }
    }
}
