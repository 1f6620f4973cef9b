/*
 * Keeps a list of EventHandler delegates, adding each at most once under a lock, and calls them in
 * the order they were added, passing EventArgs.Empty.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities
{
    /// <summary>Keeps the handlers of a plain event (each once) and raises it with empty arguments.</summary>
    public class EventManager
    {
        private readonly List<EventHandler> m_Handlers = new List<EventHandler>();
        private readonly object m_Lock = new object();

        public bool Add(EventHandler handler)
        {
            lock (m_Lock)
            {
                // A null or already added handler returns false and leaves the list unchanged;
                // Contains compares delegates by equality, so the same method on the same target
                // counts as a duplicate.
                if (handler == null || m_Handlers.Contains(handler))
                    return false;
                m_Handlers.Add(handler);
                return true;
            }
        }

        public bool Remove(EventHandler handler)
        {
            lock (m_Lock)
                return m_Handlers.Remove(handler);
        }

        public void RaiseEvent(object sender)
        {
            EventHandler[] handlers;
            // Handlers run from a copy taken under the lock, so a handler may add or remove
            // handlers without changing the current round.
            lock (m_Lock)
                handlers = m_Handlers.ToArray();
            foreach (EventHandler handler in handlers)
                handler(sender, EventArgs.Empty);
        }
    }
}
