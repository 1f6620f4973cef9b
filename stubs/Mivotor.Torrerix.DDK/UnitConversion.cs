// Stand-in for the host's unit helpers (CmHelpers.UnitConversion): the physical units the
// drivers name, their display names and the conversion between units of one quantity.
using System;
using System.Collections.Generic;

namespace CmHelpers
{
    public class UnitConversion
    {
        /// <summary>
        /// Physical units. Names that mean the same unit share its value.
        /// </summary>
        public enum PhysUnitEnum
        {
            DimLess = 0, UNITLESS = DimLess,
            Arbitrary = 1, GenericCellArb = Arbitrary,
            Percent = 2, PUT_Percent = Percent,
            PercentFullScale = 3,
            UNIT_UN = 4,

            Psi = 10, physUnitPSI = Psi,
            BAR = 11, physUnitBar = BAR,
            physUnitMPa = 12,
            PhysUnitkPascal = 13,
            physUnitATM = 14,
            physUnitMMHG = 15,

            MilliLiterPerMin = 20, physUnitMilliLiterPerMin = MilliLiterPerMin, Flow_mLPermin = MilliLiterPerMin, ml_min = MilliLiterPerMin, PhysUnitFlow = MilliLiterPerMin,
            MicroLiterPerMin = 21, physUnitMicroLiterPerMin = MicroLiterPerMin, Flow_uLPermin = MicroLiterPerMin,

            LITER = 30, PhysUnit_Liter = LITER,
            ML = 31, Milliliter = ML,
            Microliter = 32,

            m = 40,
            Millimeter = 41,
            Micrometer = 42,

            DegreeCelsius = 50, Centigrade = DegreeCelsius, Absolute_Temp_C = DegreeCelsius, DEG_C_T = DegreeCelsius, UM_Degrees_Celsius = DegreeCelsius, degC = DegreeCelsius,

            s = 60, second = s, PUT_Seconds = s, PhysUnitTime = s, unitTime = s,
            MSEC = 61,
            min = 62, Minute = min,
            HOUR = 63,

            A = 70, AMP = A,
            mA = 71, MillA = mA, Current_mA = mA, UnitCurrentMilliAmperes = mA, _mA = mA, unit_Current03 = mA,
            Microampere = 72, Microamperes = Microampere,
            nA = 73, nAmp = nA, EMGnAUnit = nA,

            VOLT = 80, Volt = VOLT, VoltUnit = VOLT, Volts = VOLT, UnitVoltageVolts = VOLT, unit_Voltage02 = VOLT,
            mV = 81, Millivolt = mV,

            nC = 90, Charge = nC,
            UNIT_UCPERMV = 91,
            Hz = 92, PhysUnitFrequency = Hz,
            Milliwatt = 93,
            uS_cm = 94, Conductivity = uS_cm,
            mmol_l = 95,
            Millimoles = 96,
            Microequivalent = 97,
            MicroequivPerColumn = 98,
            RPM = 99,
            unitPH = 100,
        }

        private enum Quantity
        {
            None, Pressure, Flow, Volume, Length, Temperature, Time, Current, Voltage
        }

        private struct Unit
        {
            public Unit(string name, Quantity quantity, double factor)
            {
                Name = name;
                Quantity = quantity;
                Factor = factor;
            }

            public readonly string Name;
            public readonly Quantity Quantity;

            /// <summary>
            /// Value of one of this unit in the quantity's base unit (Pa, ml/min, l, m, °C, s, A, V).
            /// </summary>
            public readonly double Factor;
        }

        private static readonly Dictionary<PhysUnitEnum, Unit> s_Units = new Dictionary<PhysUnitEnum, Unit>
        {
            { PhysUnitEnum.DimLess, new Unit("", Quantity.None, 1) },
            { PhysUnitEnum.Arbitrary, new Unit("arb", Quantity.None, 1) },
            { PhysUnitEnum.Percent, new Unit("%", Quantity.None, 1) },
            { PhysUnitEnum.PercentFullScale, new Unit("%FS", Quantity.None, 1) },
            { PhysUnitEnum.UNIT_UN, new Unit("units", Quantity.None, 1) },
            { PhysUnitEnum.Psi, new Unit("psi", Quantity.Pressure, 6894.757293168) },
            { PhysUnitEnum.BAR, new Unit("bar", Quantity.Pressure, 1e5) },
            { PhysUnitEnum.physUnitMPa, new Unit("MPa", Quantity.Pressure, 1e6) },
            { PhysUnitEnum.PhysUnitkPascal, new Unit("kPa", Quantity.Pressure, 1e3) },
            { PhysUnitEnum.physUnitATM, new Unit("atm", Quantity.Pressure, 101325) },
            { PhysUnitEnum.physUnitMMHG, new Unit("mmHg", Quantity.Pressure, 133.322387415) },
            { PhysUnitEnum.MilliLiterPerMin, new Unit("ml/min", Quantity.Flow, 1) },
            { PhysUnitEnum.MicroLiterPerMin, new Unit("µl/min", Quantity.Flow, 1e-3) },
            { PhysUnitEnum.LITER, new Unit("l", Quantity.Volume, 1) },
            { PhysUnitEnum.ML, new Unit("ml", Quantity.Volume, 1e-3) },
            { PhysUnitEnum.Microliter, new Unit("µl", Quantity.Volume, 1e-6) },
            { PhysUnitEnum.m, new Unit("m", Quantity.Length, 1) },
            { PhysUnitEnum.Millimeter, new Unit("mm", Quantity.Length, 1e-3) },
            { PhysUnitEnum.Micrometer, new Unit("µm", Quantity.Length, 1e-6) },
            { PhysUnitEnum.DegreeCelsius, new Unit("°C", Quantity.Temperature, 1) },
            { PhysUnitEnum.s, new Unit("s", Quantity.Time, 1) },
            { PhysUnitEnum.MSEC, new Unit("ms", Quantity.Time, 1e-3) },
            { PhysUnitEnum.min, new Unit("min", Quantity.Time, 60) },
            { PhysUnitEnum.HOUR, new Unit("h", Quantity.Time, 3600) },
            { PhysUnitEnum.A, new Unit("A", Quantity.Current, 1) },
            { PhysUnitEnum.mA, new Unit("mA", Quantity.Current, 1e-3) },
            { PhysUnitEnum.Microampere, new Unit("µA", Quantity.Current, 1e-6) },
            { PhysUnitEnum.nA, new Unit("nA", Quantity.Current, 1e-9) },
            { PhysUnitEnum.VOLT, new Unit("V", Quantity.Voltage, 1) },
            { PhysUnitEnum.mV, new Unit("mV", Quantity.Voltage, 1e-3) },
            { PhysUnitEnum.nC, new Unit("nC", Quantity.None, 1) },
            { PhysUnitEnum.UNIT_UCPERMV, new Unit("µC/mV", Quantity.None, 1) },
            { PhysUnitEnum.Hz, new Unit("Hz", Quantity.None, 1) },
            { PhysUnitEnum.Milliwatt, new Unit("mW", Quantity.None, 1) },
            { PhysUnitEnum.uS_cm, new Unit("µS", Quantity.None, 1) },
            { PhysUnitEnum.mmol_l, new Unit("mmol/l", Quantity.None, 1) },
            { PhysUnitEnum.Millimoles, new Unit("mM", Quantity.None, 1) },
            { PhysUnitEnum.Microequivalent, new Unit("µeq", Quantity.None, 1) },
            { PhysUnitEnum.MicroequivPerColumn, new Unit("µeq/column", Quantity.None, 1) },
            { PhysUnitEnum.RPM, new Unit("rpm", Quantity.None, 1) },
            { PhysUnitEnum.unitPH, new Unit("pH", Quantity.None, 1) },
        };

        /// <summary>
        /// The unit's display name, e.g. "psi" or "ml/min".
        /// </summary>
        public string PhysUnitName(PhysUnitEnum unit)
        {
            return GetUnit(unit).Name;
        }

        /// <summary>
        /// Converts a value between two units of one quantity (pressure, flow, volume, length,
        /// time, current, voltage); between a unit and itself the value stays.
        /// </summary>
        public double PhysUnitConvert(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            if (from == to)
            {
                return value;
            }
            var fromUnit = GetUnit(from);
            var toUnit = GetUnit(to);
            if (fromUnit.Quantity != toUnit.Quantity || fromUnit.Quantity == Quantity.None)
            {
                throw new ArgumentException(string.Format("Cannot convert {0} to {1}.", fromUnit.Name, toUnit.Name));
            }
            return value * fromUnit.Factor / toUnit.Factor;
        }

        private static Unit GetUnit(PhysUnitEnum unit)
        {
            Unit result;
            if (!s_Units.TryGetValue(unit, out result))
            {
                throw new ArgumentOutOfRangeException("unit", unit, "Unknown physical unit.");
            }
            return result;
        }
    }

    public static class UnitConversionEx
    {
        private static readonly UnitConversion s_Conversion = new UnitConversion();

        public static string PhysUnitName(this UnitConversion.PhysUnitEnum unit)
        {
            return s_Conversion.PhysUnitName(unit);
        }

        public static double PhysUnitConvert(UnitConversion.PhysUnitEnum from, UnitConversion.PhysUnitEnum to, double value)
        {
            return s_Conversion.PhysUnitConvert(from, to, value);
        }
    }
}
