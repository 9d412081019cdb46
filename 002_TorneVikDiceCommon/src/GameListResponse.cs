/*
 * Groups game summaries into two lists, ShowGames and HideGames, for a protobuf-net response. The
 * constructor starts both lists empty, and ToString reports their counts, treating a null list as
 * zero.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class GameListResponse
    {
        public GameListResponse()
        {
            ShowGames = new List<GameInfoDto>();
            HideGames = new List<GameInfoDto>();
        }

        [ProtoMember(1)]
        public IList<GameInfoDto> ShowGames { get; set; }

        [ProtoMember(2)]
        public IList<GameInfoDto> HideGames { get; set; }

        public override string ToString()
        {
            return string.Format("[GamesListResponse ShowGames={0} HideGames={1}]", this.ShowGames?.Count ?? 0, this.HideGames?.Count ?? 0);
        }
    }
}
