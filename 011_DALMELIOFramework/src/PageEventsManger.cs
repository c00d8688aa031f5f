/*
 * Forwards one iText event to each handler in the public Events list, in list order; an empty list
 * does nothing.
 */
using iText.Kernel.Events;
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public class PageEventsManger : IEventHandler
    {
        public List<IEventHandler> Events = new List<IEventHandler>();
        public void HandleEvent(Event @event)
        {
            foreach (var e in Events)
            {
                e.HandleEvent(@event);
            }
        }
    }
}
