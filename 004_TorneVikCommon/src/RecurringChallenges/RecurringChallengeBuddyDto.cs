/*
 * Protobuf contract that pairs a user's info with an integer progress value for a recurring
 * challenge.
 */
using ProtoBuf;

namespace TorneVik.Common.RecurringChallenges
{

    [ProtoContract]
    public class RecurringChallengeBuddyDto
    {
        [ProtoMember(1)]
        public UserInfo User { get; set; }
        [ProtoMember(2)]
        public int Progress { get; set; }
    }
}
