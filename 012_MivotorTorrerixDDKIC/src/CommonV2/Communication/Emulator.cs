/*
 * Emulates an instrument port in memory. Write decodes each command buffer, builds an
 * acknowledgement and any response through the symbol groups, and queues the resulting bytes,
 * which Read then drains in first-in, first-out order. Both methods share the byte queue under one
 * lock, so a command must be written before Read can return its answer, and Read returns nothing
 * while the queue is empty. Simulated-change responses are split into packets and cached in a
 * second queue: a 'changes count' command reports that queue's size, and each single-change
 * command takes its next packet. Open, Close and ReOpen create or drop the byte queue, and
 * disposing closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    public class Emulator : IDataProvider, IDisposable
    {
        #region fields

        private IEnumerable<ISymbolGroup> m_SymbolGroups;
        private bool m_Disposed;
        internal static readonly int GetAllBufferSize = Communication.MaxUsbBufferSize;
        /// <summary>
        /// Scratch space for the combined get-all responses of all symbol groups, fifty USB buffers
        /// long; if the responses add up to more than this, Array.Copy throws.
        /// </summary>
        internal static readonly int GetAllBufferTotalSize = Communication.MaxUsbBufferSize * 50;
        internal static readonly int GetSimulatedChangesBufferSize = Communication.MaxUsbBufferSize;
        /// <summary>
        /// Scratch space for the combined simulated-change responses, ten USB buffers long; the
        /// same overflow rule applies.
        /// </summary>
        internal static readonly int GetSimulatedChangesBufferTotalSize = Communication.MaxUsbBufferSize * 10;

        #endregion

        #region constructor 

        public Emulator(IEnumerable<ISymbolGroup> symbolGroups, string usbAddress, string productName)
        {
            SymbolGroups = symbolGroups;
            UsbAddress = usbAddress;
            ProductName = productName;
        }

        #endregion

        #region properties

        public ICommunicationContext Context { get; set; }

        /// <summary>
        /// Creates the queue only when it is missing, so calling Open on an open emulator keeps any
        /// bytes still waiting to be read.
        /// </summary>
        public void Open()
        {
            lock (m_StreamLock)
            {
                if (null == m_Port)
                    m_Port = new Queue<byte>();
            }
        }

        /// <summary>
        /// Dropping the queue discards unread bytes, but the cached change packets in
        /// m_ChangePackets stay.
        /// </summary>
        public void Close()
        {
            lock (m_StreamLock)
                m_Port = null;
        }

        /// <summary>
        /// Symbol groups required by the relevant fimrware version
        /// </summary>
        public IEnumerable<ISymbolGroup> SymbolGroups
        {
            get
            {
                // A null value set earlier is replaced by an empty list on the first read, so code
                // that iterates SymbolGroups never receives null.
                return m_SymbolGroups ?? (m_SymbolGroups = new List<ISymbolGroup>());
            }
            set
            {
                m_SymbolGroups = value;
            }
        }
        public string ProductName { get; private set; } // product name in usb connection (device info)
        public string UsbAddress { get; private set; }

        // Used to emulate low level instrument port
        Queue<byte> m_Port = new Queue<byte>();

        // lock to serialize read/writes to 'port'
        readonly object m_StreamLock = new object();

        /// <summary>
        /// Used to cache 'Changes Count' responses so that
        /// the responses are delivered in the same order later on.
        /// </summary>
        readonly Queue<byte[]> m_ChangePackets = new Queue<byte[]>();

        #endregion properties

        #region IDispose

        protected bool Disposed
        {
            get
            {
                lock (this)
                    return m_Disposed;
            }
        }

        public void Dispose()
        {
            // The flag is checked and set under the object lock, so Dispose(true) runs at most
            // once even when several threads call Dispose.
            lock (this)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        ~Emulator()
        {
            // Passing false skips Close, so the finalizer does no work.
            Dispose(false);
        }

        protected void CheckDisposed()
        {
            if (Disposed)
                throw new ObjectDisposedException(ToString());
        }

        #endregion IDisposable

        #region public methods

        public bool IsOpen()
        {
            return null != m_Port;
        }

        public bool IsOpenUsb()
        {
            return IsOpen();
        }

        public void ReOpen()
        {
            // Monitor locks are reentrant, so Close and Open take m_StreamLock again without
            // blocking; the result is a fresh empty queue that replaces any pending bytes.
            lock (m_StreamLock)
            {
                Close();
                Open();
            }
        }

        public uint SelectBootCfg()
        {
            // Always reports boot configuration 0.
            return 0;
        }

        public long Read(byte[] buffer, uint size, ref uint bytes)
        {
            lock (m_StreamLock)
            {
                if (!IsOpen())
                    throw new InvalidOperationException("Attempt to read from closed emulator");

                // Copies at most size bytes in queue order and stops as soon as the queue is
                // empty, so bytes can be less than size, or 0 before any Write; the return value
                // is 0 in every case.
                bytes = 0;
                while (bytes < size && m_Port.Count > 0)
                    buffer[bytes++] = m_Port.Dequeue();
            }
            return 0;
        }

        /// <summary>
        /// Emulates sending a command to the instrument and waits for a response
        /// </summary>
        /// <param name="buffer">command buffer</param>
        /// <param name="size">length of 'buffer'</param>
        /// <param name="written">bytes to write</param>
        public void Write(byte[] buffer, uint size, ref uint written)
        {
            lock (m_StreamLock)
            {
                if (!IsOpen())
                    throw new InvalidOperationException("Attempt to write to closed emulator");

                byte[] response = null;
                var command = FirmwareCommandInfo.FromBytes(buffer);
                byte[] ackResponse = null;
                // Both flags are computed once and used again after the branch to decide whether
                // responses are cached.
                var isMultipleResponsesCommand = Communication.IsMultipleResponsesCommand(command);
                var isUploadDataCommand = Communication.IsUploadDataCommand(command);

                var emulatedCommand = false;
                if (command.Equals(Communication.ChangesCountCommand.FirmwareCommandInfo))
                {
                    // calculate all simulated responses (cache for later use) and calc 'changes count' -> ack response
                    ackResponse = FirmwareCommand.ToBytes(FirmwareCommand.CreateCommand(command, m_ChangePackets.Count()));
                    // The count in the ack is read before this call caches new packets, so it
                    // covers packets cached by earlier writes: with 3 already queued, the ack
                    // carries 3 and the new packets are added behind them.
                    response = CreateGetSimulatedChangesResponses();
                    emulatedCommand = true;
                }
                else if (command.Equals(Communication.SingleChangeCommand.FirmwareCommandInfo))
                {
                    // Takes the oldest cached packet; when the cache is empty, Queue.Dequeue
                    // throws InvalidOperationException.
                    ackResponse = m_ChangePackets.Dequeue();
                    emulatedCommand = true;

                }
                else if (command.Equals(Communication.GetErrorCommand.FirmwareCommandInfo))
                {
                    ackResponse = CommunicationHelper.NoErrorResponse;
                    emulatedCommand = true;
                }
                else if (isMultipleResponsesCommand)
                {
                    // The whole get-all stream, terminator included, becomes the ack, so one Write
                    // queues every group's data for Read.
                    ackResponse = CreateGetAllResponses();
                    emulatedCommand = true;
                }
                else if (isUploadDataCommand)
                {
                    // Any stops at the first group whose EmulateWrite returns true, and that
                    // group's out value becomes the ack; no ack is built here when no group
                    // answers.
                    emulatedCommand = SymbolGroups.Any(item => item != null && item.EmulateWrite(buffer, out ackResponse));
                }
                else
                {
                    // normal response - prepare ack response
                    ackResponse = CommunicationHelper.CreateAckPacket(command);

                    // normal response - use emulators. ignore device specific error responses.
                    emulatedCommand = SymbolGroups.Any(item => item != null
                        && item.EmulateWrite(buffer, out response));
                }

                if (emulatedCommand)
                {
                    // Reports the full buffer as written, whatever the handler consumed.
                    written = size;

                    // set operation was emulated => send back ack response
                    foreach (var v in ackResponse)
                        m_Port.Enqueue(v);

                    // in some cases we need to save the responses
                    if (response != null && !isMultipleResponsesCommand && !isUploadDataCommand)
                    {
                        // remember 'changes count' responses to be delivered to or SW in the same sequence
                        var packets = CommunicationHelper.BytesArrayToPacketList(response);

                        // The get-operation test is applied to the whole response, not to each
                        // packet, so either all packets are cached or none are.
                        foreach (var packet in packets)
                            if (CommunicationHelper.IsGetOperationType(response))
                                m_ChangePackets.Enqueue(packet);
                    }
                }
                else
                {
                    written = 0;
                    // Nothing is queued in this case, so a following Read returns 0 bytes.
                    DriverHelper.DebugTrace("+++ Emulator could not find a handler for command {0}", command);
                }
            }
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Joins each group's EmulateGetAll output in SymbolGroups order and skips null or empty
        /// results, then adds the terminate packet: groups giving 10 and 6 bytes yield 16 bytes
        /// followed by the terminator.
        /// </summary>
        private byte[] CreateGetAllResponses()
        {
            var responsesBuffer = new byte[GetAllBufferTotalSize];

            var totalLength = 0;

            foreach (var symbolGroup in SymbolGroups)
            {
                // fill responses until there's enough space left to put a terminate token as well
                var response = symbolGroup.EmulateGetAll();
                if (response != null && response.Length > 0)
                {
                    Array.Copy(response, 0, responsesBuffer, totalLength, response.Length);
                    totalLength += response.Length;
                }
            }

            // add Terminate packet to the responses
            var terminatePacket = CommunicationHelper.GetAllResponse;
            var storeResponseLength = totalLength + terminatePacket.Length;

            // Trims the result to the used length, so only real data and the terminator are
            // returned, never the unused tail of the scratch buffer.
            var data = new byte[storeResponseLength];
            Array.Copy(responsesBuffer, 0, data, 0, totalLength);
            Array.Copy(terminatePacket, 0, data, totalLength, terminatePacket.Length);
            return data;
        }

        /// <summary>
        /// Uses the same joining as the get-all builder but adds no terminator; when no group
        /// supplies data it returns an empty array, from which no packets are cached.
        /// </summary>
        private byte[] CreateGetSimulatedChangesResponses()
        {
            var responsesBuffer = new byte[GetSimulatedChangesBufferTotalSize];
            var totalLength = 0;

            foreach (var symbolGroup in SymbolGroups)
            {
                // fill responses until there's enough space left to put a terminate token as well
                var response = symbolGroup.EmulateGetSimulatedChanges();
                if (response != null && response.Length > 0)
                {
                    Array.Copy(response, 0, responsesBuffer, totalLength, response.Length);
                    totalLength += response.Length;
                }
            }

            var responses = new byte[totalLength];
            Array.Copy(responsesBuffer, 0, responses, 0, totalLength);

            return responses;
        }

        #endregion private methods
    }
}
