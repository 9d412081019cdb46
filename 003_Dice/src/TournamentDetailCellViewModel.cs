/*
 * Holds one rank's reward data for a cell in the tournament details list. SetData casts the given
 * object to TournamentRankStanding and raises a change with no property name. PlaceTitle and
 * PlaceTrophy find this standing's position in TournamentManager.CurrentTournament by matching
 * RankThreshold, and the first match wins. Position 0 is first place.
 */
using System;
using System.Linq;

using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;

/*
 * Cell displaying rewards for a given rank in the Tournament Details view.
 */

public class TournamentDetailCellViewModel : ViewModel
{
	TournamentRankStanding _standing;

	/// <summary>
	/// Color for achievement, XP and star rewards; it is set only under the Yahtzee theme and
	/// otherwise keeps its default value.
	/// </summary>
	Color xpColor;

	public TournamentDetailCellViewModel()
	{
		
	}
	
	public override void SetData(object data)
	{
		// Data that is neither null nor a TournamentRankStanding throws on this cast.
		_standing = (TournamentRankStanding)data;
		if (ThemesDatabase.CurrentTheme == ThemesDatabase.Themes.Yahtzee)
			xpColor = new Color32(239, 33, 41, 255);

		RaisePropertyChanged(null,null);
	}

	public int RankThreshold
	{
		get { return _standing.RankThreshold; }
	}

	public long RankScore
	{
		get { return _standing.RankScore; }
	}
	
	/// <summary>
	/// Joins each reward, as formatted quantity plus sprite, with " + " between them, so two
	/// rewards give "A + B" and no rewards give an empty string. Category keys containing
	/// Achievements, XP or Stars are colored with xpColor.
	/// </summary>
	public string CommodityString
	{
		get
		{
			string returnString = string.Empty;
			for (int i = 0; i < _standing.Rewards.NullSafeCount (); i++)
			{
				string commodityString = ((int)_standing.Rewards[i].Quantity).ThousandsFormattedString() + CommodityStringHelper.GetSprite(_standing.Rewards[i].Key);
				if(_standing.Rewards[i].CategoryKey.Contains("Achievements") || _standing.Rewards[i].CategoryKey.Contains("XP") || _standing.Rewards[i].CategoryKey.Contains("Stars"))
					commodityString = commodityString.ColorString(xpColor);
				returnString += commodityString;
				if (i+1 != _standing.Rewards.Count)
				{
					returnString += " + ";
				}
			}
			return returnString;
		}
	}


	public string PlaceTitle
	{
		get
		{
			//compare with the tournament standings
			var tournament = CommonServiceFactory.GetService<TournamentManager>().CurrentTournament;

			for(int i = 0; i < tournament.Standings.NullSafeCount (); i++)
			{
				if(_standing.RankThreshold == tournament.Standings[i].RankThreshold)
				{
					if(i == 0) //1st place
					{
						return LocalizationManager.GetString("TournamentRankFirstPlace", "1st Place", "Name of the first place");

					}
					else
					{
						// Places after the first use the TopPlacement template with the threshold;
						// the percentage rank method appends a percent sign.
						string stringToSet = LocalizationManager.GetString("TopPlacement", "Top ~", "Place title on tournament details").LeanFormat(_standing.RankThreshold);

						if(_standing.RankMethod == LeaderboardRankMethod.Percentage)
							stringToSet +="%";
						
						return stringToSet;
					}
				}
			}
			// Returned as a fixed string, not localized, when no standing shares this threshold.
			return "Place not found";
		}
	}

	public Sprite PlaceTrophy
	{
		get
		{
			//find the trophy image
			var tournament = CommonServiceFactory.GetService<TournamentManager>().CurrentTournament;
			
			for(int i = 0; i < tournament.Standings.NullSafeCount (); i++)
			{
				if(_standing.RankThreshold == tournament.Standings[i].RankThreshold)
				{
					// Positions 0, 1 and 2 map to gold, silver and bronze. Higher positions fall
					// out of the switch and the search continues, so they, like thresholds not
					// found, end at the bronze default below.
					switch(i)
					{
					    case 0:
							return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilGoldSprite;
					    case 1:
							return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilSilverSprite;
					    case 2:
							return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilBronzeSprite;
					}
				}
			}
            return CommonServiceFactory.GetService<StaticImages>().DefaultTournamentDeatilBronzeSprite;
			

		}
	}
}
