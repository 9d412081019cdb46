using UnityEngine;
using System.Collections;

using Dice.Client;
using Dice.Client.Modules.Networking;
using TorneVik.Common;
using TMPro;
using TorneVik.Client.Services;

/// <summary>
/// Checks that the scene loads, and that a guest whose email sign-in fails stays signed in as the
/// same guest.
/// </summary>
public class AuthTests : MonoBehaviour
{
    #region IntegrationTest

	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;

		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);
		var userService = UserService.Instance;
		var isRequesting = true;
		userService.Create(error => isRequesting = false, null);
		yield return new WaitWhile(() => isRequesting);
		AuthenticationManager.SetGuestLogin(true);
		int guestId = userService.User.Id;

		// An address the server does not know, with a password that passes the local check.
		var login = new GameObject().AddComponent<LoginViewModel>();
		login.EmailAddress = "nobody" + System.Guid.NewGuid().ToString("N") + "@example.com";
		login.Password = "wrongpass";
		login.SubmitLogin();
		yield return new WaitUntil(() => login.HasAttemptedPassword);
		yield return new WaitForSeconds(1);
		IntegrationTest.Assert(userService.IsLoggedIn && userService.User.Id == guestId && AuthenticationManager.IsLoggedInAsGuest,
			"After a failed email sign-in the guest " + guestId + " should still be signed in, not " + (userService.IsLoggedIn ? userService.User.Id.ToString() : "nobody"));
		IntegrationTest.Pass();
	}
    #endregion
}
