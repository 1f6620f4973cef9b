using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Xml.Serialization;

namespace Mivotor.Torrerix.DDK.IC.Common
{
  /// <summary>
  /// Represents the device parameters to verify the hardware configuration
  /// </summary>
  [Serializable]
  public class DeviceInfo
  {
    /// <summary>
    /// Instantiates a new <see cref="DeviceInfo"/>.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <param name="usbAddress">The physical topology of the USB controller on the host</param>
    /// <param name="serialNumber">The serial number of a device</param>
    /// <param name="firmwareVersion">The firmware version of a device</param>
    /// <exception cref="ArgumentNullException"></exception>
    public DeviceInfo(string vidPid, string usbAddress, string serialNumber, string firmwareVersion)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }
      
      if (usbAddress == null)
      {
        throw new ArgumentNullException("usbAddress");
      }
      
      if (serialNumber == null)
      {
        throw new ArgumentNullException("serialNumber");
      }
      
      if (firmwareVersion == null)
      {
        throw new ArgumentNullException("firmwareVersion");
      }

      VidPid = vidPid;
      UsbAddress = usbAddress;
      SerialNumber = serialNumber;
      FirmwareVersion = firmwareVersion;
    }

    /// <summary>
    /// Instantiates a new <see cref="DeviceInfo"/> from existing <see cref="DeviceInfo"/>.
    /// </summary>
    /// <param name="deviceInfo">An existing <see cref="DeviceInfo"/>.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public DeviceInfo(DeviceInfo deviceInfo)
    {
      if (deviceInfo == null)
      {
        throw new ArgumentNullException("deviceInfo");
      }

      VidPid = deviceInfo.VidPid;
      UsbAddress = deviceInfo.UsbAddress;
      SerialNumber = deviceInfo.SerialNumber;
      FirmwareVersion = deviceInfo.FirmwareVersion;
    }

    /// <summary>
    /// Instantiates an empty <see cref="DeviceInfo"/>.
    /// </summary>
    public DeviceInfo()
    {
      VidPid = string.Empty;
      UsbAddress = string.Empty;
      SerialNumber = string.Empty;
      FirmwareVersion = string.Empty;
    }

    /// <summary>
    /// The vid &amp; pid of this device.
    /// </summary>
    public string VidPid { get; set;  }

    /// <summary>
    /// The USB address of this device.
    /// </summary>
    public string UsbAddress { get; set; }

    /// <summary>
    /// The serial number of this device.
    /// </summary>
    public string SerialNumber { get; set;  }

    /// <summary>
    /// The firmware version of this device.
    /// </summary>
    public string FirmwareVersion { get; set; }

    /// <summary>
    /// The current process id of the native driver that uses this device.
    /// </summary>
    public int DriverProcessId { get; set; }

    /// <summary>
    /// The start time of the current native driver.
    /// </summary>
    public DateTime DriverStartTime { get; set; }
  }

  /// <summary>
  /// A static class that provides methods to maintain a PC-wide list of active devices.
  /// </summary>
  public static class MasterList
  {
    /// <summary>
    /// Save retries up to 5 times at 200 ms, waiting about one second at most before it gives up.
    /// </summary>
    private static readonly int s_RetryDelay = 200;
    private static readonly int s_MaxRetries = 5;
    private static readonly string s_MasterListFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Mivotor\Chromeleon\Cache\ICMasterList.xml");
    /// <summary>
    /// A named mutex serialises access across processes, because the list file is shared by every
    /// driver process on the PC.
    /// </summary>
    private static readonly string s_MutexName = "Mivotor.Chromeleon.DDK.IC.Common.MasterListMutex";

    /// <summary>
    /// Adds a device to the <see cref="MasterList"/>.
    /// </summary>
    /// <param name="deviceInfo">The <see cref="DeviceInfo"/> of a device.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public static void AddDevice(DeviceInfo deviceInfo)
    {
      if (deviceInfo == null)
      {
        throw new ArgumentNullException("deviceInfo");
      }

      // WaitOne has no timeout, so a process holding the mutex blocks every other driver in Add,
      // Remove and GetConfiguredDevices.
      using (var mutex = new Mutex(false, s_MutexName))
      {
        // Lock so several processes cannot write at the same time
        mutex.WaitOne();
        try
        {
          var masterList = Load();
          // Entries are keyed by USB address: any older entry at the same address is replaced,
          // whichever driver wrote it.
          masterList.RemoveAll(item => item.UsbAddress == deviceInfo.UsbAddress);
          masterList.Add(deviceInfo);

          // Add driver process information
          // Cache driver process info for the device
          // This maps device with driver
          try
          {
            // deviceInfo is already in the list by reference, so setting process fields here still
            // reaches the saved file.
            using (var process = Process.GetCurrentProcess())
            {
              deviceInfo.DriverProcessId = process.Id;
              // Id and start time are stored together because process ids get reused;
              // DriverIsRunning needs both to match.
              deviceInfo.DriverStartTime = process.StartTime.ToUniversalTime();
            }
          }
          catch
          {
            // This should never happen
            // Nothing can be done
          }
          // Save failures are only traced, so the list is best effort and callers are not told when
          // it was not written.
          Save(masterList);
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }

    /// <summary>
    /// Removes a device from the <see cref="MasterList"/>.
    /// </summary>
    /// <param name="deviceInfo">The <see cref="DeviceInfo"/> of a device.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public static void RemoveDevice(DeviceInfo deviceInfo)
    {
      if (deviceInfo == null)
      {
        throw new ArgumentNullException("deviceInfo");
      }

      using (var mutex = new Mutex(false, s_MutexName))
      {
        // Lock so several processes cannot write at the same time
        mutex.WaitOne();
        try
        {
          var masterList = Load();
          // Removal matches on USB address only, so it also removes an entry written by another
          // process for that address.
          masterList.RemoveAll(item => item.UsbAddress == deviceInfo.UsbAddress);
          Save(masterList);
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }

    /// <summary>
    /// Loads the <see cref="MasterList"/>.
    /// </summary>
    /// <returns>The <see cref="MasterList"/>.</returns>
    private static List<DeviceInfo> Load()
    {
      var masterList = new List<DeviceInfo>();

      // With a missing, locked or corrupt file an empty list is returned, and the next save
      // overwrites the file with only the new entries.
      if (File.Exists(s_MasterListFilePath))
      {
        try
        {
          using (var textReader = new FileStream(s_MasterListFilePath, FileMode.Open))
          {
            var xmlSerializer = new XmlSerializer(typeof(List<DeviceInfo>));

            // A deserialised null would escape as null through "as", but XmlSerializer returns a
            // list for a valid file.
            masterList = xmlSerializer.Deserialize(textReader) as List<DeviceInfo>;
          }
        }
          // Should not happen since only one process at a time
        catch (IOException)
        {
          var error = "Failed to load " + s_MasterListFilePath;
          Trace.WriteLine(error);
        }
        catch
        {
          // If load fails any unexpected exception   
        }
      }

      return masterList;
    }

    /// <summary>
    /// Saves the <see cref="MasterList"/>.
    /// </summary>
    /// <param name="masterList">The <see cref="MasterList"/>.</param>
    private static void Save(List<DeviceInfo> masterList)
    {
      if (TryCreateCacheFolder())
      {
        // The file may briefly be held by another driver instance.
        // Retry to give it a chance to release the file.
        var retry = 0;

        // Only IOException is retried; any other failure leaves the loop at once without writing.
        while (retry < s_MaxRetries)
        {
          try
          {
            // Save
            using (var textReader = new StreamWriter(s_MasterListFilePath))
            {
              var xmlSerializer = new XmlSerializer(typeof(List<DeviceInfo>));

              xmlSerializer.Serialize(textReader, masterList);

              // The break leaves the loop before retry reaches the limit, so the failure trace
              // below shows only after 5 IO failures.
              break;
            }
          }
            // Should not happen since only one process at a time
          catch (IOException)
          {
            // Wait for sometime for the file released by another process
            Thread.Sleep(s_RetryDelay);
            retry++;
          }
          catch
          {
            // If save fails, skip, this information is only for informative purpose
            break;
          }
        }

        // After an unexpected exception retry stays below the limit, so that failure is not
        // traced.
        if (retry == s_MaxRetries)
        {
          // Too many retrials, get out
          // If save fails, this information is only for informative purpose
          var error = "Failed to save MasterList";
          Trace.WriteLine(error);
        }
      }
      else
      {
        // If save fails, this information is only for informative purpose
        var error = "Failed to create cache folder for MasterList";
        Trace.WriteLine(error);
      }
    }

    private static bool TryCreateCacheFolder()
    {
      string masterListFolderPath = Directory.GetParent(s_MasterListFilePath).FullName;

      try
      {
        // Make sure MasterList cache folder has full control to all users
        if (!Directory.Exists(masterListFolderPath))
        {
          // The folder takes the access rules of a sibling "Log" folder under the Mivotor folder.
          // If that folder is missing the call throws and the save is skipped.
          var commonAppDataPath = Directory.GetParent(masterListFolderPath).FullName;
          var mivotorPath = commonAppDataPath + "\\" + "Log";

          DirectorySecurity mivotorFolderAccessControl = Directory.GetAccessControl(mivotorPath);
          Directory.CreateDirectory(masterListFolderPath, mivotorFolderAccessControl);
        }

        return true;
      }
      catch (IOException)
      {
        // Wait for sometime for the folder creation by another process
        Thread.Sleep(s_RetryDelay);
        // Another process may be creating the folder at the same moment, so after a short wait its
        // existence counts as success.
        return Directory.Exists(masterListFolderPath);
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Returns the collection of <see cref="DeviceInfo"/> that is currently connected.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <returns>The collection of <see cref="DeviceInfo"/> that is currently connected.</returns>
    public static IList<DeviceInfo> GetConfiguredDevices(string vidPid)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      using (var mutex = new Mutex(false, s_MutexName))
      {
        mutex.WaitOne();
        try
        {
          var masterList = Load();
          // Entries are filtered by exact, case-sensitive VidPid comparison.
          masterList.RemoveAll(item => item.VidPid != vidPid);

          // Entries whose process ended or whose id now belongs to a newer process are dropped from
          // the result but stay in the file.
          return (from item in masterList
                  where DriverIsRunning(item)
                  select item)
                  .ToList();
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }

    /// <summary>
    /// Returns available USB addresses 
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <returns>The collection of available USB addresses.</returns>
    public static IEnumerable<string> GetAvailableUsbAddresses(string vidPid)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      // The direct cast assumes GetUsbAddresses returns a List; any other IEnumerable would throw
      // InvalidCastException.
      var usbAddressList = (List<string>)Communication.UsbHelper.GetUsbAddresses(vidPid);
      var configuredAddresses = GetConfiguredDevices(vidPid)
        .Select(item => item.UsbAddress);

      // Addresses claimed by a running driver are removed, so two drivers do not take the same
      // device.
      usbAddressList.RemoveAll(item => configuredAddresses.Contains(item));

      return usbAddressList;
    }

    static bool DriverIsRunning(DeviceInfo deviceInfo)
    {
      try
      {
        using (var process = Process.GetProcessById(deviceInfo.DriverProcessId))
        {
          // Start times are compared in UTC as they were stored, so a reused process id with a
          // different start time reads as not running.
          return (process.StartTime.ToUniversalTime() == deviceInfo.DriverStartTime);
        }
      }
      catch
      {
        // A missing process makes GetProcessById throw, and that is treated as the driver no
        // longer running.
        return false;
      }
    }

    /// <summary>
    /// Returns the collection of serial numbers that are currently connected.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <returns>The collection of serial numbers that are currently connected.</returns>
    public static IEnumerable<string> GetConfiguredSerialNumbers(string vidPid)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      return GetConfiguredDevices(vidPid)
        .Select(item => item.SerialNumber);
    }

    /// <summary>
    /// Returns the collection of firmware versions that are currently connected.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <returns>The collection of firmware versions that are currently connected.</returns>
    public static IEnumerable<string> GetConfiguredFirmwareVersions(string vidPid)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      return MasterList.GetConfiguredDevices(vidPid)
        .Select(item => item.FirmwareVersion);
    }

    /// <summary>
    /// Returns the collection of USB addresses that are currently connected.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <returns>The collection of USB addresses that are currently connected.</returns>
    public static IEnumerable<string> GetConfiguredUsbAddresses(string vidPid)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      return GetConfiguredDevices(vidPid)
        .Select(item => item.UsbAddress);
    }

    /// <summary>
    /// Returns the available USB addresses for sending and receiving USB data.
    /// </summary>
    /// <param name="vidPid">The product id and vendor id of a device</param>
    /// <param name="configuredUsbAddress">All preconfigured usb address of this vendor id and product id.</param>
    /// <returns>The USB addresses that are currently available.</returns>
    public static string GetSendReceiveUsbAddresses(string vidPid, string configuredUsbAddress)
    {
      if (vidPid == null)
      {
        throw new ArgumentNullException("vidPid");
      }

      var sendReceiveAddresses = string.Empty;
      var availableAddresses = new List<string>(MasterList.GetAvailableUsbAddresses(vidPid));
      // The configured address is used only if it is currently attached; it then goes first, ahead
      // of the free addresses.
      var addUsbAddresses = !string.IsNullOrEmpty(configuredUsbAddress) && Communication.UsbHelper.GetUsbAddresses(vidPid).Contains(configuredUsbAddress);

      if (addUsbAddresses)
      {
        sendReceiveAddresses = configuredUsbAddress;
      }

      // Example: configured "A" with free "B" and "C" gives "A", delimiter, "B", delimiter, "C".
      // With nothing configured or free the result is empty.
      foreach (var availableAddress in availableAddresses)
      {
        // The delimiter goes only between entries, so the string never starts with one.
        if (!string.IsNullOrEmpty(sendReceiveAddresses))
        {
          sendReceiveAddresses += CommonConstants.Delimiter;
        }

        sendReceiveAddresses += availableAddress; 
      }

      return sendReceiveAddresses;
    }
  }
}
