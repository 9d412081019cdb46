/*
 * Summarizes a tournament for display with an integer id and preformatted schedule, free-entry and
 * prize text, under protobuf field numbers 1 to 7.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentInfoDto
    {
        /// <summary>
        /// Unlike TournamentDto, the id here is an integer, and every property is virtual so
        /// derived types can override it.
        /// </summary>
        [ProtoMember(1)]
        public virtual int Id { get; set; }
        [ProtoMember(2)]
        public virtual int Game { get; set; }
        [ProtoMember(3)]
        public virtual string Name { get; set; }
        [ProtoMember(4)]
        public virtual TournamentType Type { get; set; }
        [ProtoMember(5)]
        public virtual string ScheduleText { get; set; }
        [ProtoMember(6)]
        public virtual string FreeEntryText { get; set; }
        [ProtoMember(7)]
        public virtual string PrizeText { get; set; }
    }
}
