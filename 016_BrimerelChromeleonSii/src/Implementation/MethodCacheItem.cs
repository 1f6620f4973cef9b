namespace Brimerel.Chromeleon.Sii.Implementation
{
  using System;
  using System.Collections.Generic;
  using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
  using Brimerel.Chromeleon.Sii.Interfaces;

  #region CacheItem
  internal class MethodCacheItem
  {
    #region Properties
    ///   Unique Method Identifier
    public string MethodHash { get; private set; }

    ///   Binary Method Content
    public byte[] MethodBytes { get; private set; }

    ///   State of the item within the cache
    public CacheItemState State { get; private set; }

    ///   Method Name given by the client should be <folder>\<name> (only one level) 
    public string MethodName { get; private set; }
    
    ///   Sdk Method Name is constructed with <user>.<folder>.<name> but <name> may be longer then 
    ///   allowed path length, so it should be hashed.
    public string SdkMethodName { get; private set; }

    public ISiiMethodProperties SiiMethodProperties { get; private set; }

    public List<IStep> IncompatibleMethodSteps { get; private set; }
    #endregion
    
    public MethodCacheItem(string methodName, string sdkMethodName, string methodHash, byte[] methodBytes, ISiiMethodProperties siiMethodProperties, List<IStep> incompatibleMethodSteps)
    {
      State = CacheItemState.New;
      MethodName = methodName;
      SdkMethodName = sdkMethodName;
      MethodHash = methodHash;
      MethodBytes = methodBytes;
      SiiMethodProperties = siiMethodProperties;
      IncompatibleMethodSteps = incompatibleMethodSteps;
    }

    /// <summary>
    /// Marks the item as matching what the CM side holds; called after the method has been written
    /// there.
    /// </summary>
    internal void SetSynchronized()
    {
      State = CacheItemState.SyncedWithCm;
    }

    public void UpdateMethod(string newHash, byte[] methodBytes, ISiiMethodProperties siiMethodProperties, List<IStep> incompatibleMethodSteps)
    {
      // Identical hash means unchanged content: nothing is replaced and the state, including
      // SyncedWithCm, is kept. newHash must not be null.
      if (!newHash.Equals(MethodHash, StringComparison.InvariantCulture))
      {
        // Replaced tells the cache the stored method must be written again; name and SDK name stay
        // fixed for the item.
        State = CacheItemState.Replaced;
        MethodHash = newHash;
        MethodBytes = methodBytes;
        SiiMethodProperties = siiMethodProperties;
        IncompatibleMethodSteps = incompatibleMethodSteps;
      }
    }
    
    #region ToString Methods
    public override string ToString()
    {
      return string.Format("MethodCacheItem: MethodName = {0}, SdkMethodName= {1}, MethodHash = {2}, State = {3}", MethodName, SdkMethodName, MethodHash, State);
    }
    #endregion // ToString Methods
  }
  #endregion CacheItem
}
