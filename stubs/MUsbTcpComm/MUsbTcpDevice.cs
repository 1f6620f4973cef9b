// Stand-in for an instrument on the USB link, in its boot loader: it takes a firmware download.
// It reads the driver's packets ([length low, length high][operation][4-digit id]','[name]','[data]
// CR), keeps the blocks of a download ('D' 0002) between its start ('D' 0001) and end ('D' 0003),
// and acknowledges each of the three with a packet named "ack". Other packets get no answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Mivotor.Torrerix.DDK.Helpers
{
    public class MUsbTcpDevice
    {
        private const byte s_Download = (byte)'D';
        private const byte s_FieldDelimiter = (byte)',';
        private readonly List<byte[]> m_Blocks = new List<byte[]>();

        public MUsbTcpDevice(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }

        /// <summary>The firmware blocks of the current (or last) download, in order.</summary>
        public IList<byte[]> Blocks
        {
            get { lock (m_Blocks) return m_Blocks.ToList(); }
        }

        /// <summary>The image of the current (or last) download: its blocks joined.</summary>
        public byte[] Firmware
        {
            get { lock (m_Blocks) return m_Blocks.SelectMany(block => block).ToArray(); }
        }

        public bool Downloading { get; private set; }

        /// <summary>True once a download has ended.</summary>
        public bool Downloaded { get; private set; }

        /// <summary>Takes one packet from the host and returns the device's answer (empty: none).</summary>
        public byte[] Receive(byte[] packet)
        {
            if (packet.Length < 9 || packet[2] != s_Download)
                return new byte[0];
            var id = Encoding.ASCII.GetString(packet, 3, 4);
            switch (id)
            {
                case "0001":
                    lock (m_Blocks)
                        m_Blocks.Clear();
                    Downloading = true;
                    Downloaded = false;
                    break;
                case "0002":
                    if (!Downloading)
                        return new byte[0];
                    // The data follows the delimiter after the name and runs to the closing CR.
                    var dataStart = Array.IndexOf(packet, s_FieldDelimiter, 8) + 1;
                    var length = packet[0] + (packet[1] << 8);
                    var block = new byte[length - 1 - dataStart];
                    Array.Copy(packet, dataStart, block, 0, block.Length);
                    lock (m_Blocks)
                        m_Blocks.Add(block);
                    break;
                case "0003":
                    if (!Downloading)
                        return new byte[0];
                    Downloading = false;
                    Downloaded = true;
                    break;
                default:
                    return new byte[0];
            }
            var reply = new List<byte> { 0, 0, s_Download };
            reply.AddRange(Encoding.ASCII.GetBytes(id + ",ack,\r"));
            reply[0] = (byte)(reply.Count & 0xff);
            reply[1] = (byte)(reply.Count >> 8);
            return reply.ToArray();
        }
    }
}
