using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// Shared parameters from Preflight to the native driver
  /// </summary>
  public class PreflightSharedParametersV2 : PreflightSharedParameters
  {
    /// <summary>
    /// Indicates whether or not to start the instrument driver in virtual pump mode.
    /// </summary>
    public bool VirtualPump { get; set; }
  }
}
