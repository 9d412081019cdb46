/*
 * Carries the accept-aid exchange: a request lists ids in RequestIds, and the reply maps string
 * keys to per-entry results. Each result counts as a success when Error is null and keeps every
 * credited commodity in Rewards. The inbox entry types describe one pending aid item. A shared
 * base holds the sender's name, image, credited commodity, vanity items and presence, and two
 * subclasses add either a user id or an invite token.
 */
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Common.Presence;
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
	[ProtoContract]
	public class AcceptAidRequest : Request {
		[ProtoMember(1)]
		public string[] RequestIds { get; set; }
	}

	[ProtoContract]
	public class AcceptAidResult {
		/// <summary>
		/// Rewards starts as an empty list so the Reward setter can append to it without a null
		/// check.
		/// </summary>
		public AcceptAidResult() {
			Rewards = new List<CommodityCredit>();
		}

		public bool IsSuccess => Error == null;
		public bool IsFailure => !IsSuccess;

		[ProtoMember(1)]
		public Error Error { get; set; }

		[ProtoMember(2)]
		public FacebookClientRequest Request { get; set; }

		/// <summary>
		/// Reward is not a proto member, so only Rewards is serialized. Each set appends, so
		/// assigning twice leaves two entries and assigning null adds a null entry.
		/// </summary>
		private CommodityCredit _reward;
		public CommodityCredit Reward {
			get { return _reward; }
			set {
				_reward = value;
				Rewards.Add(value);
			}
		}

		[ProtoMember(3)]
		public List<CommodityCredit> Rewards { get; set; }
	}

	[ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class AcceptAidResults {
		public AcceptAidResults() {
			Results = new Dictionary<string, AcceptAidResult>();
		}

		[ProtoMember(1)]
		public Dictionary<string, AcceptAidResult> Results { get; set; }
	}

	[ProtoContract]
	public class BaseAidInboxEntry {
		[ProtoMember(1)]
        public string FacebookRequestId { get; set; }

		[ProtoMember(2)]
		public FacebookRequestType Type { get; set; }

		[ProtoMember(3)]
		public string FriendName { get; set; }

		[ProtoMember(4)]
		public string FriendImage { get; set; }

		/// <summary>
		/// These obsolete accessors fall back to null, or 0 for the quantity, when CommodityCredit
		/// is unset.
		/// </summary>
		[Obsolete("Use CommodityCredit directly.")]
		public string CommodityKey => CommodityCredit != null ? CommodityCredit.CommodityKey : null;

		[Obsolete("Use CommodityCredit directly.")]
		public string CommodityNameFormatted => CommodityCredit != null ? CommodityCredit.FormatName() : null;

		[Obsolete("Use CommodityCredit directly.")]
		public int CommodityQuantity => CommodityCredit != null ? CommodityCredit.Quantity : 0;

		[ProtoMember(5)]
		public CommodityCredit CommodityCredit { get; set; }

		[ProtoMember(6)]
		public EquippedVanityItems EquippedVanityItems { get; set; }

		[ProtoMember(7)]
		public PresenceDto Presence { get; set; }
	}

	[ProtoContract]
	public class AidInboxEntry : BaseAidInboxEntry {
		[ProtoMember(1)]
		public string FriendFacebookUserId { get; set; }
	}

	[ProtoContract]
	public class InvitableAidInboxEntry : BaseAidInboxEntry {
		[ProtoMember(1)]
		public string FriendFacebookInviteToken { get; set; }
	}
}
