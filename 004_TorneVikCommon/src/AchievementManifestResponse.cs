/*
 * Protobuf payload, wrapped in Response<>, listing achievement definitions with no user progress.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class AchievementManifestResponse
    {
        [ProtoMember(1)] public List<Achievement> Achievements { get; set; }
    }
}
