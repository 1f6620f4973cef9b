using System;
using System.Collections.Generic;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
  /// <summary>
  /// Represents a requested or executed injection on an instrument.
  /// </summary>
  internal class Injection : ISiiInjection
  {
    /// <summary>
    /// This logger is keyed to InjectionControl, so messages from this class appear under that
    /// logger name.
    /// </summary>
    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InjectionControl));
    private readonly bool m_DefaultUsed;
    private readonly MethodCacheItem m_MethodCacheItem;
    private readonly IInstrument m_SdkInstrument;
    private readonly ICmSdkProxy m_CmSdk;

    /// <summary>
    /// Initializes a new instance of the <see cref="Injection" /> class.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <param name="position">The position.</param>
    /// <param name="type">The type.</param>
    /// <param name="methodCacheItem"></param>
    /// <param name="sdkInstrument">The SDK instrument.</param>
    /// <param name="tag">The tag.</param>
    /// <param name="defaultUsed">True if a default injection method is used</param>
    public Injection(ValueUnitPair volume, string position, SiiInjectionType type, MethodCacheItem methodCacheItem, IInstrument sdkInstrument,
      object tag, bool defaultUsed)
    {
      Volume = volume;
      Position = position;
      Type = type;
      m_MethodCacheItem = methodCacheItem;
      m_SdkInstrument = sdkInstrument;
      // Every injection starts Idle; status is changed later through the internal setter.
      Status = SiiInjectionStatus.Idle;
      Tag = tag;
      m_DefaultUsed = defaultUsed;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Injection" /> class.
    /// </summary>
    /// <param name="cmSdk">The CM SDK</param>
    /// <param name="volume">The volume.</param>
    /// <param name="position">The position.</param>
    /// <param name="type">The type.</param>
    /// <param name="methodCacheItem"></param>
    /// <param name="sdkInstrument">The SDK instrument.</param>
    /// <param name="tag">The tag.</param>
    /// <param name="defaultUsed">True if a default injection method is used</param>
    public Injection(ICmSdkProxy cmSdk, ValueUnitPair volume, string position, SiiInjectionType type, MethodCacheItem methodCacheItem,
      IInstrument sdkInstrument,
      object tag, bool defaultUsed)
    {
      m_CmSdk = cmSdk;
      Volume = volume;
      Position = position;
      Type = type;
      m_MethodCacheItem = methodCacheItem;
      m_SdkInstrument = sdkInstrument;
      Status = SiiInjectionStatus.Idle;
      Tag = tag;
      m_DefaultUsed = defaultUsed;
    }

    #region Implementation of ISiiInjection

    public string Id { get; internal set; }

    /// <summary>
    /// Gets or sets the volume.
    /// </summary>
    /// <value>
    /// The volume.
    /// </value>
    public ValueUnitPair Volume { get; private set; }

    /// <summary>
    ///  Gets or sets the position.
    /// </summary>
    /// <value>
    /// The position.
    /// </value>
    public string Position { get; private set; }

    /// <summary>
    /// Gets the name of the method.
    /// </summary>
    /// <value>
    /// The name of the method.
    /// </value>
    public string MethodName
    {
      // Throws if the injection was built with a null method cache item.
      get { return m_MethodCacheItem.MethodName; }
    }

    /// <summary>
    /// Gets the method properties if used on a connected instrument
    /// </summary>
    public ISiiMethodProperties GetMethodProperties()
    {
      try
      {
        if (m_SdkInstrument != null)
        {
          var methodProperties = m_MethodCacheItem.SiiMethodProperties;
          if (methodProperties == null)
          {
            throw new SiiControlException(Properties.Resource.ERR_EmptyMethod);
          }

          return methodProperties;
        }

        s_Logger.Error(string.Format("Get GetMethodProperties failed: No instrument connected"));
        throw new SiiControlException(Properties.Resource.ERR_NoInstrumentConnected);
      }
      catch (Exception exception)
      {
        s_Logger.Fatal(exception);
        throw;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the method is compatible with the current instrument.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is method compatible; otherwise, <c>false</c>.
    /// </value>
    public bool IsMethodCompatible
    {
      get
      {
        // This getter can throw, because GetIncompatibleMethodSteps throws when there is no
        // instrument or no cached step list.
        var incompatibleMethodSteps = GetIncompatibleMethodSteps();
        // The null test never fires, since GetIncompatibleMethodSteps throws rather than return
        // null; an empty list means compatible.
        return incompatibleMethodSteps == null || incompatibleMethodSteps.Count == 0;
      }
    }

    /// <summary>
    /// Returns the cached list itself, so callers that change it change the cache entry. A null
    /// list is an empty-method error, not "all compatible".
    /// </summary>
    public List<IStep> GetIncompatibleMethodSteps()
    {
      try
      {
        if (m_SdkInstrument != null)
        {
          var incompatibleMethodLines = m_MethodCacheItem.IncompatibleMethodSteps;
          if (incompatibleMethodLines == null)
          {
            throw new SiiControlException(Properties.Resource.ERR_EmptyMethod);
          }
          return incompatibleMethodLines;
        }

        s_Logger.Error(string.Format("Get GetIncompatibleMethodLines failed: No instrument connected"));
        throw new SiiControlException(Properties.Resource.ERR_NoInstrumentConnected);
      }
      catch (Exception exception)
      {
        s_Logger.Fatal(exception);
        throw;
      }
    }


    /// <summary>
    /// The current status of the injection.
    /// </summary>
    public SiiInjectionStatus Status { get; internal set; }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>
    /// The type.
    /// </value>
    public SiiInjectionType Type { get; private set; }

    /// <summary>
    /// Gets or sets the tag.
    /// </summary>
    /// <value>
    /// The tag.
    /// </value>
    public object Tag { get; private set; }

    #endregion

    internal Uri InstrumentInjectionUri { get; set; }

    #region Overrides of Object

    /// <summary>
    /// Returns a <see cref="string" /> that represents the current <see cref="object" />.
    /// </summary>
    /// <returns>
    /// A <see cref="string" /> that represents the current <see cref="object" />.
    /// </returns>
    public override string ToString()
    {
      return
        string.Format(
          "injection with Position = {0}, Volume = {1}, Type = {2}, Status = {3}, " + Environment.NewLine +
          "Id = {4}, MethodName = {5}, Defaults = {6}, Tag = {7}", Position, Volume, Type, Status, Id, MethodName, m_DefaultUsed, Tag);
    }

    #endregion
  }
}
