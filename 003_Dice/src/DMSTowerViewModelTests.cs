/*
 * Integration test for DMSTowerViewModel, which it places on a new GameObject. It first checks the
 * view model's defaults with no tower and with an empty TowerInfoModel. It then assigns a tower
 * whose skin carries sixteen hex colour settings and checks that ApplyTowerTheme maps each one to
 * the matching colour property. Finally it loads a tower saved as JSON in Resources, applies its
 * theme and waits five seconds. That tower must yield five tiers, each with https header paths, a
 * name, a theme, challenges and rewards.
 */
using System.Collections;
using System.Linq;
using Dice.Client;
using Dice.Client.DiceMasters;
using RentaFen;
using Newtonsoft.Json;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DMSTowerViewModelTests : MonoBehaviour
{
	/// <summary>
	/// Holds the two towers that LoadTestTowers deserializes; Start assigns only index 0 to the
	/// view model.
	/// </summary>
	private TowerInfoModel[] _testTowers = new TowerInfoModel[2];

	private IEnumerator Start()
	{
		yield return null; // Let RentaFen take care of destroying its views and view models (Should they be instanced) from previous tests.

		// The component type is passed to the GameObject constructor so that it is attached there,
		// and GetComponent on the next line returns that instance.
		var go = new GameObject("TestObject", typeof(DMSTowerViewModel));
		var towerVm = go.GetComponent<DMSTowerViewModel>();
		// Checked twice, once with no Tower assigned and once with an empty TowerInfoModel whose
		// Tower is unset; both cases must leave the defaults that CheckEmptyViewModel expects.
		CheckEmptyViewModel(towerVm);

		var model = new TowerInfoModel();
		towerVm.Tower = model;
		CheckEmptyViewModel(towerVm);

		// Leaves a skinned test tower assigned; the later assignment of _testTowers[0] replaces
		// it.
		TestColorSettings(towerVm);

		// Now load some test data that was saved from the server to load into the object (see Resources/TestsData folder)
		LoadTestTowers();
		towerVm.Tower = _testTowers[0];
		towerVm.ApplyTowerTheme();

		// The tiers are read only after a fixed five-second wait, not after a polled condition.
		yield return new WaitForSeconds(5);

		var numTiers = towerVm.Tiers.Count();
		// tower0.json is expected to describe exactly five tiers.
		IntegrationTest.Assert(numTiers == 5);

		foreach (var tierItem in towerVm.Tiers)
		{
			// Each tier item wraps its data in Dto, and the checks below inspect that object.
			var tier = tierItem.Dto;

			// Header paths must be https URLs; a null path fails the && before StartsWith runs.
			IntegrationTest.Assert(tier.HeaderPath != null && tier.HeaderPath.StartsWith("https:"));
			IntegrationTest.Assert(tier.HeaderPathLarge != null && tier.HeaderPathLarge.StartsWith("https:"));
			IntegrationTest.Assert(tier.MasterChallenges != null);
			IntegrationTest.Assert(!string.IsNullOrEmpty(tier.Name));
			IntegrationTest.Assert(!string.IsNullOrEmpty(tier.Theme));
			IntegrationTest.Assert(tier.TierRewards != null);
		}

		IntegrationTest.Pass();
	}

	private void LoadTestTowers()
	{
		_testTowers[0] = LoadTestTower(0);
		_testTowers[1] = LoadTestTower(1);
	}

	/// <summary>
	/// Builds "TestsData/tower{index}.json" (for index 0, "TestsData/tower0.json") and loads it as
	/// a TextAsset through Resources.Load. It then deserializes the asset's text with Json.NET into
	/// a TowerInfoModel.
	/// </summary>
	private TowerInfoModel LoadTestTower(int index)
	{
		var path = $"TestsData/tower{index}.json";
		var sourceAsset = Resources.Load<TextAsset>(path);
		if (sourceAsset == null)
		{
			IntegrationTest.Fail("Tests data is missing for " + path);
		}

		return JsonConvert.DeserializeObject<TowerInfoModel>(sourceAsset.text);
	}

	/// <summary>
	/// Builds a tower whose skin Properties hold a "ColorSettings" entry with sixteen keys. Each
	/// key's value is #FFFF followed by a distinct byte from 01 to 10 hex, so every colour property
	/// has a value of its own. After ApplyTowerTheme, each property is compared with a Color32 of
	/// 255, 255 and that byte. For example, "#FFFF0A" must give (255, 255, 10, 255) and "#FFFF10"
	/// must give (255, 255, 16, 255). The strings carry no alpha, and the expected alpha is 255.
	/// </summary>
	private void TestColorSettings(DMSTowerViewModel towerVm)
	{
		var model = new TowerInfoModel();
		model.Tower = new TowerModel();
		model.Tower.Id = "test_tower";
		model.Tower.Skin = new PropertyGroupApiModel();

		// Most keys match the view model's property names, except VsButtonBackgroundColor, which
		// is checked through VSButtonColor.
		var testColors = new System.Collections.Generic.Dictionary<string, string>();
		testColors.Add("TowerBackgroundColor", "#FFFF01");
		testColors.Add("TimerBackgroundColor", "#FFFF02");
		testColors.Add("TimerTextColor", "#FFFF03");
		testColors.Add("SectionHeaderBackgroundColor", "#FFFF04");
		testColors.Add("PrimaryTextColor", "#FFFF05");
		testColors.Add("SecondaryTextColor", "#FFFF06");
		testColors.Add("AvgScoreTextColor", "#FFFF07");
		testColors.Add("DifficultyContainerBackgroundColor", "#FFFF08");
		testColors.Add("VsButtonBackgroundColor", "#FFFF09");
		testColors.Add("ChallengeButtonTextColor", "#FFFF0A");
		testColors.Add("ChallengeButtonBackgroundColor", "#FFFF0B");
		testColors.Add("PrizesBackgroundColor", "#FFFF0C");
		testColors.Add("HighestReachedTextColor", "#FFFF0D");
		testColors.Add("WinStreakTextColor", "#FFFF0E");
		testColors.Add("TierRewardsBackgroundColor", "#FFFF0F");
		testColors.Add("EndGameBlurTintColor", "#FFFF10");

		// The settings are stored twice, as a coerced map in Properties and as a JSON string in
		// PropertiesJson, so both forms of the skin carry the same colours.
		model.Tower.Skin.Properties = new System.Collections.Generic.Dictionary<string, object>();
		((System.Collections.Generic.Dictionary<string, object>)model.Tower.Skin.Properties)["ColorSettings"] = JsonUtilities.CoerceMap(testColors);
		// The serialization runs after ColorSettings is added; doing it earlier would leave the
		// colours out of PropertiesJson.
		model.Tower.Skin.PropertiesJson = JsonConvert.SerializeObject((System.Collections.Generic.Dictionary<string, object>)model.Tower.Skin.Properties);

		// The colours are read only after ApplyTowerTheme has run on the newly assigned tower.
		towerVm.Tower = model;
		towerVm.ApplyTowerTheme();

		// Assert our colors took
		Color color;

		color = towerVm.TowerBackgroundColor;
		// The cast turns Color32 bytes into 0–1 floats, so blue 1 is compared as 1/255 against the
		// float Color the view model returns.
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 1, 255)));
		color = towerVm.TimerBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 2, 255)));
		color = towerVm.TimerTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 3, 255)));
		color = towerVm.SectionHeaderBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 4, 255)));

		color = towerVm.PrimaryTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 5, 255)));
		color = towerVm.SecondaryTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 6, 255)));
		color = towerVm.AvgScoreTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 7, 255)));

		color = towerVm.DifficultyContainerBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 8, 255)));
		color = towerVm.VSButtonColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 9, 255)));

		color = towerVm.ChallengeButtonTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 10, 255)));
		color = towerVm.ChallengeButtonBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 11, 255)));
		color = towerVm.PrizesBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 12, 255)));

		color = towerVm.HighestReachedTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 13, 255)));
		color = towerVm.WinStreakTextColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 14, 255)));
		color = towerVm.TierRewardsBackgroundColor;
		IntegrationTest.Assert(color.Equals((Color)new Color32(255, 255, 15, 255)));

		// This is the last of the sixteen keys: "#FFFF10" must give blue 16.
		IntegrationTest.Assert(towerVm.EndGameBlurTintColor.Equals((Color)new Color32(255, 255, 16, 255)));
	}

	/// <summary>
	/// Expects a view model with no usable tower to report false for HasStarted, IsLoading and
	/// CanPlay, and null for its text and image properties, while ProfilePicture must still be
	/// non-null.
	/// </summary>
	private void CheckEmptyViewModel(DMSTowerViewModel towerVm)
	{
		// Just do a pass to check there are no unflagged exceptions and assign some default values
		IntegrationTest.Assert(!towerVm.HasStarted, "Empty tower should say it hasn't started");
		IntegrationTest.Assert(!towerVm.IsLoading, "Empty tower should say it isn't loading");
		IntegrationTest.Assert(!towerVm.CanPlay, "Empty tower should say it can't be played");
		IntegrationTest.Assert(towerVm.ChallengeButtonText == null, "Empty tower should have null challenge button text");
		IntegrationTest.Assert(towerVm.WinStreakText == null, "Empty tower should have empty WinStreakText");

		IntegrationTest.Assert(towerVm.ChallengeButtonBackground == null, "Empty tower should have null ChallengeButtonBackground texture without exceptions");
		IntegrationTest.Assert(towerVm.ChallengeButtonBackgroundHighlight == null, "Empty tower should have null ChallengeButtonBackgroundHighlight texture without exceptions");
		IntegrationTest.Assert(towerVm.HighestReachedBanner == null, "Empty tower should have null HighestReachedBanner texture without exceptions");
		IntegrationTest.Assert(towerVm.WinStreakBanner == null, "Empty tower should have null WinStreakBanner texture without exceptions");
		IntegrationTest.Assert(towerVm.TierHeaderChevronImage == null, "Empty tower should have null TierHeaderChevronImage texture without exceptions");
		IntegrationTest.Assert(towerVm.FtueImage1 == null, "Empty tower should have null FTUEImage1 texture without exceptions");
		IntegrationTest.Assert(towerVm.FtueImage2 == null, "Empty tower should have null FTUEImage2 texture without exceptions");
		IntegrationTest.Assert(towerVm.FtueImage3 == null, "Empty tower should have null FTUEImage3 texture without exceptions");
		IntegrationTest.Assert(towerVm.FtueImageAd == null, "Empty tower should have null FTUEImageAd texture without exceptions");
		IntegrationTest.Assert(towerVm.HeaderTitle == null, "Empty tower should have null HeaderTitle texture without exceptions");
		IntegrationTest.Assert(towerVm.HeaderBackButton == null, "Empty tower should have default HeaderBackButton texture without exceptions");
		IntegrationTest.Assert(towerVm.HeaderBackButtonHighlight == null, "Empty tower should have null HeaderBackButtonHighlight texture without exceptions");
		IntegrationTest.Assert(towerVm.InfoImage == null, "Empty tower should have default InfoImage texture without exceptions");
		IntegrationTest.Assert(towerVm.InfoImageHighlight == null, "Empty tower should have null InfoImageHighlight texture without exceptions");
		IntegrationTest.Assert(towerVm.ProfilePicture != null, "Empty tower should have a random default player profile picture");
		IntegrationTest.Assert(towerVm.TowerCellParticleImagePath == null, "Empty tower should have null TowerCellParticleImagePath texture without exceptions");

		// Ambiguous colors
		var color = towerVm.ChallengeButtonBackgroundColor;
		// No value is asserted for these colours; reading each getter only checks that none of
		// them throws on an empty tower.
		color = towerVm.ChallengeButtonTextColor;
		color = towerVm.TowerBackgroundColor;
		color = towerVm.TimerBackgroundColor;
		color = towerVm.TimerTextColor;
		color = towerVm.SectionHeaderBackgroundColor;
		color = towerVm.PrimaryTextColor;
		color = towerVm.SecondaryTextColor;
		color = towerVm.AvgScoreTextColor;
		color = towerVm.DifficultyContainerBackgroundColor;
		color = towerVm.VSButtonColor;
		color = towerVm.PrizesBackgroundColor;
		color = towerVm.HighestReachedTextColor;
		color = towerVm.WinStreakTextColor;
		color = towerVm.TierRewardsBackgroundColor;
		color = towerVm.EndGameBlurTintColor;

		// Nothing really testable here yet
		towerVm.OpenGame(); // Do not StartGame(), needs server API
	}
}
