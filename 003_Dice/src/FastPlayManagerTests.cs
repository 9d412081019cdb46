using Dice.Client;
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.Presence;
using TorneVik.Dice.Common;

public class FastPlayManagerTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		yield return null;

		// wait till CommonService is registered 
		yield return new WaitWhile (() => !AppConfig.IsTorneVikServicesInitialized);

		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn) {
			yield return StartCoroutine (TestAuthentication.LoginAsUnitTester ());
		}

		bool updated = false;
		FastPlayManager em = CommonServiceFactory.GetService<FastPlayManager> ();

        Dice.Client.AuthenticationManager authManager = CommonServiceFactory.GetService<Dice.Client.AuthenticationManager> ();

		// if feature is not registered yet then wait
		yield return new WaitWhile (() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

		// Set before UpdateFastPlay so the "FastPlayTiers" change cannot be missed.
		em.OnPropertyChanged += (name) =>
		{
			if (name == "FastPlayTiers")
				updated = true;
		};

		// Waits with no timeout.
		updated = false;
		em.UpdateFastPlay (null);

		yield return new WaitUntil(() => updated);
        
        string output = string.Empty;
        foreach (var tier in em.FastPlayTiers)
        {
            output += "Got fast play tier: " + tier.TierMetadata.TierName + "\n";
        }
        // Only checks that GetLobbyEntryTier runs without throwing; its result is not used.
        em.GetLobbyEntryTier();
        Debug.Log(output);

        // A pending fast play cell whose tier names an icon tells its view when the icon has loaded
        // (a path, not a URL, loads from Resources).
        var pendingCell = new GameObject().AddComponent<SeasonsTournamentPendingFastPlayCellViewModel>();
        bool iconRaised = false;
        pendingCell.AddOnPropertyChangedListener((name, value) => iconRaised |= name == "FastPlayIcon" && value != null);
        pendingCell.SetData(new SitAndGoPlayerModel { SitAndGoTier = new SitAndGoTierMetadataModel { TierIconUrl = "FastPlayTierIcon" } });
        yield return null;
        IntegrationTest.Assert(iconRaised, "The pending fast play cell should raise FastPlayIcon once the tier icon has loaded");

        // A history cell given a new entry tells its view the new rank.
        var historyCell = new GameObject().AddComponent<FastPlayHistoryCellViewModel>();
        object shownRank = null;
        historyCell.AddOnPropertyChangedListener((name, value) => shownRank = name == null ? historyCell.Rank : name == "Rank" ? value : shownRank);
        historyCell.SetData(new SitAndGoPlayerModel { Rank = 3, SitAndGoTier = new SitAndGoTierMetadataModel { MaxPlayers = 8 } });
        IntegrationTest.Assert((string)shownRank == "3/8", "A fast play history cell given an entry should show its rank 3/8, showed " + shownRank);

        IntegrationTest.Pass ();
	}
}
