namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// Provides helper methods for pump flow ports.
  /// </summary>
  public static class PumpFlowPortProviderHelper
  {
    #region General

    /// <summary>
    /// Gets the port type for the pump flow port.
    /// </summary>
    /// <returns>The port type which is currently 1.</returns>
    public static int OnGetPumpFlowPortType()
    {
      // port can be used only once (delivers or receives pump messages) but you can have more ports per 
      // link (on both sides)
      return 1;
    }

    /// <summary>
    /// Gets a value indicating whether or not to share a pump flow port.
    /// </summary>
    /// <returns>Always returns <c>false</c> for now.</returns>
    public static bool OnIsShareable()
    {
      // ports cannot be shared for now
      return false;
    }

    /// <summary>
    /// Sends pump message that says driver is connected.
    /// </summary>
    /// <param name="pumpFlowPortProvider">The pump flow port.</param>
    /// <remarks>
    /// This helper method ensures that flow changes are communicated to a dependent module (such as an UV detector).
    /// Should normally be done in EndInitialize or a similar method in <see cref="Driver"/>.
    /// </remarks>
    public static void DoTasksAfterConnect(IPumpFlowPort_Provider pumpFlowPortProvider)
    {
      // A null provider is ignored, so drivers without a pump flow port can call this
      // unconditionally.
      if (pumpFlowPortProvider != null)
      {
        // Connect is fired so dependent modules such as a detector start following flow changes
        // from this pump.
        pumpFlowPortProvider.FirePumpMessage(PumpFlowPort_MessageEN.Connect);
      }
    }

    /// <summary>
    /// Sends pump message that says driver is getting disconnected.
    /// </summary>
    /// <param name="pumpFlowPortProvider">The pump flow port.</param>
    /// <remarks>
    /// This helper method ensures that flow changes are communicated to a dependent module (such as an UV detector).
    /// Should normally be done at the top of DoTasksBeforeDisconnect in <see cref="Driver"/>.
    /// </remarks>
    public static void DoTasksBeforeDisconnect(IPumpFlowPort_Provider pumpFlowPortProvider)
    {
      // Disconnect must go out before the driver tears down, so dependent modules stop relying on
      // this pump's flow.
      if (pumpFlowPortProvider != null)
      {
        pumpFlowPortProvider.FirePumpMessage(PumpFlowPort_MessageEN.Disconnect);
      }
    }

    #endregion General
  }
}
