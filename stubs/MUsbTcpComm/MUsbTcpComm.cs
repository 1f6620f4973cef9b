// Stand-in for the vendor USB/TCP link library (MUsbTcpComm, MUsbTcpDeviceId): this machine has
// no instrument on USB, so Open finds no device, the link stays closed, reads return no bytes and
// writes send none. Only the members part 012 calls.
using System;
using System.Threading;

namespace Mivotor.Torrerix.DDK.Helpers
{
    /// <summary>
    /// Identifies the instrument to open: product name and USB address.
    /// </summary>
    public class MUsbTcpDeviceId : IDisposable
    {
        public string Product { get; private set; }
        public string Address { get; private set; }

        public void SetProduct(string product)
        {
            Product = product;
        }

        public void SetAddress2(string address)
        {
            Address = address;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The link to one instrument. No device is ever found here.
    /// </summary>
    public class MUsbTcpComm : IDisposable
    {
        private MUsbTcpDeviceId m_DeviceId;

        /// <summary>
        /// Looks for the device; none is attached, so the link stays closed.
        /// </summary>
        public void Open(MUsbTcpDeviceId deviceId)
        {
            m_DeviceId = deviceId;
        }

        public void ReOpen()
        {
            Open(m_DeviceId);
        }

        public bool IsOpen()
        {
            return false;
        }

        public bool IsOpenUSB()
        {
            return false;
        }

        /// <summary>
        /// Selects the boot configuration; returns 0 (nothing selected) without a device.
        /// </summary>
        public uint SelectBootCfg()
        {
            return 0;
        }

        public void Read(byte[] buffer, uint size, ref uint bytesRead)
        {
            bytesRead = 0;
        }

        public void Write(byte[] buffer, uint size, ref uint bytesWritten)
        {
            bytesWritten = 0;
        }

        public void WaitForIO(uint milliseconds)
        {
            Thread.Sleep((int)milliseconds);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }
}
