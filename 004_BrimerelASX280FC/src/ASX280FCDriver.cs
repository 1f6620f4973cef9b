/*
 * Loads an XML configuration from an embedded resource at construction, which the host can replace
 * through Configuration. Init parses it for the port, simulation and logging flags, creates the
 * main device, opens a dump file when logging is on, and then reads two optional tuning values
 * from the registry. Connect opens the serial link unless simulating, lets the device connect, and
 * then extends the link timeouts; Disconnect undoes this and waits for the device's worker thread.
 * The device and communication objects reach back through the internal properties for the link,
 * the flags, the workaround settings and DumpWithTime, which serializes log writes with a lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using Mivotor.Torrerix.DDK;
using Brimerel.ASX280FC.Properties;
using Microsoft.Win32;
using Mivotor.PhysicalUnits;
using System.IO.Ports;
using System.Reflection;
using System.Text;

namespace Brimerel.ASX280FC
{
    /// <summary>
    /// Driver for the ASX-280 fraction collector
    /// </summary>
    [DriverID("Brimerel.ASX280FC")]
    public class ASX280FCDriver : IDriver, IDriverSendReceive
    {
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE for the optional tuning values; each registry reader opens
        /// it separately.
        /// </summary>
        private const string ASX280FCRegistryKey = @"Software\Mivotor\Chromeleon\Drivers\ASX280FC";
        private const string KeyNameTypeOfWorkaroundCleaningDuplicatedReplies = "TypeOfWorkaroundCleaningDuplicatedReplies";
        private const string KeyNameDelayBeforeDiscardBuffersInMs = "DelayBeforeDiscardBuffersInMs";

        #region Members

        private IDDK m_DDK;
        private ASX280FCComm m_Comm;
        private string m_Configuration;
        private string m_ComPort;
        private bool m_SimulationMode;
        private bool m_EnableLogging;
        private ASX280FCDevice m_MainDevice;
        private ConfigurationParser m_ConfigParser;
        /// <summary>
        /// Set once in Init from the registry; it is None when the key or value is missing or
        /// unreadable, or holds an unknown number.
        /// </summary>
        private TypeOfWorkaround m_TypeOfWorkaroundCleaningDuplicatedReplies;
        /// <summary>
        /// Delay read once in Init from the registry; it is 0 when the value is absent or cannot be
        /// converted.
        /// </summary>
        private uint _delayBeforeDiscardBuffersInMs;
        #endregion

        /// <summary>
        /// If the resource is missing, m_Configuration stays null until the host sets
        /// Configuration. A read failure is traced and rethrown, so construction fails.
        /// </summary>
        public ASX280FCDriver()
        {
            // load the default configuration from the embedded resource
            Stream str = null;
            try
            {
                str = GetType().Assembly.GetManifestResourceStream("Brimerel.ASX280FC.DefaultConfig.xml");
                if (str != null)
                    using (var reader = new StreamReader(str))
                    {
                        m_Configuration = reader.ReadToEnd();
                    }
            }
            catch (Exception exp)
            {
                Trace.WriteLine(exp.Message);
                throw;
            }
            finally
            {
                // Closes the stream when the reader was never created; closing a stream the reader
                // already disposed has no further effect.
                if (str != null)
                    str.Close();
            }
        }

        #region IDriver members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the device, the link and the dump file and nulls each one, so a second call
        /// does nothing; with disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_MainDevice != null)
                {
                    m_MainDevice.Dispose();
                    m_MainDevice = null;
                }

                if (m_Comm != null)
                {
                    m_Comm.Dispose();
                    m_Comm = null;
                }

                if (m_debugFile != null)
                {
                    m_debugFile.Dispose();
                    m_debugFile = null;
                }
            }
        }

        /// <summary>
        /// Must run before Connect, which needs m_MainDevice and m_ComPort. The dump file is opened
        /// before the registry reads, so their DumpWithTime messages are recorded only when logging
        /// is on; otherwise DumpWithTime returns at once.
        /// </summary>
        public void Init(IDDK cmDDK)
        {
            m_DDK = cmDDK;

            // get settings from the configuration
            m_ConfigParser = new ConfigurationParser(m_Configuration);
            m_ComPort = m_ConfigParser.Parameter("Communication", "Port", "COM1");
            // Only the exact text "true" turns a flag on, so "True" or "1" leave it off.
            m_SimulationMode = (m_ConfigParser.Parameter("General", "SimulationMode", "false") == "true");
            m_EnableLogging = (m_ConfigParser.Parameter("General", "EnableLogging", "false") == "true");

            // Find the sub-devices in the configuration and create them
            m_MainDevice = new ASX280FCDevice(this);
            // The driver passes itself so the device can reach Comm, the flags and logging.
            m_MainDevice.Create(cmDDK, m_ConfigParser.GetDeviceName("Fraction Collector"), m_ConfigParser.GetMaximumNumberOfDetectionChannels("Fraction Collector"));
            if (m_EnableLogging)
            {
                CreateDumpFile();
            }

            this.m_TypeOfWorkaroundCleaningDuplicatedReplies = this.GetRegistryEnableWorkaroundCleaningDuplicatedReplies();
            _delayBeforeDiscardBuffersInMs = GetRegistryKeyNameDelayBeforeDiscardBuffersInMs();
        }

        public void Exit()
        {
        }

        /// <summary>
        /// In simulation mode no link is created and m_Comm stays null, so the device must connect
        /// without it. A failure from m_Comm.Connect is thrown with its reason as the message.
        /// </summary>
        public void Connect()
        {
            // the communication object
            if (!SimulationMode)
            {
                m_Comm = new ASX280FCComm(this, m_ComPort);

                string failureReason;
                if (!m_Comm.Connect(out failureReason))
                {
                    throw new Exception(failureReason);
                }
            }

            // let the sub-devices connect to the device

            if (!m_MainDevice.OnConnect())
            {
                // The failed link is closed and dropped before throwing, so the next Connect
                // builds a new communication object.
                if (m_Comm != null)
                    m_Comm.Disconnect();
                m_Comm = null;

                string failureReason = string.Format(CultureInfo.CurrentCulture, Resources.Connection_to_device_failed);
                throw new Exception(failureReason);
            }

            if (!SimulationMode && m_Comm != null)
            {
                // Timeouts are extended only after the device handshake has succeeded.
                m_Comm.ExtendWriteReadTimeouts();
            }
        }

        /// <summary>
        /// The device is told first, while the link is still open, then the link is closed. Join
        /// then blocks until the device's worker thread has ended.
        /// </summary>
        public void Disconnect()
        {
            // inform childs that we go offline
            m_MainDevice.OnDisconnect();

            // close the connection to the device

            if (!SimulationMode)
            {
                m_Comm.Disconnect();
            }

            if (m_MainDevice.m_WorkerThread != null)
                m_MainDevice.m_WorkerThread.Join();
        }

        public string Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                m_Configuration = value;
            }
        }

        /// <summary>
        /// Same teardown as Disconnect but without waiting for the worker thread, and it also
        /// reports the disconnect to the host through m_DDK.
        /// </summary>
        public void ErrorDisconnect()
        {
            m_MainDevice.OnDisconnect();
            m_Comm.Disconnect();
            m_DDK.Disconnect();
        }

        /// <summary>
        /// Maps the stored number to the enum, for example 2 gives SendAdditionalCommandAsIndicator
        /// and 5 gives None. Convert.ToInt32 accepts numbers or numeric strings; a non-numeric
        /// string throws, which the catch turns into None.
        /// </summary>
        private TypeOfWorkaround GetRegistryEnableWorkaroundCleaningDuplicatedReplies()
        {
            TypeOfWorkaround typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry;

            try
            {
                //this code reads local machine info
                RegistryKey rk = Registry.LocalMachine;
                RegistryKey sk = rk.OpenSubKey(@ASX280FCRegistryKey);
                if (sk == null)
                {
                    DumpWithTime("registryKey == null");
                    //IF no info is found, defaults to TypeOfWorkaround.None value
                    typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.None;
                    return typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry;
                }

                var keyValue = sk.GetValue(KeyNameTypeOfWorkaroundCleaningDuplicatedReplies);
                if (keyValue == null)
                {
                    DumpWithTime("keyValue == null");
                    //IF no info is found, defaults to TypeOfWorkaround.None value
                    typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.None;
                    return typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry;
                }
                // Invariant culture makes a string value parse the same on every system locale.
                int typeOfWorkaroundCleaningDuplicatedReplies = Convert.ToInt32(keyValue, CultureInfo.InvariantCulture);
                DumpWithTime("TypeOfWorkaroundCleaningDuplicatedReplies = " + typeOfWorkaroundCleaningDuplicatedReplies);

                switch (typeOfWorkaroundCleaningDuplicatedReplies)
                {
                    case (int)TypeOfWorkaround.DiscardBuffersAndMiniDelay:
                        typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.DiscardBuffersAndMiniDelay;
                        break;
                    case (int)TypeOfWorkaround.SendAdditionalCommandAsIndicator:
                        typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.SendAdditionalCommandAsIndicator;
                        break;
                    default:
                        typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.None;
                        break;
                }
            }
            catch (Exception exp)
            {
                DumpWithTime("Failed to read data from registry. Exp msg: {0}, stack trace: {1}", exp.Message, exp.StackTrace);
                typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry = TypeOfWorkaround.None;
            }

            return typeOfWorkaroundCleaningDuplicatedRepliesFromRegistry;
        }

        /// <summary>
        /// Returns the stored delay in milliseconds, or 0 when the key or value is missing. A
        /// negative or non-numeric value makes Convert.ToUInt32 throw, and the catch also returns
        /// 0.
        /// </summary>
        private uint GetRegistryKeyNameDelayBeforeDiscardBuffersInMs()
        {
            try
            {
                //this code reads local machine info
                RegistryKey rk = Registry.LocalMachine;
                RegistryKey sk = rk.OpenSubKey(@ASX280FCRegistryKey);
                if (sk == null)
                {
                    DumpWithTime("registryKey == null");
                    //IF no info is found, defaults to this value
                    return 0;
                }

                var keyValue = sk.GetValue(KeyNameDelayBeforeDiscardBuffersInMs);
                if (keyValue == null)
                {
                    DumpWithTime("keyValue == null");
                    //IF no info is found, defaults to this value
                    return 0;
                }
                
                uint keyNameDelayBeforeDiscardBuffersInMs = Convert.ToUInt32(keyValue, CultureInfo.InvariantCulture);
                DumpWithTime("DelayBeforeDiscardBuffersInMs = " + keyNameDelayBeforeDiscardBuffersInMs);
                return keyNameDelayBeforeDiscardBuffersInMs;
            }
            catch (Exception exp)
            {
                DumpWithTime("Failed to read data from registry. Exp msg: {0}, stack trace: {1}", exp.Message, exp.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Handle commands from PS.
        /// </summary>
        /// <param name="ddk">Instance of IDDK</param>
        /// <param name="inputString">Input string from PS</param>
        /// <param name="outputString">Output string from F/W</param>
        public void OnSendReceive(IDDK ddk, string inputString, out string outputString)
        {
            // Any command other than ListComPorts leaves the reply empty.
            outputString = string.Empty;

            // Parse input
            string[] mBlocks = inputString.Split(new[] { '#' });

            // What should we do?
            switch (mBlocks[0])
            {
                case "ListComPorts":
                    outputString = ListComPorts();
                    break;
                default:
                    // No valid command
                    break;
            }
        }

        /// <summary>
        /// All com ports, which are available on the system.
        /// </summary>
        /// <returns>All com ports of th system, or empty string, if no com port exists.</returns>
        private static string ListComPorts()
        {
            // For example, ports COM1 and COM3 give "COM1#COM3"; TrimEnd drops the separator after
            // the last name.
            string[] portNames = SerialPort.GetPortNames();

            if (portNames.Length == 0)
                return string.Empty;

            var mResult = string.Empty;
            foreach (var item in portNames)
            {
                mResult = mResult + item + '#';
            }
            return mResult.TrimEnd('#');
        }
        #endregion

        #region Internal members

        public IDDK DDK
        {
            get { return m_DDK; }
        }

        internal ASX280FCDevice MainDevice
        {
            get { return m_MainDevice; }
        }

        internal ASX280FCComm Comm
        {
            get { return m_Comm; }
        }

        internal bool SimulationMode
        {
            get { return m_SimulationMode; }
        }

        internal bool EnableLogging
        {
            get { return m_EnableLogging; }
        }

        internal TypeOfWorkaround TypeOfWorkaroundCleaningDuplicatedReplies
        {
            get { return m_TypeOfWorkaroundCleaningDuplicatedReplies; }
        }

        internal uint DelayBeforeDiscardBuffersInMs
        {
            get { return _delayBeforeDiscardBuffersInMs; }
        }

        /// <summary>
        /// Serializes writes to m_debugFile from concurrent callers of DumpWithTime.
        /// </summary>
        private readonly object m_DumpFileLock = new object();
        private StreamWriter m_debugFile;

        /// <summary>
        /// Opens the log only once, returning if it is already open. The file goes next to the
        /// driver assembly and FileShare.Read lets other processes read it while it is written. If
        /// the directory cannot be found, no file is created and logging stays silently off.
        /// </summary>
        private void CreateDumpFile()
        {
            if (m_debugFile != null)
            {
                return;
            }

            var driverDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The name has the form "ASX280FCdd-MM-yyyy_HH_mm_<guid>.dmp". ':' is the culture's time
            // separator and is not allowed in Windows file names. '.' and '/' are replaced for the
            // same reason. The GUID suffix gives each driver instance its own file, even when
            // several are created in the same minute.
            var mDumpFileName = "ASX280FC" + DateTime.Now.ToString("dd-MM-yyyy") + "_" + DateTime.Now.ToString("HH:mm");
            mDumpFileName = mDumpFileName.Replace(":", "_");
            mDumpFileName = mDumpFileName.Replace(".", "_");
            mDumpFileName = mDumpFileName.Replace("/", "_");
            mDumpFileName += "_" + Guid.NewGuid().ToString("N") + ".dmp";
            if (driverDirectory != null)
            {
                var fileName = Path.Combine(driverDirectory, mDumpFileName);
                var debugFileStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                m_debugFile = new StreamWriter(debugFileStream);
            }

            if (m_debugFile != null)
            {
                m_debugFile.WriteLine("======================================================================");
                // Header that marks the start of each driver instance in the log.
                m_debugFile.WriteLine("Driver created at " + DateTime.Now + " " + DateTime.Now.Millisecond);
                m_debugFile.WriteLine("");
            }
        }

        private void CloseDumpFile()
        {
            if (m_debugFile != null)
            {
                m_debugFile.Flush();
                m_debugFile.Close();
                m_debugFile = null;
            }
        }

        /// <summary>
        /// Writes "timestamp millis&lt;TAB&gt;message" and flushes after each line, so the entries
        /// written so far stay in the file if the process ends. The message is formatted only when
        /// arguments are given, so a line like "{x}" with no arguments is written as it stands. Any
        /// write or format error goes to Trace and is never thrown to the caller.
        /// </summary>
        internal void DumpWithTime(string line, params object[] args)
        {
            if (m_debugFile == null)
            {
                return;
            }

            try
            {
                lock (m_DumpFileLock)
                {
                    StringBuilder sb = new StringBuilder();
                    DateTime now = DateTime.Now;
                    // The invariant timestamp has only whole seconds, so the milliseconds are
                    // added as a separate field.
                    sb.Append(now.ToString(CultureInfo.InvariantCulture));
                    sb.Append(" ");
                    sb.Append(now.Millisecond.ToString(CultureInfo.InvariantCulture));
                    sb.Append("\t");
                    if (args.Length > 0)
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture, line, args);
                    }
                    else
                    {
                        sb.Append(line);
                    }

                    m_debugFile.WriteLine(sb.ToString());
                    m_debugFile.Flush();
                }
            }
            catch (Exception exp)
            {
                Trace.WriteLine(
                    string.Format(CultureInfo.InvariantCulture, "Exp message: {0}{1}{2}", exp.Message,
                    Environment.NewLine, exp.StackTrace));
            }
        }

        /// <summary>
        /// The numeric values are the integers stored under the registry value
        /// TypeOfWorkaroundCleaningDuplicatedReplies.
        /// </summary>
        internal enum TypeOfWorkaround
        {
            None = 0,
            DiscardBuffersAndMiniDelay = 1,
            SendAdditionalCommandAsIndicator = 2
        }
        #endregion
    }
}
