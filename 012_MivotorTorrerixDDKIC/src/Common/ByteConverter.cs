using System;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// A functional byte converter
  /// </summary>
  public class ByteConverter<T> : IByteConverter<T>
  {
    /// <summary>
    /// Constructor of the <c>ByteConverter</c> class.
    /// </summary>
    /// <param name="toBytesConversion">Conversion from type <typeparamref name="T"/> to bytes.</param>
    /// <param name="fromBytesConversion">Conversion from bytes to type <typeparamref name="T"/>.</param>
    public ByteConverter(Func<T, byte[]> toBytesConversion, Func<byte[], T> fromBytesConversion)
    {
      // save conversion methods
      m_ToBytesConversion = toBytesConversion;
      // Neither conversion is checked for null here, so a null function only fails when ToBytes or
      // FromBytes is first called.
      m_FromBytesConversion = fromBytesConversion;
    }

    /// <summary>
    /// Returns the byte array of this value.
    /// </summary>
    /// <param name="value">Value.</param>
    /// <returns>A byte array.</returns>
    public byte[] ToBytes(T value)
    {
      // return conversion
      return m_ToBytesConversion(value);
    }

    /// <summary>
    /// Returns the value of the specified byte array.
    /// </summary>
    /// <param name="bytes">A byte array.</param>
    /// <returns>The value of the byte array.</returns>
    public T FromBytes(byte[] bytes)
    {
      // return conversion
      return m_FromBytesConversion(bytes);
    }
    
    // a conversion function
    private readonly Func<T, byte[]> m_ToBytesConversion;
    // a conversion function
    private readonly Func<byte[], T> m_FromBytesConversion;
  }
}
