namespace Brimerel.Chromeleon.Sii.Interfaces
{
  using System;
  using System.Runtime.Serialization;

  /// <summary>
  /// General Sii Control Exception
  /// </summary>
  [Serializable]
  public class SiiControlException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlException"/> class.
    /// </summary>
    public SiiControlException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    public SiiControlException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    /// <param name="inner">The inner exception.</param>
    public SiiControlException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlException"/> class.
    /// </summary>
    /// <param name="serializationInfo">The serialization info.</param>
    /// <param name="streamingContext">The streaming context.</param>
    protected SiiControlException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }

  /// <summary>
  /// Raised when a control action is refused; it derives from SiiControlException, so a handler for
  /// the base type also catches it. A catch for this type must come before a catch for the base
  /// type, or the compiler rejects it as unreachable. [Serializable] is not inherited, so each
  /// subclass must repeat it along with the protected serialization constructor to survive
  /// serialization. This class adds no fields; any new field would need a GetObjectData override
  /// and must be read back in the serialization constructor.
  /// </summary>
  [Serializable]
  public class SiiControlNotAllowedException : SiiControlException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlNotAllowedException"/> class.
    /// </summary>
    public SiiControlNotAllowedException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlNotAllowedException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    public SiiControlNotAllowedException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlNotAllowedException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    /// <param name="inner">The inner exception.</param>
    public SiiControlNotAllowedException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlNotAllowedException"/> class.
    /// </summary>
    /// <param name="serializationInfo">The serialization info.</param>
    /// <param name="streamingContext">The streaming context.</param>
    protected SiiControlNotAllowedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }

  /// <summary>
  /// Raised for failures while running, as distinct from a refused action, so callers can handle
  /// the two apart while still catching both as SiiControlException. The same serialization rules
  /// as the sibling class apply here.
  /// </summary>
  [Serializable]
  public class SiiControlRuntimeException : SiiControlException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlRuntimeException"/> class.
    /// </summary>
    public SiiControlRuntimeException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlRuntimeException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    public SiiControlRuntimeException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlRuntimeException"/> class.
    /// </summary>
    /// <param name="message">The message for the exception.</param>
    /// <param name="inner">The inner exception.</param>
    public SiiControlRuntimeException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SiiControlRuntimeException"/> class.
    /// </summary>
    /// <param name="serializationInfo">The serialization info.</param>
    /// <param name="streamingContext">The streaming context.</param>
    protected SiiControlRuntimeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    {
    }
  }
}
