using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// A user's statistics by name: numbers in Stats, their text forms (and text-only values such
    /// as "LastUpdated") in StatsStrings.
    /// </summary>
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class StatsResponse
    {
        [ProtoMember(1)] public Dictionary<string, long> Stats { get; set; }
        [ProtoMember(2)] public Dictionary<string, string> StatsStrings { get; set; }
        [ProtoMember(3)] public List<UserBehaviorDto> Behaviors { get; set; }
    }
}
