using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Economy;
using UnityEngine;
using System.Collections;
using TorneVik.Client.Services;
using TorneVik.Common;

public class DLContentTests : MonoBehaviour
{
	private IEnumerator Start()
	{
		// A stored version equal to the server's, with no cached manifest file in this run's new
		// data folder: the manifest must still come from the server.
		PlayerPrefs.SetString("DownloadableContentManager.ContentVersion", "1");

		// Need to let RentaFen take care of destroying its views and view models (Should they be instanced) from previous tests.
		yield return null;

		// Need to let DownloadableContent download its data
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

		var dlcManager = CommonServiceFactory.GetService<DownloadableContentManager>();
		while (!dlcManager.IsContentReady)
		{
			yield return null;
		}
		IntegrationTest.Assert(dlcManager.HasContentManifestItem("Permanent-UnitTest-Bundle"), "A stored version without its cached manifest should still load the manifest from the server");

		// Reset before UpdateContent, so IsContentReady reflects a fresh fetch rather than an
		// earlier test's state.
		dlcManager.Reset();
		dlcManager.UpdateContent();
		while (!dlcManager.IsContentReady)
		{
			yield return null;
		}

		var item = dlcManager.GetContentManifestItem("Permanent-UnitTest-Bundle");
		if (item == null)
		{
			IntegrationTest.Fail("Should have found Permanent-UnitTest-Bundle from server.");
		}
		else
		{
			// The callback is not awaited; a missing image only fails if it arrives within the
			// three-second wait below.
			dlcManager.GetContentData(item, "flat_icon_xl.png", bytes =>
			{
				if (bytes == null)
				{
					IntegrationTest.Fail("Should have retrieved an image's bytes from the content");
				}
				else
				{
					Debug.Log("Got " + bytes.Length + " bytes of data!");
				}
			});
		}

		// A dice skin the manifest does not hold still reaches its handler.
		Sprite[] skins = null;
		StartCoroutine(CommonServiceFactory.GetService<CommodityAssetManager>().GetDiceSkinSprite("UnitTest-NoSuchDiceSkin", false, textures => skins = textures));

		yield return new WaitForSeconds(3.0f);

		IntegrationTest.Assert(skins != null, "A dice skin missing from the manifest should still call its handler");
		IntegrationTest.Pass();
	}
}
