// Stand-in for the vendor USB/TCP link library (MUsbTcpComm, MUsbTcpDeviceId). This machine has no
// instrument on USB: Open finds only a stand-in device that a host attached at the address asked
// for (MUsbTcpDevice); with none there the link stays closed, reads return no bytes and writes send
// none. Only the members part 012 calls.
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The link to one instrument: to the stand-in device attached at the address, if any.
    /// </summary>
    public class MUsbTcpComm : IDisposable
    {
        private static readonly List<MUsbTcpDevice> s_Attached = new List<MUsbTcpDevice>();
        private readonly Queue<byte> m_Received = new Queue<byte>();
        private MUsbTcpDeviceId m_DeviceId;
        private MUsbTcpDevice m_Device;

        /// <summary>Plugs a stand-in device into the USB bus, where Open finds it by its address.</summary>
        public static void Attach(MUsbTcpDevice device)
        {
            lock (s_Attached)
                s_Attached.Add(device);
        }

        public static void Detach(MUsbTcpDevice device)
        {
            lock (s_Attached)
                s_Attached.Remove(device);
        }

        public static IList<MUsbTcpDevice> Attached
        {
            get { lock (s_Attached) return s_Attached.ToList(); }
        }

        /// <summary>
        /// Looks for the device at the id's address; the link stays closed when none is attached.
        /// </summary>
        public void Open(MUsbTcpDeviceId deviceId)
        {
            m_DeviceId = deviceId;
            lock (s_Attached)
                m_Device = s_Attached.FirstOrDefault(device => device.Address == deviceId.Address);
        }

        public void ReOpen()
        {
            Open(m_DeviceId);
        }

        public bool IsOpen()
        {
            return m_Device != null;
        }

        public bool IsOpenUSB()
        {
            return m_Device != null;
        }

        /// <summary>
        /// Selects the boot configuration; returns 0 (nothing selected) without a device.
        /// </summary>
        public uint SelectBootCfg()
        {
            return m_Device == null ? 0u : 1u;
        }

        public void Read(byte[] buffer, uint size, ref uint bytesRead)
        {
            bytesRead = 0;
            lock (m_Received)
            {
                while (bytesRead < size && m_Received.Count > 0)
                    buffer[bytesRead++] = m_Received.Dequeue();
            }
        }

        public void Write(byte[] buffer, uint size, ref uint bytesWritten)
        {
            bytesWritten = 0;
            var device = m_Device;
            if (device == null)
                return;
            var packet = new byte[size];
            Array.Copy(buffer, packet, size);
            var reply = device.Receive(packet);
            lock (m_Received)
            {
                foreach (var b in reply)
                    m_Received.Enqueue(b);
            }
            bytesWritten = size;
        }

        public void WaitForIO(uint milliseconds)
        {
            Thread.Sleep((int)milliseconds);
        }

        public void Close()
        {
            m_Device = null;
            lock (m_Received)
                m_Received.Clear();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
