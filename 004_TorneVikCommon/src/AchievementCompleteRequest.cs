/*
 * Protobuf Request carrying a list of achievement ids to complete.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AchievementCompleteRequest : Request
    {
        [ProtoMember(1)] public List<int> Ids { get; set; }
    }
}
