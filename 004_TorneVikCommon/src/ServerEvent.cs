/*
 * A protobuf message carrying a user id, an event type name and the event data as a string, plus
 * an attribute that can carry an event name.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ServerEvent : IDomainEvent
    {
        /// <summary>
        /// Any call from code is a compile error; this constructor exists for the serializer.
        /// </summary>
        [System.Obsolete("For serializer use only", true)]
        public ServerEvent() { }

        public ServerEvent(int userId, string type, string data)
        {
            UserId = userId;
            Type = type;
            // The string is stored as given; no encoding happens here.
            Base64Data = data;
        }

        [ProtoMember(1)] public int UserId { get; set; }
        [ProtoMember(2)] public string Type { get; set; }
        [ProtoMember(3)] public string Base64Data { get; set; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ServerEventDataAttribute : System.Attribute
    {
        public ServerEventDataAttribute()
        {

        }

        public string EventName { get; set; }
    }
}
