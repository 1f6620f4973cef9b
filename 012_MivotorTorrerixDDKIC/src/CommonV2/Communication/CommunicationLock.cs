/*
 * Limits which firmware commands may run while the lock is held, passing the lock id, duration,
 * state callback and exclusive command list to CommunicationLockBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
	public class CommunicationLock : CommunicationLockBase
	{
		public CommunicationLock(uint lockCommandId, Action<CommunicationLockState> callback, TimeSpan lockDuration, IEnumerable<uint> exclusiveCommandsList)
			: base(lockCommandId, callback, lockDuration, exclusiveCommandsList)
		{
		}

		public CommunicationLock(uint lockCommandId, Action<CommunicationLockState> callback, TimeSpan lockDuration)
			: base(lockCommandId, callback, lockDuration, null)
		{
		}

		/// <summary>
		/// A command is allowed only when its UniqueCommandId is in the base's PermittedCommands.
		/// </summary>
		public bool CanExecuteCommand(IFirmwareCommand command)
		{
			return PermittedCommands.Contains(command.FirmwareCommandInfo.UniqueCommandId);
		}
	}
}
