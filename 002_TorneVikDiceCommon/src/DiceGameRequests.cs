/*
 * Client requests for creating dice games in three variants: phantom, player-versus-player and
 * wagering. Each derives from a base that holds the shared start options. Each becomes a
 * DiceGameCreateRequest through the virtual ToDiceGameCreateRequest, given a user id, and every
 * override starts from the base result and adds its own fields. The phantom and PvP variants also
 * extend IsValid with their own checks.
 */
using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class DiceCreateGameRequestBase : Request
    {
        [ProtoMember(1)]
        public int? StartContext { get; set; }

        [ProtoMember(2)]
        public bool DoNotLoadMessages { get; set; }

        /// <summary>
        /// userId comes from the caller, not from any field of this message.
        /// </summary>
        public virtual DiceGameCreateRequest ToDiceGameCreateRequest(int userId)
        {
            return new DiceGameCreateRequest
                {
                    UserId = userId,
                    StartContext = StartContext,
                    DoNotLoadMessages = DoNotLoadMessages
                };
        }
    }

    [ProtoContract]
    public class DiceCreatePhantomGameRequest : DiceCreateGameRequestBase
    {
        [ProtoMember(101)]
        public PhantomUserType PhantomUserType { get; set; }

        [ProtoMember(102)]
        public String PhantomUserId { get; set; }

        [ProtoMember(103)]
        public String RankedContext { get; set; }

        public override DiceGameCreateRequest ToDiceGameCreateRequest(int userId)
        {
            var result = base.ToDiceGameCreateRequest(userId);
            result.PhantomUserType = PhantomUserType;
            result.PhantomUserId = PhantomUserId;
            result.RankedContext = RankedContext;
            return result;
        }

        /// <summary>
        /// Adds errors to the result returned by the base check, so base errors are kept and
        /// several errors can be reported at once.
        /// </summary>
        public override ValidationResult IsValid()
        {
            var result = base.IsValid();
            if (String.IsNullOrEmpty(PhantomUserId))
            {
                result.AddError("PhantomUserId is required for phantom games");
            }

            // Any other PhantomUserType is rejected, even when a PhantomUserId is present.
            if (PhantomUserType != PhantomUserType.Facebook)
                result.AddError("Facebook is the only PhantomUserType supported at this time");

            return result;
        }
    }

    [ProtoContract]
    public class DiceCreatePvPGameRequest : DiceCreateGameRequestBase
    {
        [ProtoMember(101)]
        public String OpponentName { get; set; }

        /// <summary>
        /// Nullable so that an omitted id is told apart from 0; IsValid checks it against null.
        /// </summary>
        [ProtoMember(102)]
        public int? OpponentUserId { get; set; }

        [ProtoMember(103)]
        public String RankedContext { get; set; }

        public override DiceGameCreateRequest ToDiceGameCreateRequest(int userId)
        {
            var result = base.ToDiceGameCreateRequest(userId);
            result.OpponentName = OpponentName;
            result.OpponentUserId = OpponentUserId;
            result.RankedContext = RankedContext;
            return result;
        }

        public override ValidationResult IsValid()
        {
            var result = base.IsValid();
            // The nested ifs add the error only when OpponentName is null, empty or whitespace and
            // OpponentUserId is also null; either one alone passes. Example: name "  " with user
            // id 7 is valid, but name "  " with no id is not.
            if (String.IsNullOrEmpty(OpponentName) || String.IsNullOrEmpty(OpponentName.Trim()))
            if (OpponentUserId == null)
            {
                result.AddError("OpponentName or OpponentUserId is requlred");
            }
            return result;
        }
    }

    [ProtoContract]
    public class DiceCreatePvPWageringGameRequest : DiceCreateGameRequestBase
    {
        [ProtoMember(101)]
        public String WageringTierKey { get; set; }

        [ProtoMember(102)]
        public String ExpectedEntryCommodityKey { get; set; }

        [ProtoMember(103)]
        public int? ExpectedEntryCost { get; set; }

        [ProtoMember(104)]
        public String OpponentName { get; set; }

        [ProtoMember(105)]
        public int? OpponentUserId { get; set; }

        [ProtoMember(106)]
        public String CounterChallengeForGameId { get; set; }

        public override DiceGameCreateRequest ToDiceGameCreateRequest(int userId)
        {
            var result = base.ToDiceGameCreateRequest(userId);
            result.ExpectedEntryCommodityKey = ExpectedEntryCommodityKey;
            result.ExpectedEntryCost = ExpectedEntryCost;
            // Set to true for every wagering request, since no field of this message controls it.
            result.AllowDuplicate = true;
            result.OpponentName = OpponentName;
            result.OpponentUserId = OpponentUserId;
            return result;
        }
    }
}
