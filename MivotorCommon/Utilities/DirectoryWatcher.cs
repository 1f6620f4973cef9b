/*
 * Collects FileSystemWatcher notifications for one directory and reports them in batches. Each
 * notification is added to a shared pending list under a lock and restarts a one-shot timer. When
 * no new notification arrives within the settling time, the timer callback takes the whole list
 * and raises DirectoryChanged once, on a timer thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Watches a directory and raises <see cref="DirectoryChanged"/> with the changes that arrived
    /// within a short settling time, so one save gives one event.
    /// </summary>
    public sealed class DirectoryWatcher : IDisposable
    {
        [Flags]
        public enum EventTypes
        {
            Created = 1,
            Changed = 2,
            Deleted = 4,
            Renamed = 8,
            All = Created | Changed | Deleted | Renamed
        }

        private const int SettlingTime = 200; // ms
        private readonly FileSystemWatcher m_Watcher;
        private readonly Timer m_Timer;
        private readonly List<FileSystemEventArgs> m_Pending = new List<FileSystemEventArgs>();

        public DirectoryWatcher(string path, EventTypes eventTypes)
        {
            // A timer created without a due time stays idle until the first change arms it.
            m_Timer = new Timer(state => Flush());
            m_Watcher = new FileSystemWatcher(path);
            if (eventTypes.HasFlag(EventTypes.Created)) m_Watcher.Created += OnChanged;
            if (eventTypes.HasFlag(EventTypes.Changed)) m_Watcher.Changed += OnChanged;
            if (eventTypes.HasFlag(EventTypes.Deleted)) m_Watcher.Deleted += OnChanged;
            if (eventTypes.HasFlag(EventTypes.Renamed)) m_Watcher.Renamed += OnChanged;
            m_Watcher.EnableRaisingEvents = true;
        }

        public event EventHandler<DataEventArgs<FileSystemEventArgs[]>> DirectoryChanged;

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            lock (m_Pending)
            {
                m_Pending.Add(e);
                // Re-arming with an infinite period restarts the 200 ms wait on each change, so a
                // burst of changes 50 ms apart is flushed once, 200 ms after the last one.
                m_Timer.Change(SettlingTime, Timeout.Infinite);
            }
        }

        private void Flush()
        {
            FileSystemEventArgs[] changes;
            lock (m_Pending)
            {
                // The list is copied and cleared under the lock, and the event is raised outside
                // it, so slow handlers do not hold up new notifications.
                changes = m_Pending.ToArray();
                m_Pending.Clear();
            }
            // A flush that finds nothing raises no event.
            if (changes.Length > 0)
            {
                DirectoryChanged?.Invoke(this, new DataEventArgs<FileSystemEventArgs[]>(changes));
            }
        }

        public void Dispose()
        {
            m_Watcher.EnableRaisingEvents = false;
            m_Watcher.Dispose();
            m_Timer.Dispose();
        }
    }
}
