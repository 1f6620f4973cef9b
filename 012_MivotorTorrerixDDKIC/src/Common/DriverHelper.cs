namespace Mivotor.Torrerix.DDK.IC.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Text;
    using System.Text.RegularExpressions;
    using Mivotor.Torrerix.DDK.IC.Common.Communication;
    using Mivotor.Torrerix.DDK.IC.Common.Properties;
    using Mivotor.Torrerix.Symbols;
    using AuditLevel = Mivotor.Torrerix.Symbols.AuditLevel;

    /// <summary>
    /// Static helpers shared by the instrument modules: error text, property creation, struct
    /// marshaling, serial number checks, debug logging and pre-run shared state.
    /// </summary>
    public static class DriverHelper
    {
        #region Fields
        public static readonly string VirtualPump = "VirtualPump";
        public static readonly string MaxFlowRate = "MaxFlowRate";
        public static readonly string AllowEG2Boards = "AllowEGC2Boards";
        public static readonly string DebugText = "[Debug]: ";
        /// <summary>
        /// Matches any character that is not a digit, whitespace, '+' or '$', because those four
        /// sit inside the character class. A serial number is rejected when this finds even one
        /// such character.
        /// </summary>
        private static readonly Regex s_SerialNoPattern = new Regex(@"[^\d\s+$]");
        /// <summary>
        /// Debug output uses the same audit level that CreateSetSerialNumberProperty and
        /// CreateHardwarePresenceProperty give their properties.
        /// </summary>
        private static readonly AuditLevel s_DebugLogLevel = CommonConstants.ProtData;
        #endregion

        /// <summary>
        /// get the string which describe the error
        /// response to the responseError
        /// </summary>
        /// <param name="responseError">firmware response error</param>
        /// <returns>error message</returns>
        public static string GetErrorMessage(ResponseError responseError)
        {
            // Every case overwrites this value, so the empty string is never returned.
            string result = string.Empty;

            switch (responseError)
            {
                case ResponseError.InvalidParameter:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.InvalidParameter);
                    break;
                case ResponseError.UnknownCommand:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.UnknownCommand);
                    break;
                case ResponseError.ModuleInDirectControl:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.ModuleIsInDirectControl);
                    break;
                case ResponseError.DiagnosticIsRunning:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.DiagnosticIsRunning);
                    break;
                case ResponseError.CalibrationIsRunning:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.CalibrationIsRunning);
                    break;
                case ResponseError.CRCChecksumFailed:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.CRCChecksumFailed);
                    break;
                case ResponseError.ResynchronizationOccurred:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.ResynchronizationOccurred);
                    break;
                case ResponseError.CommunicationBufferOverflowed:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.CommunicationBufferOverflowed);
                    break;
                case ResponseError.HardwareNotInstalled:
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.HardwareNotInstalled);
                    break;
                default:
                    // Unmapped codes reuse the UnknownCommand text and pass the code as an
                    // argument. The code only shows in the message if that resource has a
                    // placeholder for it.
                    result = string.Format(CultureInfo.CurrentCulture, Properties.Error.UnknownCommand, responseError);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Ananlog:  how many ananlogout channels is checked count
        /// </summary>
        /// <param name="configManager"></param>
        /// <param name="detectorNodes"></param>
        /// <param name="analogOutNode">ananlog node config</param>
        /// <param name="errorMessage"></param>
        public static int GetAnalogOutSourceCount(ConfigManager configManager, ConfigNode[] detectorNodes, ConfigNode analogOutNode, out string errorMessage)
        {
            // configManager is not checked here, so a null manager fails on the first IsChecked
            // call.
            if (detectorNodes == null)
            {
                throw new ArgumentNullException("detectorNodes");
            }

            errorMessage = string.Empty;
            StringBuilder sbMsg = new StringBuilder();
            int count = 0;
            foreach (ConfigNode node in detectorNodes)
            {
                // A channel counts only when the detector itself and its analog output option are
                // both checked.
                bool bCheckedChannel = configManager.IsChecked(ConfigNode.Detectors, node) && configManager.IsChecked(ConfigNode.Detectors, node, analogOutNode);
                if (bCheckedChannel)
                {
                    count += 1;
                    sbMsg.Append(node.ToString() + ", ");
                }
            }

            // More than one source is an error. The message lists them, for example "CD1, CD2"
            // after the trailing ", " is removed.
            if (count > 1)
            {
                // Removes the separator left after the last name. This is only reached when count
                // > 1, so the builder always holds at least ", ".
                sbMsg.Remove(sbMsg.Length - 2, 2);
                errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.MultipleAnanlogOutSource, sbMsg);
            }
            else if (count == 0)
            {
                // Exactly one source leaves errorMessage empty, and that is the only result with
                // no error text.
                errorMessage = Resources.NoAnanlogOutSource;
            }

            return count;
        }

        /// <summary>
        /// Get GetPhysicalPressureUnitType from pressureUnitType
        /// </summary>
        /// <param name="pressureUnitType">pressure unit</param>
        /// <returns>PhysicalPressureUnitType</returns>
        public static string GetConfigPressureUnitType(PressureUnitType pressureUnitType)
        {
            return CmHelpers.UnitConversionEx.PhysUnitName(SharedHelper.GetPhysicalPressureUnitType(pressureUnitType));
        }

        #region Serialization of Structures
        /// <summary>
        /// Convert from structure to byte array
        /// </summary>
        /// <typeparam name="T">structure type</typeparam>
        /// <param name="structure">structure instance</param>
        /// <returns>return properties value in byte array</returns>
        internal static byte[] StructToBytes<T>(object structure) where T : struct, ITransmittable
        {
            if (structure == null)
            {
                throw new ArgumentNullException("structure");
            }

            // create new byte array with the struct size in it
            // and allocate some space for it
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Passing false skips freeing old data in the buffer. That data is uninitialized
                // here, because AllocHGlobal does not zero the memory.
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                // Unmanaged memory is released even when marshaling throws.
                Marshal.FreeHGlobal(buffer);
            }

            return bytes;
        }

        /// <summary>
        /// convert object from bytes array
        /// psuedo-serialization
        /// </summary>
        /// <typeparam name="T">To Request Status Struct Information</typeparam>
        /// <param name="bytes">Status Struct response byte array</param>
        /// <returns>return the T type object</returns>
        internal static T BytesToStruct<T>(byte[] bytes) where T : struct, ITransmittable
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            // Pinning keeps the array from moving while PtrToStructure reads it. The array must be
            // at least Marshal.SizeOf(T) bytes long, because no length check is done.
            GCHandle buffer = GCHandle.Alloc(bytes, GCHandleType.Pinned);

            try
            {
                return (T)Marshal.PtrToStructure(buffer.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                // The pin is released even when marshaling throws.
                buffer.Free();
            }
        }
        #endregion

        #region Symbols Merged methods

        #region Create symbols method
        /// <summary>
        /// Create Named Value Int Property merged code
        /// </summary>
        /// <param name="ddk">DDK instance</param>
        /// <param name="device">device instance</param>
        /// <param name="propertyName">property name</param>
        /// <param name="helpMessage">help message</param>
        /// <param name="list">list instance</param>
        /// <returns>Int Property instance</returns>>
        public static IIntProperty CreateNamedValueIntProperty(this IDDK ddk, IDevice device, string propertyName, string helpMessage, IEnumerable<string> list)
        {
            // get an int type with named values and a range that covers them
            return DriverHelper.CreateNamedValueIntPropertyFromList(ddk, device, propertyName, helpMessage, list, string.Empty);
        }

        public static IIntProperty CreateNamedValueIntProperty(this IDDK ddk, IDevice device, string propertyName, string helpMessage, IEnumerable<string> list, string unit)
        {
            // get an int type with named values and a range that covers them
            return DriverHelper.CreateNamedValueIntPropertyFromList(ddk, device, propertyName, helpMessage, list, unit);
        }

        /// <summary>
        /// Create a IintProperty in Struct, name is propertyName, from enum type named values
        /// </summary>
        /// <param name="ddk">ddk instance</param>
        /// <param name="structure">the structure instance</param>
        /// <param name="propertyName">the string name of Int Property</param>
        /// <param name="helpMessage">The help message</param>
        /// <param name="enumerateType">the enumerate Type </param>
        /// <returns>the Int property</returns>
        public static IIntProperty CreateNamedValueIntProperty(this IDDK ddk, IStruct structure, string propertyName, string helpMessage, Type enumerateType)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (structure == null)
            {
                throw new ArgumentNullException("structure");
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(helpMessage))
            {
                throw new ArgumentNullException("helpMessage");
            }

            // enumerateType is not null-checked, so passing null fails here with a
            // NullReferenceException.
            if (!enumerateType.IsEnum)
            {
                throw new InvalidOperationException("need to pass enum type");
            }

            return structure.CreateProperty(propertyName, helpMessage, DriverHelper.CreateNamedValueIntType(ddk, enumerateType));
        }

        /// <summary>
        /// Create property with enumeration type named values
        /// </summary>
        /// <param name="ddk">Instance of DDK</param>
        /// <param name="device">Instance of device</param>
        /// <param name="propertyName">Propreeper name</param>
        /// <param name="helpMessage">help message</param>
        /// <param name="enumerateType">enumeration type</param>
        /// <returns>return int property</returns>
        public static IIntProperty CreateNamedValueIntProperty(this IDDK ddk, IDevice device, string propertyName, string helpMessage, Type enumerateType)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(helpMessage))
            {
                throw new ArgumentNullException("helpMessage");
            }

            if (!enumerateType.IsEnum)
            {
                throw new InvalidOperationException("need to pass enum type");
            }

            return device.CreateProperty(propertyName, helpMessage, DriverHelper.CreateNamedValueIntType(ddk, enumerateType));
        }

        /// <summary>
        /// Crete a int type from enumerate type's named values
        /// </summary>
        /// <param name="ddk">ddk instance</param>
        /// <param name="enumerateType">enum type</param>
        /// <returns>Int Type</returns>
        public static ITypeInt CreateNamedValueIntType(IDDK ddk, Type enumerateType)
        {
            // get an int type with named values and a range that covers them
            ITypeInt type = ddk.CreateInt(enumerateType.GetEnumValues().Cast<int>().Min(), enumerateType.GetEnumValues().Cast<int>().Max());

            // Each value is cast to int, so the enum must have int as its underlying type.
            foreach (int value in enumerateType.GetEnumValues())
            {
                type.AddNamedValue(enumerateType.GetEnumName(value), value);
            }

            return type;
        }

        public static ITypeInt CreateNamedValueIntType(IDDK ddk, IEnumerable<string> list, string unit)
        {
            // get an int type named values - start with 0 as index
            ITypeInt type = ddk.CreateInt(0, list.Count() - 1);
            type.Unit = unit;

            // Count() and ElementAt() walk the enumerable again on every pass, so a lazy sequence
            // is enumerated many times. The sequence must give the same items each time.
            for (int i = 0; i < list.Count(); i++)
            {
                type.AddNamedValue(list.ElementAt(i), i);
            }

            // can only set once the names are complete
            type.NamedValuesOnly = true;

            return type;
        }

        public static IDoubleProperty CreateLegalValuesDoubleProperty(IDDK ddk, IDevice device, string name, string helpMessage, double[] valuesArray, int digits, string unit)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            // An empty array is reported with ArgumentNullException, not ArgumentException.
            if (valuesArray == null || valuesArray.Count() < 1)
            {
                throw new ArgumentNullException("valuesArray");
            }

            // These start at the opposite extremes so the first element always replaces both. For
            // {0.5, 1, 2} the range is 0.5 to 2.
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (var e in valuesArray)
            {
                var value = (double)e;
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }

            var typeDouble = ddk.CreateDouble(min, max, digits);
            // Only these exact values are accepted. The min and max above only give the outer
            // bounds.
            typeDouble.LegalValues = valuesArray;
            typeDouble.Unit = unit;
            return device.CreateProperty(name, helpMessage, typeDouble);
        }

        public static IStringProperty CreateSetSerialNumberProperty(IDDK ddk, IDevice device)
        {
            return DriverHelper.CreateSetSerialNumberProperty(ddk, device, CommonStringId.SetSerialNo.ToString());
        }

        public static IStringProperty CreateSetSerialNumberProperty(IDDK ddk, IDevice device, string name)
        {
            return DriverHelper.CreateSetSerialNumberProperty(ddk, device, name, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.SetSerialNumber);
        }

        public static IStringProperty CreateSetSerialNumberProperty(IDDK ddk, IDevice device, string name, string helpId)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            IStringProperty stringProperty = null;
            // The length 32 matches the length FirmwareString treats as a serial number.
            stringProperty = device.CreateProperty(name, helpId, ddk.CreateString(32));
            stringProperty.Writeable = true;
            stringProperty.AuditLevel = CommonConstants.ProtData;
            return stringProperty;
        }

        #endregion

        #region property simple related methods
        /// <summary>
        /// simply using arguments to update property
        /// </summary>
        /// <param name="arguments">SetPropertyEventArgs</param>
        public static void SimplyUpdateProperty(this SetPropertyEventArgs arguments)
        {
            SetIntPropertyEventArgs intArguments = arguments as SetIntPropertyEventArgs;
            if (intArguments != null)
            {
                ((IIntProperty)intArguments.Property).Update(intArguments.NewValue);
                
                return;
            }

            SetDoublePropertyEventArgs doubleArguments = arguments as SetDoublePropertyEventArgs;
            if (doubleArguments != null)
            {
                ((IDoubleProperty)doubleArguments.Property).Update(doubleArguments.NewValue);
                
                return;
            }

            SetStringPropertyEventArgs stringArguments = arguments as SetStringPropertyEventArgs;
            if (stringArguments != null)
            {
                ((IStringProperty)stringArguments.Property).Update(stringArguments.NewValue);
                
                return;
            }
        }
        #endregion

        #endregion

        #region Firmware status response helper
        /// <summary>
        /// Get struct size information
        /// </summary>
        /// <param name="dataType">structure type</param>
        /// <returns>size information</returns>
        internal static int GetSize(Type dataType)
        {
            return Marshal.SizeOf(dataType);
        }

        /// <summary>
        /// Get the size of firmware command or response structure
        /// </summary>
        /// <typeparam name="TFirmwareType">structure type</typeparam>
        /// <returns>size of the structure</returns>
        public static int GetTransmitSize<TFirmwareType>()
        {
            // Transmittable types report their own Size, which can differ from the marshaled size.
            // Other types fall back to Marshal.SizeOf.
            if (typeof(ITransmittable).IsAssignableFrom(typeof(TFirmwareType)))
            {
                // For a value type this is always non-null. A reference type needs a public
                // parameterless constructor.
                ITransmittable transData = (ITransmittable)Activator.CreateInstance<TFirmwareType>();

                if (transData != null)
                {
                    return transData.Size;
                }
            }

            return GetSize(typeof(TFirmwareType));
        }
        #endregion

        #region Boolean Helpers
        /// <summary>
        /// convert string into bool
        /// </summary>
        /// <param name="value">input string</param>
        /// <returns>bool value</returns>
        public static bool IsTrue(string value)
        {
            bool result;
            // Null, empty and anything other than "true" or "false" in any letter case give false.
            if (!bool.TryParse(value, out result))
            {
                result = false;
            }

            return result;
        }
        #endregion

        #region Logging APIs

        /// <summary>
        /// Log data to Chromeleon
        /// </summary>
        /// <param name="ddk">The DDK instance.</param>
        /// <param name="format">The format string.</param>
        /// <param name="args">The format arguments.</param>
        [Conditional("DEBUG")]
        public static void DebugLog(IDDK ddk, string format, params object[] args)
        {
            // This overload ignores a null ddk without notice, while the device overloads throw.
            if (ddk != null)
            {
                // Invariant culture keeps debug log text the same on every machine locale.
                string message = string.Format(CultureInfo.InvariantCulture, format, args);
                ddk.AuditMessage(s_DebugLogLevel, DebugText + message);
            }
        }

        /// <summary>
        /// Log data to Chromeleon
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="format">The format string.</param>
        /// <param name="args">The format arguments.</param>
        [Conditional("DEBUG")]
        public static void DebugLog(this IDevice device, string format, params object[] args)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            string message = string.Format(CultureInfo.InvariantCulture, format, args);
            device.AuditMessage(s_DebugLogLevel, DebugText + message);
        }

        /// <summary>
        /// Log data to Chromeleon
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="message">The message.</param>
        [Conditional("DEBUG")]
        public static void DebugLog(this IDevice device, string message)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            device.AuditMessage(s_DebugLogLevel, DebugText + message);
        }
        #endregion

        #region General Symbol method
        public static bool IsValidSerialNo(IDevice device, string serialNo)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (serialNo == null)
            {
                throw new ArgumentNullException("serialNo");
            }

            // The valid length is 1 to 32, the same as the serial number property length. Failures
            // are logged on the device, not thrown.
            if (serialNo.Length > 0 && serialNo.Length <= 32)
            {
                if (s_SerialNoPattern.IsMatch(serialNo))
                {
                    device.AuditMessage(AuditLevel.Error, Resources.InvalidSerialNo);
                    return false;
                }

                return true;
            }

            device.AuditMessage(AuditLevel.Error, Resources.InvalidSerialNoLength);
            return false;
        }

        public static void PreflightSetSerialNo(IDevice device, SetPropertyEventArgs arguments)
        {
            SetStringPropertyEventArgs stringArguments = arguments as SetStringPropertyEventArgs;
            if (stringArguments != null)
            {
                // The result is discarded, so an invalid serial number only causes an audit error
                // and the write is not blocked here.
                IsValidSerialNo(device, stringArguments.NewValue);
            }
            else
            {
                throw new InvalidOperationException("The arguments type should be SetStringPropertyEventArgs");
            }
        }
        #endregion

        #region Preflight related methods
        public static void SetPreflightCellControl(this IRunContext runContext, ConfigNode detectorNode, int? cellControl)
        {
            // The first call on a run context creates and attaches the shared parameters. Later
            // callers on the same context see the same instance.
            PreflightSharedParameters preflightSharedParameters = DriverHelper.GetPreflightSharedParameters(runContext);
            // Null only when CustomData already holds an object of some other type. In that case
            // nothing is stored.
            if (preflightSharedParameters != null)
            {
                preflightSharedParameters.CellControls[detectorNode] = cellControl;
            }
        }

        public static int? GetPreflightCellControl(this IRunContext runContext, ConfigNode detectorNode)
        {
            PreflightSharedParameters preflightSharedParameters = DriverHelper.GetPreflightSharedParameters(runContext);
            int? result = null;
            // A missing key and a stored null both give null.
            if (preflightSharedParameters != null && preflightSharedParameters.CellControls.ContainsKey(detectorNode))
            {
                result = preflightSharedParameters.CellControls[detectorNode];
            }

            return result;
        }

        public static void SetPumpFlowPortPreflightFlow(IPumpFlowPort_User pumpFlowPortUser, IRunContext runContext)
        {
            if (pumpFlowPortUser != null)
            {
                DriverHelper.SetPumpFlowPortPreflightFlow(pumpFlowPortUser, runContext, pumpFlowPortUser.GetFlowRate());
            }
        }

        public static void SetPumpFlowPortPreflightFlow(IPumpFlowPort_User pumpFlowPortUser, IRunContext runContext, float? flow)
        {
            PreflightSharedParameters preflightSharedParameters = DriverHelper.GetPreflightSharedParameters(runContext);
            if (preflightSharedParameters != null && pumpFlowPortUser != null)
            {
                preflightSharedParameters.Flow = flow;
                // A null flow compares as not greater than 0, so both null and 0 give Off.
                preflightSharedParameters.Mode = (int?)((flow > 0) ? CommonConstants.On : CommonConstants.Off);
            }
        }

        /// <summary>
        /// A virtual pump always passes. For a real pump the flow must be above 0, and in manual
        /// runs the mode must also be On.
        /// </summary>
        public static bool PreflightPumpOn(IRunContext runContext, bool virtualPummp)
        {
            if (virtualPummp)
            {
                return true;
            }

            // This reads CustomData without creating it, so a context with no shared parameters
            // yet means no flow.
            PreflightSharedParameters preflightSharedParameters = runContext.CustomData as PreflightSharedParameters;
            bool isFlowSet = preflightSharedParameters != null ? preflightSharedParameters.Flow > 0 : false;
            if (runContext.IsManual)
            {
                // isFlowSet is true only when preflightSharedParameters is non-null, so the &&
                // keeps Mode from being read on null.
                return isFlowSet && preflightSharedParameters.Mode == CommonConstants.On;
            }
            else
            {
                return isFlowSet;
            }
        }
        #endregion

        #region Helper functions for Property Level symbol
        /// <summary>
        /// Create a device Read only string symbol
        /// </summary>
        /// <param name="ddk">current device driver</param>
        /// <param name="device">device instance</param>
        /// <param name="name">string property name</param>
        /// <param name="helpMessage">string help Message</param>
        /// <param name="data">property data</param>
        /// <param name="length">property value length</param>
        /// <param name="level">property audit level</param>
        /// <returns>the string property</returns>
        public static IStringProperty AddReadOnlyStringSymbol(this IDDK ddk, IDevice device, string name, string helpMessage, string data, int length, AuditLevel level)
        {
            // ddk and device are not checked. data is written at once, so it should fit within
            // length.
            IStringProperty roSymbProperty = device.CreateProperty(name, helpMessage, ddk.CreateString(length));

            roSymbProperty.AuditLevel = level;
            roSymbProperty.Update(data);

            return roSymbProperty;
        }
        #endregion

        #region Helper methods for Flow Module

        /// <summary>
        /// Throw device not found exception
        /// </summary>
        /// <param name="serialNumber">serial number of the device</param>
        /// <param name="usbAddress">usb address and port number string</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "usbAddress has been checked right above")]
        public static void ThrowDeviceNotFoundException(string serialNumber, string usbAddress)
        {
            if (serialNumber == null)
            {
                throw new ArgumentNullException("serialNumber");
            }

            if (usbAddress == null)
            {
                throw new ArgumentNullException("usbAddress");
            }

            string message = string.Format(CultureInfo.CurrentCulture, Resources.DeviceNotFound, serialNumber, usbAddress);
            throw new CommunicationException(message);
        }

        /// <summary>
        /// Get the Olympic-style average of the given values
        /// </summary>
        /// <param name="values">Values</param>
        /// <returns>Average</returns>
        public static double OlympicAverage(IList<double> values)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (values.Count == 0)
            {
                return 0;
            }

            double max = values.Max();
            double min = values.Min();
            double sum = values.Sum();
            double result = 0;
            if (values.Count > 3)
            {
                result = (sum - min - max) / (values.Count - 2);
            }
            else if (values.Count > 0)
            {
                result = sum / values.Count;
            }

            return result;
        }
        #endregion

        #region Helper method for create hardware presence ReadOnly Int Property

        /// <summary>
        /// Overload for CreateHardwarePresenceProperty
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="name">name of hardware presence</param>
        /// <param name="helpText">hardware presence help text</param>
        /// <param name="level">property audit level</param>
        /// <returns>return a ReadLevel Int Property</returns>
        public static IIntProperty CreateHardwarePresenceProperty(IDevice device, string name, string helpText, AuditLevel level)
        {
            // The first text names the false state (not installed) and the second names the true
            // state (installed).
            IIntProperty intSymbol = device.CreateBooleanProperty(name, helpText, CommonConstants.InstallState.Not_Installed.ToString(), CommonConstants.InstallState.Installed.ToString());
            intSymbol.AuditLevel = level;

           
            return intSymbol;
        }

        /// <summary>
        /// Overload of CreateHardwarePresenceProperty 
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="name">hardware presence quick display name</param>
        /// <returns>Int Symbol</returns>
        public static IIntProperty CreateHardwarePresenceProperty(IDevice device, string name)
        {
            return DriverHelper.CreateHardwarePresenceProperty(device, name, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.InstalledOption, CommonConstants.ProtData);
        }

        /// <summary>
        /// Overload of CreateHardwarePresenceProperty
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="name">hardware presence quick display name</param>
        /// <param name="level"> AuditLevel</param>
        /// <returns>Int Symbol</returns>
        public static IIntProperty CreateHardwarePresenceProperty(IDevice device, string name, AuditLevel level)
        {
            return DriverHelper.CreateHardwarePresenceProperty(device, name, Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.InstalledOption, level);
        }
        /// <summary>
        /// Overload of CreateHardwarePresenceProperty 
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="name">hardware presence quick display name</param>
        /// <param name="helpId">help id</param>
        /// <returns>Int Symbol</returns>
        public static IIntProperty CreateHardwarePresenceProperty(IDevice device, string name, string helpId)
        {
            return DriverHelper.CreateHardwarePresenceProperty(device, name, helpId, CommonConstants.ProtData);
        }

        #endregion

        public static void ArgumentsMismatchError(IProperty property, Type firmwareDataType)
        {
            // property is dereferenced without a check, so a null property throws a
            // NullReferenceException.
            string errorMessage = string.Format(CultureInfo.CurrentCulture, "Property {0} and type {1} mismatches. Please check passed parameters.", (property).Name, firmwareDataType.ToString());
            (property).LogError(errorMessage);
        }

        /// <summary>
        /// Get version string
        /// </summary>
        /// <param name="major">Major version</param>
        /// <param name="minor">Minor version</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>Version string in the format Major.Minor.Build</returns>
        public static string GetVersion(int major, int minor, int buildNumber)
        {
            // Version throws when any part is negative. For example 2, 1, 45 gives "2.1.45".
            return new Version(major, minor, buildNumber).ToString();
        }

        #region Private Helper Implementation
        /// <summary>
        /// Create Named Value Int Property
        /// </summary>
        /// <param name="ddk">DDK instance</param>
        /// <param name="device">device instance</param>
        /// <param name="propertyName">property name</param>
        /// <param name="helpMessage">help message</param>
        /// <param name="list">new value list</param>
        /// <param name="unit">unit of the property</param>
        /// <returns>Int Property instance</returns>>
        private static IIntProperty CreateNamedValueIntPropertyFromList(IDDK ddk, IDevice device, string propertyName, string helpMessage, IEnumerable<string> list, string unit)
        {
            if (ddk == null)
            {
                throw new ArgumentNullException("ddk");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (string.IsNullOrEmpty(helpMessage))
            {
                throw new ArgumentNullException("helpMessage");
            }

            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            return device.CreateProperty(propertyName, helpMessage, DriverHelper.CreateNamedValueIntType(ddk, list, unit));
        }

        private static PreflightSharedParameters GetPreflightSharedParameters(IRunContext runContext)
        {
            PreflightSharedParameters preflightSharedParameters;

            // Only a null CustomData is replaced. An existing object of another type gives null,
            // not an overwrite.
            if (runContext.CustomData == null)
            {
                preflightSharedParameters = new PreflightSharedParameters();
                runContext.CustomData = preflightSharedParameters;
            }
            else
            {
                preflightSharedParameters = runContext.CustomData as PreflightSharedParameters;
            }

            return preflightSharedParameters;
        }

        #endregion
    }
}
