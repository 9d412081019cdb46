/*
 * Protobuf-serializable wrapper for a string-to-bool flag map, stored as field 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Dice.Client
{
    [ProtoContract]
    public class MaskFlagsContainer
    {
        [ProtoMember(1)]
        public Dictionary<string, bool> MaskFlags { get; set; }
    }
}
