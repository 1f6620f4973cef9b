// Stand-in for the ICS-4500's firmware error register. The driver's own emulated link answers every
// error poll with "No Error"; this link sits in front of it on the driver's communication (Start
// puts it there) and answers the driver's error polls (GetError) with the firmware error packets of
// the errors raised, one error per poll in turn, until they are cleared. Every other packet goes to
// the emulated link unchanged.
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace ICS4500ErrorRegister
{
    public sealed class ICS4500ErrorLink : IDataProvider
    {
        private readonly IDataProvider m_Link;
        private readonly List<ushort> m_Errors = new List<ushort>();
        private readonly Queue<byte> m_Reply = new Queue<byte>();
        private int m_Next;

        /// <summary>The error register in front of the link.</summary>
        public ICS4500ErrorLink(IDataProvider link)
        {
            m_Link = link;
        }

        /// <summary>The device reports this firmware error code from now on.</summary>
        public void Raise(ushort code)
        {
            lock (m_Errors)
            {
                if (!m_Errors.Contains(code))
                    m_Errors.Add(code);
            }
        }

        /// <summary>The device stops reporting the code.</summary>
        public void Clear(ushort code)
        {
            lock (m_Errors)
                m_Errors.Remove(code);
        }

        public IList<ushort> Errors
        {
            get { lock (m_Errors) return m_Errors.ToArray(); }
        }

        public void Write(byte[] buffer, uint size, ref uint written)
        {
            if (CommunicationHelper.GetCommandType(buffer) == CommandType.Error)
            {
                lock (m_Errors)
                {
                    if (m_Errors.Count > 0)
                    {
                        var code = m_Errors[m_Next++ % m_Errors.Count];
                        var packet = FirmwareCommand.ToBytes(new FirmwareCommand(
                            new FirmwareCommandInfo(CommandType.Error, code, FirmwareErrorLevel.Warning.ToString()), new byte[0]));
                        foreach (var b in packet)
                            m_Reply.Enqueue(b);
                        written = size;
                        return;
                    }
                }
            }
            m_Link.Write(buffer, size, ref written);
        }

        public long Read(byte[] buffer, uint size, ref uint bytes)
        {
            lock (m_Errors)
            {
                if (m_Reply.Count > 0)
                {
                    bytes = 0;
                    while (bytes < size && m_Reply.Count > 0)
                        buffer[bytes++] = m_Reply.Dequeue();
                    return 0;
                }
            }
            return m_Link.Read(buffer, size, ref bytes);
        }

        public void Open() { m_Link.Open(); }

        public void Close() { m_Link.Close(); }

        public void ReOpen() { m_Link.ReOpen(); }

        public bool IsOpen() { return m_Link.IsOpen(); }

        public bool IsOpenUsb() { return m_Link.IsOpenUsb(); }

        public uint SelectBootCfg() { return m_Link.SelectBootCfg(); }

        public string ProductName { get { return m_Link.ProductName; } }

        public string UsbAddress { get { return m_Link.UsbAddress; } }

        public ICommunicationContext Context
        {
            get { return m_Link.Context; }
            set { m_Link.Context = value; }
        }

        public void Dispose() { m_Link.Dispose(); }
    }
}
