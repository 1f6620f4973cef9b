using System;

namespace Mivotor.Common
{
    /// <summary>Physical units of symbol values and their display names.</summary>
    public static class PhysicalUnits
    {
        public enum Unit
        {
            millimeter,
            Pounds_Per_Square_Inch,
            PRESSURE_PSI = Pounds_Per_Square_Inch,
            Bar,
            Megapascal,
            Degree_Celsius,
            Microliter,
            Milli_Absorbance_Unit,
        }

        /// <summary>The unit's name as shown to the user.</summary>
        public static string GetLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.millimeter:
                    return "mm";
                default:
                    return GetNonLocalizedName(unit);
            }
        }

        /// <summary>The unit's name as stored in configurations.</summary>
        public static string GetNonLocalizedName(Unit unit)
        {
            switch (unit)
            {
                case Unit.millimeter:
                    return "mm";
                case Unit.Pounds_Per_Square_Inch:
                    return "psi";
                case Unit.Bar:
                    return "bar";
                case Unit.Megapascal:
                    return "MPa";
                case Unit.Degree_Celsius:
                    return "°C";
                case Unit.Microliter:
                    return "µl";
                case Unit.Milli_Absorbance_Unit:
                    return "mAU";
                default:
                    return unit.ToString();
            }
        }

        /// <summary>The unit stored under this name; ArgumentException for an unknown name.</summary>
        public static Unit FindForNonLocalizedName(string name)
        {
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
            {
                if (GetNonLocalizedName(unit) == name)
                {
                    return unit;
                }
            }
            throw new ArgumentException("Unknown unit: " + name, "name");
        }

        /// <summary>The unit shown under this name; ArgumentException for an unknown name.</summary>
        public static Unit FindForLocalizedName(string name)
        {
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
            {
                if (GetLocalizedName(unit) == name)
                {
                    return unit;
                }
            }
            throw new ArgumentException("Unknown unit: " + name, "name");
        }

        /// <summary>True when both units measure the same quantity.</summary>
        public static bool IsConvertible(Unit from, Unit to)
        {
            return Quantity(from) == Quantity(to);
        }

        /// <summary>The value given in one unit expressed in the other (1 psi = 0.0689475729 bar = 0.00689475729 MPa).</summary>
        public static double Convert(Unit from, Unit to, double value)
        {
            if (!IsConvertible(from, to))
            {
                throw new ArgumentException(string.Format("{0} cannot be converted to {1}", from, to));
            }
            return value * PerBaseUnit(to) / PerBaseUnit(from);
        }

        private static string Quantity(Unit unit)
        {
            switch (unit)
            {
                case Unit.Pounds_Per_Square_Inch:
                case Unit.Bar:
                case Unit.Megapascal:
                    return "pressure";
                default:
                    return unit.ToString();
            }
        }

        /// <summary>How many of this unit make one psi (for pressures; 1 for the others).</summary>
        private static double PerBaseUnit(Unit unit)
        {
            switch (unit)
            {
                case Unit.Bar:
                    return 0.0689475729;
                case Unit.Megapascal:
                    return 0.00689475729;
                default:
                    return 1;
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
