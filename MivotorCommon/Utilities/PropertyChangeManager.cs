/*
 * Stores PropertyChanged handlers in one multicast delegate, combined and removed under a lock,
 * and raises them with the changed property's name.
 */
using System.ComponentModel;

namespace Mivotor.Common.Utilities
{
    /// <summary>Holds the PropertyChanged handlers of an object and raises the event.</summary>
    public class PropertyChangeManager
    {
        private readonly object m_Lock = new object();
        private PropertyChangedEventHandler m_Handlers;

        public void Add(PropertyChangedEventHandler handler)
        {
            lock (m_Lock) { m_Handlers += handler; }
        }

        public void Remove(PropertyChangedEventHandler handler)
        {
            lock (m_Lock) { m_Handlers -= handler; }
        }

        public void RaiseEvent(string propertyName, object sender)
        {
            PropertyChangedEventHandler handlers;
            // The delegate is read under the lock and invoked outside it; because delegates are
            // immutable, an Add or Remove during the raise does not change the handlers being
            // called.
            lock (m_Lock) { handlers = m_Handlers; }
            handlers?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
