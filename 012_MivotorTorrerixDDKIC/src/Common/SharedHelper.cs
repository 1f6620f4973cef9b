using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CmHelpers;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Microsoft.Win32;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    /// <summary>
    /// Provides shared methods of Variants and Standards used in all modules.
    /// </summary>
    public static class SharedHelper
    {
        /// <summary>
        /// The registry path under which the driver settings are stored.
        /// </summary>
        public static readonly string RegistryKeyPath = "Software\\Mivotor\\Chromeleon\\Drivers\\";

        /// <summary>
        /// The format of a no linked value.
        /// </summary>
        public static readonly string NoLinkFormat = "<{0}>";

        /// <summary>
        /// The instrument's queue symbol and its start time property, asked of the host to learn
        /// whether a queue is running.
        /// </summary>
        public static readonly string QueueString = "Queue";
        public static readonly string QueueStartTimeString = "StartTime";

        /// <summary>
        /// The family code must start at character index 2; IndexOf finds only the first
        /// occurrence, so "003003" is rejected because its first match is at 0.
        /// </summary>
        private static readonly string s_AndromedaFamily = "003";

        private static readonly int s_AndromedaFamilyIndex = 2;

        /// <summary>
        /// Gets the format to return a no linked string.
        /// </summary>
        /// <returns>A string representing a no linked value.</returns>
        public static string GetNoLinkString()
        {
            return string.Format(
                CultureInfo.CurrentCulture, 
                NoLinkFormat, 
                Resources.None);
        }

        #region registry value handling
        /// <summary>
        /// Tries to get the registry value of the key.
        /// </summary>
        /// <param name="subKey">The sub key.</param>
        /// <param name="valueName">The name of the value.</param>
        /// <param name="value">The value to be put.</param>
        /// <returns>True if it succeeds in getting the registry value.</returns>
        public static bool TryGetRegistryKeyValue(string subKey, string valueName, ref object value)
        {
            if (string.IsNullOrEmpty(subKey))
            {
                throw new System.ArgumentNullException("subKey");
            }

            if (string.IsNullOrEmpty(valueName))
            {
                throw new System.ArgumentNullException("valueName");
            }

            try
            {
                var localMachine = Registry.LocalMachine;
                // The key is opened read-only under HKLM and is never disposed. RegistryKeyPath
                // already ends with a separator, so subKey must not begin with one.
                var pumpKey = localMachine.OpenSubKey(RegistryKeyPath + subKey);
                if (pumpKey != null)
                {
                    value = pumpKey.GetValue(valueName);

                    return (null == value) ? false : true;
                }
            }
            catch (System.Exception)
            {
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Convert a string representation value to bool type.
        /// </summary>
        /// <param name="value">The value in string representation.</param>
        /// <returns>The parsed value in bool type.</returns>
        public static bool IsTrue(string value)
        {
            var parseValue = false;
            var retVal = bool.TryParse(value, out parseValue);

            return retVal ? parseValue : false;
        }

        /// <summary>
        /// Checks the value whether it is andromeda suppressor based on product type.
        /// Note: Suppressors contains ascii "003".
        /// </summary>
        /// <param name="productType">The product type.</param>
        /// <returns>true if the productType's family is andromeda suppressor, false otherwise.</returns>
        public static bool IsAndromedaSuppressor(string productType)
        {
            return !string.IsNullOrEmpty(productType) && productType.IndexOf(s_AndromedaFamily) == s_AndromedaFamilyIndex;
        }

        /// <summary>
        /// Gets the demo file full name with the assembly directory and the given demo file name.
        /// </summary>
        /// <param name="demoFileName">The name of the demo file.</param>
        /// <returns>The full name of the dmeo file.</returns>
        public static string GetDemoFileFullName(string demoFileName)
        {
            // The path is resolved next to the executing assembly, not the working directory; a
            // rooted demoFileName replaces it entirely in Path.Combine.
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(assemblyPath, demoFileName);
        }

        #region converts between PressureUnitType and PhysUnitEnum
        
        /// <summary>
        /// Gets the CmHelpers.UnitConversion.PhysUnitEnum type representing the pressure unit type
        /// </summary>
        /// <param name="pressureUnitType"></param>
        /// <returns></returns>
        public static CmHelpers.UnitConversion.PhysUnitEnum 
            GetPhysicalPressureUnitType(PressureUnitType pressureUnitType)
        {
            switch (pressureUnitType)
            {
                case PressureUnitType.MPa:
                    return CmHelpers.UnitConversion.PhysUnitEnum.physUnitMPa;
                case PressureUnitType.bar:
                    return CmHelpers.UnitConversion.PhysUnitEnum.physUnitBar;
                case PressureUnitType.ATM:
                    return CmHelpers.UnitConversion.PhysUnitEnum.physUnitATM;
                case PressureUnitType.mmHg:
                    return CmHelpers.UnitConversion.PhysUnitEnum.physUnitMMHG;
                case PressureUnitType.psi:
                // Any unmapped unit falls back to psi.
                default:
                    return CmHelpers.UnitConversion.PhysUnitEnum.physUnitPSI;
            }
        }
        #endregion

        #region methods used by driver only
        /// <summary>
        /// Gets the epsilon based on the given digit.
        /// </summary>
        /// <param name="digits">The number of digits after decimal point.</param>
        /// <returns>The epsilon.</returns>
        public static double GetEpsilonFromDigits(int digits)
        {
            // Negative digits would still give a value, but it is rejected as a usage error.
            if (digits < 0)
            {
                throw new System.ArgumentException("digits");
            }

            // This is half of one unit in the last kept digit: 2 digits gives 5 / 1000 = 0.005.
            return 5.0 / System.Math.Pow(10.0, digits + 1);
        }

        /// <summary>
        /// Comapres fromValue with toValue to the given digit.
        /// </summary>
        /// <param name="fromValue">The value to be compared from.</param>
        /// <param name="toValue">The value to be compared to.</param>
        /// <param name="digits">The number of digit.</param>
        /// <returns>
        /// A Int32 number indicating their relative values.
        /// -1: fromValue less than toValue
        /// 0: fromValue equals toValue
        /// 1: fromValue greater than toValue
        /// </returns>
        public static int Compare(this float fromValue, double toValue, int digits)
        {
            return Compare((double)fromValue, toValue, digits);
        }

        public static int Compare(this double fromValue, double toValue, int digits)
        {
            var e = GetEpsilonFromDigits(digits);
            // Differences strictly below epsilon count as equal; for 2 digits, 1.004 and 1.000
            // compare as 0.
            if (System.Math.Abs(fromValue - toValue) < e)
            {
                return 0;
            }

            // A difference equal to epsilon is not above toValue + e, so it returns -1 even when
            // fromValue is larger; for 2 digits, 1.005 against 1.000 gives -1.
            return (fromValue > toValue + e) ? 1 : -1;
        }

        /// <summary>
        /// Converts the pressure from one unit to psi.
        /// </summary>
        /// <param name="unit">The unit to be converted from.</param>
        /// <param name="pressure">The pressure value.</param>
        /// <returns>The converted pressure.</returns>
        public static float ConvertPressureToPsi(CmHelpers.UnitConversion.PhysUnitEnum unit, double pressure)
        {
            // The double result is narrowed to float, so about 7 significant digits survive.
            return (float)CmHelpers.UnitConversionEx.PhysUnitConvert(
                unit,
                CmHelpers.UnitConversion.PhysUnitEnum.physUnitPSI,
                pressure);
        }

        /// <summary>
        /// Converts the pressure to one unit from psi.
        /// </summary>
        /// <param name="unit">The unit to be converted to.</param>
        /// <param name="pressure">The pressure value.</param>
        /// <returns>The converted pressure.</returns>
        public static float ConvertPressureFromPsi(CmHelpers.UnitConversion.PhysUnitEnum unit, double pressure)
        {
            return (float)CmHelpers.UnitConversionEx.PhysUnitConvert(
                CmHelpers.UnitConversion.PhysUnitEnum.physUnitPSI,
                unit,
                pressure);
        }

        /// <summary>
        /// Pressure unit types mapping to a 3rd party library's unit type
        /// </summary>
        public static readonly CmHelpers.UnitConversion.PhysUnitEnum[] PressurePhysicalUnitTable = 
        {
            CmHelpers.UnitConversion.PhysUnitEnum.physUnitPSI,
            CmHelpers.UnitConversion.PhysUnitEnum.physUnitMPa, 
            CmHelpers.UnitConversion.PhysUnitEnum.physUnitBar
        };

        /// <summary>
        /// Converts the pressure from one unit to psi.
        /// </summary>
        /// <param name="unit">The unit to be converted from.</param>
        /// <param name="pressure">The pressure value.</param>
        /// <returns>The converted pressure.</returns>
        public static float ConvertPressureToPsi(PressureUnitType unit, double pressure)
        {
            // Only the upper bound is checked, so a negative cast value would raise
            // IndexOutOfRangeException instead.
            if((int)unit >= PressurePhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return ConvertPressureToPsi(PressurePhysicalUnitTable[(int) unit], pressure);
        }

        /// <summary>
        /// Converts the pressure to one unit from psi.
        /// </summary>
        /// <param name="unit">The unit to be converted to.</param>
        /// <param name="pressure">The pressure value.</param>
        /// <returns>The converted pressure.</returns>
        public static float ConvertPressureFromPsi(PressureUnitType unit, double pressure)
        {
            if ((int)unit >= PressurePhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return ConvertPressureFromPsi(PressurePhysicalUnitTable[(int)unit], pressure);
        }

        /// <summary>
        /// Gets the unit name for display
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetPressureUnitName(PressureUnitType unit)
        {
            if ((int) unit >= PressurePhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return CmHelpers.UnitConversionEx.PhysUnitName(PressurePhysicalUnitTable[(int) unit]);
        }

        /// <summary>
        /// Gets the unit name for display
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetPressureUnitName(CmHelpers.UnitConversion.PhysUnitEnum unit)
        {
            return CmHelpers.UnitConversionEx.PhysUnitName(unit);
        }

        /// <summary>
        /// Flowrate unit types mapping to a 3rd party library's unit type
        /// </summary>
        public static readonly CmHelpers.UnitConversion.PhysUnitEnum[] FlowPhysicalUnitTable =
        {
            CmHelpers.UnitConversion.PhysUnitEnum.physUnitMilliLiterPerMin,
            CmHelpers.UnitConversion.PhysUnitEnum.physUnitMicroLiterPerMin
        };
        /// <summary>
        /// Converts the flow to one unit from mL/min.
        /// </summary>
        /// <param name="unit">The flow unit to be converted to.</param>
        /// <param name="flowrate">The flowrate value.</param>
        /// <returns>The converted flowrate.</returns>
        public static float ConvertFlowFromMilliLiter(FlowrateUnitType unit, double flowrate)
        {
            // For example, 1.5 mL/min converted to index 1 gives 1500 µL/min.
            if ((int) unit >= FlowPhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return (float)CmHelpers.UnitConversionEx.PhysUnitConvert(
                CmHelpers.UnitConversion.PhysUnitEnum.physUnitMilliLiterPerMin,
                FlowPhysicalUnitTable[(int)unit],
                flowrate);
        }

        /// <summary>
        /// Converts the flow to mL/min from a given unit.
        /// </summary>
        /// <param name="unit">The flow unit to be converted from.</param>
        /// <param name="flowrate">The flowrate value.</param>
        /// <returns>The converted flowrate.</returns>
        public static float ConvertFlowToMilliLiter(FlowrateUnitType unit, double flowrate)
        {
            if ((int) unit >= FlowPhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return (float)CmHelpers.UnitConversionEx.PhysUnitConvert(
                FlowPhysicalUnitTable[(int)unit],
                CmHelpers.UnitConversion.PhysUnitEnum.physUnitMilliLiterPerMin,
                flowrate);
        }

        /// <summary>
        /// Gets the unit name for display
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static string GetFlowUnitName(this FlowrateUnitType unit)
        {
            if ((int)unit >= FlowPhysicalUnitTable.Length) throw new System.InvalidOperationException("invalid unit.");
            return CmHelpers.UnitConversionEx.PhysUnitName(FlowPhysicalUnitTable[(int) unit]);
        }
        #endregion
    }
}
