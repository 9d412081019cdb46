using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AchievementUpdateRequest
    {
        /// <summary>
        /// Progress by achievement id.
        /// </summary>
        [ProtoMember(1)] public Dictionary<int, int> Progress { get; set; }
    }
}
