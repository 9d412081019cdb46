/*
 * Carries one user's equipped vanity items as a string-to-string map, plus the user id, as
 * protobuf-net fields 1 and 2.
 */
using System.Collections.Generic;
using System.Diagnostics;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class EquippedVanityItems
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<string, string> _items;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _userId;

        public EquippedVanityItems()
        {
            // A new instance starts with an empty dictionary rather than null, though the setter
            // still accepts null.
            this.Items = new Dictionary<string, string>();
        }

        [ProtoMember(1)]
        public Dictionary<string, string> Items
        {
            set { _items = value; }
            get { return _items; }
        }

        [ProtoMember(2)]
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }
    }
}
