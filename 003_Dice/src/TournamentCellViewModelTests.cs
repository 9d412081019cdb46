/*
 * Checks tournament cell view models built on fresh GameObjects. An ActiveTournamentCellViewModel
 * with no data must have empty rank and prize text and no rank image. Fixture tournaments from
 * TestTournaments.json are wrapped in ClientTournamentDto and fed to TournamentCellViewModel
 * through SetData: entry 0 is expected to be a free daily tournament and entry 1 a paid premium
 * one, each without an icon URL so the default icons from StaticImages apply.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using UnityEngine;
using TorneVik.Common;

public class TournamentCellViewModelTests : MonoBehaviour
{
	private  IEnumerator Start()
	{
		yield return null;

		// The GameObject constructor adds the component, so GetComponent returns the instance
		// created with it.
		var go = new GameObject("TestTournamentCell", typeof(ActiveTournamentCellViewModel));
		var tournamentCellVm = go.GetComponent<ActiveTournamentCellViewModel>();
		
		CheckEmptyViewModel(tournamentCellVm);

		var tournamentDtos = new List<ClientTournamentDto>();
		var tournamentModels = TestData.GetTestObject<List<TournamentModel>>("TestTournaments.json");

		if (tournamentModels == null)
			IntegrationTest.Fail("Tournaments data came back null. Check that TestTournaments.json in TestData has not been deleted.");

		// Order is kept, so tournamentDtos[0] and [1] follow the order of the JSON file.
		foreach (var model in tournamentModels)
		{
			tournamentDtos.Add(new ClientTournamentDto(model));
		}

		var dailyGo = new GameObject("DailyGameObject", typeof(TournamentCellViewModel));
		var dailyTournamentCellVm = dailyGo.GetComponent<TournamentCellViewModel>();
		dailyTournamentCellVm.SetData(tournamentDtos[0]);
		IntegrationTest.Assert(dailyTournamentCellVm.Image == CommonServiceFactory.GetService<StaticImages>().DefaultTournamentIconSprite, "Daily tournament cell with no IconUrl should be using default daily tournament icon");
		IntegrationTest.Assert(dailyTournamentCellVm.Name == "Active Daily", "Daily tournament name should be the name specified in the json");
		IntegrationTest.Assert(dailyTournamentCellVm.PrizeLine == "Win: 60" + CommodityStringHelper.GetSprite("BonusRoll"), "Daily tournament prizeline was incorrect");
		IntegrationTest.Assert(dailyTournamentCellVm.ButtonText == "Enter", "Daily tournament enter button text should be 'Enter'");
		// With a free entry EntryCost shows FREE, while EntryCostOne still carries the cost of 6
		// with the BonusRoll sprite at size -5 and EntryCostTwo stays null.
		IntegrationTest.Assert(dailyTournamentCellVm.EntryCost == "FREE", "Entry cost should be FREE but was instead: " + dailyTournamentCellVm.EntryCost);
		IntegrationTest.Assert(dailyTournamentCellVm.EntryCostOne == "6" + CommodityStringHelper.GetSprite("BonusRoll", size: -5), "Daily tournament entry cost was incorrect");
		IntegrationTest.Assert(dailyTournamentCellVm.EntryCostTwo == null, "There should not be a second entry cost for daily tournament");
		IntegrationTest.Assert(dailyTournamentCellVm.HasFreeEntry == true, "Daily tournament should have a free entry");

		var premiumGo = new GameObject("PremiumGameObject", typeof(TournamentCellViewModel));
		var premiumTournamentCellVm = premiumGo.GetComponent<TournamentCellViewModel>();
		premiumTournamentCellVm.SetData(tournamentDtos[1]);
		IntegrationTest.Assert(premiumTournamentCellVm.Image == CommonServiceFactory.GetService<StaticImages>().DefaultPremiumTournamentIconSprite, "Premium tournament cell with no IconUrl should be using default premium tournament icon");
		IntegrationTest.Assert(premiumTournamentCellVm.Name == "Active Premium", "Premium tournament name should be 'Active Premium' but was: " + premiumTournamentCellVm.Name);
		// The BonusRoll prize is expected in shortened form as 7.5K, with the Stars prize appended
		// after " + ".
		IntegrationTest.Assert(premiumTournamentCellVm.PrizeLine == "Win: 7.5K" + CommodityStringHelper.GetSprite("BonusRoll") +
		                                                       " + 250" + CommodityStringHelper.GetSprite("Stars"), "Premium tournament prizeline was incorrect");
		// Without a free entry, EntryCost is expected to equal EntryCostOne, here 30 with the size
		// -5 BonusRoll sprite.
		IntegrationTest.Assert(premiumTournamentCellVm.EntryCost == premiumTournamentCellVm.EntryCostOne, "Premium entry cost should return same value as EntryCostOne");
		IntegrationTest.Assert(premiumTournamentCellVm.EntryCost == "30" + CommodityStringHelper.GetSprite("BonusRoll", size: -5), "Premium entry cost should be 30<BR>");
		IntegrationTest.Assert(premiumTournamentCellVm.HasFreeEntry == false, "Premium tournament should not have a free entry");
		
		IntegrationTest.Pass();
	}

	/// <summary>
	/// Reads the state of a cell that has never received data.
	/// </summary>
	private void CheckEmptyViewModel(ActiveTournamentCellViewModel tournamentCellVm)
	{
		IntegrationTest.Assert(tournamentCellVm.RankText == string.Empty, "Empty tournament cell should have empty user rank text");
		IntegrationTest.Assert(tournamentCellVm.PrizeText == string.Empty, "Empty tournament cell should have empty prize score text");
		IntegrationTest.Assert(tournamentCellVm.RankImage == null, "Empty tournament cell should have null rank image");
	}
}
