using System;
using Mivotor.Torrerix.DDK.Helpers;
using Mivotor.Torrerix.Symbols;
using System.Diagnostics;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    public class UsbDataProvider : IDataProvider, IDisposable
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the USBDataProvider class.
        /// </summary>
        public UsbDataProvider(string usbAddress, string productName)
        {
            // The device id carries the product and address that Open uses to find the instrument.
            m_UsbDeviceId = new MUsbTcpDeviceId();
            m_UsbDeviceId.SetProduct(productName);
            m_UsbDeviceId.SetAddress2(usbAddress);

            UsbAddress = usbAddress;
            ProductName = productName;
        }

        #endregion //Public Constructors


        #region Private Members
        private MUsbTcpComm m_UsbTcp = new MUsbTcpComm();
        private MUsbTcpDeviceId m_UsbDeviceId;
        private bool m_Disposed;
        private static readonly uint s_WaitForIO = 10;
        private static readonly int s_ReadMax = 100;

        private Stopwatch m_Stopwatch = new Stopwatch();
        #endregion //Private Members

        #region IDataProvider Properties
        public ICommunicationContext Context { get; set; }
        #endregion //IDataProvider Properties

        #region Protected Members

        protected MUsbTcpComm UsbTcp
        {
            get { return m_UsbTcp; }
            private set { m_UsbTcp = value; }
        }
        protected MUsbTcpDeviceId UsbDeviceId
        {
            get { return m_UsbDeviceId; }
            private set { m_UsbDeviceId = value; }
        }
        #endregion //Protected Members

        #region Public Members

        public string ProductName { get; private set; }
        public string UsbAddress { get; private set; }

        #endregion //Public Members

        #region IDataProvider methods

        public void Open()
        {
            UsbTcp.Open(UsbDeviceId);

            // The boot configuration is selected only when the USB link actually opened.
            if (UsbTcp.IsOpenUSB())
            {
                UsbTcp.SelectBootCfg();
            }
        }

        public void Close()
        {
            // Close is skipped when the USB link is not open.
            if (UsbTcp.IsOpenUSB())
            {
                UsbTcp.Close();
            }
        }

        #endregion //IDataProvider methods

        #region IDisposable-Related

        /// <summary>
        /// Gets a value indicating whether the object is disposed.
        /// </summary>
        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// Frees the resources and sets <see cref="Disposed"/> to true.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    // The flag is set only after cleanup, and the lock makes a second Dispose a
                    // no-op.
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Method is called by <see cref="Dispose()"/> and the finalizer
        /// to actually free resources. Managed resources are freed
        /// only if called by Dispose() (that is, disposing=true).
        /// Note: Derived classes must call the base class method after their own clean-up code.
        /// <seealso cref="Dispose()"/>
        /// </summary>
        /// <param name="disposing">true if called by Dispose(), or false if calles by the system
        /// when the finalizer destructor runs</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //Free managed objects
                if (m_UsbTcp != null)
                {
                    m_UsbTcp.Dispose();
                    // After Dispose these fields are null, so Open, Read, Write and the other link
                    // methods must not be called.
                    m_UsbTcp = null;
                }

                if (m_UsbDeviceId != null)
                {
                    m_UsbDeviceId.Dispose();
                    m_UsbDeviceId = null;
                }
            }
        }

        /// <summary>
        /// Finalizer, calls Dispose(false)
        /// </summary>
        ~UsbDataProvider()
        {
            // Dispose(false) frees nothing, because both USB objects are managed.
            Dispose(false);
        }

        /// <summary>
        /// Throws an <see cref="ObjectDisposedException"/> if this object was disposed.
        /// <seealso cref="Disposed"/>
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }
        #endregion //IDisposable-Related
        public void ReOpen()
        {
            UsbTcp.ReOpen();
        }

        public bool IsOpen()
        {
            return UsbTcp.IsOpen();
        }

        public bool IsOpenUsb()
        {
            return UsbTcp.IsOpenUSB();
        }

        public uint SelectBootCfg()
        {
            return UsbTcp.SelectBootCfg();
        }

        public long Read(byte[] buffer, uint size, ref uint bytes)
        {
            byte[] b = new byte[Communication.MaxUsbBufferSize];
            uint read = 0;

            uint n;
            int numRetry = 0;

            // The stopwatch is reset on every call, so the returned value is the elapsed
            // milliseconds of this read alone, whether it succeeds or gives up.
            m_Stopwatch.Reset();
            m_Stopwatch.Start();

            while (read < size)
            {
                n = 0;
                // Only the remaining size - read bytes are requested, so the copy below never goes
                // past size in buffer.
                UsbTcp.Read(b, size - read, ref n);

                //if there is a problem, there can be no reads even with waits between the reads.
                //At this point, fail - move up from there.

                //when there is a USB glitch.. there would not be one individual read going into
                //the catch, there can be several in a row.  so the USB has to have a cool down
                //between the retries.
                if (n == 0)
                {
                    // The limit counts consecutive empty reads only, because any read that returns
                    // data resets numRetry. The call gives up on the empty read after 101 waits of
                    // s_WaitForIO.
                    if (numRetry > s_ReadMax)
                    {
                        m_Stopwatch.Stop();
                        //failed read, return the time it took to return
                        return m_Stopwatch.ElapsedMilliseconds;
                    }

                    UsbTcp.WaitForIO(s_WaitForIO);
                    ++numRetry;
                    continue;
                }

                // The caller's buffer must hold at least size bytes, since data is copied in at
                // offset read.
                Array.Copy(b, 0, buffer, read, n);
                read += n;
                numRetry = 0;
            }
            // bytes is assigned only when the full size has arrived. When the retries run out,
            // bytes keeps whatever value the caller passed in.
            bytes = read;

            m_Stopwatch.Stop();
            return m_Stopwatch.ElapsedMilliseconds;
        }

        public void Write(byte[] buffer, uint size, ref uint written)
        {
            UsbTcp.Write(buffer, size, ref written);
        }

        private void Log(AuditLevel level, string message)
        {
            // Messages go to the debug trace when no communication context has been set.
            if (Context != null)
            {
                Context.AuditMessage(level, message);
            }
            else
            {
                DriverHelper.DebugTrace(message);
            }
        }

    }
}
