using System;
using ProtoBuf;

namespace TorneVik.Common
{
    #region PvP Custom Stat

    /// <summary>
    /// This is the abstract DTO for User Game Stats.
    /// </summary>
    [ProtoContract]
    public abstract class PvPCustomStatDto
    {
        /// <summary>
        /// This is the date the game was completed.
        /// </summary>
        [ProtoMember(1)]
        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// This is the total number of games played.
        /// </summary>
        [ProtoMember(2)]
        public long TotalPlayed { get; set; }

        /// <summary>
        /// This method inverts this user's game stat data for the other user.
        /// </summary>
        /// <returns></returns>
        public PvPCustomStatDto GetInverted()
        {
            // Invert only fills the subclass's own fields, so the shared CreationDate and
            // TotalPlayed are copied here afterwards. The order matters, because the copy is made
            // onto whatever object Invert returns. When Invert returns this, as CloseGamesStatDto
            // does, the two assignments just write the values back onto the original.
            PvPCustomStatDto dto = Invert();
            dto.CreationDate = CreationDate;
            dto.TotalPlayed = TotalPlayed;
            return dto;
        }

        /// <summary>
        /// This method inverts the game stat data for the other user.
        /// </summary>
        /// <returns></returns>
        protected abstract PvPCustomStatDto Invert();
    }

    /// <summary>
    /// This is the transferobject that contains what we need about PvP game stats.
    /// </summary>
    [ProtoContract]
    public class BiggestBlowoutStatDto : PvPCustomStatDto
    {
        /// <summary>
        /// This is the month the game was played in. This is 1-12  to represent month.
        /// </summary>
        [ProtoMember(1)]
        public int Month { get; set; }

        /// <summary>
        /// This is the score the user scored in the game.
        /// </summary>
        [ProtoMember(2)]
        public int Score { get; set; }

        /// <summary>
        /// This is the opponents score in the game they played.
        /// </summary>
        [ProtoMember(3)]
        public int OpponentScore { get; set; }
        /// <summary>
        /// This method inverts the game stat data for the other user.
        /// </summary>
        /// <returns></returns>
        protected override PvPCustomStatDto Invert()
        {
            // A new object is built so the caller's record stays as it was.
            BiggestBlowoutStatDto dto = new BiggestBlowoutStatDto();
            dto.Month = Month;
            // Score and OpponentScore swap places, so a 300 to 150 game for this user reads 150 to
            // 300 for the opponent. Month is the same for both players.
            dto.Score = OpponentScore;
            dto.OpponentScore = Score;
            return dto;
        }
    }

    /// <summary>
    /// This is the transferobject that contains what we need about PvP game stats for the ClosestGameStat.
    /// </summary>
    [ProtoContract]
    public class ClosestGameStatDto : PvPCustomStatDto
    {
        /// <summary>
        /// This is the month the game was played in. This is 1-12  to represent month.
        /// </summary>
        [ProtoMember(1)]
        public int Month { get; set; }

        /// <summary>
        /// This is the score the user scored in the game.
        /// </summary>
        [ProtoMember(2)]
        public int Score { get; set; }

        /// <summary>
        /// This is the opponents score in the game they played.
        /// </summary>
        [ProtoMember(3)]
        public int OpponentScore { get; set; }

        /// <summary>
        /// This method inverts the game stat data for the other user.
        /// </summary>
        /// <returns></returns>
        protected override PvPCustomStatDto Invert()
        {
            // The same swap as BiggestBlowoutStatDto: Score 210 against OpponentScore 208 becomes
            // 208 against 210. Month is kept as it is.
            ClosestGameStatDto dto = new ClosestGameStatDto();
            dto.Month = Month;
            dto.Score = OpponentScore;
            dto.OpponentScore = Score;
            return dto;
        }
    }

    /// <summary>
    /// This is the transfer object that contains what we need about PvP game stats for the CloseGamesStat.
    /// </summary>
    [ProtoContract]
    public class CloseGamesStatDto : PvPCustomStatDto
    {

        /// <summary>
        /// This is the number of games played within 5 points.
        /// </summary>
        [ProtoMember(1)]
        public long Count { get; set; }


        /// <summary>
        /// This method inverts the game stat data for the other user.
        /// </summary>
        /// <returns></returns>
        protected override PvPCustomStatDto Invert()
        {
            // The close-game count is the same from either player's side, so no copy is made. The
            // "inverted" result is the same instance, and any later change to it also changes this
            // object.
            return this;
        }
    }
    #endregion
}
