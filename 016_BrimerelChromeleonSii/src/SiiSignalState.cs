/*
 * Acquisition state of a signal package; UnknownEnumValue is the default value, 0.
 */
namespace Brimerel.Chromeleon.Sii
{
    public enum SiiSignalState
    {
        UnknownEnumValue,
        NotPresent,
        InAcquisition,
        Finished,
        Error
    }
}
