using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// Provides helper methods and constants for pump flow ports.
  /// </summary>
  public static class PumpFlowPortUserHelper
  {
    #region General

    /// <summary>
    /// Flow precision is based on device type not required in other pump flow port
    /// </summary>
    public static readonly int FlowPrecision = 4;

    /// <summary>
    /// Initializes the pump flow port user to talk to its provider module.
    /// </summary>
    /// <param name="ddk">An DDK object.</param>
    /// <param name="driver">The driver that is using port.</param>
    /// <param name="pumpFlowPortLink">The link string for the port.</param>
    /// <returns>An <c>IPumpFlowPort_User</c> interface.</returns>
    public static IPumpFlowPort_User InitPumpFlowPortUser(IDDK ddk, IPortUsingDriver driver, string pumpFlowPortLink)
    {
      // Without a real link no port is allocated and null is returned, so null ddk or driver is
      // only rejected when a link exists.
      if (HasPumpFlowPortLink(pumpFlowPortLink))
      {
        if (ddk == null)
        {
          throw new ArgumentNullException("ddk");
        }

        if (driver == null)
        {
          throw new ArgumentNullException("driver", "You driver must implement IPortUsingDriver");
        }

        // The cast gives null if the allocated port is not a pump flow port user, so callers must
        // handle a null return.
        var pumpFlowPortUser = ddk.AllocatePort(driver, PortTypes.PumpFlowPortUser, pumpFlowPortLink) as IPumpFlowPort_User;
        return pumpFlowPortUser;
      }

      return null;
    }

    /// <summary>
    /// Determines if link is a valid pump flow port link
    /// </summary>
    /// <param name="link">The link string.</param>
    /// <returns><c>true</c> if the link is set.</returns>
    public static bool HasPumpFlowPortLink(string link)
    {
      var hasLink = !string.IsNullOrEmpty(link);
      if (hasLink)
      {
        // A link that starts and ends with the same characters as NoLinkFormat counts as a
        // placeholder for no link. Only the first and last characters are compared.
        if ((link[0] == SharedHelper.NoLinkFormat[0]) && (link[link.Length - 1] == SharedHelper.NoLinkFormat[SharedHelper.NoLinkFormat.Length - 1]))
        {
          hasLink = false;
        }
      }

      return hasLink;
    }

    /// <summary>Helper method to add and init a new pump flow port user device to a list of connected devices.</summary>
    /// <param name="list">A pump flow port user list.</param>
    /// <param name="addedDevice">A new pump flow port user device.</param>
    /// <exception cref="ArgumentNullException"><paramref name="list"/> cannot be <see langword="null"/>.</exception>
    public static void AddPumpFlowPortUserDevice(IList<IIcPumpFlowPortUser> list, IIcPumpFlowPortUser addedDevice)
    {
      if (list == null)
      {
        throw new ArgumentNullException("list");
      }

      // A null device is ignored silently, while a null list throws.
      if (addedDevice != null)
      {
        // determine if the added device is already in the list
        var isAdded = list.Any(device => device == addedDevice);
        // Duplicates are detected by reference, and InitPumpFlowPortUser runs only on the first
        // add, so a device is never initialised twice.
        if (!isAdded)
        {
          // add device
          list.Add(addedDevice);
          addedDevice.InitPumpFlowPortUser();
        }        
      }
    }

    #endregion General
  }
}
