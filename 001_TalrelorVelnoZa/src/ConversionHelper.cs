using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Talrelor.VelnoZa
{
  /// <summary>
  /// Provides some static methods for convert value between types.
  /// </summary>
  public static class ConversionHelper
  {
    /// <summary>
    /// Convert the given value to double type. Return null, if the given value is null, empty or not a real number.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static double? ConvertStrToDouble(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return null;
      }

      double res;
      // Invariant culture keeps '.' as the decimal separator regardless of the machine locale;
      // Float allows signs, exponents and surrounding whitespace but no thousands separators.
      if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
        return res;

      return null;
    }

    /// <summary>
    /// Convert the given value to int type. Return null, if the given value is null, empty or not 
    /// an integer number.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int? ConvertStrToInt32(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return null;
      }

      int res;
      // Integer style rejects decimals and group separators, so "1.0" or "1,000" give null.
      if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
        return res;

      return null;

    }

    /// <summary>
    /// Convert the given value to bool type. Return null, if the given value is null, empty or not
    /// true or false as string.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool? ConvertStrToBoolean(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return null;
      }

      bool res;
      // bool.TryParse accepts "True"/"false" in any letter case but not "1" or "yes".
      if (bool.TryParse(value, out res))
        return res;

      return null;
    }

    /// <summary>
    /// Extract the first interger value from given string.
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static int? ExtractSingleIntegerFromString(string str)
    {
      if (!string.IsNullOrEmpty(str))
      {
        // Matches one digit only, so the result is always in the range 0 to 9.
        Regex regex = new Regex("\\d", RegexOptions.CultureInvariant); // extract first numeric character
        Match match = regex.Match(str);
        if (match.Success)
        {
          return ConvertStrToInt32(match.Value);
        }
      }
      return null;
    }

    /// <summary>
    /// Convert given resolution string to the expected format.
    /// </summary>
    /// <param name="resolution"></param>
    /// <returns></returns>
    public static string ConvertResolution(string resolution)
    {
      if (string.IsNullOrEmpty(resolution))
      {
        return String.Empty;
      }

      char[] delimeter = { '_' };
      // Keeps the text after the last underscore, e.g. "RES_1_2" gives "2"; an input of only
      // underscores yields empty.
      var resArr = resolution.Split(delimeter, System.StringSplitOptions.RemoveEmptyEntries);
      if (resArr.Length > 0)
      {
        return resArr[resArr.Length - 1];
      }
      return String.Empty;
    }

    /// <summary>
    /// Extract the first interger value from given element name.
    /// Ex: PDA_WAVELENGTH1 returns 1.
    /// </summary>
    /// <param name="channelElementName"></param>
    /// <returns></returns>
    public static string GetChannelNumber(string channelElementName)
    {
      if (string.IsNullOrEmpty(channelElementName))
      {
        return string.Empty;
      }

      // Takes the whole first digit run, so "PDA_WAVELENGTH12" gives "12", unlike
      // ExtractSingleIntegerFromString.
      Regex regex = new Regex("\\d+");  // extract first sequence of numeric characters
      Match match = regex.Match(channelElementName);
      if (match.Success)
      {
        int res;
        // A digit run too large for int, e.g. "99999999999", returns empty instead of the digits.
        if (int.TryParse(match.Value, out res))
          return match.Value;

        return string.Empty;
      }
      // A name with no digits returns "0", while null or empty input returns empty; callers see
      // these two cases differently.
      return "0";
    }

    /// <summary>
    /// Retrieve channel number from given channel ID, e.g. DET-PDA-RES-WAVELENGTH1.
    /// </summary>
    /// <param name="channelId"></param>
    /// <returns></returns>
    public static int RetrieveChannelNumberFromChannelId(string channelId)
    {
      if (string.IsNullOrEmpty(channelId))
      {
        return -1;
      }

      char[] delimiter = { '-' };
      // Only the last dash-separated segment is searched, so "DET-PDA-RES-WAVELENGTH1" gives 1 and
      // digits in earlier segments are ignored.
      var channelIdAry = channelId.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
      if (channelIdAry.Length == 0)
      {
        return -1;
      }

      var channelNum = channelIdAry[channelIdAry.Length - 1];

      Regex regex = new Regex("\\d+");  // extract first sequence of numeric characters
      Match match = regex.Match(channelNum);

      int res;
      if (match.Success && int.TryParse(match.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
      {
        return res;
      }
      // -1 marks null, empty, digit-free or overflowing input.
      return -1;
    }
  }
}
