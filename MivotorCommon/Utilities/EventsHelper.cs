using System;

namespace Mivotor.Common.Utilities
{
    public static class EventsHelper
    {
        /// <summary>Raises the event on each of its handlers, when it has any.</summary>
        public static void Fire(EventHandler handler, object sender, EventArgs e)
        {
            if (handler == null)
                return;
            foreach (EventHandler single in handler.GetInvocationList())
                single(sender, e);
        }
    }
}
