/*
 * Protobuf messages reporting that data of a named type changed for one user, plus a generic
 * subclass that also carries a domain-event payload.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ServerDataChanged : IDomainEvent
    {
        /// <summary>
        /// With error=true, any call from code is a compile error, so only reflection-based
        /// serializers can use this constructor.
        /// </summary>
        [Obsolete("For serializer use only", true)]
        public ServerDataChanged() { }
        
        public ServerDataChanged(int userId, string type)
        {
            UserId = userId;
            Type = type;
        }

        [ProtoMember(1)] public int UserId { get; set; }
        [ProtoMember(2)] public string Type { get; set; }
        
    }

    public class ServerDataChanged<T> : ServerDataChanged 
        where T : IDomainEvent
    {
        [Obsolete("For serializer use only", true)]
        public ServerDataChanged() { }

        public ServerDataChanged(int userId, T data, string type) : base(userId, type)
        {
            Data = data;
        }
        
        /// <summary>
        /// Field 101 keeps the payload clear of the base class's field numbers 1 and 2.
        /// </summary>
        [ProtoMember(101)] public T Data { get; set; }
    }
}
