/*
 * Finds USB devices through WMI by scanning every Win32_USBControllerDevice association, keeping
 * those whose dependent device text contains the given VID/PID, and turns each match into an
 * address string starting with "USB-".
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Mivotor.Torrerix.DDK.IC.Common.Communication
{
    public static class UsbHelper
    { 
        /// <summary>
        /// Gets the USB addresses of the devices with a specific VID/PID.
        /// </summary>
        /// <param name="vidPid">The VID/PID.</param>
        /// <returns>List of USB addresses</returns>
        public static IList<string> GetUsbAddresses(string vidPid)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (String.IsNullOrEmpty(vidPid))
            {
                throw new ArgumentNullException("vidPid");
            }

            List<string> usbAddress = new List<string>();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_USBControllerDevice");
            foreach (ManagementObject matchingDevice in searcher.Get())
            {
                // The Dependent value is a WMI object path; with the quotes removed, the piece
                // between the first and second '=' is the text that gets matched.
                string dependentString = matchingDevice["Dependent"].ToString();
                dependentString = dependentString.Replace("\"", string.Empty);
                string[] depenedts = dependentString.Split('=');
                string depenetSplit = depenedts[1];
                if (depenetSplit.Contains(vidPid))
                {
                    // Every occurrence of vidPid is removed and a leading underscore becomes a
                    // space: a piece "X_Y" with vidPid "X" becomes "_Y", then " Y", giving "USB-
                    // Y".
                    string str2 = depenetSplit.Replace(vidPid, string.Empty);
                    if (str2[0] == '_')
                    {
                        str2 = str2.Remove(0, 1);
                        str2 = ' ' + str2;
                    }
                    usbAddress.Add("USB-" + str2);

                }
            }
            return usbAddress;
        }
    }
}
