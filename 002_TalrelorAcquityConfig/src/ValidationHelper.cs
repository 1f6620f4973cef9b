using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// this class will make it possible to share validation code across the config designer classes
    /// </summary>
    public class ValidationHelper
    {
        private const string m_3dFieldIdentifier = "3DField";


        /// <summary>
        /// Constructor
        /// </summary>
        internal ValidationHelper()
        {
            m_AllDeviceNames = new Dictionary<object, string>();
        }


        /// <summary>
        /// Resets the dictionary with the all device names
        /// </summary>
        internal void Reset()
        {
            m_AllDeviceNames.Clear();
        }


        /// <summary>
        /// Tries to add the new name to the dictionary with the all device names.
        /// In case the dictionary already has this object and the previous name it will do the replacement.
        /// Otherwise it will be added to the dictionary if name is unique
        /// </summary>
        /// <param name="newName">New object name</param>
        /// <param name="owner">Object owning this device name</param>
        /// <returns>True if new name has been added or replaced the existing one successfully,
        /// otherwise False</returns>
        internal bool TryAddDeviceName(string newName, object owner)
        {
            // m_AllDeviceNames is readonly and set in the constructor, so this branch returns
            // false only if that assignment is removed.
            if (m_AllDeviceNames != null)
            {
                //if new dictionary key -  just add it to the dictionary
                List<string> currentNames;
                // A null owner throws here, because Dictionary does not accept null keys.
                if (!m_AllDeviceNames.ContainsKey(owner))
                {
                    currentNames = new List<string>(m_AllDeviceNames.Values);
                    // List.Contains compares ordinally and case-sensitively, so "Pump" and "pump"
                    // count as different names.
                    if (currentNames.Contains(newName))
                    {
                        return false;
                    }

                    // The name is stored only when no other owner already uses it, so every stored
                    // name is unique.
                    m_AllDeviceNames.Add(owner, newName);
                    return true;
                }

                //if name and key are the same no new devices with this name exist, do nothing
                if (string.Compare(m_AllDeviceNames[owner], newName, StringComparison.CurrentCulture) == 0)
                {
                    // An owner re-submitting its own current name must succeed here. Otherwise the
                    // scan below would find that same name and reject it as a duplicate.
                    return true;
                }

                //if new name is unique - update dictionary
                currentNames = new List<string>(m_AllDeviceNames.Values);
                if (currentNames.Contains(newName))
                {
                    return false;
                }
                // Replacing the value frees the owner's old name for other owners at once.
                m_AllDeviceNames[owner] = newName;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Validates the device name and tries to add it to the dictionary with the all device names
        /// </summary>
        /// <param name="deviceName">New object name</param>
        /// <param name="errorString">Error description</param>
        /// <param name="owner">Object owner</param>
        /// <returns>True if the name is correct, otherwise False</returns>
        internal bool ValidateAndTryAddName(string deviceName, out string errorString, object owner)
        {
            //Run name's validation code
            if (!ValidateName(deviceName, out errorString))
            {
                //The name is incorrect
                return false;
            }

            //Trying to add name
            if (!TryAddDeviceName(deviceName, owner))
            {
                // Validation runs first, so a name that fails the format or length checks is never
                // stored.
                errorString = Properties.Resources.ERR_DuplicateName;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Validates the name
        /// </summary>
        /// <param name="deviceName">Device name to validate</param>
        /// <param name="errorString">Error description</param>
        /// <returns>True if name is correct, otherwise False</returns>
        internal bool ValidateName(string deviceName, out string errorString)
        {
            errorString = string.Empty;

            // A null name throws here rather than reporting an error.
            if (deviceName.Length == 0)
            {
                errorString = Properties.Resources.ERR_DeviceNameEmpty;
                return false;
            }

            //Check that the deviceName does not start with a digit and consists of digits, underscores, percent signs and letters OR is equal to "3DField";
            Regex r = new Regex(@"^\d|[^a-zA-Z0-9_%]");
            // "3DField" begins with a digit, so the regex flags it. It is exempted by this
            // case-insensitive comparison. For example, "1abc" and "a-b" are rejected, and
            // "3dfield" passes.
            if (r.Match(deviceName).Success && (String.Compare(deviceName, m_3dFieldIdentifier, true) != 0))
            {
                errorString = Properties.Resources.ERR_DeviceNameInvalid;
                return false;
            }

            // The length check comes after the character check, so a name with bad characters
            // reports that error even if it is also too long. A 25-character name fails here, and
            // exactly 24 characters passes.
            if (deviceName.Length > 24)
            {
                errorString = Properties.Resources.ERR_DeviceNameTooLong;
                return false;
            }

            return true;
        }


        /// <summary>
        /// All device names, each device name is matched by the outer device pointer 
        /// in order to support defferent name modifications
        /// </summary>
        private readonly Dictionary<object, string> m_AllDeviceNames;
    }
}
