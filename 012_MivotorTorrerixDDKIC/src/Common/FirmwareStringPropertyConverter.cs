using System;
using System.Linq;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// A property converter for a firmware string.
  /// </summary>
  public class FirmwareStringPropertyConverter : IPropertyConverter
  {
    /// <summary>
    /// Constructor of the <c>FirmwareStringPropertyConverter</c> class.
    /// </summary>
    protected FirmwareStringPropertyConverter()
    {
    }

    /// <summary>
    /// Constructor of the <c>FirmwareStringPropertyConverter</c> class.
    /// </summary>
    /// <param name="length">The string length</param>
    public FirmwareStringPropertyConverter(int length)
    {
      // Length fixes both the transmit size and the width used to build and parse the firmware
      // string, so it must match what the firmware expects for this symbol.
      Length = length;
    }

    /// <summary>
    /// The string length.
    /// </summary>
    protected int Length
    {
      get;
      set;
    }

    /// <summary>
    /// The byte size needed by the firmware for this string.
    /// </summary>
    public int FirmwareTransmitSize
    {
      // The firmware size equals the string length, so one byte is reserved per character with no
      // extra terminator byte added here.
      get { return Length; }
    }

    /// <summary>
    /// The data type the firmware will send for this symbol.  The byte converter chosen
    /// for this data type will need to convert the firmware byte array to this type.
    /// </summary>
    public Type FirmwareDataType
    {
      get { return typeof(Byte[]); }
    }

    /// <summary>
    /// Converts an <c>IProperty</c> to an array of bytes so the native driver can send
    /// it to the Firmware.
    /// </summary>
    /// <param name="args">The event args raised in the SetValue events.</param>
    /// <param name="bytes">The byte array.</param>
    /// <returns>True if conversion was successful, otherwise false.</returns>
    public bool TryGetBytesFromProperty(SetPropertyEventArgs args, out byte[] bytes)
    {
      // Any args that are not string set args leave bytes null, so the method returns false
      // instead of throwing.
      bytes = null;

      // determine specific event args to get new value from
      var setStringPropertyEventArgs = args as SetStringPropertyEventArgs;
      if (setStringPropertyEventArgs != null)
      {
        // create firmware string and get bytes
        var firmwareString = new FirmwareString(setStringPropertyEventArgs.NewValue, Length);
        // FirmwareString is given Length so the outgoing bytes take the fixed width the firmware
        // expects.
        bytes = firmwareString.ToBytes();
      }

      // return whether or not we have any bytes
      return (null != bytes);
    }

    /// <summary>
    /// Updates a <c>IProperty</c> with bytes from the firmware.
    /// </summary>
    /// <param name="property">The property that needs to be updated</param>
    /// <param name="bytes">The byte array that represent the new value of the <c>IProperty</c></param>
    /// <returns>True if update was successful, otherwise false.</returns>
    public virtual bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
    {
      // determine the type of the symbol
      var stringProperty = property as IStringProperty;
      // Only string properties can be updated; any other property type returns false and is left
      // unchanged.
      if (stringProperty != null)
      {
        // create firmware string from bytes
        var firmwareString = new FirmwareString(bytes, Length);

        // update string
        stringProperty.Update(firmwareString.ToString());

        // changed
        return true;
      }
      return false;
    }
  }
}
