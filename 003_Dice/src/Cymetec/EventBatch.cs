using System.Collections.Generic;
using System.Linq;

namespace Cymetec
{
    /// <summary>
    /// The events sent to the collector in one request, with the device, session and build they
    /// came from.
    /// </summary>
    public class EventBatch
    {
        public string DeviceToken { get; set; }
        public string Session { get; set; }
        public int Sequence { get; set; }
        public int BuildType { get; set; }
        public List<Event> Events { get; set; }

        /// <summary>
        /// Copies the header and the event list; the events themselves are shared.
        /// </summary>
        public EventBatch Clone()
        {
            var clone = (EventBatch)MemberwiseClone();
            clone.Events = Events == null ? null : new List<Event>(Events);
            return clone;
        }

        /// <summary>
        /// Drops events that repeat an earlier one in type, name, time and parameters, then numbers
        /// the remaining events that share a name and a time (0, 1, ...), so the collector can tell
        /// them apart.
        /// </summary>
        public void RemoveDuplicates()
        {
            if (Events == null)
            {
                return;
            }
            var kept = new List<Event>();
            foreach (var e in Events)
            {
                if (!kept.Any(k => IsSame(k, e)))
                {
                    kept.Add(e);
                }
            }
            foreach (var group in kept.GroupBy(e => new { e.Name, e.Time }))
            {
                var index = 0;
                foreach (var e in group)
                {
                    e.DupeIndex = index++;
                }
            }
            Events = kept;
        }

        public byte[] Serialize()
        {
            return MsgPackSerializer.SerializeObject(this);
        }

        static bool IsSame(Event a, Event b)
        {
            if (a.EventType != b.EventType || a.Name != b.Name || a.Time != b.Time)
            {
                return false;
            }
            var pa = a.Parameters ?? new Dictionary<string, object>();
            var pb = b.Parameters ?? new Dictionary<string, object>();
            return pa.Count == pb.Count && pa.All(p => pb.ContainsKey(p.Key) && Equals(p.Value, pb[p.Key]));
        }
    }
}
