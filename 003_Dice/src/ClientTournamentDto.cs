/*
 * Extends the tournament model with two protobuf-serialized client fields and derives the player's
 * entry status from tournament metadata, player data, approximate server time and the local
 * inventory. Entry and finalization checks compare the server clock with the metadata times, while
 * GetMyEntryCost picks a cost from the current inventory.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Client.Services;
using TorneVik.Common;

[ProtoContract]
public class ClientTournamentDto : TournamentModel
{
	[ProtoMember(1)]
	public DateTime LastUpdated
	{
		get;
		set;
	}

	[ProtoMember(2)]
	public List<string> GrandPrizeStrings
	{
		get;
		set;
	}

	public ClientTournamentDto()
	{
	}

	/// <summary>
	/// Copies only these four base members, so LastUpdated and GrandPrizeStrings keep their default
	/// values.
	/// </summary>
	public ClientTournamentDto(TournamentModel model)
	{
		base.TournamentMetadata = model.TournamentMetadata;
		base.LeaderboardId = model.LeaderboardId;
		base.Standings = model.Standings;
		base.PlayerData = model.PlayerData;
	}

	public bool HasFreeEntry()
	{
		if (base.PlayerData != null)
		{
			return base.PlayerData.HasFreeEntry;
		}
		return false;
	}

	public bool IsEnterable
	{
		get
		{
			DateTime? lastEntry = base.TournamentMetadata.LastEntry;
			if (lastEntry.HasValue)
			{
				DateTime? lastEntry2 = base.TournamentMetadata.LastEntry;
				// Enterable only strictly between Start and LastEntry; a missing LastEntry means
				// never enterable.
				if (NetworkService.ApproximateServerTime < lastEntry2.Value)
				{
					return NetworkService.ApproximateServerTime > base.TournamentMetadata.Start;
				}
				return false;
			}
			return false;
		}
	}

	public bool IsFreeDaily()
	{
		if (base.TournamentMetadata.Type == TournamentType.Daily && IsEnterable)
		{
			return base.PlayerData.HasFreeEntry;
		}
		return false;
	}

	public void SetLastUpdate(DateTime lastUpdate)
	{
		LastUpdated = lastUpdate;
	}

	public bool IsFinalized()
	{
		DateTime? end = base.TournamentMetadata.End;
		// A missing End becomes MaxValue, so such a tournament never reports finalized.
		DateTime dateTime = ((!end.HasValue) ? DateTime.MaxValue : end.Value);
		// MinValue marks a DTO that was never updated, which is treated as not finalized.
		if (LastUpdated != DateTime.MinValue)
		{
			return LastUpdated.ToUniversalTime() > dateTime.ToUniversalTime();
		}
		return false;
	}

	public TournamentCommodity GetMyEntryCost()
	{
		if (base.TournamentMetadata.EntryCost == null)
		{
			return null;
		}
		if (HasFreeEntry())
		{
			return null;
		}
		TournamentCommodity result = null;
		Inventory inventory = CommonServiceFactory.GetService<InventoryService>().Inventory;
		// Costs are checked in order and the first one the inventory covers wins, or null if that
		// one is hidden; otherwise the first visible cost is returned even though it is
		// unaffordable. For example, with costs [A hidden x1, B x5], holding 2 A returns null and
		// holding nothing returns B.
		foreach (TournamentCommodity item in base.TournamentMetadata.EntryCost)
		{
			InventoryItem inventoryItem = inventory.Get(item.Key);
			if (inventoryItem != null && inventoryItem.Quantity >= item.Quantity)
			{
				if (item.IsHidden)
				{
					return null;
				}
				return item;
			}
			if (result == null && !item.IsHidden)
			{
				result = item;
			}
		}
		return result;
	}
}
