/*
 * Logs in as the unit tester and waits for the authentication manager to be ready to play. It then
 * asks EventManager to refresh rewards and then events, waiting each time for a matching
 * OnPropertyChanged name and logging what came back. It ends by asserting that events exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Common.Presence;
using Dice.Client;
using TorneVik.Dice.Common;

public class EventManagerTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		// A stored version equal to the server's, with no cache file in this run's new data
		// folder: the events must still come from the server.
		PlayerPrefs.SetString("Events.Version", "1");

		yield return null;

		yield return StartCoroutine (TestAuthentication.LoginAsUnitTester ());

		bool updated = false;
		EventManager em = CommonServiceFactory.GetService<EventManager> ();

        while (!CommonServiceFactory.GetService<Dice.Client.AuthenticationManager>().IsReadyToPlay)
			yield return null;

		em.OnPropertyChanged += (name) =>
		{
			if (name == "Rewards")
				updated = true;
		};

		em.UpdateRewards (null);

		while (updated == false)
			yield return null;

		string output = string.Empty;
		foreach (var reward in em.UnclaimedRewards)
		{
			output += "Got reward: " + reward.ToString () + "\n";
		}
		Debug.Log(output);

		updated = false;

		// The Rewards handler stays attached, so from here either a Rewards or an Events
		// notification ends the wait below.
		em.OnPropertyChanged += (name) =>
		{
			if (name == "Events")
				updated = true;
		};

		em.UpdateEvents ();

		while (updated == false)
			yield return null;

		output = string.Empty;
		foreach (var diceEvent in em.Events)
		{
			output += "Got event: " + diceEvent.ToString () + "\n";
		}
		Debug.Log(output);

		// Waits up to 10 seconds of game time for HasEvents before asserting it.
		float giveUp = Time.time + 10f;
		while (!em.HasEvents && Time.time < giveUp)
			yield return null;
		IntegrationTest.Assert(em.HasEvents, "No events although the server has some");

		IntegrationTest.Pass ();
	}
}
