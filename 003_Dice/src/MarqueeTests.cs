using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Networking;

/*
 * This is used to check the conversion from Marquee json into a MarqueeModel and a MarqueeVM.
 */

public class MarqueeTests : MonoBehaviour
{
	/// <summary>
	/// Needs services to be initialized and a logged-in user before GetEvents can be queued.
	/// </summary>
	private IEnumerator Start()
	{
		// Always delay a frame before starting so anyone watching the inspector can
		// have a chance to see the TestViewModel
		yield return null;

		// After this we need to be logged in to continue
		yield return new WaitWhile(() => !Dice.Client.AppConfig.IsTorneVikServicesInitialized);

		if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn)
		{
			yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		}

		// First we need to grab a marquee. We can do this via the GetEvents service from the DiceNetworkRequestFactory
		MarqueeModel marquee = null;
		var isRequesting = true;
		// Every branch ends by clearing isRequesting, so the wait loop below always ends once the
		// callback runs, even on failure.
		NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetEvents("1", (eventsReponse) =>
		{
			if (eventsReponse == null)
			{
				IntegrationTest.Fail("Null response for GetEvents was unexpected");
			}

			else if (eventsReponse.Error != null)
			{
				IntegrationTest.Fail("Error getting events from API: " + eventsReponse.Error);
			}

			else if (eventsReponse.Data == null)
			{
				// Null data only logs and leaves marquee null, so the view model checks are
				// skipped and the test still passes.
				Debug.Log("Got response with null data");
			}

			else
			{
				if (eventsReponse.Data.Marquees != null && eventsReponse.Data.Marquees.NullSafeCount() > 0)
				{
					// Only the first marquee is checked.
					marquee = eventsReponse.Data.Marquees[0];
				}
				else
				{
					Debug.LogWarning("Got no events in response");
				}

				Debug.Log("Got response " + eventsReponse.Data);
			}

			isRequesting = false;
		});

		NetworkService.QueueNetworkRequest(request);
		while (isRequesting)
		{
			yield return null;
		}

		// If all worked then we should have a single valid marquee available now
		if (marquee != null)
		{
			// The view model is added at construction, so GetComponent returns that instance for
			// SetData.
			var go = new GameObject("TestMarquee", typeof(MarqueeViewModel));
			var marqueeVM = go.GetComponent<MarqueeViewModel>();
			marqueeVM.SetData(marquee);

			// Expects marquee data with no background image but with title, subtitle, button text
			// and time remaining.
			IntegrationTest.Assert(marqueeVM.BackgroundImage == null, "Marquee should have no bkg image");
			IntegrationTest.Assert(marqueeVM.Title != null, "Marquee VM should have a title but doesn't");
			IntegrationTest.Assert(marqueeVM.SubTitle != null, "Marquee VM should have a subtitle but doesn't");
			IntegrationTest.Assert(marqueeVM.ButtonText != null, "Marquee VM should have Button Text but doesn't");
			IntegrationTest.Assert(marqueeVM.TimeRemaining != null, "Marquee VM should have time remaining but doesn't");
		}

		IntegrationTest.Pass();
	}
}
