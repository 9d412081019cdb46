/*
 * Checks the weekly challenge manager's first ready notice, then the community event manager: its
 * update notice, how a list cell tied to one event refreshes on later updates and after being
 * destroyed, the event images, and the empty state of a new event view model. Every update waits
 * on the flag set by the first "CommunityEvents" listener, which stays attached for the whole run
 * and is reset to false before each UpdateCommunityEvents call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorneVik.Client.Services;
using Dice.Client.Modules.Economy;
using TorneVik.Common;

public class CommunityEventManagerTests: MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start()
	{
        yield return null;

        // Listeners of the weekly challenge's first ready notice find the challenge already set
        // (the manager is made here: the boot's app version predates its feature).
        bool wcReady = false, wcChallengeSet = false;
        // The listener is attached before login starts, so a ready notice raised during or after
        // login is seen.
        var wc = new GameObject().AddComponent<WeeklyChallengeManager>();
        wc.OnPropertyChanged += (name) =>
        {
            // Only the first WeeklyChallengeReady notice is recorded; later ones leave
            // wcChallengeSet as it was.
            if (name == "WeeklyChallengeReady" && !wcReady)
            {
                wcReady = true;
                wcChallengeSet = wc.CurrentChallenge != null;
            }
        };

        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        yield return new WaitUntil(() => wcReady);
        IntegrationTest.Assert(wcChallengeSet, "The weekly challenge should be set when its ready notice is raised");

        bool updated = false;
		var ceManager = CommonServiceFactory.GetService<CommunityEventManager>();
		ceManager.OnPropertyChanged += (name) =>
        {
            if (name == "CommunityEvents")
            {
                updated = true;
            }
        };
		ceManager.UpdateCommunityEvents();

        // Polled by hand each frame, with the same effect as the WaitUntil used for the later
        // updates.
        while (!updated)
        {
            yield return null;
        }

        // A cell given data twice, as a reused list cell is, refreshes once per change of the
        // events, and not at all once destroyed.
        var cell = new GameObject().AddComponent<CommunityEventCellViewModel>();
        cell.SetData(ceManager.GetEvent("Clue2016"));
        cell.SetData(ceManager.GetEvent("Clue2016"));
        // The counting listeners are added after both SetData calls, so they see only the update
        // below. With one "CommunityEvents" notice, changes is 1 and the cell must raise "Image"
        // exactly once; two raises for its two SetData calls would fail the assert.
        int changes = 0, refreshes = 0;
        ceManager.OnPropertyChanged += (name) => { if (name == "CommunityEvents") changes++; };
        cell.AddOnPropertyChangedListener((name, value) => { if (name == "Image") refreshes++; });
        updated = false;
        ceManager.UpdateCommunityEvents();
        yield return new WaitUntil(() => updated);
        IntegrationTest.Assert(changes > 0 && refreshes == changes, "The cell should refresh once per change but refreshed " + refreshes + " times for " + changes);
        Destroy(cell.gameObject);
        // Destroy takes effect at the end of the frame, so one frame is yielded before the next
        // update to have the cell gone by then.
        yield return null;
        refreshes = 0;
        updated = false;
        ceManager.UpdateCommunityEvents();
        yield return new WaitUntil(() => updated);
        IntegrationTest.Assert(refreshes == 0, "A destroyed cell should not refresh but refreshed " + refreshes + " times");

        string message = string.Empty;
        foreach (var commEvent in ceManager.CommunityEvents)
        {
            message += "Got community event: " + commEvent.ToString() + "\n";
        }
        Debug.Log(message);

        // Waited on, so its asserts run before Pass. A null
        // result is ignored.
        yield return StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetCommunityImages("Clue2016",
            (textures) =>
            {
                if (textures == null)
                {
                    return;
                }

                CommunityEventContent eventContent = new CommunityEventContent();
                // Textures are keyed by their position in ImageStrings, so there must be no more
                // textures than entries in that array; a new content object per callback keeps Add
                // from meeting a key already present.
                for (int i = 0; i < textures.Length; i++)
                {
                    eventContent.Content.Add(CommunityEventContentStrings.ImageStrings[i], textures[i]);
                    IntegrationTest.Assert(eventContent.Content[CommunityEventContentStrings.ImageStrings[i]] != null);
                }
            }
        ));

        // A view model given no data must report null for every reference property and zero for
        // every count.
        CommunityEventViewModel vm = new GameObject().AddComponent<CommunityEventViewModel>();
        IntegrationTest.Assert(vm.Name == null);
        IntegrationTest.Assert(vm.CountdownText == null);
        IntegrationTest.Assert(vm.TopBannerTextImage == null);
        IntegrationTest.Assert(vm.TopBannerBackgroundImage == null);
        IntegrationTest.Assert(vm.CommunityEnabledImage == null);
        IntegrationTest.Assert(vm.CommunityDisabledImage == null);
        IntegrationTest.Assert(vm.HeaderBackgroundTitleImage == null);
        IntegrationTest.Assert(vm.SectionHeaderBackgroundImage == null);
        IntegrationTest.Assert(vm.EventLobbyIcon == null);
        IntegrationTest.Assert(vm.CommunityEventBubble == null);
        IntegrationTest.Assert(vm.CommunityEventHollowBubble == null);
        IntegrationTest.Assert(vm.CommodityKey == null);
        IntegrationTest.Assert(vm.EventCurrencySprite == null);
        IntegrationTest.Assert(vm.PlayerEventCurrency == 0);
        IntegrationTest.Assert(vm.CommunityEventCurrency == 0);
        IntegrationTest.Assert(vm.PlayerCurrencyUntilNextReward == 0);
        IntegrationTest.Assert(vm.CommunityTierOneReward == null);
        IntegrationTest.Assert(vm.CommunityTierTwoReward == null);
        IntegrationTest.Assert(vm.CommunityTierThreeReward == null);
        IntegrationTest.Assert(vm.CommunityTierOneCurrency == 0);
        IntegrationTest.Assert(vm.CommunityTierTwoCurrency == 0);
        IntegrationTest.Assert(vm.CommunityTierThreeCurrency == 0);
        IntegrationTest.Assert(vm.CommunityGoalText == null);
        IntegrationTest.Assert(vm.OneDiceImage == null);
        IntegrationTest.Assert(vm.TwoDiceImage == null);
        IntegrationTest.Assert(vm.ThreeDiceImage == null);
        IntegrationTest.Assert(vm.FourDiceImage == null);
        IntegrationTest.Assert(vm.FiveDiceImage == null);
        IntegrationTest.Assert(vm.SixDiceImage == null);

        IntegrationTest.Pass();
    }
}
