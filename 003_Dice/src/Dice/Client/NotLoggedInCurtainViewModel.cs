/*
 * Keeps this curtain on screen until the user service reports a logged-in user, then destroys it.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.UI;
using Dice.Client;

namespace Dice.Client
{
	public class NotLoggedInCurtainViewModel : RentaFen.ViewModel
	{
		public NotLoggedInCurtainViewModel()
		{
		}
			
		protected override void Start()
		{
			base.Start();
			StartCoroutine(DismissOnLogin());
		}

		private IEnumerator DismissOnLogin()
		{
			var userService = CommonServiceFactory.GetService<UserService>();

			// Re-checked every frame; if the user is already logged in, the curtain goes at the
			// first check.
			yield return new WaitWhile(() => !userService.IsLoggedIn);

			Destroy(gameObject);
		}
	}
}
