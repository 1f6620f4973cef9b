namespace Talrelor.VelnoZa
{
  /// <summary>
  /// The instrument's data and the current configuration from which ConfigHelper builds the
  /// device configurations.
  /// </summary>
  public class ParamtersForBuildingConfig
  {
    public string CmCurrentConfig { get; set; }

    public string TalrelorConfig { get; set; }

    public string TalrelorStatus { get; set; }

    public string TalrelorPlateSetup { get; set; }
  }
}
