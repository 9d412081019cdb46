/*
 * One tournament's results: its id and name, its start, end and last entry times, its type and
 * subtype, the prize category and commodities won, and its standings. End and LastEntry are
 * nullable, so having no value stays distinct from DateTime.MinValue, while Start always holds a
 * value.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class TournamentResultsDto
    {
        [ProtoMember(1)] public string Id { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public DateTime Start { get; set; }
        [ProtoMember(4)] public DateTime? End { get; set; }
        [ProtoMember(5)] public DateTime? LastEntry { get; set; }
        [ProtoMember(6)] public TournamentType Type { get; set; }
        [ProtoMember(7)] public TournamentSubType SubType { get; set; }
        [ProtoMember(8)] public TournamentPrizeCategory WonPrizeCategory { get; set; }
        [ProtoMember(9)] public List<TournamentCommodity> WonPrizes { get; set; }
        /// <summary>
        /// StandingsResponse declares no fields, so this member carries only whether standings are
        /// present.
        /// </summary>
        [ProtoMember(10)] public StandingsResponse Standings { get; set; }
        [ProtoMember(11)] public BuddiesStandingsResponse BuddiesStandings { get; set; }
    }
}
