/*
 * Internal names for three user data items, numbered 0 to 2.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    internal enum UserDataName
    {
        InjectionIncrement,
        EluentType,
        StartMeasurements
    }
}
