/*
 * Emulates the device by sending each request packet to the callbacks registered under that
 * request's unique command id. Registration goes through the public Add overloads, and both end in
 * the private Add, which appends to m_EmulatorActions. TryWrite later parses a packet's command
 * info and runs the callbacks stored for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
	public class EmulatorHelper
	{
        #region Properties

        /// <summary>
        /// The callbacks registered for the simulated-changes command, or null when none were
        /// added.
        /// </summary>
        internal IList<Func<byte[], byte[]>> GetSimulatedChangesCallbacks
        {
            get
            {
                return m_EmulatorActions.ContainsKey(SymbolGroup.GetSimulatedChangesCommandUniqueId)
                           ? m_EmulatorActions[SymbolGroup.GetSimulatedChangesCommandUniqueId]
                           : null;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs every callback for the id in registration order and keeps only the last one's
        /// output; the result is true when that output is non-null. With no callbacks the output
        /// stays null and the result is false.
        /// </summary>
        public bool TryWrite(byte[] input, out byte[] output)
        {
            output = null;

            var unique = FirmwareCommandInfo.FromBytes(input).UniqueCommandId;

            if (m_EmulatorActions.ContainsKey(unique))
            {
                foreach (var action in m_EmulatorActions[unique])
                {
                    output = action(input);
                }
            }
            return output != null;

        }
        public bool TryWriteSmallEndian(byte[] input, out byte[] output)
        {
            output = null;
            return false;
        }
        /// <summary>
        /// Commands whose type is None are only traced and never registered; an ArgumentException
        /// during registration is traced rather than passed on.
        /// </summary>
        public void Add(IFirmwareCommandInfo firmwareCommand, Func<byte[], byte[]> callback)
        {
            if (firmwareCommand == null)
                throw new ArgumentNullException("firmwareCommand");
            if (callback == null)
                throw new ArgumentNullException("callback");

            if (firmwareCommand.CommandType != CommandType.None)
            {
                try
                {
                    Add(firmwareCommand.UniqueCommandId, callback);
                }
                catch (ArgumentException e)
                {
                    DriverHelper.DebugTrace(@"Exception: {0} (new added command: {1}", e.Message, firmwareCommand);
                    DriverHelper.DebugTrace(e.StackTrace);
                }
            }
            else
            {
                DriverHelper.DebugTrace(@"({0}): Invalid CommandType: {1}", firmwareCommand,
                                        firmwareCommand.CommandType.ToString());
            }
        }

        /// <summary>
        /// Registers getter under the id of the info that Getter() picks and setter under the one
        /// that Setter() picks, and skips either when that pick is null. An empty sequence throws
        /// ArgumentException.
        /// </summary>
        public void Add(IEnumerable<IFirmwareCommandInfo> commandInfos, Func<byte[], byte[]> getter, Func<byte[], byte[]> setter)
        {
            if (commandInfos == null)
                throw new ArgumentNullException("commandInfos");
            if (getter == null)
                throw new ArgumentNullException("getter");
            if (setter == null)
                throw new ArgumentNullException("setter");
            if (!commandInfos.Any())
                throw new ArgumentException("commandInfos");

            
            var info = commandInfos.Getter();
            if (info != null)
            {
                Add(info.UniqueCommandId, getter);
            }
            info = commandInfos.Setter();
            if (info != null)
            {
                Add(info.UniqueCommandId, setter);
            }
        }

        /// <summary>
        /// Creates the list on first use; a callback added twice is stored twice and runs twice.
        /// </summary>
        private void Add(uint uniqueId, Func<byte[], byte[]> callback)
        {
            if (!m_EmulatorActions.ContainsKey(uniqueId))
            {
                m_EmulatorActions[uniqueId] = new List<Func<byte[], byte[]>>();
            }
            m_EmulatorActions[uniqueId].Add(callback);

        }
        #endregion

        #region Member variables

        /// <summary>
        /// Keyed by unique command id, and each list keeps its callbacks in the order they were
        /// added.
        /// </summary>
        Dictionary<uint, IList<Func<byte[], byte[]>>> m_EmulatorActions =
            new Dictionary<uint, IList<Func<byte[], byte[]>>>();

        #endregion
	}
}
