/*
 * Injection kinds; Unknown is the default value, 0, and Blank is the only other kind.
 */
namespace Brimerel.Chromeleon.Sii
{
    public enum SiiInjectionType
    {
        Unknown,
        Blank
    }
}
