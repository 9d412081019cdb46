/*
 * Protobuf response with two suggestion lists: SuggestedUser entries under tag 1 and
 * InvitableFriendDto entries under tag 2.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class AidSuggestionsResponse
    {
        [ProtoMember(1)]
        public List<SuggestedUser> Suggestions { get; set; }

        [ProtoMember(2)]
        public List<InvitableFriendDto> InvitableSuggestions { get; set; }
    }
}
