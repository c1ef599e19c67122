using System.Collections.Generic;

namespace AlleTro.Analytics
{
    /// <summary>
    /// Events made ahead of time, handed out one per send. When the pool runs dry a new event is
    /// made, so a send never waits for one to come back.
    /// </summary>
    public class EventsPool
    {
        private readonly Stack<Event> events = new Stack<Event>();

        public Event Get()
        {
            return this.events.Count > 0 ? this.events.Pop() : new Event();
        }

        public void Put(Event e)
        {
            this.events.Push(e);
        }
    }
}
