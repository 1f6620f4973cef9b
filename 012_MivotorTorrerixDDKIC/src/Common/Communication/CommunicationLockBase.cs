/*
 * Describes a timed communication lock: the command id that takes it, a callback given a
 * CommunicationLockState, a duration and a list of command ids kept as PermittedCommands. The
 * start time is fixed when the object is created, and HasLockTimeElapsed measures from it. The
 * three-argument constructor leaves PermittedCommands null.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Mivotor.Torrerix.DDK.IC.Common.Communication
{
    public class CommunicationLockBase
    {
        public CommunicationLockBase(uint lockCommandId, Action<CommunicationLockState> callback, TimeSpan lockDuration, IEnumerable<uint> exclusiveCommandsList)
        {
            LockCommandId = lockCommandId;
            Callback = callback;
            LockDuration = lockDuration;
            PermittedCommands = exclusiveCommandsList;
        }

        public CommunicationLockBase(uint lockCommandId, Action<CommunicationLockState> callback, TimeSpan lockDuration)
            : this(lockCommandId, callback, lockDuration, null)
        {
        }

        private TimeSpan LockDuration { get; set; }
        public uint LockCommandId { get; set; }
        public IEnumerable<uint> PermittedCommands { get; set; }
        public Action<CommunicationLockState> Callback { get; set; }
        public DateTime StartTime
        {
            get
            {
                return s_StartTime;
            }
        }

        public bool ModeChanged { get; set; }
        public bool HasLockTimeElapsed
        {
            get
            {
                // With a 5-second duration, reading this 6 seconds after construction gives true
                // and 4 seconds gives false; while ModeChanged is true it stays false however long
                // has passed.
                return ModeChanged ? false : DateTime.Now.Subtract(StartTime) > LockDuration;
            }
        }

        private DateTime s_StartTime = DateTime.Now;
    }
}
