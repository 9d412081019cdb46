using UnityEngine;
using System.Collections;

using Dice.Client;
using Dice.Client.Modules.Networking;
using TorneVik.Common;
using TMPro;
using TorneVik.Client.Services;

/// <summary>
/// Passes after one frame; it only checks that the scene loads.
/// </summary>
public class AuthTests : MonoBehaviour
{
    #region IntegrationTest

	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;
		IntegrationTest.Pass();
	}
    #endregion
}
