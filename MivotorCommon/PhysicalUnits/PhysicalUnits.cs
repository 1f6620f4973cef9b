namespace Mivotor.Common
{
    /// <summary>Physical units of symbol values and their display names.</summary>
    public static class PhysicalUnits
    {
        public enum Unit
        {
            millimeter,
        }

        /// <summary>The unit's name as shown to the user.</summary>
        public static string GetLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.millimeter:
                    return "mm";
                default:
                    return unit.ToString();
            }
        }
    }
}

namespace Mivotor.PhysicalUnits
{
    /// <summary>
    /// The parts import this namespace (using Mivotor.PhysicalUnits) but call nothing in it; a
    /// namespace exists only with a type in it.
    /// </summary>
    public static class NamespaceMarker
    {
    }
}
