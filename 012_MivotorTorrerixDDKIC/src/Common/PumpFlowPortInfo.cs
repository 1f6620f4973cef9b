namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// Helper class to add new links
  /// </summary>
  public class PumpFlowPortInfo
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public PumpFlowPortInfo(bool simulationPump, int pumpCategory)
    {
      // PumpFlowPortType is not set here and keeps its default of zero until it is assigned
      // separately.
      SimulationPump = simulationPump;
      PumpCategory = pumpCategory;
    }

    /// <summary>
    /// Get/Set SimulationPump
    /// </summary>
    public bool SimulationPump { get; set; }

    /// <summary>
    /// Get/Set Pump Category
    /// </summary>
    public int PumpCategory { get; set; }

    /// <summary>
    /// Get/Set PumpFlowPortType
    /// </summary>
    public int PumpFlowPortType { get; set; }
  }
}
