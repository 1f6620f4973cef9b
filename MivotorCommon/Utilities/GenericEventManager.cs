using System;
using System.Collections.Generic;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Holds the handlers of one event. Each handler is added once; a handler that throws does not
    /// stop the others. With <see cref="RaiseMostRecentEventForNewSubscribers"/> a new handler gets
    /// the last event raised at once.
    /// </summary>
    public class GenericEventManager<T> where T : EventArgs
    {
        private readonly object m_Lock = new object();
        private readonly List<EventHandler<T>> m_Handlers = new List<EventHandler<T>>();
        private T m_MostRecentArgs;
        private object m_MostRecentSender;

        public bool RaiseMostRecentEventForNewSubscribers { get; set; }

        public int SubscriberCount
        {
            get { lock (m_Lock) { return m_Handlers.Count; } }
        }

        /// <summary>Adds the handler; false when it is null or already added.</summary>
        public bool Add(EventHandler<T> handler)
        {
            T recentArgs;
            object recentSender;
            lock (m_Lock)
            {
                if (handler == null || m_Handlers.Contains(handler))
                    return false;
                m_Handlers.Add(handler);
                recentArgs = m_MostRecentArgs;
                recentSender = m_MostRecentSender;
            }
            if (RaiseMostRecentEventForNewSubscribers && recentArgs != null)
            {
                Invoke(handler, recentSender, recentArgs);
            }
            return true;
        }

        public bool Remove(EventHandler<T> handler)
        {
            lock (m_Lock)
            {
                return m_Handlers.Remove(handler);
            }
        }

        public void RaiseEvent(T args, object sender)
        {
            EventHandler<T>[] handlers;
            lock (m_Lock)
            {
                m_MostRecentArgs = args;
                m_MostRecentSender = sender;
                handlers = m_Handlers.ToArray();
            }
            foreach (var handler in handlers)
            {
                Invoke(handler, sender, args);
            }
        }

        private static void Invoke(EventHandler<T> handler, object sender, T args)
        {
            MethodWrapper.Invoke(() => handler(sender, args), e => System.Diagnostics.Trace.TraceError(e.ToString()));
        }
    }
}
