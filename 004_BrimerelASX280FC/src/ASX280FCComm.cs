using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using Mivotor.Torrerix.Symbols;
using Brimerel.ASX280FC.Properties;

namespace Brimerel.ASX280FC
{
    /// <summary>
    /// Class to handle Communication via Serial Port with final Device of family ASX280FC
    /// </summary>
    internal class ASX280FCComm : IDisposable
    {
        #region Private members
        /// <summary>
        /// Shared signature of DiscardBuffersSimple and DiscardBuffersExtended, so
        /// SendReceiveNormal can take either one.
        /// </summary>
        private delegate void DelegateDiscardBuffers(uint delayInMs);

        private const string CR = "\r";
        private const string FL = "\n";
        private const int BaudRate = 9600;
        private const int DataBits = 8;
        private const int ReadTimeoutValueMilliSec = 3000;
        private const int WriteTimeoutValueMilliSec = 500;

        /// <summary>
        /// The retry loops use &lt;=, so 1 means two attempts.
        /// </summary>
        private const byte MaxRetries = 1;
        private const byte MaxRetriesForTimeOut = 1;

        private readonly ASX280FCDriver m_Driver;
        private SerialPort m_SerialPort;
        readonly object lockSerialPortInUse = new object();

        /// <summary>
        /// Lines starting with this prefix are treated as replies to "VER" and are told apart from
        /// replies to other commands.
        /// </summary>
        readonly String VERReplyPrefix = "Cetac Technologies";

        public ASX280FCComm(ASX280FCDriver driver, string comPort)
        {
            m_Driver = driver;
            m_SerialPort = new SerialPort(comPort, BaudRate, Parity.None, DataBits, StopBits.One);
            m_SerialPort.Handshake = Handshake.XOnXOff;
            // Short read timeout until ExtendWriteReadTimeouts raises it to 3000 ms. The write
            // timeout stays 500 ms throughout.
            m_SerialPort.ReadTimeout = 700;
            m_SerialPort.WriteTimeout = WriteTimeoutValueMilliSec;
        }

        #endregion

        protected ASX280FCDriver Driver
        {
            get { return m_Driver; }
        }

        #region IDisposable implementation

        /// <summary>
        /// Standard Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the runtime from
        /// inside the finalizer and you should not reference other objects.
        /// Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">True: called from Dispose(), false: called from finalizer</param>
        protected virtual void Dispose(Boolean disposing)
        {
            // The finalizer path does nothing here. Setting the field to null makes a repeated
            // Dispose a no-op.
            if (disposing && (m_SerialPort != null))
            {
                lock (lockSerialPortInUse)
                {
                    m_SerialPort.Dispose();
                    m_SerialPort = null;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Connects to the Artdevice.
        /// </summary>
        /// <param name="message">Receives a message formated for the final user</param>
        /// <returns>true on success.</returns>
        public bool Connect(out String message)
        {
            if (!LowLevelConnect(out message))
            {
                return false;
            }

            return true;
        }

        internal void ExtendWriteReadTimeouts()
        {
            try
            {
                // Only the read timeout actually changes here.
                m_SerialPort.ReadTimeout = ReadTimeoutValueMilliSec;
                m_SerialPort.WriteTimeout = WriteTimeoutValueMilliSec;
            }
            catch (Exception ex)
            {
                m_Driver.DumpWithTime("Exception during ExtendDelays: {0:s}", ex.Message);
                m_Driver.DumpWithTime("{0:s}", ex.Source);
                m_Driver.DumpWithTime("{0:s}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Disconnects from the ArtDevice.
        /// </summary>
        /// <returns>true if no problem occurred.</returns>
        public bool Disconnect()
        {
            if (!LowLevelDisconnect())
            {
                return false;
            }

            return true;
        }

        #endregion

        private Boolean IsLastCharCR(String buffer)
        {
            // Returns true when the buffer does not end in "\r", including when it has no "\r" at
            // all or is empty, so the name reads opposite to the result. "OK" and "A\rB" give
            // true; "OK\r" gives false.
            return buffer.IndexOf(CR, StringComparison.Ordinal) == -1 ? true : (buffer.LastIndexOf(CR, StringComparison.Ordinal) != (buffer.Length - 1));
        }

        private Boolean IsLastCharFL(String buffer)
        {
            // Same inverted sense for "\n": true means the buffer does not end in "\n".
            return buffer.IndexOf(FL, StringComparison.Ordinal) == -1 ? true : (buffer.LastIndexOf(FL, StringComparison.Ordinal) != (buffer.Length - 1));
        }

        private void DiscardBuffersSimple(uint preDelayInMs)
        {
            try
            {
                // Unlike the extended variant, this sleeps the whole delay with no cap and does
                // not check that the port is open.
                Thread.Sleep((int) preDelayInMs);
                m_SerialPort.DiscardOutBuffer();
                m_SerialPort.DiscardInBuffer();
            }
            catch (Exception ex)
            {
                m_Driver.DumpWithTime("Exception during DiscardBuffersSimple: {0:s}", ex.Message);
                m_Driver.DumpWithTime("{0:s}", ex.Source);
                m_Driver.DumpWithTime("{0:s}", ex.StackTrace);
            }
        }

        private void DiscardBuffersExtended(uint preDelayInMs)
        {
            try
            {
                // Only this variant guards against a missing or closed port.
                if ((m_SerialPort != null) && m_SerialPort.IsOpen)
                {
                    m_SerialPort.DiscardOutBuffer();
                    var totalBytes = 0;
                    const int retryDelay = 20;

                    var extraInput = string.Empty;
                    var stillReading = true;

                    // The pre-delay is honoured only between 1 and 1000 ms; larger values skip the
                    // sleep entirely.
                    if ((preDelayInMs > 0) && (preDelayInMs <= 1000))
                    {
                        Thread.Sleep((int) preDelayInMs);
                    }

                    // Bytes are read and logged only when input is already pending after the
                    // delay.
                    totalBytes += m_SerialPort.BytesToRead;
                    if (totalBytes > 0)
                    {
                        for (var n = 0; (n < 5) && (stillReading != false); n++)
                        {
                            extraInput += m_SerialPort.ReadExisting();

                            // The expected End of line is "\r" or "\n" and may possible both
                            if (IsLastCharCR(extraInput) && IsLastCharFL(extraInput))
                            {
                                Thread.Sleep(retryDelay);
                                m_Driver.DumpWithTime("Wait for CR or LF: " + retryDelay + " ms");
                            }
                            else
                            {
                                stillReading = false;
                            }

                        }

                        // Logs the byte count seen at the first check against the number of
                        // characters actually collected.
                        m_Driver.DumpWithTime(string.Format("Cleanup {0}/{1} bytes from read buffer: {2} ", totalBytes, extraInput.Length, extraInput));
                    }
                }
            }
            catch (Exception ex)
            {
                m_Driver.DumpWithTime("Exception during DiscardBuffersExtended: {0:s}", ex.Message);
                m_Driver.DumpWithTime("{0:s}", ex.Source);
                m_Driver.DumpWithTime("{0:s}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends a line over serial and retrieves the response
        /// </summary>
        /// <param name="lineToSend">The parameter to send</param>
        /// <param name="reply">The value received</param>
        private void SendReceive(string lineToSend, out string reply)
        {
            // One lock covers the whole exchange, including the indicator "VER" and the cleanup
            // delays, so commands from other threads never interleave. Dispose and Disconnect take
            // the same lock.
            lock (lockSerialPortInUse)
            {
                var startTime = DateTime.Now;

                if (m_Driver.TypeOfWorkaroundCleaningDuplicatedReplies == ASX280FCDriver.TypeOfWorkaround.SendAdditionalCommandAsIndicator)
                {
                    SendReceiveWithAdditionalCommandAsIndicator(lineToSend, out reply);
                }
                else if (m_Driver.TypeOfWorkaroundCleaningDuplicatedReplies == ASX280FCDriver.TypeOfWorkaround.DiscardBuffersAndMiniDelay)
                {
                    SendReceiveNormal(lineToSend, out reply, DiscardBuffersExtended);
                }
                else
                {
                    SendReceiveNormal(lineToSend, out reply, DiscardBuffersSimple);
                }

                // The elapsed time includes retries, the indicator exchange and the discard
                // delays.
                m_Driver.DumpWithTime("SendReceive in ms: " + DateTime.Now.Subtract(startTime).TotalMilliseconds);
            }
        }

        private void SendReceiveWithAdditionalCommandAsIndicator(string lineToSend, out string reply)
        {
            // The caller gets the reply of the real command. The trailing "VER" exchange only
            // drains whatever the device still sends for it, and its reply is dropped.
            SendReceiveWithSendAndReadRetries(lineToSend, out reply);

            var dummyReply = String.Empty;
            // The "VER" is the simplest command and we assumes that all commands support this commands
            if (!lineToSend.Equals("VER"))
            {
                // Get the buffer cleaned!
                SendReceiveWithSendAndReadRetries("VER", out dummyReply);
            }
        }

        private void SendReceiveNormal(string lineToSend, out string reply, DelegateDiscardBuffers delegateDiscardBuffers)
        {
            reply = String.Empty;
            var inSendReceive = true;

            ushort retries = MaxRetries;
            for (ushort retry = 0; retry <= retries && inSendReceive != false; retry++)
            {
                var localReply = string.Empty;
                try
                {
                    // Clears both buffers before writing so a stale line is not read as this
                    // command's answer.
                    DiscardBuffersSimple(0);
                    m_Driver.DumpWithTime("{0}. <S> {1}", retry + 1, lineToSend);
                    m_SerialPort.WriteLine(lineToSend);

                    // Blocks until NewLine ("\r") is seen or ReadTimeout elapses. The "\r" is
                    // stripped from the result, and a following "\n" stays in the input buffer for
                    // the discard steps.
                    localReply = m_SerialPort.ReadLine();
                    if (!string.IsNullOrEmpty(localReply))
                    {
                        inSendReceive = false;
                        m_Driver.DumpWithTime("{0}. <R> {1}", retry + 1, localReply);
                    }
                    else
                    {
                        m_Driver.DumpWithTime("{0}. <R> {1}", retry + 1, "got no reply");
                    }
                    // Runs only when write and read did not throw. The delay comes from the driver
                    // and the cleanup is whichever variant SendReceive chose.
                    delegateDiscardBuffers((uint)m_Driver.DelayBeforeDiscardBuffersInMs);
                }
                catch (TimeoutException)
                {
                    m_Driver.DumpWithTime("Send or Receive timed out. " + (retries - retry) + " attempts remaining.");
                    m_Driver.MainDevice.Device.AuditMessage(AuditLevel.High, String.Format(Resources.SendLineFailedFmt, retries - retry));
                    // MaxRetries is 1, so this keeps the limit at two attempts in total (retry 0
                    // and 1). A timeout leaves inSendReceive true, so a second attempt follows.
                    retries = 1;
                }
                catch (Exception ex)
                {
                    m_Driver.DumpWithTime("Exception during SendReceive:  {0:s}", ex.Message);
                    m_Driver.DumpWithTime("{0:s}", ex.Source);
                    m_Driver.DumpWithTime("{0:s}", ex.StackTrace);
                    DiscardBuffersSimple(0);
                }
                finally
                {
                    // Runs after every attempt, so the returned reply is the last attempt's text.
                    // It is empty when that attempt's ReadLine timed out.
                    reply = localReply;
                }
            }
        }

        private void SendReceiveWithSendAndReadRetries(string lineToSend, out string reply)
        {
            reply = String.Empty;
            var inSendReceive = true;

            ushort sendRetries = MaxRetries;
            uint readRetries = 4;
            for (ushort sendRetry = 0; sendRetry <= sendRetries && inSendReceive != false; sendRetry++)
            {
                var localReply = string.Empty;

                var inReceive = true;
                try
                {
                    m_Driver.DumpWithTime("{0}. <S> {1}", sendRetry + 1, lineToSend);
                    m_SerialPort.WriteLine(lineToSend);

                    // i runs from 0 to readRetries inclusive, so up to five lines are read per
                    // send, each able to wait the full ReadTimeout. If all five are skipped lines,
                    // inSendReceive stays true and the command is sent again.
                    for (int i = 0; i <= readRetries && inReceive != false; i++)
                    {
                        localReply = m_SerialPort.ReadLine();
                        if (!string.IsNullOrEmpty(localReply))
                        {
                            m_Driver.DumpWithTime("{0}. <R> {1}", i + 1, localReply);

                            // Exact, case-sensitive match, so "VERSS" and every other command take
                            // the else branch. That branch skips lines starting with the version
                            // prefix left over from the indicator "VER".
                            if (lineToSend.Equals("VER"))
                            {
                                // Wait for the correct response to "VER"
                                if (localReply.StartsWith(VERReplyPrefix))
                                {
                                    inReceive = false;
                                    inSendReceive = false;
                                }
                            }
                            else
                            {
                                // Skip the "VER" response if the last command was not a "VER"
                                if (!localReply.StartsWith(VERReplyPrefix))
                                {
                                    inReceive = false;
                                    inSendReceive = false;
                                }
                            }
                        }
                        else
                        {
                            // There is no ongoing reply
                            inReceive = false;
                        }
                    }
                }
                catch (TimeoutException)
                {
                    m_Driver.DumpWithTime("Send or Receive timed out. " + (sendRetries - sendRetry) + " attempts remaining.");
                    m_Driver.MainDevice.Device.AuditMessage(AuditLevel.High, String.Format(Resources.SendLineFailedFmt, sendRetries - sendRetry));
                    sendRetries = 1;
                }
                catch (Exception ex)
                {
                    m_Driver.DumpWithTime("Exception during SendReceive:  {0:s}", ex.Message);
                    m_Driver.DumpWithTime("{0:s}", ex.Source);
                    m_Driver.DumpWithTime("{0:s}",  ex.StackTrace);
                    DiscardBuffersSimple(0);
                }
                finally
                {
                    // reply is the last line read on the last attempt. That may be a skipped line,
                    // or empty if that attempt timed out.
                    reply = localReply;
                }
            }
        }

        /// <summary>
        /// Tries to connect to the device
        /// </summary>
        private bool LowLevelConnect(out String message)
        {
            message = String.Empty;

            try
            {
                lock (lockSerialPortInUse)
                {
                    m_SerialPort.Open();
                    // WriteLine appends this to every command and ReadLine stops at it.
                    m_SerialPort.NewLine = "\r";
                }
            }
            catch (UnauthorizedAccessException accessEx)
            {
                m_Driver.DumpWithTime(accessEx.Message);
                m_Driver.DumpWithTime(accessEx.StackTrace);
                // Open throws this when access to the port is denied, for example because another
                // process holds it.
                message = String.Format(Resources.COMPortUsed, m_SerialPort.PortName);
                return false;
            }
            catch (Exception ex)
            {
                m_Driver.DumpWithTime(ex.Message);
                m_Driver.DumpWithTime(ex.StackTrace);
                // Any other open failure is reported with a generic message; details go only to
                // the dump.
                message = String.Format(CultureInfo.CurrentCulture, Resources.Connection_to_device_failed);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disconnects from the device
        /// </summary>
        /// <returns></returns>
        private bool LowLevelDisconnect()
        {
            lock (lockSerialPortInUse)
            {
                // Taken under the lock so the port is not closed in the middle of an exchange.
                // Always reports success.
                m_SerialPort.Close();
            }

            return true;
        }

        #region Device Commands

        /// <summary>
        /// Gets the version of the firmware
        /// </summary>
        /// <returns></returns>
        public string GetFirmwareVersion()
        {
            String reply;
            var result = String.Empty;
            SendReceive("VER", out reply);
            if (reply != String.Empty)
            {
                // The version is taken as the text from 5 characters after the start of "V DX" up
                // to the next space. For "... V DX 2.05 rev", findStart moves to "2", findEnd
                // lands on the space, and the result is "2.05". The version must be followed by a
                // space.
                var findStart = reply.IndexOf("V DX", 0, StringComparison.Ordinal);
                if (findStart != -1)
                {
                    findStart += 5;
                    var findEnd = reply.IndexOf(' ', findStart);
                    result = reply.Substring(findStart, findEnd - findStart);
                }
            }

            return result;
        }

        /// <summary>
        /// Test weither this device is really a ASX-280 Fraction Collector
        /// </summary>
        /// <returns>True if it looks like a genuine ASX-280 Fraction Collector</returns>
        internal bool IsModelTypeASX280FractionCollector()
        {
            String reply;

            // Twice since we do not know if any residual "VER" response are in the buffer
            SendReceive("VERSS", out reply);
            SendReceive("VERSS", out reply);

            // Only the second reply is tested; a null or empty reply counts as not this model.
            return string.IsNullOrEmpty(reply) ? false : reply.Contains("ASX-280 Fraction Collector");
        }

        /// <summary>
        /// Gets the current rack configuration
        /// </summary>
        /// <param name="rack1"></param>
        /// <param name="rack2"></param>
        /// <param name="rack3"></param>
        /// <param name="rack4"></param>
        /// <param name="rack5"></param>
        /// <param name="rack6"></param>
        public void GetRacks(out Int32 rack1, out Int32 rack2, out Int32 rack3,
                               out Int32 rack4, out Int32 rack5, out Int32 rack6)
        {
            String reply;

            SendReceive("GETRACKS", out reply);

            // Needs at least six comma-separated integers; empty fields are dropped first. A
            // shorter or non-numeric reply throws from here to the caller.
            var sReplies = reply.Split(new [] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            rack1 = Int32.Parse(sReplies[0], CultureInfo.InvariantCulture);
            rack2 = Int32.Parse(sReplies[1], CultureInfo.InvariantCulture);
            rack3 = Int32.Parse(sReplies[2], CultureInfo.InvariantCulture);
            rack4 = Int32.Parse(sReplies[3], CultureInfo.InvariantCulture);
            rack5 = Int32.Parse(sReplies[4], CultureInfo.InvariantCulture);
            rack6 = Int32.Parse(sReplies[5], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the CollectMode of the device
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetCollectMode(int newVal)
        {
            String reply;
            SendReceive("NEXTMODE=" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the MovementMode to be used
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetMovementMode(int newVal)
        {
            String reply;
            SendReceive("SOLMODE=" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Moves the device to the specified tube number
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetTubePosition(int newVal)
        {
            String reply;
            // Callers count tubes from 1 and the device from 0: tube 1 sends "POS=0".
            SendReceive("POS=" + (newVal - 1).ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets a valve to the specified value
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetValve(int newVal)
        {
            String reply;
            SendReceive("SOL=" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the first rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack1(int newVal)
        {
            String reply;
            // The device numbers racks from 0, so the first rack is "0".
            SendReceive("SETRACK=0-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the second rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack2(int newVal)
        {
            String reply;
            SendReceive("SETRACK=1-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the third rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack3(int newVal)
        {
            String reply;
            SendReceive("SETRACK=2-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the fourth rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack4(int newVal)
        {
            String reply;
            SendReceive("SETRACK=3-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the fifth rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack5(int newVal)
        {
            String reply;
            SendReceive("SETRACK=4-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the whole X axis of the sixth rack
        /// </summary>
        /// <param name="newVal"></param>
        /// <returns></returns>
        public String SetRack6(int newVal)
        {
            String reply;
            SendReceive("SETRACK=5-" + newVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Moves to a position given by the X and Y values
        /// </summary>
        /// <param name="xVal"></param>
        /// <param name="yVal"></param>
        /// <returns></returns>
        public String MoveTo(double xVal, double yVal)
        {
            String reply;
            // Invariant culture keeps '.' as the decimal mark, with '-' between the axes:
            // MoveTo(12.5, 3) sends "ABS=12.5-3".
            SendReceive("ABS=" + xVal.ToString(CultureInfo.InvariantCulture) + "-" +
                yVal.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }

        /// <summary>
        /// Sets the complete rack configuration
        /// </summary>
        /// <param name="rack1"></param>
        /// <param name="rack2"></param>
        /// <param name="rack3"></param>
        /// <param name="rack4"></param>
        /// <param name="rack5"></param>
        /// <param name="rack6"></param>
        /// <returns></returns>
        public String Rack(Int32 rack1, Int32 rack2, Int32 rack3,
                               Int32 rack4, Int32 rack5, Int32 rack6)
        {
            String reply;

            // Six values joined by '-': (3, 3, 0, 0, 0, 0) sends "SETRACKS=3-3-0-0-0-0".
            SendReceive("SETRACKS=" + rack1.ToString(CultureInfo.InvariantCulture) + "-" +
                                rack2.ToString(CultureInfo.InvariantCulture) + "-" + rack3.ToString(CultureInfo.InvariantCulture) + "-" +
                                rack4.ToString(CultureInfo.InvariantCulture) + "-" + rack5.ToString(CultureInfo.InvariantCulture) + "-" + rack6.ToString(CultureInfo.InvariantCulture), out reply);

            return reply;
        }
        
        /// <summary>
        /// Sends a "Home" to the Device
        /// </summary>
        /// <returns></returns>
        public String Reset()
        {
            String reply;
            SendReceive("HOME", out reply);

            return reply;
        }

        #endregion
    }
}
