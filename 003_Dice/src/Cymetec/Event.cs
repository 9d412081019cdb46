using System.Collections.Generic;

namespace Cymetec
{
    /// <summary>
    /// One tracked analytics event. Time is Unix epoch milliseconds (UTC); DupeIndex numbers the
    /// events of one batch that share a name and a time.
    /// </summary>
    public class Event
    {
        public int EventType { get; set; }
        public string Name { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        public int Priority { get; set; }
        public long Time { get; set; }
        public int DupeIndex { get; set; }
    }
}
