/*
 * Protocol Buffers contracts describing community events: a list model wraps events, and each
 * event carries its dates, a commodity key, currency amounts, and personal and community goal
 * settings. The community goal nests tiers and completion rewards. A separate reward-info model
 * ties a commodity, category and quantity to an event key. The ProtoMember numbers, not the
 * property names, identify each field when serialized, so changing a number breaks data already
 * written.
 */
namespace TorneVik.Common
{
	using System;
	using System.Collections.Generic;

	using JetBrains.Annotations;

	using ProtoBuf;

	[ProtoContract]
	public class CommunityEventModel
	{
		[ProtoMember(1)]
		public string Key { get; set; }

		[ProtoMember(2)]
		public string Name { get; set; }

		/// <summary>
		/// The dates are not nullable, so a date missing from the data reads back as the default
		/// DateTime.
		/// </summary>
		[ProtoMember(3)]
		public DateTime StartDate { get; set; }

		[ProtoMember(4)]
		public DateTime EndDate { get; set; }

		[ProtoMember(5)]
		public string CommodityKey { get; set; }

		[ProtoMember(6)]
		public int PlayerEventCurrency { get; set; }

		[ProtoMember(7)]
		public int CommunityEventCurrency { get; set; }

		[ProtoMember(8)]
		public PersonalGoalModel PersonalGoalConfig { get; set; }

		[ProtoMember(9)]
		public CommunityGoalModel CommunityGoalConfig { get; set; }

		[ProtoMember(10)]
		public PropertyGroupApiModel PropertyGroup { get; set; }
	}

	[ProtoContract]
	public class CommunityEventRewardInfoModel
	{
		[ProtoMember(1)]
		public string CommunityEventKey { get; set; }

		[ProtoMember(2)]
		public string CommodityKey { get; set; }

		[ProtoMember(3)]
		public string CategoryKey { get; set; }

		/// <summary>
		/// Quantity is a decimal, unlike the int currency amounts and the double donation amount
		/// elsewhere in this file.
		/// </summary>
		[ProtoMember(4)]
		public decimal Quantity { get; set; }
	}

    [PublicAPI]
    [ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class CommunityEventsListModel
	{
		[ProtoMember(1)]
		public List<CommunityEventModel> Events { get; set; }
	}

	[ProtoContract]
	public class CommunityGoalModel
	{
		[ProtoMember(1)]
		public string Title { get; set; }

		[ProtoMember(2)]
		public List<CommunityTierModel> Tiers { get; set; }

		[ProtoMember(3)]
		public List<RewardModel> CompletionRewards { get; set; }
	}

	[ProtoContract]
	public class CommunityTierModel
	{
		[ProtoMember(1)]
		public int EventCurrencyQuantity { get; set; }

		[ProtoMember(2)]
		public string Title { get; set; }

		[ProtoMember(3)]
		public string ImageUrl { get; set; }

		[ProtoMember(4)]
		public double DonationAmount { get; set; }

		[ProtoMember(5)]
		public List<RewardModel> Rewards { get; set; }
	}
}
