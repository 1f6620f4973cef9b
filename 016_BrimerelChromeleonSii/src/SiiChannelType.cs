/*
 * Channel kinds; Unknown is set to -1 so that Evaluation and Diagnostic keep the values 0 and 1.
 */
namespace Brimerel.Chromeleon.Sii
{
    public enum SiiChannelType
    {
        Unknown = -1,
        Evaluation = 0,
        Diagnostic = 1
    }
}
